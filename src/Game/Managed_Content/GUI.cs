/*
 * Widgets run a small state machine: each keeps a current and a previous WidgetState, and
 * GetData() blends the style data of the two by the milliseconds since the last change and by the
 * group's visibility. Focus, Input and ExecPush act on the widget and then pass the same call on
 * to up to five slave widgets, which are looked up through the manager by UID, while reentrancy
 * flags stop a slave chain from looping back. A push can push a named GUIGroup onto the manager or
 * pop the current one. GUITextWidget maps each state to a style UID and draws localized or
 * composed text into its hit box, scaled by the active style. GetData() reads Group.Visibility, so
 * it relies on Initialize having assigned Group first.
 */
namespace Game
{
	#region Imports
	using System.Diagnostics;
	using System.Drawing.Design;
	using System.Linq;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	using Protein;
	using Protein.ComponentModel;
	using Protein.Graphics;
	using Protein.CustomUITypeEditors;

	using Game.CustomUITypeEditors;

	using EditorCategory = Protein.ComponentModel.CategoryAttribute;
	#endregion

	#region GUIWidget class
	/// <summary>Base class for Widgets</summary>
	public abstract class GUIWidget : InvisibleGameObject
	{
		#region Fields

		/// <summary>
		/// Number of slave slots; GetSlave and SetSlave map index 0 to Slave and indices 1 to 4 to
		/// Slave2 through Slave5.
		/// </summary>
		const int SLAVECOUNT = 5;
		/// <summary>
		/// Milliseconds spent in the current state, advanced in Update; SetState restarts it and
		/// GetData() turns it into the blend factor.
		/// </summary>
		float _stateTime;
		/// <summary>
		/// Set while Focus forwards to its slaves, so a slave chain that leads back to this widget
		/// returns at once instead of recursing.
		/// </summary>
		bool _focusing;
		bool _enabled;

		/// <summary>
		/// _shortcutInputStateName is filled by the Shortcut setter and is empty when the shortcut
		/// is None.
		/// </summary>
		ShortcutKey _shortcut;
		HashString _shortcutInputStateName;

		#endregion

		#region Properties

		/// <summary>
		/// Derived from Group, so it stays null until a group is assigned.
		/// </summary>
		[Browsable(false)]
		[ContentSerializerIgnore]
		public GUIManager Manager { get { return Group == null ? null : Group.Manager; } }

		[ContentSerializerIgnore]
		[Browsable(false)]
		public GUIGroup Group { get; set; }

		[ContentSerializerIgnore]
		[Browsable(false)]
		public Vector2 Origin { get; set; }

		/// <summary>
		/// The setter acts only on a change, and it then forces Enabled or Disabled, which drops
		/// any Focus or Push state.
		/// </summary>
		[Browsable(false)]
		[ContentSerializerIgnore]
		public bool Enabled { get { return _enabled; } set { if (_enabled != value) { _enabled = value; SetState(value ? WidgetState.Enabled : WidgetState.Disabled); } } }
		#endregion

		#region Events

		[Browsable(false)]
		public event GUIWidgetClickDelegate OnPush;

		[Browsable(false)]
		public event GUIWidgetFocusDelegate OnFocus;

		[Browsable(false)]
		public event GUIWidgetUnfocusDelegate OnUnfocus;

		#endregion

		#region Constructor

		/// <summary>
		/// The pair that GetData() blends between; SetState moves the current state into _prevState
		/// before replacing it.
		/// </summary>
		WidgetState _state = WidgetState.Enabled;
		WidgetState _prevState = WidgetState.Enabled;

		public GUIWidget()
		{
			EditorCaption = string.Empty;
			// _enabled starts out false, so this assignment takes the setter's change branch and
			// calls SetState(Enabled) while Group is still null, which sets _stateTime to 0.
			Enabled = true;
			Blending = PaintBlendMode.Alphablend;
			// Going through the property also sets _shortcutInputStateName.
			Shortcut = ShortcutKey.None;
			Pass = PaintPass.Gameplay;
		}

		#endregion

		#region Inherited

		public override void Initialize()
		{
			base.Initialize();
			// The result of the cast is used directly, so an object of type GUIManager has to
			// exist under the UID "guimanager"; each widget starts out in that manager's
			// EmptyGroup.
			var guimanager = World.FindByUID("guimanager") as GUIManager;
			Group = guimanager.EmptyGroup;
		}

		/// <summary>
		/// Any index other than 1 to 4, including 0, resolves to Slave.
		/// </summary>
		HashString GetSlave(int n)
		{
			switch (n) {
				case 1: return Slave2;
				case 2: return Slave3;
				case 3: return Slave4;
				case 4: return Slave5;
				default: return Slave;
			}
		}

		/// <summary>
		/// Mirrors GetSlave: any index other than 1 to 4 writes to Slave.
		/// </summary>
		void SetSlave(int n, HashString value)
		{
			switch (n) {
				case 1: Slave2 = value; break;
				case 2: Slave3 = value; break;
				case 3: Slave4 = value; break;
				case 4: Slave5 = value; break;
				default: Slave = value; break;
			}
		}

		/// <summary>
		/// Prepare this object to be used again.
		/// This object must not be removed from the World
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			// Returns the widget to the position recorded by Snapshot or Editor_Drag, then clears
			// every slave slot that holds the widget's own UID, so it cannot be its own slave.
			Position = Origin;
			for (var i = 0; i < SLAVECOUNT; i++) {
				if (GetSlave(i) == UID) SetSlave(i, HashString.Empty);
			}
		}

		public override void Snapshot()
		{
			base.Snapshot();
			// Records the current position as the one that Reset restores.
			Origin = Position;
		}

		/// <summary>Update gloag variables, state,scale, position etc</summary>
		public override void Update(GameTime gameTime)
		{
			// Always call base.Step(state) at beggining so properties dependent on user are updated
			base.Update(gameTime);
			// Both timers advance by the elapsed game milliseconds; only SetState resets
			// _stateTime and only Show resets _showHideMilliseconds.
			_stateTime += gameTime.ElapsedGameMilliseconds();
			_showHideMilliseconds += gameTime.ElapsedGameMilliseconds();
		}

		public override void Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);
		}

		#endregion

		#region State changers

		#region State machine

		protected WidgetState GetState()
		{
			return _state;
		}

		/// <summary>
		/// If Manager and Group exist and both states resolve to the same style UID, it returns
		/// before _stateTime is touched, so any running blend goes on. Otherwise a hidden group
		/// (Visibility &lt;= 0) gets _stateTime set to the new style's Duration, which makes the
		/// change finish at once; a visible group starts again from 0.
		/// </summary>
		protected void SetState(WidgetState state)
		{
			_prevState = _state;
			_state = state;
			if (Manager != null && Group != null) {
				var prevData = GetData(_prevState);
				var currentData = GetData(_state);
				if (prevData.UID == currentData.UID) return;
			}
			if (Group != null && Group.Visibility <= 0) _stateTime = GetData(_state).Duration;
			else _stateTime = 0;
		}

		/// <summary>
		/// The blend factor is clamp(_stateTime, 0, Duration) / Duration. With Duration 200, a
		/// _stateTime of 50 gives 0.25 and 300 gives 1. A Duration of 0 or below gives 1, so the
		/// target style applies in full.
		/// </summary>
		protected virtual GUIStyleData GetData()
		{
			var uBefore = GetData(_prevState);
			var uAfter = GetData(_state);
			var time = uAfter.Duration > 0
				? MathHelper.Clamp(MathHelper.Clamp(_stateTime, 0, uAfter.Duration) / uAfter.Duration, 0, 1)
				: 1;

			var uResult = GUIStyleData.Lerp(uBefore, uAfter, time, Group.Visibility, _stateTime);
			// In the editor, a fully transparent colour is given alpha 1 so the widget stays
			// visible while it is edited.
			if (World.Edit && uResult.Color.W == 0) uResult.Color = new Vector4(uResult.Color.ToVector3(), 1);

			return uResult;
		}

		/// <summary>
		/// Subclasses map each state to the style data it should use.
		/// </summary>
		protected abstract GUIStyleData GetData(WidgetState state);

		#endregion

		#region Frequently used state changers

		/// <summary>
		/// Show resets this timer and Update advances it.
		/// </summary>
		float _showHideMilliseconds;

		/// <summary>
		/// Sets widget as the focused one in its corresponding Group
		/// </summary>
		/// <param name="value">True if has the focus</param>
		public virtual void Focus(bool value, bool silent)
		{
			// A disabled widget goes to Disabled whatever value is. The focus events follow the
			// resulting state, so a disabled widget that is asked to take focus raises OnUnfocus.
			if (_focusing) return;
			if (Enabled) SetState(value ? WidgetState.Focus : WidgetState.Enabled);
			else SetState(WidgetState.Disabled);
			if (GetState() == WidgetState.Focus && OnFocus != null) OnFocus(this);
			else if (GetState() != WidgetState.Focus && OnUnfocus != null) OnUnfocus(this);
			// The sound depends only on value and silent, so it plays even when the widget ended
			// up Disabled.
			if (value && !silent) World.Sounds.Play(GetData().Sound);
			// Slaves get the same value with silent set to true, so only the widget that starts
			// the chain plays a sound.
			_focusing = true;
			for (var i = 0; i < SLAVECOUNT; i++) {
				var slave = GetSlave(i);
				if (!HashString.IsNullOrEmpty(slave)) {
					var w = Manager.GetWidget(slave);
					if (w != null) w.Focus(value, true);
				}
			}
			_focusing = false;
			// The push runs after the slaves are updated, and only if this widget really reached
			// Focus.
			if (PushOnFocus) if (value) if (GetState() == WidgetState.Focus) ExecPush();
		}

		/// <summary>
		/// Shows or hides the widget
		/// </summary>
		/// <param name="value">True if it has to be shown</param>
		public virtual void Show(bool value)
		{
			//Sets the state
			_showHideMilliseconds = 0;
			// Passing the current state to SetState copies it into _prevState, so GetData() stops
			// blending from an older state. Because both states then share one style, SetState
			// returns early whenever Manager and Group exist.
			if (value) SetState(_state);
		}
		#endregion
		#endregion

		#region Widgets behaviours

		/// <summary>
		/// Handlers get the args by ref and may change TargetGroup; the return value only says
		/// whether any handler was attached.
		/// </summary>
		protected bool NotifyPush(ref GUIWidgetClickEventArgs args)
		{
			if (OnPush != null) {
				OnPush(this, ref args);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The args start with FocusGraph.TargetGroup. The result is true if a handler changed the
		/// target or if any navigation took place; the slaves' results are discarded.
		/// </summary>
		protected bool ExecPush()
		{
			var ret = false;
			var eargs = new GUIWidgetClickEventArgs {
				TargetGroup = FocusGraph.TargetGroup
			};
			if (NotifyPush(ref eargs)) ret = eargs.TargetGroup != FocusGraph.TargetGroup;
			if (!HashString.IsNullOrEmpty(eargs.TargetGroup)) {
				// "$(back)" pops the current group; any other non-empty name is pushed as a group.
				if (eargs.TargetGroup == "$(back)") Group.Manager.PopGroup();
				else Group.Manager.PushGroup(eargs.TargetGroup);
				ret = true;
			}
			for (var i = 0; i < SLAVECOUNT; i++) {
				var slave = GetSlave(i);
				if (!HashString.IsNullOrEmpty(slave)) {
					var w = Manager.GetWidget(slave);
					if (w != null) w.ExecPush();
				}
			}
			return ret;
		}

		/// <summary>
		/// Updates logic and if something is read from input,
		/// sets the corresponding state and returns true.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public virtual bool Input(InputScheme input)
		{
			// Stops reentry when slave chains lead back to this widget.
			if (_inputing) return false;
			_inputing = true;
			bool ret = false;
			// When a shortcut is set, the "a" state is replaced by Empty, so the focused-press
			// path is driven only by the shortcut. The shortcut works without focus, but not while
			// the widget is Disabled.
			var at = _shortcut == ShortcutKey.None ? input.GetState("a") : InputBindingState.Empty;
			var pressShortcut = false;
			if (Shortcut != ShortcutKey.None && _state != WidgetState.Disabled) {
				if (input.GetState(_shortcutInputStateName).Clicked) pressShortcut = true;
			}
			// A press moves the widget to Push and returns true. A later release of "a" while in
			// Push goes back to Focus and returns ExecPush's result. The sound plays only if there
			// is a push handler or a target group.
			if (pressShortcut || _state == WidgetState.Focus && at.Pressed) {
				SetState(WidgetState.Push);
				if (OnPush != null || !HashString.IsNullOrEmpty(FocusGraph.TargetGroup)) World.Sounds.Play(GetData().Sound);
				ret = true;
			} else if (_state == WidgetState.Push && at.Released) {
				SetState(WidgetState.Focus);
				ret = ExecPush();
			}
			// Slaves receive the same input, but their results do not change ret.
			for (int i = 0; i < SLAVECOUNT; i++) {
				var slave = GetSlave(i);
				if (!HashString.IsNullOrEmpty(slave)) {
					var w = Manager.GetWidget(slave);
					if (w != null) w.Input(input);
				}
			}
			_inputing = false;
			return ret;
		}

		#endregion

		#region Widgets communication

		#region FocusGraph

		/// <summary>
		/// Holds the neighbour UIDs for each direction plus the TargetGroup that ExecPush navigates
		/// to; the editor draws these links.
		/// </summary>
		[Browsable(true)]
		[ContentSerializer(Optional = true)]
		public GUIFocusGraph FocusGraph { get; set; }

		[Browsable(true)]
		[ContentSerializer(Optional = true)]
		public bool PushOnFocus { get; set; }

		#endregion

		#region Slaves

		[Browsable(true)]
		[Description("")]
		[ContentSerializer(Optional = true)]
		[Editor(typeof(TargetUIDUITypeEditor), typeof(UITypeEditor))]
		public HashString Slave { get; set; }

		[Browsable(true)]
		[Description("")]
		[ContentSerializer(Optional = true)]
		[Editor(typeof(TargetUIDUITypeEditor), typeof(UITypeEditor))]
		public HashString Slave2 { get; set; }

		[Browsable(true)]
		[Description("")]
		[ContentSerializer(Optional = true)]
		[Editor(typeof(TargetUIDUITypeEditor), typeof(UITypeEditor))]
		public HashString Slave3 { get; set; }

		[Browsable(true)]
		[Description("")]
		[ContentSerializer(Optional = true)]
		[Editor(typeof(TargetUIDUITypeEditor), typeof(UITypeEditor))]
		public HashString Slave4 { get; set; }

		[Browsable(true)]
		[Description("")]
		[ContentSerializer(Optional = true)]
		[Editor(typeof(TargetUIDUITypeEditor), typeof(UITypeEditor))]
		public HashString Slave5 { get; set; }

		#endregion

		#region Shortcut

		/// <summary>
		/// The Shortcut setter maps each value except None to an input state name.
		/// </summary>
		public enum ShortcutKey
		{
			None,
			A,
			B,
			X,
			Y,
			LT,
			RT,
			Left,
			Right,
			Up,
			Down,
			Start,
			Back
		}

		/// <summary>
		/// Item shortcut
		/// </summary>
		[Description("A Shortcut makes it possible to execute a Push a Widget even when it does not have the focus.")]
		[ContentSerializer(Optional = true)]
		public ShortcutKey Shortcut {
			get { return _shortcut; }
			set {
				_shortcut = value;
				switch (value) {
					case ShortcutKey.A: _shortcutInputStateName = "a"; break;
					case ShortcutKey.B: _shortcutInputStateName = "b"; break;
					case ShortcutKey.X: _shortcutInputStateName = "x"; break;
					case ShortcutKey.Y: _shortcutInputStateName = "y"; break;
					case ShortcutKey.LT: _shortcutInputStateName = "lt"; break;
					case ShortcutKey.RT: _shortcutInputStateName = "rt"; break;
					case ShortcutKey.Left: _shortcutInputStateName = "left"; break;
					case ShortcutKey.Right: _shortcutInputStateName = "right"; break;
					case ShortcutKey.Up: _shortcutInputStateName = "up"; break;
					case ShortcutKey.Down: _shortcutInputStateName = "down"; break;
					case ShortcutKey.Start: _shortcutInputStateName = "start"; break;
					case ShortcutKey.Back: _shortcutInputStateName = "back"; break;
					default: _shortcutInputStateName = HashString.Empty; break;
				}
			}
		}
		#endregion
		#endregion

		#region Drawing

		[ContentSerializer(Optional = true)]
		[EditorCategory("Material")]
		[Description("Specifies how the sprite should be blended.")]
		public PaintBlendMode Blending { get; set; }

		[ContentSerializer(Optional = true)]
		[EditorCategory("Material")]
		public PaintPass Pass { get; set; }

		#endregion

		#region EditorMethods
		/// <summary>
		/// The destination's FocusGraph is cleared rather than copied, so a copy starts with no
		/// navigation links or target group.
		/// </summary>
		public override void Copy(GameObject dest)
		{
			base.Copy(dest);
			var wdest = dest as GUIWidget;
			if (wdest != null) {
				wdest.Group = Group;
				wdest.Slave = Slave;
				wdest.Slave2 = Slave2;
				wdest.Slave3 = Slave3;
				wdest.Slave4 = Slave4;
				wdest.Slave5 = Slave5;
				wdest.Blending = Blending;
				wdest.FocusGraph.Clear();
				wdest.PushOnFocus = PushOnFocus;
				wdest.Shortcut = Shortcut;
			}
		}

		/// <summary>
		/// Origin follows the drag, so a later Reset brings the widget back to the dragged spot.
		/// </summary>
		public override void Editor_Drag(Vector2 position)
		{
			base.Editor_Drag(position);
			Origin = position;
		}

		public override void Editor_Draw()
		{
			base.Editor_Draw();
			Editor_DrawFocusGraph();
		}

		void Editor_DrawFocusGraph()
		{
			const int SIZE = 4;
			var wide = new Vector2(8, 0);
			var height = new Vector2(0, 8);
			if (!HashString.IsNullOrEmpty(FocusGraph.Up)) {
				var widget = Manager.GetWidget(FocusGraph.Up);
				if (widget != null) Painter.DrawLine(
					transformMode: PaintJobTransformMode.Local,
					p0: EditorBounds.TopCenter - wide,
					p1: widget.EditorBounds.BottomCenter - wide,
					depth: Depth,
					size: SIZE,
					color: Color.Blue,
					pass: PaintPass.Gameplay);
			}
			if (!HashString.IsNullOrEmpty(FocusGraph.Down)) {
				var widget = Manager.GetWidget(FocusGraph.Down);
				if (widget != null) Painter.DrawLine(
					transformMode: PaintJobTransformMode.Local,
					p0: EditorBounds.BottomCenter + wide,
					p1: widget.EditorBounds.TopCenter + wide,
					depth: Depth,
					size: SIZE,
					color: Color.Green,
					pass: PaintPass.Gameplay);
			}
			if (!HashString.IsNullOrEmpty(FocusGraph.Left)) {
				var widget = Manager.GetWidget(FocusGraph.Left);
				if (widget != null) Painter.DrawLine(
					transformMode: PaintJobTransformMode.Local,
					p0: EditorBounds.LeftCenter - height,
					p1: widget.EditorBounds.RightCenter - height,
					depth: Depth,
					size: SIZE,
					color: Color.Blue,
					pass: PaintPass.Gameplay);
			}
			if (!HashString.IsNullOrEmpty(FocusGraph.Right)) {
				var widget = Manager.GetWidget(FocusGraph.Right);
				if (widget != null) Painter.DrawLine(
					transformMode: PaintJobTransformMode.Local,
					p0: EditorBounds.RightCenter + height,
					p1: widget.EditorBounds.LeftCenter + height,
					depth: Depth,
					size: SIZE,
					color: Color.Green,
					pass: PaintPass.Gameplay);
			}
		}
		#endregion

		#region Input Check
		/// <summary>
		/// The reentrancy flag for Input.
		/// </summary>
		bool _inputing;
		#endregion
	}
	#endregion

	#region GUITextWidget class
	/// <summary>
	/// Adds one style UID per state and text drawing on top of the base widget state machine.
	/// </summary>
	[CreatorBrowsable]
	public class GUITextWidget : GUIWidget
	{
		#region Text Style
		[EditorCategory("Style")]
		[Editor(typeof(GUIStyleDataUITypeEditor), typeof(UITypeEditor))]
		[ContentSerializer(Optional = true)]
		public HashString FocusStyle { get; set; }

		[EditorCategory("Style")]
		[Editor(typeof(GUIStyleDataUITypeEditor), typeof(UITypeEditor))]
		[ContentSerializer(Optional = true)]
		public HashString EnableStyle { get; set; }

		[Editor(typeof(GUIStyleDataUITypeEditor), typeof(UITypeEditor))]
		[EditorCategory("Style")]
		[ContentSerializer(Optional = true)]
		public HashString DisableStyle { get; set; }

		[Editor(typeof(GUIStyleDataUITypeEditor), typeof(UITypeEditor))]
		[EditorCategory("Style")]
		[ContentSerializer(Optional = true)]
		public HashString PushStyle { get; set; }
		#endregion
		#region Text

		/// <summary>
		/// LOC hash string displayed by the Widget
		/// </summary>
		[Editor(typeof(LocIdUITypeEditor), typeof(UITypeEditor))]
		[EditorCategory("Text")]
		[ContentSerializer(Optional = true)]
		public HashString Text { get; set; }

		[EditorCategory("Text")]
		[ContentSerializer(Optional = true)]
		public HorizontalAlignment HAlign { get; set; }

		[EditorCategory("Text")]
		[ContentSerializer(Optional = true)]
		public VerticalAlignment VAlign { get; set; }

		[ContentSerializer(Optional = true)]
		[EditorCategory("Text")]
		public bool WordWrap { get; set; }

		[ContentSerializer(Optional = true)]
		[EditorCategory("Text")]
		public bool FillBackground { get; set; }

		/// <summary> If set to True, target area will be visible</summary>
		[ContentSerializerIgnore]
		[EditorCategory("Editor")]
		public static bool Debug { get; set; }
		#endregion
		#region Forwarding
		[Editor(typeof(LocIdUITypeEditor), typeof(UITypeEditor))]
		[Description("The LOC Id to forward to the GUI Widget specified by .ForwardTextTo")]
		[ContentSerializer(Optional = true)]
		public HashString ForwardText { get; set; }

		[Editor(typeof(TargetUIDUITypeEditor), typeof(UITypeEditor))]
		[ContentSerializer(Optional = true)]
		[Description("When this Widget gets the focus, FowardText is forwarded to the GUI Widget specified by ForwardTextTo.")]
		public HashString ForwardTextTo { get; set; }
		#endregion
		#region ComposedText for Compound GUIWidgets
		/// <summary>A composed text is a text that is shown instead of "Text"
		/// read LOC string </summary>
		[ContentSerializerIgnore]
		[Browsable(false)]
		public string ComposedText { get; set; }

		#endregion
		#region Constructor

		/// <summary>
		/// Defaults are top-left alignment with no wrapping and no background fill.
		/// </summary>
		public GUITextWidget()
		{
			HAlign = HorizontalAlignment.Left;
			VAlign = VerticalAlignment.Top;
			WordWrap = false;
			FillBackground = false;
		}
		#endregion
		#region Inherited

		/// <summary>
		/// Prepare this object to be used again.
		/// This object must not be removed from the World
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			// Clearing ComposedText makes the widget show its localized Text again.
			ComposedText = null;
		}

		protected override GUIStyleData GetData(WidgetState state)
		{
			// In the editor, every state shows EnableStyle; at runtime, states other than the four
			// listed also fall back to it.
			if (World.Edit) return Manager.GetStyle(EnableStyle);
			switch (state) {
				case WidgetState.Focus:
					return Manager.GetStyle(FocusStyle);
				case WidgetState.Push:
					return Manager.GetStyle(PushStyle);
				case WidgetState.Enabled:
					return Manager.GetStyle(EnableStyle);
				case WidgetState.Disabled:
					return Manager.GetStyle(DisableStyle);
				default:
					return Manager.GetStyle(EnableStyle);
			}
		}

		public override void Focus(bool value, bool silent)
		{
			// Forwarding runs on every Focus call, whether focus is gained or lost; it looks up
			// the target in the World and not through the manager, and it does nothing if the
			// target is not a GUITextWidget.
			base.Focus(value, silent);
			// Handle forwarding
			if (!HashString.IsNullOrEmpty(ForwardText) && !HashString.IsNullOrEmpty(ForwardTextTo)) {
				var forward = World.FindByUID(ForwardTextTo) as GUITextWidget;
				if (forward != null) forward.Text = ForwardText;
			}
		}

		/// <summary>Update gloag variables, state,scale, position etc</summary>
		public override void Update(GameTime gameTime)
		{
			// Always call base.Step(state) at beggining so properties dependent on user are updated
			base.Update(gameTime);
		}

		public override void Draw()
		{
			base.Draw();
			// Nothing is drawn without a font, or when Text and ComposedText are both empty.
			if (Manager.Font == null || HashString.IsNullOrEmpty(Text) && string.IsNullOrEmpty(ComposedText)) return;
			var data = GetData();
			// The style's Position is an offset added to the widget's position.
			var offset = Position + data.Position;
			var context = new SpriteFont2.Context {
				Blending = Blending,
				Color = data.Color.ToColor(),
				Depth = Depth,
				DepthStencilMode = PaintDepthStencilMode.ZRead,
				HAlign = HAlign,
				Pass = Pass,
				SamplerMode = PaintSamplerStateMode.Clamp,
				Scale = data.Scale,
				LineColorEnable = FillBackground,
				DropShadowEnable = true,
				Squeezing = Squeezing.Inclusive,
				TargetRectangle = HitBox
			};
			// The hit box is scaled by the style's scale and then moved to the offset position.
			context.TargetRectangle.Scale(context.Scale);
			context.TargetRectangle += offset;
			// With a hit box 100 wide and scale 1.2, the scaled width is 120. Left and Justify
			// then move the box by (120 - 100) * 0.5 = 10, Right moves it by (100 - 120) * 0.5 =
			// -10, and other alignments leave it where it is.
			switch (HAlign) {
				case HorizontalAlignment.Left:
				case HorizontalAlignment.Justify:
					var offsetCenter = context.TargetRectangle.Size - HitBox.Size;
					context.TargetRectangle.Offset(offsetCenter.X * 0.5f, 0);
					break;
				case HorizontalAlignment.Right:
					var offsetRight = HitBox.Size - context.TargetRectangle.Size;
					context.TargetRectangle.Offset(offsetRight.X * 0.5f, 0);
					break;
			}
			// ComposedText takes priority over the localized string looked up from Text.
			context.Text = !string.IsNullOrEmpty(ComposedText) ? ComposedText : Singleton<LOC>.Instance[Text];
			context.TransformMode = PaintJobTransformMode.Local;
			context.VAlign = VAlign;
			context.WordWrap = WordWrap;
			Manager.Font.DrawString(ref context);
			// Debug is static, so turning it on outlines the target rectangle of every text
			// widget.
			if (Debug) Painter.DrawRectangleOutline(PaintJobTransformMode.Local, context.TargetRectangle, 0, Color.Yellow, PaintPass.Debug);
		}

		public override void Copy(GameObject dest)
		{
			base.Copy(dest);
			var tdest = dest as GUITextWidget;
			if (tdest != null) {
				tdest.Text = Text;
				tdest.FocusStyle = FocusStyle;
				tdest.EnableStyle = EnableStyle;
				tdest.DisableStyle = DisableStyle;
				tdest.PushStyle = PushStyle;
				tdest.HAlign = HAlign;
				tdest.VAlign = VAlign;
				tdest.WordWrap = WordWrap;
				tdest.ForwardText = ForwardText;
				tdest.ForwardTextTo = ForwardTextTo;
				// A copy starts without composed text and so shows its localized Text.
				tdest.ComposedText = null;
				tdest.FillBackground = FillBackground;
			}
		}
		#endregion
	}
	#endregion
}
