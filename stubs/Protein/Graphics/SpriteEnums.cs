// Stand-in for the Protein engine's sprite and text enums: flipping, rotation, animation loops, alignment, squeezing.
namespace Protein {
	/// <summary>Rotation of a sprite in steps of 90 degrees (only None is used).</summary>
	public enum AxisAlignedRotation {
		None,
	}
}

namespace Protein.Graphics {
	/// <summary>Mirroring of a sprite (both spellings are used).</summary>
	public enum SpriteFlipping {
		None,
		Horizontal,
		Horizontally = Horizontal,
	}

	/// <summary>How a SpriteAnimatationController plays an animation.</summary>
	public enum SpriteAnimationLoop {
		/// <summary>Loops forever.</summary>
		Repeat,
		Circular,
		Endless,
		/// <summary>Plays once and holds the last frame; Completed at the end.</summary>
		Once,
		None,
		Hold,
		Stop,
		/// <summary>Plays once backwards and holds the first frame; Completed at the end.</summary>
		Reverse,
		/// <summary>Plays forwards, then back to the first frame; Completed at the end.</summary>
		Rewind,
		/// <summary>Shows the start frame without animating; Completed at once.</summary>
		Idle,
	}

	/// <summary>Horizontal text alignment in the target rectangle; Justify centres each line.</summary>
	public enum HorizontalAlignment {
		Left,
		Right,
		Justify,
	}

	/// <summary>Vertical text alignment in the target rectangle.</summary>
	public enum VerticalAlignment {
		Top,
		Center,
		Bottom,
	}

	/// <summary>Shrinking of text that does not fit its target rectangle: None never shrinks, Vertical fits the height,
	/// the others fit both width and height. Text is never enlarged.</summary>
	public enum Squeezing {
		None,
		Vertical,
		Both,
		Down,
		Inclusive,
	}
}
