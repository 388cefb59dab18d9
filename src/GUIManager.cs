/*
 * Manages a stack of GUI groups placed in the map. Reset collects the groups on the manager's
 * layer and binds them to this manager. PushGroup hides the current group, shows a new one and
 * records its id in a history list, while PopUntilGroup and PopGroup unwind that history to an
 * earlier entry. Update polls a player-one gamepad scheme, forwards it to the active group once
 * that group is visible enough and no savegame operation is running, and keeps the two key-help
 * widgets enabled in step with the active group. Group and widget lookups search by UID through
 * one shared validator, and the Connect methods attach callers' handlers to events of the groups
 * or widgets they find.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Protein;
using Protein.ComponentModel;
using Protein.Graphics;


namespace Game
{
    [CreatorBrowsable]
    public class GUIManager : InvisibleGameObject
    {
        // ------------------------------------------------------------------------
        // Members
        // ------------------------------------------------------------------------

		List<MapLayerEntry<GameObject>> _groups;
		/// <summary>
		/// Passed to the layer search in FindGroups to pick out the entries that are then cast to
		/// GUIGroup.
		/// </summary>
		GUIGroupMatchValidator _groupMatchValidator;
		/// <summary>
		/// Shared by every GetGroup and GetWidget call: its UID is overwritten before each search
		/// and LastMatch is read right after, so one lookup's result must be taken before the next
		/// lookup starts.
		/// </summary>
		GameObjectUIDMatchValidator _uidMatchValidator;
		/// <summary>
		/// Group ids in push order. The last entry is the most recent group pushed with
		/// addToHistory, and PopGroup returns to the second-last entry.
		/// </summary>
		List<HashString> _groupHistory;
        /// <summary>
        /// Filled once in InitInput, advanced each frame in Update and then handed to the active
        /// group.
        /// </summary>
        InputScheme _input;

        /// <summary>
        /// Both key-help widgets are looked up by id in Reset. They are null if the map has none,
        /// and Update then leaves them alone.
        /// </summary>
        GUIWidget _keyhelpBack;
        GUIWidget _keyhelpOk;

        /// <summary>
        /// An empty group that acts as a placeholder to ease authoring so that
        /// some GUIControl values can always be selected.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore]
        public GUIGroup EmptyGroup;


		// ------------------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------------------

        public SpriteFont2 Font { get; private set; }
		
		/// <summary>
		/// Time needed for the GUI Group UI transition.
		/// </summary>
		[ContentSerializer(Optional=true)]
		public float ShowPeriod { get; set; }

        /// <summary>
        /// The sound to play on transition.
        /// </summary>
		[ContentSerializer(Optional=true)]
        public HashString ShowSound { get; set; }

		/// <summary>
		/// Time needed for the GUI Group UI transition.
		/// </summary>
		[ContentSerializer(Optional=true)]
		public float HidePeriod { get; set; }

		/// <summary>
		/// The sound to play on transition.
		/// </summary>
		[ContentSerializer(Optional=true)]
		public HashString HideSound { get; set; }

        /// <summary>
        /// The music that should be playing in that menu.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Music { get; set; }



        /// <summary>
        /// The currently active and visible group.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore]
        public GUIGroup ActiveGroup { get; private set; }

        /// <summary>
        /// Gets a list with all known styles.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public List<GUIStyleData> Styles { get; private set; }

        // ------------------------------------------------------------------------
        // Methods
        // ------------------------------------------------------------------------

        public GUIManager()
        {
            EditorCaption = "GUIManager";

            Priority = GameObjectPriority.Low;
            
            Styles = new List<GUIStyleData>();
            _input = new InputScheme();
			_groups = new List<MapLayerEntry<GameObject>>();
			_groupHistory = new List<HashString>();
			_groupMatchValidator = new GUIGroupMatchValidator();
			_uidMatchValidator = new GameObjectUIDMatchValidator();

            // Bound to this manager here because FindGroups only binds the groups it finds in the
            // map layer.
            EmptyGroup = new GUIGroup();
            EmptyGroup.Manager = this;

			// Defaults that serialized content may override, since both properties are optional.
			// They are the durations passed to GUIGroup.Show on push and pop.
			ShowPeriod = 300;
			HidePeriod = 180;
        }

        // ------------------------------------------------------------------------
        // Methods : Handler
        // ------------------------------------------------------------------------

        public override void Initialize()
        {
            base.Initialize();

            // The font is loaded from the content manager on every Initialize.
            Font = Content.Load<SpriteFont2>(GameContentManager.CombineFontPath("font"));

            // If a custom music track is set, start playing it.
            if (string.IsNullOrEmpty(Music) == false)
            {
                // The track is loaded only when Music is non-empty; otherwise no music call is
                // made here.
                Singleton<MusicPlayer>.Instance.Load(Music, Content);
            }

            InitInput();
        }
		
		void InitInput()
		{
			// Applied only to the stick and d-pad direction bindings. The triggers and face
			// buttons use their constructors' defaults.
			bool ignoreDeadzone = true;
			
			// The left stick and the d-pad feed the same logical names (left, up, right, down), so
			// a group that reads "left" reacts to either input.
			_input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "left", Buttons.LeftThumbstickLeft, ignoreDeadzone));
			_input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "up", Buttons.LeftThumbstickUp, ignoreDeadzone));
			_input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "right", Buttons.LeftThumbstickRight, ignoreDeadzone));
			_input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "down", Buttons.LeftThumbstickDown, ignoreDeadzone));
			// Both triggers are bound through the thumb-stick binding type, under the names "lt"
			// and "rt".
			_input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "lt", Buttons.LeftTrigger));
			_input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "rt", Buttons.RightTrigger));

		    _input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "left", Buttons.DPadLeft, ignoreDeadzone));
		    _input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "up", Buttons.DPadUp, ignoreDeadzone));
			_input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "right", Buttons.DPadRight, ignoreDeadzone));
		    _input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "down", Buttons.DPadDown, ignoreDeadzone));
		    _input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "a", Buttons.A));
			_input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "b", Buttons.B));
			_input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "x", Buttons.X));
			_input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "y", Buttons.Y));
			_input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "back", Buttons.Back));
			_input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "start", Buttons.Start));
		}

        public override void Reset()
        {
            base.Reset();

			// The active group is hidden with zero duration, so nothing is left mid-transition
			// after a reset.
			if(ActiveGroup != null)
			{
				ActiveGroup.Show(false, false, 0);
	            ActiveGroup = null;
			}

			// Every group in the history is hidden as well, because groups below the active one
			// may still be shown. Ids that no longer resolve are skipped.
			for(int i = 0; i < _groupHistory.Count; i++)
			{
				GUIGroup g = GetGroup(_groupHistory[i]);
				if(g != null)
				{
					g.Show(false, false, 0);
				}
			}
			
			_groupHistory.Clear();
			
			// FindGroups appends to its list, so the list is cleared first. Rebuilding it picks up
			// groups added to or removed from the map since the last Reset.
			_groups.Clear();
			FindGroups(_groups);

            // key help assets
            _keyhelpBack = GetWidget("keyhelp.back");
            _keyhelpOk = GetWidget("keyhelp.ok");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            _input.Update(gameTime);
			// Input is withheld while the active group is at or below a quarter visibility, and
			// while the savegame is busy. For example, a group at visibility 0.2 just after a push
			// ignores presses until it passes 0.25.
			if(ActiveGroup != null && ActiveGroup.Visibility > 1f/4 && Singleton<Savegame>.Instance.IsBusy == false)
			{
            	ActiveGroup.Input(_input);
			}

            // fade logic of key help images
            
            if(ActiveGroup != null && _keyhelpBack != null)
            {
                // Enabled is written only when it differs from the group's setting, so an
                // unchanged value is not reassigned every frame.
                if(_keyhelpBack.Enabled != ActiveGroup.SupportBackButton)
                {
                     _keyhelpBack.Enabled = ActiveGroup.SupportBackButton;
                }
            }
            
            
            if(ActiveGroup != null && _keyhelpOk != null)
            {
                if(_keyhelpOk.Enabled != ActiveGroup.ShowOkButton)
                {
                     _keyhelpOk.Enabled = ActiveGroup.ShowOkButton;
                }
            }
        }
		
		/// <summary>
		/// Appends to dest without clearing it, so callers pass an empty list to get an exact copy.
		/// </summary>
		public void GetHistory(List<HashString> dest)
		{
			dest.AddRange(_groupHistory);
		}
		
		/// <summary>
		/// Copies all ids except the last back into the history, then pushes the last id normally
		/// so that group is shown and re-added. For example, source [main, options, audio] leaves
		/// [main, options], and PushGroup(audio) restores [main, options, audio]. Clearing
		/// ActiveGroup first means the push hides no previous active group. If the last id does not
		/// resolve, the push fails and the history stays one entry shorter.
		/// </summary>
		public void SetHistory(List<HashString> source)
		{
			this.ActiveGroup = null;
			_groupHistory.Clear();
			_groupHistory.AddRange(source);
			
			if(_groupHistory.Count > 0)
			{
				_groupHistory.RemoveAt(_groupHistory.Count - 1);
			
				PushGroup(source[source.Count - 1]);
			}
		}
		
        /// <summary>
        /// Pushes with no focus widget, with a history entry and with the normal ShowPeriod
        /// transition.
        /// </summary>
        public bool PushGroup(HashString groupName)
		{
			return PushGroup(groupName, HashString.Empty, true);
		}
		
		public bool PushGroup(HashString groupName, HashString focusWidget, bool addToHistory)
		{
			return PushGroup(groupName, focusWidget, addToHistory, false);
		}

        /// <summary>
        /// Returns false and changes nothing, history included, when groupName does not resolve to
        /// a group.
        /// </summary>
        public bool PushGroup(HashString groupName, HashString focusWidget, bool addToHistory, bool showImmediately)
        {
            GUIGroup g = GetGroup(groupName);
            if (g != null)
            {
                if(this.ActiveGroup != null)
				{
					this.ActiveGroup.Show(false, false, this.HidePeriod);
				}
				
				// The history top is also hidden when it is not the active group, for example
				// after SetHistory cleared ActiveGroup or after a failed PopUntilGroup left it
				// null.
				if(_groupHistory.Count > 0)
				{
                	HashString hs = _groupHistory[_groupHistory.Count - 1];
                	GUIGroup h = GetGroup(hs);
                	if(h != null && this.ActiveGroup != h)
                	{
						h.Show(false, false, this.HidePeriod);
                	}
				}
				
				// With addToHistory false, the group is shown but not recorded, so a later
				// PopGroup works from the earlier history and skips it.
				if(addToHistory)
				{
					_groupHistory.Add(groupName);
				}
				
                // A group sound of "-" means silence, and an empty group sound falls back to the
                // manager's ShowSound. A group's own sound is also replaced by ShowSound when
                // moving from a group without BackUntilGroup into one that has one.
                HashString sound = g.ShowSound;
                if (sound != "-")
                {
                    if (HashString.IsNullOrEmpty(sound))
                    {
                        sound = ShowSound;
                    }
                    else if(this.ActiveGroup != null && HashString.IsNullOrEmpty(this.ActiveGroup.BackUntilGroup) && HashString.IsNullOrEmpty(g.BackUntilGroup) == false)
                    {
                        sound = ShowSound;
                    }

                    World.Sounds.Play(sound);
                }

                // neue unterlagerte gruppe aufwecken
                g.Show(true, true, showImmediately ? 0 : this.ShowPeriod);
                // Focus is changed only when a widget id is given.
                if (HashString.IsNullOrEmpty(focusWidget) == false)
                {
                    g.TryChangeFocus(focusWidget, true, true);
                }
				
                // ActiveGroup is assigned last, after the code above has used its old value to
                // hide the previous group.
                ActiveGroup = g;
				
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Hides the active group and shows the newest history entry equal to groupId, dropping
        /// every entry after it. Returns false with no change when groupId is empty or when the
        /// only history entry is already active.
        /// </summary>
        public bool PopUntilGroup(HashString groupId)
        {
            // && binds tighter than ||, so the test reads as: empty id, or (a single entry that is
            // the active group).
            if (HashString.IsNullOrEmpty(groupId) || _groupHistory.Count == 1 && ActiveGroup == GetGroup(_groupHistory[0]))
            {
                return false;
            }

            // search target index
            int targetIndex = -1;
            // The search runs from the newest entry, so the latest occurrence wins when an id
            // appears more than once.
            for(int index = _groupHistory.Count - 1; index >= 0; index--)
            {
                if(_groupHistory[index] == groupId)
                {
                    targetIndex = index;
                    break;
                }
            }

            // The active group is hidden even when groupId is not in the history. In that case
            // targetIndex stays -1, the history is unchanged, ActiveGroup is left null and the
            // method returns false.
            if(this.ActiveGroup != null)
            {
                
                // obergruppe verstecken
                HashString sound = ActiveGroup.HideSound;
                // Uses the same "-" and empty-fallback rule as the show sound in PushGroup,
                // without the BackUntilGroup case.
                if(sound != "-")
                {
                    if (HashString.IsNullOrEmpty(sound)) sound = HideSound;
                    World.Sounds.Play(sound);
                }

                this.ActiveGroup.Show(false, false, this.HidePeriod);
                this.ActiveGroup = null;
            }

            if (targetIndex != -1)
            {
                // Example: history [a, b, c, d] with groupId b gives targetIndex 1, and entries
                // are removed from the end until [a, b] remains.
                while (_groupHistory.Count > targetIndex + 1)
                {
                    _groupHistory.RemoveAt(_groupHistory.Count - 1);
                }

                GUIGroup g = GetGroup(_groupHistory[targetIndex]);
                if (g != null)
                {
                    g.Show(true, false, this.ShowPeriod);
                    this.ActiveGroup = g;
                    return true;
                }
            }
            return false;
        }

        public bool PopGroup()
		{
			// Needs at least two entries and pops to the second-last id, so [a, b, c] goes back to
			// b.
			return (_groupHistory.Count > 1) && PopUntilGroup(_groupHistory[_groupHistory.Count - 2]);
        }

        /// <summary>
        /// Linear search by UID. Returns GUIStyleData.Empty, not null, when no style matches.
        /// </summary>
        public GUIStyleData GetStyle(HashString id)
        {
            for (int i = 0, count = Styles.Count; i < count; i++)
            {
                if (Styles[i].UID == id)
                {
                    return Styles[i];
                }
            }

            return GUIStyleData.Empty;
        }

        /// <summary>
        /// Searches the whole action layer with an infinite rectangle. Returns null when nothing
        /// matches or when the match is not a GUIGroup.
        /// </summary>
        public GUIGroup GetGroup(HashString id)
        {
            _uidMatchValidator.UID = id;
            World.Map.Action.GetItems(null, _uidMatchValidator, RectangleF.Infinity);

            // try Panel
            GUIGroup match = _uidMatchValidator.LastMatch as GUIGroup;

            return match;
        }

        public GUIWidget GetWidget(HashString id)
        {
            return GetWidget<GUIWidget>(id);
        }

        /// <summary>
        /// Uses the same search as GetGroup and returns null when the matched object is not a T.
        /// </summary>
        public T GetWidget<T>(HashString id) where T : GUIWidget
        {
            _uidMatchValidator.UID = id;
            World.Map.Action.GetItems(null, _uidMatchValidator, RectangleF.Infinity);

            // try button
            T match = _uidMatchValidator.LastMatch as T;

            return match;
        }

        // ------------------------------------------------------------------------
        // Methods: Connect
        // ------------------------------------------------------------------------

        public void Connect(HashString widgetId, GUIWidgetClickDelegate clickMethod, GUIWidgetFocusDelegate focusMethod, GUIWidgetUnfocusDelegate unfocusMethod)
        {
            // Each non-null handler is connected separately, and each connection does its own
            // layer search for the widget.
            if (clickMethod != null)
            {
                ConnectPush(widgetId, clickMethod);
            }
            if (focusMethod != null)
            {
                ConnectFocus(widgetId, focusMethod);
            }
            if (unfocusMethod != null)
            {
                ConnectUnfocus(widgetId, unfocusMethod);
            }
        }

        public void ConnectPush(HashString widgetId, GUIWidgetClickDelegate method)
        {
            // Unknown widget ids are ignored without notice. Handlers are added with +=, so
            // connecting the same method twice makes it fire twice.
            GUIWidget w = GetWidget(widgetId);
            if (w != null)
            {
                w.OnPush += method;
            }
        }
        public void ConnectFocus(HashString widgetId, GUIWidgetFocusDelegate method)
        {
            GUIWidget w = GetWidget(widgetId);
            if (w != null)
            {
                w.OnFocus += method;
            }
        }
        public void ConnectUnfocus(HashString widgetId, GUIWidgetUnfocusDelegate method)
        {
            GUIWidget w = GetWidget(widgetId);
            if (w != null)
            {
                w.OnUnfocus += method;
            }
        }

        public void ConnectShow(HashString groupId, GUIShowGroupDelegate method)
        {
            GUIGroup g = GetGroup(groupId);
            if (g != null)
            {
                g.OnShow += method;
            }
        }

        public void ConnectUpdate(HashString groupId, GUIUpdateGroupDelegate method)
        {
            GUIGroup g = GetGroup(groupId);
            if (g != null)
            {
                g.OnUpdate += method;
            }
        }

        /// <summary>
        /// Does a single lookup and attaches whichever of the show, show-complete and update
        /// handlers are non-null. A missing group ignores all of them.
        /// </summary>
        public void Connect(HashString groupId, GUIShowGroupDelegate showMethod, GUIShowCompleteGroupDelegate showCompleteMethod = null, GUIUpdateGroupDelegate updateMethod = null)
        {
            GUIGroup g = GetGroup(groupId);
            if (g != null)
            {
                if (showMethod != null)
                {
                    g.OnShow += showMethod;
                }
                if (showCompleteMethod != null)
                {
                    g.OnShowComplete += showCompleteMethod;
                }
                if (updateMethod != null)
                {
                    g.OnUpdate += updateMethod;
                }
            }
        }

        // ------------------------------------------------------------------------

        public void FindGroups(List<MapLayerEntry<GameObject>> dest)
        {
            // Searches this manager's own layer, unlike GetGroup, which searches the action layer.
            MapLayer layer = World.Map[LayerId];
            layer.GetItems(dest, _groupMatchValidator, RectangleF.Infinity);

            // Covers every entry in dest, including any that were already there before the call.
            for (int i = 0, count = dest.Count; i < count; i++)
            {
                GUIGroup gg = dest[i].Owner as GUIGroup;
                gg.Manager = this;
            }
        }

        public override void Editor_Drag(Vector2 position)
        {
            // Drags in the editor are ignored by passing the zero position on to the base.
            position = Vector2.Zero;
            base.Editor_Drag(position);
        }

        public override bool Editor_IsResizable()
        {
            return false;
        }
    }
}
