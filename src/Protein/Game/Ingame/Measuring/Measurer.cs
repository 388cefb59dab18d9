/*
 * Editor-only marker that writes its hit box's world position and size into the editor caption,
 * both in full pixels and divided by four.
 */
using Microsoft.Xna.Framework;
using Protein;
using Protein.ComponentModel;

namespace Game
{
	[CreatorBrowsable(false)]
	public class Measurer : InvisibleGameObject 
	{
		public Measurer()
		: base()
		{
			// The default box is 256x128 and centered on the object's origin.
			HitBox = new RectangleF(-128, -64, 256, 128);
		}

		public override void	Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);

			RectangleF pxlAlignedHitBox = HitBox;
			// Moves the local box to world coordinates. For example, at position (400, 300) the
			// caption shows X 272, Y 236 and, divided by four, 68 and 59.
			pxlAlignedHitBox.Offset(TransformedPosition);

			// update caption
			EditorCaption  = "Measurer\n";
			// The ",5" format right-aligns each number in five characters, so the lines stay
			// aligned in the caption.
			EditorCaption += string.Format("1:1 = X: {0,5} Y: {1,5}\n",      pxlAlignedHitBox.X, pxlAlignedHitBox.Y);
			EditorCaption += string.Format("1:4 = X: {0,5} Y: {1,5}\n\n", pxlAlignedHitBox.X / 4, pxlAlignedHitBox.Y / 4);
			EditorCaption += string.Format("1:1 = W: {0,5} H: {1,5}\n",      pxlAlignedHitBox.Width, pxlAlignedHitBox.Height);
			EditorCaption += string.Format("1:4 = W: {0,5} H: {1,5}", pxlAlignedHitBox.Width / 4, pxlAlignedHitBox.Height / 4);
		}
	}
}
