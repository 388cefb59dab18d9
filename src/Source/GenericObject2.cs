/*
 * Plays a player-enter animation once the player has stayed in the object's interaction area for
 * PlayerEnterDelay milliseconds. It returns to the default animation when the player leaves. A
 * StateHandler drives three states: idle, a delay countdown, and enter. They are registered in the
 * constructor, so they exist before Initialize and Reset. Initialize must run before Reset,
 * because Reset uses the Interaction created there.
 */
using System.Drawing.Design;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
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
  public class GenericObject2 : GenericObject, IInteractableObject
  {
    [ContentSerializerIgnore]
    [Browsable(false)]
    public InteractionObject Interaction { get; private set; }

    [Editor(typeof(FrameNameUITypeEditor), typeof(UITypeEditor))]
    [ContentSerializer(Optional = true)]
    public HashString PlayerEnterFrameName { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Delay in Milliseconds the Player has to overlap this Object before the trigger fires")]
    public int PlayerEnterDelay { get; set; }

    [ContentSerializer(Optional = true)]
    public SpriteAnimationLoop PlayerEnterLooptype { get; set; }

    public GenericObject2()
    {
      this.PlayerEnterFrameName = HashString.Empty;
      // Defaults to a one-second delay and an empty enter frame that plays once.
      this.PlayerEnterDelay = 1000;
      this.PlayerEnterLooptype = SpriteAnimationLoop.Stop;

      this._stateHandler = new StateHandler();
      this._stateHandler.Register("delay", this.State_ActivateDelay, null, this.State_UpdateDelay);
      this._stateHandler.Register("enter", this.State_ActivatePlayerEnter, null, this.State_UpdatePlayerEnter);
      this._stateHandler.Register("idle", this.State_ActivateIdle, null, null);
    }

    public override void Initialize()
    {
      base.Initialize();

      this.Interaction = new InteractionObject(this, this.World.Map.Interaction);

      new PlayerContactInteractionProperty(this.Interaction, this.DispatchPlayerContactInteraction);
    }

    public override void Reset()
    {
      base.Reset();

      this._stateHandler.Switch("idle");
      this.UpdateRectangles();

      this.Interaction.Enabled = true;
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
      this._stateHandler.Update(gameTime);
    }

    public override void Copy(GameObject dest)
    {
      base.Copy(dest);
      GenericObject2 genericObject = dest as GenericObject2;
      if (!(genericObject is null))
      {
        genericObject.PlayerEnterFrameName = this.PlayerEnterFrameName;
        genericObject.PlayerEnterDelay = this.PlayerEnterDelay;
        genericObject.PlayerEnterLooptype = this.PlayerEnterLooptype;
      }
    }

    public override void Editor_Update(GameTime gameTime)
    {
      base.Editor_Update(gameTime);
      this.UpdateRectangles();
    }

    private void UpdateRectangles()
    {
      this.Interaction.Bounds = Sprite.GetBounds(this.Animator.InteractionRectangle, this.Rotation, this.Flipping);
    }

    public void DispatchPlayerContactInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
    {
      switch (context.Action)
      {
        case PlayerContactInteractionProperty.Action.Enter:
          // Each Enter restarts the countdown. Leave returns to idle from either delay or enter,
          // replaying the default frame. Contact changes nothing.
          this._stateHandler.Switch("delay");
          break;
        case PlayerContactInteractionProperty.Action.Leave:
          this._stateHandler.Switch("idle");
          break;
        case PlayerContactInteractionProperty.Action.Contact:
          break;
      }
    }

    #region StateHandler

    private void State_ActivateDelay(object activateData)
    {
      this._triggerLeftMilliseconds = this.PlayerEnterDelay;
    }

    private void State_UpdateDelay(GameTime gameTime)
    {
      // The check runs before the subtraction. For example, with a delay of 1000 and 16 ms frames,
      // the 63rd update brings the count to -8 and the 64th switches to enter. A delay of 0
      // switches on the first update.
      if (this._triggerLeftMilliseconds <= 0)
      {
        this._stateHandler.Switch("enter");
      }
      else
      {
        // Uses the TimeSpan's Milliseconds component, which equals the whole frame duration only
        // for frames shorter than one second.
        this._triggerLeftMilliseconds -= gameTime.ElapsedGameTime.Milliseconds;
      }
    }

    private void State_ActivateIdle(object activateData)
    {
      this.PlayAnimation(this.FrameName, this.Looptype);
    }

    private void State_ActivatePlayerEnter(object activateData)
    {
      this.PlayAnimation(this.PlayerEnterFrameName, this.PlayerEnterLooptype);
    }

    /// <summary>
    /// Enter has no per-frame work; the object stays here until a Leave contact or Reset.
    /// </summary>
    private void State_UpdatePlayerEnter(GameTime gameTime)
    {
    }
    #endregion

    private StateHandler _stateHandler;
    /// <summary>
    /// Milliseconds still to wait in the delay state; it is set from PlayerEnterDelay when that
    /// state starts.
    /// </summary>
    private int _triggerLeftMilliseconds;
  }
}
