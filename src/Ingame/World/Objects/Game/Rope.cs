using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.Graphics;
using Protein.TweenFunctions;
using Game;

namespace Game
{
    /// <summary>
    /// Represents a swinging rope.
    /// </summary>
    public class Rope : DrawableGameObject, IInteractableObject
    {
        #region Private Fields

        /// <summary>
        /// Swing interaction of the rope.
        /// </summary>
        private SwingInteractionProperty _swingProperty;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// The game object's interaction property.
        /// </summary>
        [Browsable( false )]
        public InteractionObject Interaction
        {
            get;
            private set;
        }

        public RopePhysic Physic
        {
            get;
            set;
        }

        #endregion Public Properties

        #region Public Methods
        
        /// <summary>
        /// The rope's class constructor.
        /// </summary>
        public Rope()
        {
            Blending = PaintBlendMode.Additive;

            Physic = new RopePhysic();
        }

        /// <summary>
        /// This tests the target's movement for this step against the rope segments. On a hit, the
        /// target is attached to this rope at the hit position.
        /// </summary>
        private bool DispatchSwingInteraction( InteractionObject sender, ref SwingInteractionProperty.Context target )
        {
            RopePhysic.HitInfo hitInfo = new RopePhysic.HitInfo();

            if ( Physic.Intersects( target.Position, target.Position + target.Movement, ref hitInfo ) )
            {
                target.Rope = Physic;
                target.RopePosition = hitInfo.Position;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when this instance of game-object is initialized (the game-object has been already registered into the world).
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Interaction only exists after Initialize. Reset, Activate and Deactivate dereference
            // it, so they must not run before this.
            Interaction = new InteractionObject( this, World.Map.Interaction );
            _swingProperty = new SwingInteractionProperty( Interaction, DispatchSwingInteraction );
            // A length of 400 with 30 per segment gives (int)(0.5 + 13.33) = 13 nodes.
            Physic.Init( Position, 400, 30f );

            PlayAnimation( "grind_item", Looptype );
        }

        /// <summary>
        /// Resets the rope's state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Interaction.Enabled = true;
        }

        /// <summary>
        /// Prepares the world object to be added to the scene.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            Interaction.Enabled = true;
        }

        /// <summary>
        /// Prepares the world object to be deactivated.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;
        }

        /// <summary>
        /// Draws the rope.
        /// </summary>
        public override void Draw()
        {
            // Diagnostics are issued on every draw. They go to the Diagnostics pass, not the
            // standard one.
            Physic.DrawDiagnostics();

            for ( int i = 1; i < Physic.Count; i++ )
            {
                Vector2 p0 = Physic[i - 1];
                Vector2 p1 = Physic[i];

                float rbeta = (float)Math.Atan2( p1.Y - p0.Y, p1.X - p0.X );
                float dist = Vector2.Distance( p0, p1 );
                // This is the number of texture-width pieces for this segment, rounded up unless
                // the fraction is under 0.1. For example, distance 30 with width 16 gives
                // (int)2.775 = 2 pieces. Coincident nodes give 0 and draw nothing.
                int s = (int)( 0.9f + dist / Animator.Frame.TexFrame.Width );
                for ( int j = 0; j < s; j++ )
                {
                    Vector2 pp0 = Vector2.Lerp( p0, p1, j / (float)s );
                    Vector2 pp1 = Vector2.Lerp( p0, p1, ( 1 + j ) / (float)s );
                    float u = Vector2.Distance( pp0, pp1 );
                    // Each piece is stretched to exactly cover its share of the segment. Two
                    // pieces over 30 units at width 16 give a scale of 15/16.
                    float scale_x = u / Animator.Frame.TexFrame.Width;

                    Painter.DrawSprite( PaintJobTransformMode.World, Animator.Texture, Animator.Frame.TexFrame, pp0, Depth, Color.White,
                                        rbeta, Animator.Frame.Pivot, new Vector2( scale_x, 0.4f ), SpriteEffects.None, Blending, DepthStencilMode, SamplerMode, Passes.Standard );
                }
            }
        }

        /// <summary>
        /// Game object update
        /// </summary>
        /// <param name="gameTime">gameTime</param>
        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            // The anchor is pinned to the object position before each physics step.
            Physic.Anchor = Position;
            Physic.Update( gameTime );
            // Interaction bounds follow the simulated rope, so swing hits are only considered near
            // where the rope currently hangs.
            Interaction.Bounds = Physic.Bounds;
        }

        /// <summary>
        /// Game object editor update
        /// </summary>
        /// <param name="gameTime">gameTime</param>
        public override void Editor_Update( GameTime gameTime )
        {
            base.Editor_Update( gameTime );

            Physic.Anchor = Position;
            Physic.Update( gameTime );
        }

        /// <summary>
        /// Drag the object handler in level editor
        /// </summary>
        /// <param name="position">World position of the mouse</param>
        public override void Editor_Drag( Vector2 position )
        {
            base.Editor_Drag( position );
        }
        #endregion Public Methods
    }
}
