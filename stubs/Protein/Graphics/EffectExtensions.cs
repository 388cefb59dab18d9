// Stand-in for the Protein engine's shared effect resources, reached as Effect.Resources["name"] (a C# 14 static
// extension on XNA's Effect); the Painter registers its effects there.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Protein.Effects {
	/// <summary>Effects by resource name; an unknown name gives null.</summary>
	public sealed class EffectResources {
		internal static readonly EffectResources Instance = new EffectResources();
		readonly Dictionary<string, Effect> _effects = new Dictionary<string, Effect>();

		public Effect this[string name] => _effects.TryGetValue(name, out Effect e) ? e : null;

		internal void Add(string name, Effect effect) {
			_effects[name] = effect;
		}
	}

	public static class EffectExtensions {
		extension(Effect) {
			/// <summary>The shared effects.</summary>
			public static EffectResources Resources => EffectResources.Instance;
		}
	}
}
