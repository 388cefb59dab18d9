/*
 * Runs a checkpoint that the player switches on by entering its interaction area, cycling through
 * idle, activated, deactivated and outoforder states. Each activation uses one of its Tickets
 * unless Tickets is negative; once it reaches 0, the checkpoint ends in outoforder. Snapshot saves
 * Tickets and Reset restores them, so ticket use rolls back to the last snapshot. Player and
 * camera spawn points are the position plus editable offsets. Outside the editor, Reset terminates
 * a checkpoint whose difficulty range the game difficulty service rejects.
 */
using System.Drawing.Design;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Geometry;
using Protein.Graphics;
using Protein.Shapes;


namespace Game
{
  [CreatorBrowsable]
  public class Checkpoint : GenericObject, IInteractableObject, ICheckpoint
  {
    /// <summary>
    /// IsLevelStart compares the checkpoint's UID with this value.
    /// </summary>
    [ContentSerializerIgnore]
    [Browsable(false)]
    public static readonly HashString LEVELSTARTUID = "levelstart";

    [ContentSerializerIgnore]
    [Browsable(false)]
    public InteractionObject Interaction { get; private set; }

    [ContentSerializerIgnore]
    [Browsable(false)]
    public bool IsLevelStart
    {
      get { return this.UID == LEVELSTARTUID; }
    }

    [ContentSerializerIgnore]
    [Browsable(false)]
    public Vector2 CameraSpawnPosition
    {
      // For example, Position (100, 50) with CameraOffset (0, -20) gives (100, 30).
      get { return Position + this.CameraOffset; }
    }

    [ContentSerializerIgnore]
    [Browsable(false)]
    public Vector2 PlayerSpawnPosition
    {
      get { return Position + this.SpawnOffset; }
    }

    /// <summary>
    /// Static, so one switch shows the debug label on every checkpoint at once.
    /// </summary>
    [Category("Editor")]
    [Description("Sets whether to show additional debug information.")]
    [ContentSerializerIgnore]
    public static bool Debug { get; set; }

    [ContentSerializer(Optional = true)]
    [Editor(typeof(FrameNameUITypeEditor), typeof(UITypeEditor))]
    [Description("Animation when the Player has activated the checkpoint. This is an animation that is being replayed once.")]
    public HashString ActivatedFrameName { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Position where Player spawns, specified as offset relative to the Checkpoint position.")]
    public Vector2 SpawnOffset { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Position where Player spawns, specified as offset relative to the Checkpoint position.")]
    public Vector2 CameraOffset { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Animation looptype when the Player has activated the checkpoint.")]
    public SpriteAnimationLoop ActivatedLooptype { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Specifies the minimum difficulty when this Object gets available.")]
    public GameDifficulty MinimumDifficulty { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Specifies the maximum difficulty when this Object is available.")]
    public GameDifficulty MaximumDifficulty { get; set; }

    /// <summary>
    /// A negative value means unlimited use, 0 means unusable, and a positive value counts down by
    /// one per activation.
    /// </summary>
    [ContentSerializer(Optional = true)]
    [Description("How often the checkpoint can be used. Negative values indicate unlimited usage.")]
    public int Tickets { get; set; }

    private StateHandler StateHandler = new StateHandler();

    /// <summary>
    /// Holds Tickets as of the last Snapshot, or as set by Copy; Reset restores Tickets from here.
    /// </summary>
    private SnapshotData _snapshotData;

    public Checkpoint()
    {
      this.ActivatedFrameName = HashString.Empty;
      this.ActivatedLooptype = SpriteAnimationLoop.Stop;
      this.Collidable = false;
      this.MinimumDifficulty = GameDifficulty.Easy;
      this.MaximumDifficulty = GameDifficulty.Hard;
      this.Tickets = -1;
      this.Priority = GameObjectPriority.Player;
    }

    public override void Initialize()
    {
      base.Initialize();

      this.Interaction = new InteractionObject(this, this.World.Map.Interaction);

      // The property is not kept in a field; player contacts reach this checkpoint only through
      // the callback passed here.
      new PlayerContactInteractionProperty(this.Interaction, this.DispatchPlayerContactInteraction);

      this.StateHandler.Register("idle", this.State_ActivateIdle);
      this.StateHandler.Register("activated", this.State_ActivateActivated, null, this.State_UpdateActivated);
      this.StateHandler.Register("deactivated", this.State_ActivateDeactivated, null, this.State_UpdateDeactivated);
      this.StateHandler.Register("outoforder", this.State_ActivateOutOfOrder);

      this.StateHandler.Switch("idle");
    }

    public override void Reset()
    {
      base.Reset();

      // Restores tickets and idle state. Interaction is enabled only if the object is currently
      // Active.
      this.Tickets = this._snapshotData.Tickets;
      this.StateHandler.Switch("idle");
      this.Interaction.Enabled = this.Active;
      this.UpdateRectangles();

      // Terminate if difficulty does not fit
      if (!this.World.Edit)
      {
        IGameDifficultyService service = this.Game.Services.GetService(typeof(IGameDifficultyService)) as IGameDifficultyService;
        // If no difficulty service is registered, the checkpoint is kept.
        if (!(service is null) &&
            !service.IsInsideGameDifficulty(this.MinimumDifficulty, this.MaximumDifficulty))
        {
          this.Terminated = true;
        }
      }
    }

    public override void Snapshot()
    {
      base.Snapshot();
      this._snapshotData.Tickets = this.Tickets;
    }

    public override void Activate()
    {
      base.Activate();

      this.Interaction.Enabled = true;
    }

    public override void Deactivate()
    {
      base.Deactivate();

      this.Interaction.Enabled = false;
      // Deactivating cancels any running activation: the checkpoint becomes outoforder if its
      // tickets are used up, otherwise idle.
      if (this.Tickets == 0)
      {
        this.StateHandler.Switch("outoforder");
      }
      else
      {
        this.StateHandler.Switch("idle");
      }
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);

      this.StateHandler.Update(gameTime);
    }

    public override void Draw()
    {
      base.Draw();

      // The label appears when Debug is on, or when the world's DebugDifficulty is on and the
      // range differs from the default Easy to Hard.
      if (Debug ||
          (this.World.DebugDifficulty &&
            (this.MinimumDifficulty != GameDifficulty.Easy ||
             this.MaximumDifficulty != GameDifficulty.Hard)))
      {
        string description = string.Format("Checkpoint\n{0}-{1}",
          this.MinimumDifficulty, this.MaximumDifficulty);
        Vector2 cameraDist = this.World.Camera.Position - this.Position;
        description += string.Format("\nCameraDistance X:{0:f0} Y:{1:f0}", cameraDist.X, cameraDist.Y);

        // EditorBounds is sized from the first animation frame's texture, so the label sits 4
        // pixels inside that frame's top-left corner.
        this.EditorBounds = Sprite.GetBounds(new Rectangle(0, 0,
          this.Animator.First.TexFrame.Width,
          this.Animator.First.TexFrame.Height), this.Rotation, this.Flipping);

        Painter.DrawDebugString(
          PaintJobTransformMode.Absolute,
          description,
          this.EditorBounds.TopLeft + new Vector2(4f, 4f),
          this.Depth,
          new Color(0f, 0f, 0f, 0.5f),
          Color.White,
          new Vector2(8, 8),
          PaintPass.UI);
      }
    }

    public override void Editor_Update(GameTime gameTime)
    {
      base.Editor_Update(gameTime);
      this.UpdateRectangles();
    }

    public override void Editor_Draw()
    {
      base.Editor_Draw();

      // Marks the player spawn point with a line from the checkpoint and a dot; the camera offset
      // is not drawn.
      Painter.DrawLine(
        PaintJobTransformMode.Absolute,
        this.TransformedPosition,
        this.TransformedPosition + this.SpawnOffset,
        this.Depth, Color.White, PaintPass.UI);

      Painter.DrawPoint(
        PaintJobTransformMode.Absolute,
        this.TransformedPosition + this.SpawnOffset,
        4,
        this.Depth,
        Color.White,
        PaintPass.UI);
    }

    private void UpdateRectangles()
    {
      this.Interaction.Bounds = Sprite.GetBounds(this.Animator.InteractionRectangle, this.Rotation, this.Flipping);
    }

    public override void Copy(GameObject dest)
    {
      base.Copy(dest);

      Checkpoint checkpoint = dest as Checkpoint;
      if (!(checkpoint is null))
      {
        checkpoint.ActivatedFrameName = this.ActivatedFrameName;
        checkpoint.ActivatedLooptype = this.ActivatedLooptype;
        checkpoint.SpawnOffset = this.SpawnOffset;
        checkpoint.CameraOffset = this.CameraOffset;
        checkpoint.MinimumDifficulty = this.MinimumDifficulty;
        checkpoint.MaximumDifficulty = this.MaximumDifficulty;
        checkpoint.Tickets = this.Tickets;
        // The snapshot copy is set as well, so a Reset on the copy restores the copied ticket
        // count.
        checkpoint._snapshotData.Tickets = this.Tickets;
      }
    }

    private void DispatchPlayerContactInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
    {
      // For example, Tickets -1 counts as unlimited, 0 returns here without effect, and 2 is
      // usable.
      bool ticketsUnlimited = this.Tickets < 0;
      bool ticketsUsable = this.Tickets > 0;
      if (!ticketsUnlimited && !ticketsUsable)
      {
        return;
      }

      // Only an Enter contact while idle activates the checkpoint. Contacts during activated,
      // deactivated or outoforder are ignored, which prevents double use. The world's checkpointed
      // handler is cleared with this checkpoint before the switch.
      if (context.Action == PlayerContactInteractionProperty.Action.Enter &&
          this.StateHandler.Current == "idle")
      {
        this.World.CheckpointedHandler.Clear(this);
        this.StateHandler.Switch("activated");
        if (!ticketsUnlimited)
        {
          // For example, Tickets 1 becomes 0 here; after the activated period the checkpoint goes
          // to outoforder instead of deactivated.
          this.Tickets -= 1;
        }
      }
    }

    // StateIdle

    private void State_ActivateIdle(object data)
    {
      this.PlayAnimation(this.FrameName, this.Looptype);
    }

    // StateActivate

    private void State_ActivateActivated(object data)
    {
      this.PlayAnimation(this.ActivatedFrameName, this.ActivatedLooptype);
    }

    private void State_UpdateActivated(GameTime gameTime)
    {
      // The activated animation runs for more than 4 seconds before the checkpoint moves on.
      if (this.StateHandler.ElapsedSeconds > 4)
      {
        if (this.Tickets == 0)
        {
          this.StateHandler.Switch("outoforder");
        }
        else
        {
          this.StateHandler.Switch("deactivated");
        }
      }
    }

    // StateDeactivated

    private void State_ActivateDeactivated(object data)
    {
      // Plays ActivatedFrameName with the "_nosound" suffix in reverse; idle follows once that
      // animation completes.
      this.PlayAnimation(this.ActivatedFrameName + "_nosound", SpriteAnimationLoop.Reverse);
    }

    private void State_UpdateDeactivated(GameTime gameTime)
    {
      if (this.Animator.Completed)
      {
        this.StateHandler.Switch("idle");
      }
    }

    // StateOutOfOrder

    private void State_ActivateOutOfOrder(object data)
    {
      // Outoforder has no update handler, so the checkpoint stays here until Reset switches it
      // back to idle.
      this.PlayAnimation(this.ActivatedFrameName + "_nosound", SpriteAnimationLoop.Reverse);
    }

    private struct SnapshotData
    {
      public int Tickets;
    }
  }
}
