// Stand-in for the Protein engine's GameTimeHelper: the game's time display ("m:ss.hh").
using System.Text;
using Microsoft.Xna.Framework;

namespace Protein {
/// <summary>Formats play times given in milliseconds.</summary>
public static partial class GameTimeHelper {
	/// <summary>A game time of zero (a fresh instance on each call).</summary>
	public static GameTime Zero => new GameTime();

	/// <summary>Decimals of the seconds shown (hundredths); GameStatistic floors times to the same precision.</summary>
	public static int MillisecondDecimals => 2;

	public static string ToPrettyString(int ms) {
		var sb = new StringBuilder(12);
		ToString(sb, ms);
		return sb.ToString();
	}

	/// <summary>Appends "m:ss.hh" for <paramref name="ms"/> milliseconds (negative counts as zero).</summary>
	public static void ToString(StringBuilder sb, float ms) {
		int t = ms > 0 ? (int)ms : 0;
		int seconds = t / 1000 % 60;
		sb.Append(t / 60000).Append(':');
		if (seconds < 10) sb.Append('0');
		sb.Append(seconds);
		int fraction = t % 1000;
		if (MillisecondDecimals > 0) {
			sb.Append('.');
			for (int div = 100, n = 0; n < MillisecondDecimals; n++, div /= 10) sb.Append((char)('0' + fraction / div % 10));
		}
	}
}
}
