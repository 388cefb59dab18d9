/*
 * Draws a rectangular widget whose color, scale and offset come from one of four style keys,
 * chosen by the widget's current state. GetData maps the state to a key and looks up the style
 * through Manager. Draw takes the hit box, places it at the widget's transformed position, applies
 * the style's scale and position, and paints it as a flat rectangle. Copy carries the four style
 * keys to another box widget.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Game.CustomUITypeEditors;

namespace Game
{
    [CreatorBrowsable]
    public class GUIBoxWidget : GUIWidget
    {

        /// <summary>
        /// Style keys are hashed names resolved through Manager each time GetData runs, so a
        /// changed key shows on the next Draw.
        /// </summary>
        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString EnableStyle
        {
            get;
            set;
        }
        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString DisableStyle
        {
            get;
            set;
        }
        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString FocusStyle
        {
            get;
            set;
        }
        [Category("Style")]
        [Editor(typeof(GUIStyleDataUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public Protein.HashString PushStyle
        {
            get;
            set;
        }

        public GUIBoxWidget()
        {
        }
        public override void Reset()
        {
            base.Reset();
        }

        /// <summary>
        /// Focus, Enabled and Push have their own styles; every other state, Disabled included,
        /// falls through to DisableStyle.
        /// </summary>
        protected override GUIStyleData GetData(WidgetState state)
        {
            switch (state)
            {
                case WidgetState.Focus: return Manager.GetStyle(FocusStyle);
                case WidgetState.Enabled: return Manager.GetStyle(EnableStyle);
                case WidgetState.Push: return Manager.GetStyle(PushStyle);
                default: return Manager.GetStyle(DisableStyle);
            }
        }
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw()
        {
            base.Draw();
            var data = GetData();
            // The rectangle is built in this order: hit box, then moved to the widget's
            // transformed position, then scaled by the style's scale, then shifted by the style's
            // own position.
            Protein.RectangleF rect = HitBox;
            rect.Offset(TransformedPosition);
            rect.Scale(data.Scale);
            rect.Offset(data.Position);
            Painter.DrawRectangle(PaintJobTransformMode.Orthogonal, rect, Depth, data.Color.ToColor(), Blending, Pass);
        }

        public override void Copy(Protein.GameObject dest)
        {
            // Only a GUIBoxWidget destination receives the style keys; any other GameObject gets
            // just what base.Copy copies.
            base.Copy(dest);
            var destb = dest as GUIBoxWidget;
            if (destb != null)
            {
                destb.EnableStyle = EnableStyle;
                destb.DisableStyle = DisableStyle;
                destb.FocusStyle = FocusStyle;
                destb.PushStyle = PushStyle;
            }
        }

    }
}
