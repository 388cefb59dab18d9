/*
 * A player projectile that rebounds off level geometry with bounciness 0.8. It ends when its
 * interaction helper reports termination, or when a collision leaves it with almost no movement.
 * The helper's lifecycle and the order within Update match the simple shot: physics runs first,
 * then the interaction bounds are synced and hits are checked.
 */
using Microsoft.Xna.Framework;
using Protein;
using Protein.Events;
using Protein.ComponentModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Game
{
    public class PlayerShotBouncy : BouncingObject, IInteractableObject, IPlayerShot
    {
        public PlayerShotBouncy()
        {
        }

        PlayerShotInteractionHelper _interactionHelper;

        [Browsable(false), ContentSerializerIgnore]
        public InteractionObject Interaction { get { return _interactionHelper == null ? null : _interactionHelper.Interaction; } }

        public override void Initialize()
        {
            base.Initialize();
            _interactionHelper = new PlayerShotInteractionHelper(this);
        }

        public override void Reset()
        {
            base.Reset();
            _interactionHelper.Reset();
        }

        public override void Activate()
        {
            base.Activate();
            _interactionHelper.Activate();
        }
        public override void Deactivate()
        {
            base.Deactivate();
            _interactionHelper.Deactivate();
        }

        public void Fire(Vector2 position, Vector2 force)
        {
            this.Position = position;
            this.FrameName = "shot_bouncy";
            // Gives a 64 by 64 box centred on the shot's origin.
            this.ActivationBounds = new RectangleF(-32, -32, 64, 64);

            this.ApplyForce(force);

            _interactionHelper.Reset();
            // Set on every Fire, so each launch rebounds keeping 80% of its speed.
            Bounciness = 0.8f;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            _interactionHelper.Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);

            _interactionHelper.Update(gameTime);
            if (_interactionHelper.Terminated) Terminated = true;

            if (!CollisionResult.None)
            {
                // Comparing squared lengths with 0.64 avoids a square root. For example, a
                // movement of (0.5, 0.5) gives 0.5, which ends the shot, while (1, 0) gives 1, so
                // the shot keeps bouncing.
                if (CollisionResult.Movement.LengthSquared() < 0.8f * 0.8f) Terminated = true;
            }
        }

        public override void Draw()
        {
            base.Draw();
        }
    }
}
