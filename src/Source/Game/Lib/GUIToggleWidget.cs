/*
 * A two-state text widget: while it has focus, left sets Value to false and right sets it to true,
 * and each real change fires NotifyPush. Update shows TextValue1 when Value is true and TextValue2
 * when false, through the inherited Text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;

namespace Game
{
    [CreatorBrowsable]
    public class GUIToggleWidget : GUITextWidget
    {

        /// <summary>
        /// Hides the base Text from serialization and the property grid, since Update overwrites it
        /// every frame from Value.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        [Editor(typeof(LocIdUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public new Protein.HashString Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        [ContentSerializer(Optional = true)]
        [Editor(typeof(LocIdUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Protein.HashString TextValue1
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Editor(typeof(LocIdUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Protein.HashString TextValue2
        {
            get;
            set;
        }

        [Browsable(false)]
        [ContentSerializerIgnore]
        public bool Value
        {
            get;
            set;
        }

        public override bool Input(Protein.InputScheme input)
        {
            if (GetState() == WidgetState.Focus)
            {
                // Pressing toward the value already held changes nothing and sends no push, yet
                // true still marks the input handled.
                if (input.GetPressed("left"))
                {
                    if (Value)
                    {
                        Value = false;
                        // Listeners get a newly constructed argument and have to read Value to
                        // learn the new state.
                        GUIWidgetClickEventArgs args = new GUIWidgetClickEventArgs();
                        NotifyPush(ref args);
                    }
                    return true;
                }
                else if (input.GetPressed("right"))
                {
                    if (Value == false)
                    {
                        Value = true;
                        GUIWidgetClickEventArgs args = new GUIWidgetClickEventArgs();
                        NotifyPush(ref args);
                    }
                    return true;
                }
            }
            return base.Input(input);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
            Text = Value ? TextValue1 : TextValue2;
        }

        public override void Copy(Protein.GameObject dest)
        {
            base.Copy(dest);
            var destb = dest as GUIToggleWidget;
            if (destb != null)
            {
                // Unlike the int widget, the current Value is copied as well.
                destb.TextValue1 = TextValue1;
                destb.TextValue2 = TextValue2;
                destb.Value = Value;
            }
        }

    }
}
