// Stand-in for the Protein engine's PositionColorTexCoordEffect helper: technique numbers of Painter.PositionColorTexCoordShader.
namespace Protein.Graphics {
	/// <summary>Techniques of the position/colour/texture-coordinate shader.</summary>
	public static class PositionColorTexCoordEffect {
		/// <summary>1 = textured, 0 = colour only.</summary>
		public static int EncodeTechnique(bool textured) {
			return textured ? 1 : 0;
		}
	}
}
