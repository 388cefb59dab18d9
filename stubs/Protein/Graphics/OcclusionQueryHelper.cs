// Stand-in for the Protein engine's OcclusionQueryHelper: how visible a light source is, as an alpha that fades in
// while the source is drawn each frame and out when it is not (there is no art to hide it).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Protein.Graphics {
	/// <summary>Visibility of a point for lens flares.</summary>
	public class OcclusionQueryHelper {
		const float FadeSeconds = 0.2f;
		bool _drawn;

		/// <summary>0 = hidden, 1 = fully visible.</summary>
		public float Alpha { get; private set; }

		public void Initialize(GraphicsDevice d) {
			Alpha = 0;
		}

		public void Update(GameTime gt) {
			float step = (float)gt.ElapsedGameTime.TotalSeconds / FadeSeconds;
			Alpha = MathHelper.Clamp(Alpha + (_drawn ? step : -step), 0, 1);
			_drawn = false;
		}

		/// <summary>Marks the source (centre p, size) as drawn this frame.</summary>
		public void Draw(Vector3 p, Vector2 size) {
			_drawn = size.X > 0 && size.Y > 0;
		}
	}
}
