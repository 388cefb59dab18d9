// SKELETON (generated): replace with the real stand-in
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Protein.Graphics;
using System.Drawing.Design;

namespace Protein {
public enum PaintPass {
	None,
	Background,
	Background0,
	Background1,
	Background2,
	BackgroundDetail,
	BackgroundFar,
	BackgroundImage,
	BackgroundObject,
	BackgroundObjects,
	BackgroundParticles,
	Base2,
	Boxes,
	BreakBoxes,
	BreakRidges,
	Debug,
	Decoration0,
	Decoration1,
	Decoration2,
	Editor,
	EditorCoverage,
	EditorObjectHighlightOrRectangleSelect,
	Foreground0,
	Foreground1,
	ForegroundDecosRidges,
	ForegroundFar,
	ForegroundObject,
	ForegroundObjectDetail,
	ForegroundObjects,
	ForegroundParticles,
	GUI3,
	Gameplay,
	GraphicalUserInterface,
	Hud,
	HudParticles,
	InteractObject,
	InteractObjectDetail,
	Invisible,
	Normal,
	OverUI2,
	Overlay,
	ParallaxBackground,
	Playing,
	ScreenBackground,
	ScreenForeground,
	Skypan,
	UI,
	Vignette,
	World,
	WorldBehindFrame,
	WorldBehindParallax,
	WorldInFrontFrame,
	WorldInFrontParallax,
	PassCount,
}
}
