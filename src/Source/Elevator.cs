/*
 * Moves a platform along its Trail. Each frame the trail's Movement is applied to Position before
 * the base update runs. At reset, WaitForPlayer or WaitForTrigger holds the trail unplayed at its
 * first point. Playback then starts on the first transport interaction or on a DrawOn trigger.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Protein;
using Protein.ComponentModel;


namespace Game
{
  [CreatorBrowsable]
  public class Elevator : ElevatorBase, TrailWanderer
  {
    [ContentSerializerIgnore]
    [Browsable(false)]
    public override TriggerAction SupportedTriggerActions
    {
      get
      {
        TriggerAction supported = base.SupportedTriggerActions;
        // DrawOn is added to the base set because OnTrigger below uses it to start a waiting
        // trail.
        supported |= TriggerAction.DrawOn;
        return supported;
      }
    }

    [ContentSerializer(Optional = true)]
    [Description("Trail on which the Player can move.")]
    public Trail Trail { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Specifies how to replay the trail.")]
    public TrailMode TrailMode { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Stay at the first KeyPoint and wait for TriggerAction.")]
    public bool WaitForTrigger { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Stay at the first KeyPoint and wait for Player.")]
    public bool WaitForPlayer { get; set; }

    public Elevator()
    {
      this.Trail = new Trail();
      this.TrailMode = TrailMode.Looping;
      this.Priority = GameObjectPriority.Player;
    }

    public ITrail GetTrailInterface()
    {
      return this.Trail;
    }

    public override void Reset()
    {
      base.Reset();

      // While either wait flag is set, the trail is given TrailMode.None; the later checks treat
      // that mode as still waiting.
      this.Trail.Play((this.WaitForPlayer || this.WaitForTrigger) ? TrailMode.None : this.TrailMode);

      if (!this.Trail.Empty)
      {
        this.Position = this.Trail.First;
      }
    }

    public override void Update(GameTime gameTime)
    {
      // The trail is advanced first, so the base update sees this frame's Movement and the new
      // Position.
      this.Trail.Update(gameTime);
      this.Movement = this.Trail.Movement;
      this.Position += this.Movement;

      base.Update(gameTime);
    }

    protected override Vector2 DispatchTransportInteraction(InteractionObject sender, TransportInteractionProperty.Context context)
    {
      var movement = base.DispatchTransportInteraction(sender, context);
      // The first transport while waiting starts the trail; later transports see a play mode other
      // than None and leave it running.
      if (this.WaitForPlayer &&
          this.Trail.PlayMode == TrailMode.None)
      {
        this.Trail.Play(this.TrailMode);
      }

      return movement;
    }

    public override void Editor_Draw()
    {
      base.Editor_Draw();

      this.Trail.DrawDiagnostics();
    }

    public override void Editor_Update(GameTime gameTime)
    {
      base.Editor_Update(gameTime);

      // In the editor, the trail is replayed in its configured mode on every update while the
      // object stays pinned to the trail's start.
      this.Trail.Play(this.TrailMode);

      if (!this.Trail.Empty)
      {
        this.Position = this.Trail.First;
      }
    }

    public override void Editor_Drag(Vector2 position)
    {
      this.Trail.Move(position - this.Position);
      base.Editor_Drag(position);
    }

    public override void Copy(GameObject dest)
    {
      base.Copy(dest);

      Elevator elevator = dest as Elevator;
      if (!(elevator is null))
      {
        this.Trail.Copy(elevator.Trail);
        elevator.TrailMode = this.TrailMode;
        elevator.WaitForPlayer = this.WaitForPlayer;
        elevator.WaitForTrigger = this.WaitForTrigger;
      }
    }

    public override bool OnTrigger(GameObject sender, TriggerEventArgs args)
    {
      // A DrawOn trigger is consumed only while waiting for a trigger and before playback has
      // started; every other case goes to the base handler.
      if (args.Action == TriggerAction.DrawOn &&
          this.WaitForTrigger &&
          this.Trail.PlayMode == TrailMode.None)
      {
        this.Trail.Play(this.TrailMode);
        return true;
      }
      return base.OnTrigger(sender, args);
    }
  }
}
