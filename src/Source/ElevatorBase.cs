using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Protein;
using Protein.ComponentModel;


namespace Game
{
  /// <summary>
  /// A platform that carries the Player: it offers a transport interaction whose answer is the
  /// platform's movement of the current frame. Subclasses move it and set Movement.
  /// </summary>
  [CreatorBrowsable]
  public class ElevatorBase : DrawableGameObject, IInteractableObject, ITriggerableObject
  {
    private TransportInteractionProperty _transportProperty;

    [ContentSerializerIgnore]
    [Browsable(false)]
    public InteractionObject Interaction { get; private set; }

    /// <summary>
    /// Distance the platform moved in the current frame; the Player standing on it moves along.
    /// </summary>
    [ContentSerializerIgnore]
    [Browsable(false)]
    public Vector2 Movement { get; set; }

    /// <summary>
    /// Set when the platform belongs to another object that creates and moves it (ElevatorMill),
    /// so it is not part of the level data.
    /// </summary>
    [ContentSerializerIgnore]
    [Browsable(false)]
    public bool Locked { get; set; }

    [ContentSerializerIgnore]
    [Browsable(false)]
    public virtual TriggerAction SupportedTriggerActions
    {
      get
      {
        TriggerableGameObjectAdapter adapter = new TriggerableGameObjectAdapter(this);
        return adapter.SupportedTriggerActions;
      }
    }

    public override void Initialize()
    {
      base.Initialize();

      this.Interaction = new InteractionObject(this, this.World.Map.Interaction);
      this._transportProperty = new TransportInteractionProperty(this.Interaction, this.DispatchTransportInteraction);
    }

    public override void Reset()
    {
      base.Reset();

      this.Movement = Vector2.Zero;
      this.UpdateRectangles();
      this.Interaction.Enabled = true;
      this._transportProperty.Activate();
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

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);

      this.UpdateRectangles();
    }

    private void UpdateRectangles()
    {
      this.Interaction.Bounds = Sprite.GetBounds(this.Animator.InteractionRectangle, this.Rotation, this.Flipping);
    }

    /// <summary>
    /// Answers the transport interaction of a rider entering, riding or leaving: the movement to carry it by.
    /// </summary>
    protected virtual Vector2 DispatchTransportInteraction(InteractionObject sender, TransportInteractionProperty.Context context)
    {
      return this.Movement;
    }

    public virtual bool OnTrigger(GameObject sender, TriggerEventArgs args)
    {
      TriggerableGameObjectAdapter adapter = new TriggerableGameObjectAdapter(this);
      return adapter.OnTrigger(sender, args);
    }
  }
}
