/*
 * Runs a collectible through three states held by its StateHandler: idle at the trail's first
 * point, a one-time trip along the trail after a collect interaction, and collected after a
 * powerup interaction, which ends in termination. One InteractionObject carries two interaction
 * properties that gate these phases. The collect property is live while idle. The powerup property
 * switches on only after more than 300 ms of movement. Initialize must run before Reset, because
 * Reset uses the Interaction and the properties created there. In the editor, the object is pinned
 * to the trail's first point, and dragging it shifts the whole trail.
 */
using System.Drawing.Design;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Protein;
using Protein.ComponentModel;
using Protein.Geometry;
using Protein.Shapes;
using Protein.CustomUITypeEditors;
using Protein.Graphics;


namespace Game
{
  [CreatorBrowsable]
  public partial class Powerup : DrawableGameObject, IInteractableObject, TrailWanderer, ITriggerableObject
  {
    [ContentSerializerIgnore]
    [Browsable(false)]
    public InteractionObject Interaction { get; private set; }

    /// <summary>
    /// Each read builds a new TriggerableGameObjectAdapter and returns what it reports; nothing is
    /// cached between reads.
    /// </summary>
    [ContentSerializerIgnore]
    [Browsable(false)]
    public TriggerAction SupportedTriggerActions
    {
      get
      {
        var adapter = new TriggerableGameObjectAdapter(this);
        return adapter.SupportedTriggerActions;
      }
    }

    // Persistent properties
    [Editor(typeof(FrameNameUITypeEditor), typeof(UITypeEditor))]
    [Description("Name of SpriteFrame to replay when the object is activated.")]
    [ContentSerializer(Optional = true)]
    public HashString ActivatedFrameName { get; set; }

    [Editor(typeof(FrameNameUITypeEditor), typeof(UITypeEditor))]
    [Description("Name of SpriteFrame to replay when the object has been collected.")]
    [ContentSerializer(Optional = true)]
    public HashString CollectedFrameName { get; set; }


    [Description("Powerup type of object.")]
    [ContentSerializer(Optional = true)]
    public PowerupTypes PowerupType { get; set; }


    [Description("Specifies the path to travel when it has been activated.")]
    [ContentSerializer(Optional = true)]
    public Trail Trail { get; set; }

    public ITrail GetTrailInterface()
    {
      return this.Trail;
    }

    private StateHandler StateHandler = new StateHandler();

    /// <summary>
    /// A new Powerup starts as type Punk with empty frame names and an empty trail whose Duration
    /// is 200.
    /// </summary>
    public Powerup()
    {
      this.ActivatedFrameName = HashString.Empty;
      this.CollectedFrameName = HashString.Empty;
      this.PowerupType = PowerupTypes.Punk;
      this.Trail = new Trail();
      this.Trail.Duration = 200f;
    }


    public override void Initialize()
    {
      base.Initialize();

      // The interaction properties wrap this Interaction. The powerup property is switched off
      // right after creation, so only a collect can reach the object first.
      this.Interaction = new InteractionObject(this, this.World.Map.Interaction);
      this._collectProperty = new CollectInteractionProperty(this.Interaction, this.DispatchCollectInteraction);
      this._powerupProperty = new PowerupInteractionProperty(this.Interaction, this.DispatchPowerupInteraction);
      this._powerupProperty.Deactivate();

      // The states must be registered before the Switch below can select "idle".
      this.StateHandler.Register("idle", this.State_IdleActivate);
      this.StateHandler.Register("move", this.State_MoveActivate, null, this.State_MoveUpdate);
      this.StateHandler.Register("collected", this.State_CollectedActivate, null, this.State_CollectedUpdate);

      this.StateHandler.Switch("idle");
    }

    private void UpdateRectangles()
    {
      // Recomputes the interaction bounds from the current frame's interaction rectangle, rotated
      // and flipped like the sprite. It is called after each position update so that hits follow
      // the object.
      this.Interaction.Bounds = Sprite.GetBounds(this.Animator.InteractionRectangle, this.Rotation, this.Flipping);
    }

    public override void Reset()
    {
      // Moves the object to the trail's start before the base reset; an empty trail leaves
      // Position unchanged.
      if (!this.Trail.Empty)
      {
        this.Position = this.Trail.First;
      }

      base.Reset();

      // Outside the editor, a Powerup of type None is terminated and skips the interaction setup
      // below. In the editor it stays, so it can still be placed.
      if ((!this.World.Edit) && (this.PowerupType == PowerupTypes.None))
      {
        this.Terminated = true;
        return;
      }

      this.Interaction.Enabled = true;
      // Restores the idle arrangement, with collect on and powerup off, so a previously collected
      // object can be picked up again after a reset.
      this._collectProperty.Activate();
      this._powerupProperty.Deactivate();
      this.UpdateRectangles();
      this.StateHandler.Switch("idle");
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
    }

    public override void Editor_Draw()
    {
      base.Editor_Draw();

      this.Trail.DrawDiagnostics();
    }

    public override void Editor_Update(GameTime gameTime)
    {
      base.Editor_Update(gameTime);
      if (!this.Trail.Empty)
      {
        this.Position = this.Trail.First;
      }
      this.UpdateRectangles();
    }

    public override void Editor_Drag(Vector2 position)
    {
      // The offset is taken from Position before the base call, and the trail is shifted by it so
      // the trail stays attached to the object.
      this.Trail.Move(position - this.Position);
      base.Editor_Drag(position);
    }

    /// <summary>
    /// The first collect turns the collect property off and starts the move state. It reports no
    /// category and a score of 0, so the collect hit itself awards nothing.
    /// </summary>
    public void DispatchCollectInteraction(InteractionObject sender, ref CollectInteractionProperty.Context context)
    {
      this._collectProperty.Deactivate();
      this.StateHandler.Switch("move");
      context.Out_Category = CollectableCategory.None;
      context.Out_Score = 0;
    }

    /// <summary>
    /// The second interaction returns PowerupType to the caller and starts the collected state; the
    /// powerup property is turned off so it cannot fire twice.
    /// </summary>
    public PowerupTypes DispatchPowerupInteraction(InteractionObject sender)
    {
      this._powerupProperty.Deactivate();
      this.StateHandler.Switch("collected");
      return this.PowerupType;
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);
      this.StateHandler.Update(gameTime);
    }

    public override void Copy(GameObject dest)
    {
      base.Copy(dest);
      Powerup powerup = dest as Powerup;
      if (!(powerup is null))
      {
        powerup.ActivatedFrameName = this.ActivatedFrameName;
        powerup.CollectedFrameName = this.CollectedFrameName;
        powerup.PowerupType = this.PowerupType;
        // Copies the trail into the destination's own Trail object instead of sharing this one.
        this.Trail.Copy(powerup.Trail);
      }
    }

    private CollectInteractionProperty _collectProperty;
    private PowerupInteractionProperty _powerupProperty;

    // Behaviours

    // StateIdle

    private void State_IdleActivate(object data)
    {
      if (!this.Trail.Empty)
      {
        this.Position = this.Trail.First;
      }
      this.PlayAnimation(this.FrameName, this.Looptype);
    }

    // StateMove

    private void State_MoveActivate(object data)
    {
      // The activated frame is held, and the trail plays once from its start.
      this.PlayAnimation(this.ActivatedFrameName, SpriteAnimationLoop.Hold);
      this.Trail.Play(TrailMode.Once);
    }

    private void State_MoveUpdate(GameTime gameTime)
    {
      // The powerup property is armed only after more than 300 ms in the move state; the IsActive
      // check keeps it from being re-activated every frame.
      if (this.StateHandler.ElapsedMilliseconds > 300 && !this._powerupProperty.IsActive())
      {
        this._powerupProperty.Activate();
      }

      this.Trail.Update(gameTime);
      if (!this.Trail.Empty)
      {
        // The position follows the trail each frame; with an empty trail the object stays where it
        // is.
        this.Position = this.Trail.Position;
      }
      this.UpdateRectangles();
    }

    // StateCollected

    private void State_CollectedActivate(object data)
    {
      // With a collected frame, termination waits in State_CollectedUpdate until that Stop
      // animation completes; without one, the object is terminated immediately.
      if (!HashString.IsNullOrEmpty(this.CollectedFrameName))
      {
        this.PlayAnimation(this.CollectedFrameName, SpriteAnimationLoop.Stop);
      }
      else
      {
        this.Terminated = true;
        // The terminated object is also added to the world's CheckpointedHandler.
        this.World.CheckpointedHandler.Add(this);
      }
    }

    private void State_CollectedUpdate(GameTime gameTime)
    {
      if (this.Animator.Completed)
      {
        this.Terminated = true;
        this.World.CheckpointedHandler.Add(this);
      }
    }

    /// <summary>
    /// Trigger handling is delegated to a new adapter, in the same way as SupportedTriggerActions.
    /// </summary>
    public bool OnTrigger(GameObject sender, TriggerEventArgs args)
    {
      var adapter = new TriggerableGameObjectAdapter(this);
      return adapter.OnTrigger(sender, args);
    }
  }
}
