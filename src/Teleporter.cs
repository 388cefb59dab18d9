/*
 * Sends the Player to the last key of its Trail when a teleport interaction asks for a target, up
 * to Tickets times, or without limit when Tickets is negative. Initialize creates the interaction
 * object and property and fetches the statistic service. Snapshot stores the ticket count, and
 * Reset restores it. Reset also terminates the object outside edit mode when the game statistic
 * lacks its GameModeAvailability flags. Triggers are forwarded to TriggerableGameObjectAdapter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;

namespace Game
{
	[CreatorBrowsable]
	public class Teleporter : DrawableGameObject, TrailWanderer, IInteractableObject, ITriggerableObject
	{
		/// <summary>
		/// Holds the ticket count taken at Snapshot so that Reset can undo uses made since then.
		/// </summary>
		private struct SnapshotData
		{
			public int Tickets;
		}

		private SnapshotData _snapshotData;
		private TeleportInteractionProperty _interactionProperty;
		/// <summary>
		/// May be null, in which case Reset skips the game-mode check.
		/// </summary>
		private IGameStatisticService _statisticService;

		[Browsable(false)]
		[ContentSerializerIgnore]
		public InteractionObject Interaction
		{
			get;
			private set;
		}

		[Browsable(false)]
		[ContentSerializerIgnore]
		public TriggerAction SupportedTriggerActions
		{
			get
			{
				var x = new TriggerableGameObjectAdapter(this);
				return x.SupportedTriggerActions;
			}
		}

		/// <summary>
		/// Specifies how often the teleporter can be used.
		/// Set to negative value for unlimited usage.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Specifies how often the teleporter can be used. Set to negative value for unlimited usage.")]
		public int Tickets
		{
			get;
			set;
		}

		/// <summary>
		/// The last Trail key is used as teleporter target.
		/// This is where the Player gets teleported to.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("The last Trail key is used as teleporter target. This is where the Player gets teleported to.")]
		public Trail Trail
		{
			get;
			set;
		}

		/// <summary>
		/// Offset relative to the Teleporter target-position.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Offset relative to the Teleporter target-position.")]
		public Vector2 CameraOffset
		{
			get;
			set;
		}

		[ContentSerializer(Optional = true)]
		[Description("Sets whether a transition effekt should be displayed.")]
		public bool Transition
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets in which game modes this object is available.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Editor(typeof(FlagEnumUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Gets/sets in which game modes this object is available.")]
		public GameModeFlags GameModeAvailability
		{
			get;
			set;
		}

		public Teleporter()
		{
			Trail = new Trail();
			// One use by default; see DispatchTeleportInteraction for how the count is spent.
			Tickets = 1;
			Transition = true;
			GameModeAvailability = GameModeFlags.All;
		}

		public ITrail GetTrailInterface()
		{
			return (Trail);
		}

		public override void Initialize()
		{
			base.Initialize();
			Interaction = new InteractionObject(this, World.Map.Interaction);
			_interactionProperty = new TeleportInteractionProperty(Interaction, DispatchTeleportInteraction);
			_statisticService = (IGameStatisticService)Game.Services.GetService(typeof(IGameStatisticService));
		}

		public override void Snapshot()
		{
			base.Snapshot();
			_snapshotData.Tickets = Tickets;
		}

		public override void Reset()
		{
			base.Reset();
			Tickets = _snapshotData.Tickets;

			UpdateRectangles();
			Interaction.Enabled = true;

			// The mode check runs only during play, not in edit mode, and only when the statistic
			// service was found.
			if (!World.Edit && _statisticService != null)
			{
				if (!_statisticService.GameStatistic.Contains(this.GameModeAvailability))
				{
					Terminated = true;
				}
			}
		}

		public override void Activate()
		{
			base.Activate();
			Interaction.Enabled = true;
		}

		public override void Deactivate()
		{
			base.Deactivate();
			Interaction.Enabled = false;
		}

		public override void Copy(GameObject dest)
		{
			base.Copy(dest);
			Teleporter tar = dest as Teleporter;
			if (tar != null)
			{
				tar.Tickets = Tickets;
				tar.CameraOffset = CameraOffset;
				tar.Trail.Clear();
				Trail.Copy(tar.Trail);
				tar.Transition = Transition;
				tar.GameModeAvailability = GameModeAvailability;
				// Sets the copy's snapshot as well, so a Reset on the copy restores the copied
				// count rather than its own earlier one.
				tar._snapshotData.Tickets = Tickets;
			}
		}

		public override void Editor_Draw()
		{
			base.Editor_Draw();
			Painter.DrawDebugString(PaintJobTransformMode.TransformToScreen, "Teleporter", EditorBounds.TopLeft + new Vector2(4.0f, 4.0f), Depth, new Color(0.0f, 0.0f, 0.0f, 0.5f), Color.White, new Vector2(8.0f, 8.0f), PaintPass.Editor);
			Trail.DrawDiagnostics();
			if (!Trail.Empty)
			{
				// Marks the trail end shifted by CameraOffset, which is the pair this object hands
				// out as target and camera offset.
				Painter.DrawPoint(PaintJobTransformMode.TransformToScreen, Trail.Last + CameraOffset, 8, Depth, Color.Tomato, PaintPass.Editor);
			}
		}

		public override void Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);
			UpdateRectangles();
			Trail.Play(TrailMode.Path);
			if (Trail.Empty == false)
			{
				// Pins the first trail key to the centre of the editor bounds so the drawn path
				// starts at the teleporter.
				Trail.Keys[0] = EditorBounds.Center;
			}
		}

		/// <summary>
		/// Informs about a new Contact point.
		/// </summary>
		private bool DispatchTeleportInteraction(InteractionObject sender, ref TeleportInteractionProperty.Context context)
		{
			// Negative Tickets mean unlimited use; decrementing keeps them negative, for example
			// -1 becomes -2.
			bool neverEnding = (Tickets < 0);

			// Returns true only when it has filled the context; an empty trail or zero tickets
			// refuses the teleport.
			if (Trail.Empty == false && (Tickets > 0 || neverEnding))
			{
				context.Target = Trail.Last;
				context.CameraOffset = CameraOffset;
				context.Transition = Transition;

				// Example with Tickets=1: the first use passes, the count drops to 0 and the
				// object is added to the checkpointed handler; a second use returns false.
				Tickets = Tickets - 1;
				if (Tickets == 0)
				{
					World.CheckpointedHandler.Add(this);
				}
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// Informs about an event.
		/// </summary>
		public bool OnTrigger(GameObject sender, TriggerEventArgs args)
		{
			var x = new TriggerableGameObjectAdapter(this);
			return (x.OnTrigger(sender, args));
		}

		private void UpdateRectangles()
		{
			Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);
		}
	}
}
