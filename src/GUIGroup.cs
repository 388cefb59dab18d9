/*
 * Runs one GUI screen: collecting the widgets inside its hit box, fading them in or out, moving
 * them into view and routing input to one focused widget. Initialize must run before Reset,
 * because it creates the widget list and records Origin. Reset gathers the widgets through
 * GetEnclosed and links each one back to this group. Show starts a fade, moves the group and its
 * widgets to the world origin, picks a focus and shows or hides every widget. Update advances the
 * fade, fires the completion event once, and returns everything to Origin after a fade-out. Input
 * moves focus along the widgets' focus graph, handles the back button and tries shortcut widgets.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Protein;

namespace Game
{
    /// <summary>
    /// Describes a collection of GUI components
    /// </summary>
    [Protein.ComponentModel.CreatorBrowsable]
    public class GUIGroup : InvisibleGameObject
    {
        #region Fields

        /// <summary>
        /// Only Reset fills this list, through GetEnclosed, which drops every entry whose owner is
        /// not a GUIWidget, so the casts elsewhere in this class find a widget for each entry.
        /// </summary>
        private List<MapLayerEntry<GameObject>> _widgets; // as long as inactive, this stores all widgets in this group
        /// <summary>
        /// Changed only by FocusWidget. Show keeps an existing focus across show calls unless
        /// focusDefault is set.
        /// </summary>
        private GUIWidget _focusedWidget;
        /// <summary>
        /// Length of the current fade in game milliseconds. Zero or less means the change happens
        /// at once.
        /// </summary>
        private float _blendPeriod;
        /// <summary>
        /// Milliseconds elapsed in the current fade. Update clamps it to _blendPeriod, so
        /// Visibility lands exactly on 0 or 1 when the fade ends.
        /// </summary>
        private float _currentBlendPeriod;
        /// <summary>
        /// Only ever set to 0 or 1 in this class: 0 by Reset and hide, 1 by show and the editor
        /// update.
        /// </summary>
        private float _targetVisibility; // what it should be. between 0 and 1. required for blending
        /// <summary>
        /// Lets OnShowComplete fire only once per Show call. Show clears it and
        /// UpdateShowCompleteEvent sets it.
        /// </summary>
        private bool _onShowCompleteFired;

        private GUIShowGroupDelegate _onShow;
        private GUIShowCompleteGroupDelegate _onShowComplete;
        private GUIUpdateGroupDelegate _onUpdate;

        /// <summary>
        /// A back action needs a press followed by a release while this group receives input. Show
        /// clears it, so a press made on the previous screen cannot pop this one.
        /// </summary>
        private BackButtonState _backButtonState;

        private enum BackButtonState
        {
            None,
            Pressed,
            Released
        }

        #endregion
        #region Properties

        [Protein.ComponentModel.Description("Sound name to play when the screen gets visible. Leave blank to use the ShowSound as specified in the GUIManager or use - to play no sound at all")]
        [ContentSerializer(Optional = true)]
        public HashString ShowSound { get; set; }

        [Protein.ComponentModel.Description("Sound name to play when the screen gets hidden. Leave blank to use the HideSound as specified in the GUIManager or use - to play no sound at all")]
        [ContentSerializer(Optional = true)]
        public HashString HideSound { get; set; }

        [ContentSerializer(Optional = true)]
        public HashString DefaultFocus { get; set; }

        [ContentSerializer(Optional = true)]
        public bool SupportBackButton { get; set; }

        [ContentSerializer(Optional = true)]
        public bool ShowOkButton { get; set; }

        [ContentSerializer(Optional = true)]
        public HashString BackUntilGroup { get; set; }

        [Protein.ComponentModel.Browsable(false)]
        [ContentSerializerIgnore]
        public GUIManager Manager { get; set; }

        /// <summary>
        /// The depth, size and position of this group. All future changes to those properties will break the widgets'
        /// relation to their parent group, so don't touch them. Take advide of Origin instead.
        /// </summary>
        [ContentSerializerIgnore]
        [Protein.ComponentModel.Browsable(false)]
        public Microsoft.Xna.Framework.Vector2 Origin { get; private set; }

        [Protein.ComponentModel.Browsable(false)]
        [ContentSerializerIgnore]
        public float VisibleMilliseconds { get; private set; }

        [Protein.ComponentModel.Browsable(false)]
        [ContentSerializerIgnore]
        public float Visibility
        {
            // Maps fade progress onto a curve. Example: blend 400 ms with 200 ms elapsed gives 0.5
            // whether showing or hiding, and 0.5^1.5 is about 0.354. The editor and the manager's
            // empty group always report full visibility.
            get
            {
                if (World != null && World.Edit)
                    return 1;
                if (Manager.EmptyGroup == this) // as long as the empty group is displayed, everything below it shoud be visible too
                    return 1f;
                float v = 1;
                if (_targetVisibility <= 0)
                {
                    // A zero or negative period skips the division and jumps straight to the end
                    // value: 0 when hiding, 1 below when showing.
                    v = _blendPeriod <= 0 ? 0 : 1 - _currentBlendPeriod / _blendPeriod;
                }
                else
                {
                    v = _blendPeriod <= 0 ? 1 : _currentBlendPeriod / _blendPeriod;
                }
                // The power of 1.5 keeps 0 and 1 fixed, so the exact comparisons with 0 and 1 in
                // Update still hold at the end of a fade.
                v = (float)Math.Pow(v, 1.5f);
                return v;
                }
        }

        [Protein.ComponentModel.Browsable(false)]
        [ContentSerializerIgnore]
        public bool IsShowing
        {
            // Visibility stays within 0..1 while elapsed time is at most the period, so with a
            // target of 1 the second test holds as well. The property is true from the start of a
            // fade-in and false once hiding begins.
            get { return _targetVisibility > 0 && _targetVisibility >= Visibility; }
        }

        /// <summary>
        /// fires whenever this group gets visible or non-visible by show/close from some widget. Does NOT fire when
        /// done by a higher-level group, so don't depend on fadeing to work
        /// </summary>
        [Protein.ComponentModel.Browsable(false)]
        public event GUIShowGroupDelegate OnShow
        {
            // Lock-free subscribe: combine with the value just read and swap it in only if the
            // field still holds that value, retrying otherwise so concurrent adds or removes are
            // not lost. The remove accessor and the other two events follow the same pattern.
            add { var initialValue = _onShow; var newValue = default(GUIShowGroupDelegate); var comparand = default(GUIShowGroupDelegate); do { comparand = initialValue; newValue = (GUIShowGroupDelegate)System.Delegate.Combine(comparand, value); initialValue = System.Threading.Interlocked.CompareExchange(ref _onShow, newValue, comparand); } while (initialValue != comparand); }
            remove { var initialValue = _onShow; var newValue = default(GUIShowGroupDelegate); var comparand = default(GUIShowGroupDelegate); do { comparand = initialValue; newValue = (GUIShowGroupDelegate)System.Delegate.Remove(comparand, value); initialValue = System.Threading.Interlocked.CompareExchange(ref _onShow, newValue, comparand); } while (initialValue != comparand); }
        }

        /// <summary>
        /// fires when this screen has just finished showing or hiding
        /// </summary>
        [Protein.ComponentModel.Browsable(false)]
        public event GUIShowCompleteGroupDelegate OnShowComplete
        {
            // Raised by UpdateShowCompleteEvent with true when Visibility reaches 1 and false when
            // it reaches 0.
            add { var initialValue = _onShowComplete; var newValue = default(GUIShowCompleteGroupDelegate); var comparand = default(GUIShowCompleteGroupDelegate); do { comparand = initialValue; newValue = (GUIShowCompleteGroupDelegate)System.Delegate.Combine(comparand, value); initialValue = System.Threading.Interlocked.CompareExchange(ref _onShowComplete, newValue, comparand); } while (initialValue != comparand); }
            remove { var initialValue = _onShowComplete; var newValue = default(GUIShowCompleteGroupDelegate); var comparand = default(GUIShowCompleteGroupDelegate); do { comparand = initialValue; newValue = (GUIShowCompleteGroupDelegate)System.Delegate.Remove(comparand, value); initialValue = System.Threading.Interlocked.CompareExchange(ref _onShowComplete, newValue, comparand); } while (initialValue != comparand); }
        }

        /// <summary>
        /// called whenever the groups properties (visibility, etc.) was updated
        /// </summary>
        [Protein.ComponentModel.Browsable(false)]
        public event GUIUpdateGroupDelegate OnUpdate
        {
            // Raised from Update on every frame in which Visibility is exactly 1.
            add { var initialValue = _onUpdate; var newValue = default(GUIUpdateGroupDelegate); var comparand = default(GUIUpdateGroupDelegate); do { comparand = initialValue; newValue = (GUIUpdateGroupDelegate)System.Delegate.Combine(comparand, value); initialValue = System.Threading.Interlocked.CompareExchange(ref _onUpdate, newValue, comparand); } while (initialValue != comparand); }
            remove { var initialValue = _onUpdate; var newValue = default(GUIUpdateGroupDelegate); var comparand = default(GUIUpdateGroupDelegate); do { comparand = initialValue; newValue = (GUIUpdateGroupDelegate)System.Delegate.Remove(comparand, value); initialValue = System.Threading.Interlocked.CompareExchange(ref _onUpdate, newValue, comparand); } while (initialValue != comparand); }
        }

        #endregion
        #region Methods

        /// <summary>
        /// The hit box is centred on Position and covers 95% of the screen width and 90% of its
        /// height. Example: 1280x720 gives a box from (-608,-324) sized 1216x648. This box decides
        /// which widgets Reset collects.
        /// </summary>
        public GUIGroup()
        {
            Priority = GameObjectPriority.GUI;

            HitBox = new RectangleF(-Painter.ScreenWidth * 0.5f * 0.95f, -Painter.ScreenHeight * 0.5f * 0.9f, Painter.ScreenWidth * 0.95f, Painter.ScreenHeight * 0.9f);
            ActivationBounds = HitBox;

            SupportBackButton = true;
            ShowOkButton = true;
        }

        /// <summary>
        /// Origin is the placed position that Relocate measures widget offsets against. Manager is
        /// looked up by UID and becomes null if no GUIManager has that UID, in which case Input
        /// returns immediately.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _widgets = new List<MapLayerEntry<GameObject>>();
            Origin = Position;
            Manager = World.FindByUID("guimanager") as GUIManager;
        }

        /// <summary>
        /// Returns to a hidden state with no fade pending. Position is restored before GetEnclosed
        /// runs, because GetEnclosed searches around the current Position.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            _currentBlendPeriod = 0;
            _targetVisibility = 0;
            _blendPeriod = 0;
            Position = Origin;

            _widgets.Clear();
            GetEnclosed(_widgets); // make a list on the widgets, because a group relies on the propagation of linked widgets

            foreach (MapLayerEntry<GameObject> entry in _widgets) // MONO: foreach
            {
                // Each widget gets this group as its Group.
                GUIWidget w = entry.Owner as GUIWidget;
                w.Group = this;
            }
        }

        public override void Activate()
        {
            base.Activate();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Advances the fade by this frame's game milliseconds without passing the period, so
            // Visibility cannot go beyond its end value.
            _currentBlendPeriod = Math.Min(_currentBlendPeriod + gameTime.ElapsedGameMilliseconds(), _blendPeriod);

            // Only reached once a fade-out has fully completed (or before the first show). The
            // group and its widgets are put back at their editor positions, away from the world
            // origin where Show placed them.
            if (Visibility <= 0 && _targetVisibility <= 0) // goodbye cruel world. either the layer or this group (or an upper group) has been removed
            {
                Relocate(Origin);
            }

            // Runs after the clamp so the frame on which the fade ends sees the final 0 or 1.
            UpdateShowCompleteEvent(gameTime);

            // VisibleMilliseconds counts only fully visible time since the last Show.
            if (Visibility == 1) // group is fully visible
            {
                if (_onUpdate != null) _onUpdate(this, gameTime);
                VisibleMilliseconds += gameTime.ElapsedGameMilliseconds();
            }
        }

        /// <summary>
        /// Fires OnShowComplete once, when Visibility first equals the 0 or 1 target after Show. It
        /// passes true for shown and false for hidden.
        /// </summary>
        private void UpdateShowCompleteEvent(GameTime gameTime)
        {
            if (!_onShowCompleteFired && Visibility == _targetVisibility)// just finished the blend
            {
                if (Visibility == 0) // invisible
                {
                    if (!_onShowCompleteFired)
                    {
                        if (_onShowComplete != null) _onShowComplete(this, false);
                        _onShowCompleteFired = true;
                    }
                }
                else if (Visibility == 1) // visible
                {
                    if (!_onShowCompleteFired)
                    {
                        if (_onShowComplete != null) _onShowComplete(this, true);
                        _onShowCompleteFired = true;
                    }
                }
            }   
        }
        
        /// <summary>
        /// Keeps each widget's offset from the group's Origin. Example: widget Origin (150,80),
        /// group Origin (100,50), target zero: the widget goes to (50,30). The offsets come from
        /// the Origin values rather than current positions, so repeated relocations do not drift.
        /// </summary>
        private void Relocate(Vector2 position)
        {
            for (int i = 0; i < _widgets.Count; i++) // MONO: for
            {
                var entry = _widgets[i];
                GUIWidget w = entry.Owner as GUIWidget;
                
                Vector2 d = w.Origin - Origin;
                Vector2 newPos = position + d;
                w.Position = newPos;
            }
            Position = position;
        }

        /// <summary>
        /// A request for the state the group already fully has uses period 0, so it completes at
        /// once instead of replaying the fade.
        /// </summary>
        public void Show(bool show, bool focusDefault, float period)
        {
            if (!show && Visibility <= 0) // already closed
                period = 0;
            else if (show && Visibility >= 1) // already shown
                period = 0;
            _blendPeriod = period;
            // A real fade always starts from zero elapsed time, meaning it runs the full curve
            // from the opposite end value.
            _currentBlendPeriod = period <= 0 ? _blendPeriod : 0;
            _targetVisibility = show ? 1 : 0;

            VisibleMilliseconds = 0;
            _onShowCompleteFired = false;
            _backButtonState = BackButtonState.None;

            if (show)
            {
                // Moves the group and, by their offsets, its widgets to the world origin.
                Relocate(Vector2.Zero);

                // Forcing the default focus also accepts the nearest enabled neighbour above or
                // below it.
                if (focusDefault)
                {
                    TryChangeFocus(DefaultFocus, true, true);
                }

                // Without a forced default, an existing focus is kept. Otherwise DefaultFocus is
                // tried, then the first collected widget.
                if (_focusedWidget == null && !TryChangeFocus(DefaultFocus, true))
                {
                    if (_widgets.Count > 0)
                    {
                        TryChangeFocus(_widgets[0].Owner.UID, true);
                    }
                }
            }

            for (int i = 0; i < _widgets.Count; i++) // MONO: for
            {
                var entry = _widgets[i];
                GUIWidget w = entry.Owner as GUIWidget;
                // Every collected widget is told to show or hide, whichever way the group is
                // going.
                w.Show(show);
            }

            // Raised for both show and hide, right after the widgets have been updated.
            if (_onShow != null) _onShow(this, show);
        }

        public void Input(InputScheme input)
        {
            if (Manager == null)
                return; // maybe we have been deactivated and unlinked, this still doesnt mean we should kill the app!

            bool focusChanged = false;
            if (_focusedWidget != null)
            {
                // Caps each walk at 16 steps, so a cyclic focus graph whose widgets are all
                // disabled cannot loop forever.
                int MaxLoop = 16;

                // Walks the chain in the pressed direction, skipping widgets TryChangeFocus
                // rejects (missing or disabled), until one takes focus. Only one direction is
                // handled per call.
                if (input.GetClicked("down"))
                {
                    GUIWidget w = Manager.GetWidget(_focusedWidget.FocusGraph.Down);

                    for (int i = 0; i < MaxLoop && !focusChanged && w != null; ++i)
                    {
                        focusChanged = TryChangeFocus(w.UID, false);
                        w = Manager.GetWidget(w.FocusGraph.Down);
                    }
                }
                else if (input.GetClicked("up"))
                {
                    GUIWidget w = Manager.GetWidget(_focusedWidget.FocusGraph.Up);
                    
                    for (int i = 0; i < MaxLoop && !focusChanged && w != null; ++i)
                    {
                        focusChanged = TryChangeFocus(w.UID, false);
                        w = Manager.GetWidget(w.FocusGraph.Up);
                    }
                }
                else if (input.GetClicked("left"))
                {
                    GUIWidget w = Manager.GetWidget(_focusedWidget.FocusGraph.Left);
                    for (int i = 0; i < MaxLoop && !focusChanged && w != null; ++i)
                    {
                        focusChanged = TryChangeFocus(w.UID, false);
                        w = Manager.GetWidget(w.FocusGraph.Left);
                    }
                }
                else if (input.GetClicked("right"))
                {
                    GUIWidget w = Manager.GetWidget(_focusedWidget.FocusGraph.Right);
                    for (int i = 0; i < MaxLoop && !focusChanged && w != null; ++i)
                    {
                        focusChanged = TryChangeFocus(w.UID, false);
                        w = Manager.GetWidget(w.FocusGraph.Right);
                    }
                }
                else
                {
                    // With no direction pressed, the focused widget handles the input, and its
                    // true result marks the input as consumed.
                    focusChanged = _focusedWidget.Input(input);
                }
            }

            bool performGroupPop = false;
            // The release is only checked against the state left by earlier calls, so a press and
            // release within one call do not both count.
            if (_backButtonState == BackButtonState.None && input.GetPressed("b")) _backButtonState = BackButtonState.Pressed;
            if (_backButtonState == BackButtonState.Pressed && input.GetReleased("b"))
            {
                _backButtonState = BackButtonState.None;
                performGroupPop = true;
            }

            // Back only acts when nothing consumed the input. If BackUntilGroup is set it pops
            // back to that group, otherwise it pops a single group.
            if (!focusChanged && SupportBackButton)
            {
                if (performGroupPop)
                {
                    if (!HashString.IsNullOrEmpty(BackUntilGroup))
                    {
                        focusChanged = Manager.PopUntilGroup(BackUntilGroup);
                    }
                    else
                    {
                        focusChanged = Manager.PopGroup();
                    }
                }
            }

            // shortcuts
            if (!focusChanged)
            {
                // Shortcuts: enabled widgets with no focus links get the input in list order, and
                // the first one that reports true stops the loop.
                for (int i = 0; i < _widgets.Count; i++) // MONO: for
                {
                    var entry = _widgets[i];
                    GUIWidget w = entry.Owner as GUIWidget;
                    if (w.Enabled)
                    {
                        if (!w.FocusGraph.HasLink)
                        {
                            focusChanged = w.Input(input);
                            if (focusChanged) break;
                        }
                    }
                }
            }
        }

        public bool TryChangeFocus(HashString targetUID, bool silent)
        {
            // Searches the whole world by UID, so the target need not belong to this group. A
            // missing or disabled target leaves the current focus unchanged and returns false.
            GUIWidget target = World.FindByUID(targetUID) as GUIWidget;
            if (target != null && target.Enabled)
            {
                FocusWidget(target, silent);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool TryChangeFocus(HashString targetUID, bool silent, bool automaticallyFocusNeigbour)
        {
            // When the target cannot take focus, walks its Up chain, then its Down chain, up to 16
            // widgets each, and focuses the first enabled one. Neighbours are found through the
            // manager, while the focus itself is set through the world lookup.
            if (TryChangeFocus(targetUID, silent))
            {
                return true;
            }
            else if (automaticallyFocusNeigbour)
            {
                GUIWidget w = Manager.GetWidget(targetUID);
                if (w != null)
                {
                    int MaxLoop = 16;

                    GUIWidget n = Manager.GetWidget(w.FocusGraph.Up);
                    for (int i = 0; i < MaxLoop && n != null; ++i)
                    {
                        if (TryChangeFocus(n.UID, silent))
                        {
                            return true;
                        }
                        n = Manager.GetWidget(n.FocusGraph.Up);
                    }

                    MaxLoop = 16;
                    n = Manager.GetWidget(w.FocusGraph.Down);
                    for (int i = 0; i < MaxLoop && n != null; ++i)
                    {
                        if (TryChangeFocus(n.UID, silent))
                        {
                            return true;
                        }
                        n = Manager.GetWidget(n.FocusGraph.Down);
                    }
                }
            }

            return false;
        }

        private void FocusWidget(GUIWidget widget, bool silent)
        {
            // The old widget loses focus first, so only the new one is left focused. Refocusing
            // the same widget unfocuses it and then focuses it again.
            if (_focusedWidget != null) _focusedWidget.Focus(false, silent);
            _focusedWidget = widget;
            _focusedWidget.Focus(true, silent);
        }

        /// <summary>
        /// the position must have the same spacial index as our position. otherwise, override this method carefully
        /// </summary>
        /// <param name="dest"></param>
        /// <returns></returns>
        public int GetEnclosed(List<MapLayerEntry<GameObject>> dest)
        {
            // Appends to dest and returns only the number of entries added. Entries already in the
            // list are never touched. A disabled layer adds nothing and returns 0.
            int oldCount = dest.Count;
            RectangleF tr = HitBox;
            // The hit box is relative to the group, so it is shifted to world space first.
            tr.Offset(Position);

            MapLayer ml = World.Map[LayerId];
            if (ml.Enabled)
            {
                // The layer's spatial query returns candidates, which are filtered back to front
                // down to oldCount, so each RemoveAt leaves the entries still to be checked in
                // place.
                ml.GetItems(dest, null, ml.GetTransformedBounds(tr));
                for (int i = dest.Count - 1; i >= oldCount; i--) // MONO: for
                {
                    GUIWidget w = dest[i].Owner as GUIWidget;
                    if (w == null)
                    {
                        dest.RemoveAt(i);
                    }
                    else
                    {
                        RectangleF x = RectangleF.Empty;
                        // Keeps only widgets whose world-space hit box actually overlaps the
                        // group's box.
                        if (!RectangleF.Intersection(ref x, tr, w.HitBox + w.Position))
                        {
                            dest.RemoveAt(i);
                        }
                    }
                }
            }

            return dest.Count - oldCount;
        }

        public override void Editor_Draw()
        {
            base.Editor_Draw();

            // Draws seven faint horizontal and seven vertical lines at each eighth of the editor
            // bounds, giving an 8x8 layout grid.
            for (int i = 1; i < 8; ++i)
            {
                Vector2 h = new Vector2(0, 0.125f * i);
                Vector2 v = new Vector2(0.125f * i, 0);

                Painter.DrawLine(PaintJobTransformMode.Manual, EditorBounds.TopLeft + EditorBounds.Size * h, EditorBounds.TopRight + EditorBounds.Size * h, Depth, new Color(1, 1, 1, 0.125f), PaintPass.Overlay);
                Painter.DrawLine(PaintJobTransformMode.Manual, EditorBounds.TopLeft + EditorBounds.Size * v, EditorBounds.BottomLeft + EditorBounds.Size * v, Depth, new Color(1, 1, 1, 0.125f), PaintPass.Overlay);
            }
        }

        public override void Editor_Drag(Vector2 position)
        {
            base.Editor_Drag(position);

            // Dragging moves Origin too, so Reset and Relocate use the new place as home.
            Origin = position;
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);

            EditorCaption = "GUIGroup\n";
            EditorCaption += ("UID: " + UID + "\n");
            EditorCaption += ("DefaultFocus: " + DefaultFocus);

            // Keeps the group fully visible and at target 1 while editing.
            _currentBlendPeriod = _blendPeriod;
            _targetVisibility = 1;
        }

        public override void Editor_Execute()
        {
            base.Editor_Execute();

            // Centres the editor camera on the group.
            World.Camera.SetPosition(Position);
        }

        /// <summary>
        /// The hit box comes from the screen size in the constructor, so resizing is disabled.
        /// </summary>
        public override bool Editor_IsResizable()
        {
            return false;
        }

        #endregion
    }
}
