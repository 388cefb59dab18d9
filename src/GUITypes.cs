/*
 * Event signatures for GUI groups and widgets, plus enums for style animation behaviours and
 * widget states.
 */
using Microsoft.Xna.Framework;

using Protein.ComponentModel;

namespace Game
{
    public delegate void GUIShowGroupDelegate(GUIGroup sender, bool show);

    public delegate void GUIShowCompleteGroupDelegate(GUIGroup sender, bool show);

    public delegate void GUIUpdateGroupDelegate(GUIGroup sender, GameTime gameTime);

    public delegate void GUIWidgetFocusDelegate(GUIWidget sender);

    public delegate void GUIWidgetUnfocusDelegate(GUIWidget sender);

    public delegate void GUIWidgetIntValueChangeDelegate(GUIIntValueWidget sender);

    public enum GUIStyleDataBehavior
    {
        Steady,
        Pulse,
        SubtlePulse,
        VerySubtlePulse,
        Sine,
        Cosine,
    }

    public enum WidgetState
    {
        Focus,
        Push,
        Enabled,
        Disabled,
        /// <summary>
        /// None and Max are hidden from the editor's property lists, so only the four real states
        /// can be picked there.
        /// </summary>
        [Browsable(false)]
        None,
        [Browsable(false)]
        Max,
    }
}
