// Stand-in for the Protein engine's paint enums (PaintPass, PaintBlendMode, PaintDepthStencilMode,
// PaintSamplerStateMode, PaintJobTransformMode) and the named pass constants of Passes.
namespace Protein {
	/// <summary>Render passes. The Painter flushes them in this order, back to front: each game state's own passes
	/// (menu, level, pause, get-ready, complete, loader), then the screen-space passes, then debug; not the editor's.
	/// PassCount is last (used as an array length).</summary>
	public enum PaintPass {
		// menu world
		BackgroundImage, Skypan, BackgroundObject, BackgroundDetail, InteractObject, InteractObjectDetail,
		ForegroundObject, ForegroundObjectDetail, Vignette, GraphicalUserInterface,
		// level world (Playing, a level object's default pass, is the level's main pass; ParallaxBackground, the grind
		// rail's, is the level's parallax pass behind it)
		Background, WorldBehindParallax, ParallaxBackground = WorldBehindParallax, WorldBehindFrame, Normal, Base2, World,
		Playing = World, WorldInFrontFrame, WorldInFrontParallax,
		// screen space over the level: lens flares, HUD
		Overlay, None, UI,
		// pause, get ready and complete screens over the level
		BackgroundFar, BackgroundObjects, ForegroundFar, ForegroundObjects,
		ScreenBackground, ScreenForeground,
		BackgroundParticles, Invisible, Boxes, BreakBoxes, BreakRidges, ForegroundDecosRidges,
		ForegroundParticles, Hud, HudParticles,
		// loading screen
		Background0, Background1, Background2, Decoration0, Decoration1, Decoration2, Foreground0, Foreground1,
		// GUI and overlays of the whole game (savegame icon, safe area, fades)
		Gameplay, GUI3, OverUI2,
		// diagnostics and editor
		Debug, Editor, EditorCoverage, EditorObjectHighlightOrRectangleSelect,
		PassCount,
	}

	/// <summary>Named passes of the engine.</summary>
	public static class Passes {
		/// <summary>World-space diagnostics of level objects: the editor's pass, as a trail's (not drawn in the game).</summary>
		public static PaintPass Diagnostics => PaintPass.Editor;
		/// <summary>The level's main pass.</summary>
		public static PaintPass Standard => PaintPass.World;
		/// <summary>The level's foreground pass.</summary>
		public static PaintPass Foreground0 => PaintPass.WorldInFrontFrame;
	}

	/// <summary>Blending of a paint job. The alpha spellings all blend non-premultiplied colours (the colours the game
	/// builds and the PNG textures MonoGame loads are not premultiplied).</summary>
	public enum PaintBlendMode {
		Alpha,
		AlphaBlend = Alpha,
		Alphablend = Alpha,
		Blend = Alpha,
		Transparent = Alpha,
		NonPremultiplied = Alpha,
		Opaque,
		Additive,
		AdditiveAlpha,
	}

	/// <summary>Depth handling of a paint job. The Painter orders the jobs of a pass by depth itself, so all modes draw
	/// the same way.</summary>
	public enum PaintDepthStencilMode {
		Default, Back, NoneWrite, Off, ZRead, ZReadOnly, ZReadWrite,
	}

	/// <summary>Texture sampling of a paint job.</summary>
	public enum PaintSamplerStateMode {
		LinearClamp,
		Clamp = LinearClamp,
		LinearWrap,
		PointClamp,
		PointWrap,
		AnisotropicClamp,
	}

	/// <summary>How a job's coordinates reach the screen: None draws in back-buffer pixels as given, every other mode
	/// goes through the view matrix of the job's pass (identity unless the active state sets one this frame).</summary>
	public enum PaintJobTransformMode {
		None, Absolute, Camera, Game, Local, Manual, Orthogonal, Relative, TransformToScreen, Viewport, World,
	}
}
