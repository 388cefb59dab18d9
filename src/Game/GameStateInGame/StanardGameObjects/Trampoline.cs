/*
 * Level object that launches whatever interacts with it upward. It alternates between two states.
 * "idle" enables the bounce interaction and plays the normal animation. A bounce moves it to
 * "bounce", which disables that interaction and plays the bounce animation until 500 ms have
 * passed, then returns to idle. The interaction object is created in Initialize, so Reset,
 * Activate, Deactivate and UpdateRectangles depend on Initialize having run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using System.Drawing.Design;
using Protein.CustomUITypeEditors;
using Protein.Graphics;

namespace Game
{
  [CreatorBrowsable]
  public class Trampoline : GenericObject, IInteractableObject
  {
    [ContentSerializerIgnore]
    [Browsable(false)]
    public InteractionObject Interaction { get; private set; }

    #region Animation
    [ContentSerializer(Optional = true)]
    [Description("Value that is used to accelerate the interactor upwards.")]
    public float Force { get; set; }

    [Description("Animation to play when Player bounced off.")]
    [Editor(typeof(FrameNameUITypeEditor), typeof(UITypeEditor))]
    [ContentSerializer(Optional = true)]
    public HashString BounceFrameName { get; set; }

    [ContentSerializer(Optional = true)]
    [Description("Sets how to play the bounce animation.")]
    public SpriteAnimationLoop BounceLooptype { get; set; }
    #endregion

    #region Properties
    private BounceInteractionProperty _bounceInteraction;
    #endregion

    #region State
    private StateHandler StateHandler = new StateHandler();
    #endregion

    public Trampoline()
    {
      Collidable = false;
      SupportWalljump = false;
      SupportWallslide = false;
      // Default launch value handed to each bouncing interactor unless it is changed in content.
      Force = 1200.0f;
      BounceLooptype = SpriteAnimationLoop.Once;

      // register states
      StateHandler.Register("idle", State_IdleActivate, null, null, null);
      StateHandler.Register("bounce", State_BounceActivate, null, State_BounceUpdate, null);

      // enter state
      StateHandler.Switch("idle");
    }

    public override void Initialize()
    {
      base.Initialize();

      // create interaction
      Interaction = new InteractionObject(this, World.Map.Interaction);

      // create and initialize the properties
      _bounceInteraction = new BounceInteractionProperty(Interaction, DispatchBounceInteraction);
    }

    public override void Reset()
    {
      base.Reset();

      // idle state
      StateHandler.Switch("idle");

      // update the rectangles
      UpdateRectangles();

      // enable interaction
      Interaction.Enabled = true;
    }

    public override void Activate()
    {
      base.Activate();

      // idle state
      StateHandler.Switch("idle");

      // enable interaction
      Interaction.Enabled = true;
    }

    public override void Deactivate()
    {
      base.Deactivate();

      // disable interaction
      Interaction.Enabled = false;
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime); // always call this before doing anything else

      StateHandler.Update(gameTime);
    }

    public override void Editor_Update(GameTime gameTime)
    {
      base.Editor_Update(gameTime); // always call this before doing anything else

      // Keeps the interaction bounds following the sprite while it is edited, since Update does
      // not refresh them.
      UpdateRectangles();
    }

    private void UpdateRectangles()
    {
      // Derives the interaction area from the animator's interaction rectangle, adjusted for the
      // object's rotation and flipping.
      Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, base.Rotation, base.Flipping);
    }

    public override void Copy(GameObject dest)
    {
      base.Copy(dest);

      // Only the three bounce settings are copied; the interaction, its property and the current
      // state stay the destination's own.
      var d = dest as Trampoline;
      if (d != null)
      {
        d.Force = this.Force;
        d.BounceFrameName = this.BounceFrameName;
        d.BounceLooptype = this.BounceLooptype;
      }
    }

    #region States
    private void State_IdleActivate(object activateData)
    {
      _bounceInteraction.Activate();
      PlayAnimation(FrameName, Looptype);
    }

    private void State_BounceActivate(object activateData)
    {
      // Turning the property off during the bounce means no further bounce is dispatched until
      // idle turns it back on.
      _bounceInteraction.Deactivate();
      PlayAnimation(BounceFrameName, BounceLooptype);
    }

    private void State_BounceUpdate(GameTime gameTime)
    {
      // Example: after a bounce at 0 ms this state stays active on every update until the elapsed
      // time reaches 500 ms, then idle re-enables bouncing.
      if (StateHandler.ElapsedMilliseconds >= 500.0f)
      {
        // idle state
        StateHandler.Switch("idle");
      }
    }
    #endregion

    #region Interactions_Handler
    private void DispatchBounceInteraction(InteractionObject sender, ref BounceInteractionProperty.Context context)
    {
      // The context is passed by reference, so the interacting object receives this trampoline's
      // Force, which is 1200 by default.
      context.Force = this.Force;

      // bounce state
      StateHandler.Switch("bounce");
    }
    #endregion
  }
}
