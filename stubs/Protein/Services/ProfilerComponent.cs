// Stand-in for the Protein engine's ProfilerComponent: measures updates per second and managed memory, shown in the
// DebugWatch category "PROFILER" (disabled unless something enables it).
using System;
using Microsoft.Xna.Framework;

namespace Protein {
	/// <summary>Frame and memory figures for the debug overlay.</summary>
	public class ProfilerComponent : GameComponent {
		readonly DebugWatchCategory _category;
		double _seconds;
		int _updates, _updatesPerSecond;

		public ProfilerComponent(Game g) : base(g) {
			_category = DebugWatch.Instance.Add("PROFILER");
			_category.Add("Updates", (out string text) => { text = _updatesPerSecond + "/s"; return true; });
			_category.Add("Memory", (out string text) => { text = (GC.GetTotalMemory(false) >> 10) + " KB"; return true; });
			_category.Add("GC", (out string text) => { text = GC.CollectionCount(0) + "/" + GC.CollectionCount(1) + "/" + GC.CollectionCount(2); return true; });
		}

		public override void Update(GameTime gameTime) {
			_updates++;
			_seconds += gameTime.ElapsedGameTime.TotalSeconds;
			if (_seconds >= 1) {
				_seconds -= 1;
				_updatesPerSecond = _updates;
				_updates = 0;
			}
		}
	}
}
