// SKELETON (generated): replace with the real stand-in
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Protein.Effects {
public static class EffectExtensions {
	extension(Effect) {
		public static Dictionary<string, Effect> Resources => null;
	}
}
}
