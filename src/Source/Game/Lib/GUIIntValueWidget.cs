/*
 * Shows an integer that the left and right inputs step between MinValue and MaxValue while the
 * widget has focus. The displayed text is either the localization key in TextValues at the value's
 * index, or the localized Text used as a format string with the value. Changing Value raises
 * OnValueChange and rebuilds the text. The text is also rebuilt on reset, whenever focusing
 * changes the state, and on every Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;
using System;
using System.Collections.Generic;

namespace Game
{

    [CreatorBrowsable]
    public class GUIIntValueWidget : GUITextWidget
    {
        /// <summary>
        /// _text is a localization key used as a format string; _value is the raw number, with no
        /// clamping of its own.
        /// </summary>
        HashString _text;
        int _value = 0;

        [ContentSerializer(Optional = true)]
        [Browsable(true)]
        [Editor(typeof(LocIdUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Protein.HashString Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    UpdateText();
                }
            }
        }
        [ContentSerializer(Optional = true)]
        public int MinValue { get; set; }
        [ContentSerializer(Optional = true)]
        public int MaxValue { get; set; }
        [ContentSerializer(Optional = true)]
        public int StepValue { get; set; }
        [ContentSerializer(Optional = true)]
        public int DefaultValue { get; set; }
        [ContentSerializer(Optional = true)]
        public List<Protein.HashString> TextValues { get; private set; }
        [Browsable(false)]
        [ContentSerializerIgnore]
        public int Value
        {
            get { return _value; }
            set
            {
                // Equal values are ignored, so listeners only hear real changes; they run before
                // the text is rebuilt.
                if (_value != value)
                {
                    _value = value;
                    if (OnValueChange != null)
                        OnValueChange(this);
                    UpdateText();
                }
            }
        }
        [Browsable(false)]
        public event GUIWidgetIntValueChangeDelegate OnValueChange;

        /// <summary>
        /// Defaults give a 0 to 100 range in steps of 1, starting at 100.
        /// </summary>
        public GUIIntValueWidget()
        {
            MinValue = 0;
            MaxValue = 100;
            StepValue = 1;
            DefaultValue = 100;
            TextValues = new List<HashString>();
        }
        public override void Reset()
        {
            base.Reset();
            // If Value already equals DefaultValue the setter does nothing, so the text is rebuilt
            // explicitly.
            Value = DefaultValue;
            UpdateText();
        }
        public override void Focus(bool value, bool silent)
        {
            WidgetState current = GetState();
            base.Focus(value, silent);
            if (current != GetState()) // State Changed
            {
                UpdateText();
            }
        }
        public override bool Input(Protein.InputScheme input)
        {
            if (GetState() == WidgetState.Focus)
            {
                if (input.GetClicked("left") == true)
                {
                    int oldvalue = Value;
                    // Clamped to the limits: from 3 with step 5 and minimum 0 this gives max(-2,
                    // 0) = 0. At a limit the value stays, no sound plays, yet true still reports
                    // the input as handled.
                    Value = Math.Max(Value - StepValue, MinValue);
                    if (Value != oldvalue)
                        World.Sounds.Play(GetData().Sound);
                    return true;
                }
                else if (input.GetClicked("right") == true)
                {
                    int oldvalue = Value;
                    Value = Math.Min(Value + StepValue, MaxValue);
                    if (Value != oldvalue)
                        World.Sounds.Play(GetData().Sound);
                    return true;
                }
            }
            return base.Input(input);
        }

        protected virtual void UpdateText()
        {
            // With TextValues a, b, c, value 1 shows b, while value 3 is outside the list and
            // shows the formatted text instead; each branch clears the other text source so only
            // one is shown.
            if (TextValues.Count > 0 && _value < TextValues.Count)
            {
                ComposedText = string.Empty;
                base.Text = TextValues[_value];
            }
            else
            {
                base.Text = Protein.HashString.Empty;
                ComposedText = string.Format(Protein.Singleton<Protein.LOC>.Instance[_text], Value);
            }
        }
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
            UpdateText();
        }
        public override void Copy(Protein.GameObject dest)
        {
            base.Copy(dest);
            var destb = dest as GUIIntValueWidget;
            if (destb != null)
            {
                destb.Text = Text;
                destb.MinValue = MinValue;
                destb.MaxValue = MaxValue;
                destb.StepValue = StepValue;
                destb.DefaultValue = DefaultValue;
                // TextValues has a private setter, so the list is refilled in place rather than
                // replaced; Value itself is not copied.
                destb.TextValues.Clear();
                destb.TextValues.AddRange(TextValues);
            }
        }
    }
}
