using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Protein;

namespace Game
{
	/// <summary>
	/// Look of a widget in one state (colour, offset, scale, sound), held by the GUIManager's style list by UID.
	/// </summary>
	public class GUIStyleData
	{
		/// <summary>Pulse period in milliseconds.</summary>
		const float PulsePeriod = 1000f;

		static readonly GUIStyleData _empty = new GUIStyleData();

		/// <summary>
		/// The style used when a widget names no known style: white, unscaled, silent.
		/// </summary>
		public static GUIStyleData Empty { get { return _empty; } }

		/// <summary>Name the widgets refer to.</summary>
		public HashString UID { get; set; }

		/// <summary>Colour: X=Red, Y=Green, Z=Blue, W=Alpha, each 0..1.</summary>
		[ContentSerializer(Optional = true)]
		public Vector4 Color { get; set; }

		/// <summary>Offset of the widget's content.</summary>
		[ContentSerializer(Optional = true)]
		public Vector2 Position { get; set; }

		/// <summary>Scale of the widget's content.</summary>
		[ContentSerializer(Optional = true)]
		public Vector2 Scale { get; set; }

		/// <summary>Milliseconds the blend into this style lasts.</summary>
		[ContentSerializer(Optional = true)]
		public float Duration { get; set; }

		/// <summary>Sound played when a widget enters this style by focus or push.</summary>
		[ContentSerializer(Optional = true)]
		public HashString Sound { get; set; }

		/// <summary>How the scale pulses while the style is shown.</summary>
		[ContentSerializer(Optional = true)]
		public GUIStyleDataBehavior Behavior { get; set; }

		public GUIStyleData()
		{
			UID = HashString.Empty;
			Color = Vector4.One;
			Scale = Vector2.One;
			Sound = HashString.Empty;
			Behavior = GUIStyleDataBehavior.Steady;
		}

		/// <summary>
		/// Blends from style a to style b.
		/// </summary>
		/// <param name="t">Blend factor 0..1 (1 = b).</param>
		/// <param name="visibility">Visibility of the widget's group 0..1, fades the alpha.</param>
		/// <param name="stateTime">Milliseconds since the widget entered its state, drives b's pulse.</param>
		/// <returns>A new style; a and b are left untouched.</returns>
		public static GUIStyleData Lerp(GUIStyleData a, GUIStyleData b, float t, float visibility, float stateTime)
		{
			GUIStyleData result = new GUIStyleData();
			result.UID = b.UID;
			result.Duration = b.Duration;
			result.Sound = b.Sound;
			result.Behavior = b.Behavior;

			Vector4 color = Vector4.Lerp(a.Color, b.Color, t);
			color.W *= MathHelper.Clamp(visibility, 0, 1);
			result.Color = color;
			result.Position = Vector2.Lerp(a.Position, b.Position, t);
			result.Scale = Vector2.Lerp(a.Scale, b.Scale, t) * (1f + GetPulse(b.Behavior, stateTime));

			return result;
		}

		/// <summary>
		/// Relative scale change of a pulse behaviour at the given time.
		/// </summary>
		static float GetPulse(GUIStyleDataBehavior behavior, float time)
		{
			float angle = MathHelper.TwoPi * time / PulsePeriod;

			switch (behavior)
			{
				case GUIStyleDataBehavior.Pulse:
					return 0.1f * Math.Abs((float)Math.Sin(angle));
				case GUIStyleDataBehavior.SubtlePulse:
					return 0.05f * Math.Abs((float)Math.Sin(angle));
				case GUIStyleDataBehavior.VerySubtlePulse:
					return 0.02f * Math.Abs((float)Math.Sin(angle));
				case GUIStyleDataBehavior.Sine:
					return 0.1f * (float)Math.Sin(angle);
				case GUIStyleDataBehavior.Cosine:
					return 0.1f * (float)Math.Cos(angle);
				default:
					return 0f;
			}
		}
	}
}
