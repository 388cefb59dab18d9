/*
 * Draws a screen-filling snowfall that follows the camera. Initialize creates eight looping "snow"
 * animation controllers and 64 particles, each bound to one controller by index. Update advances
 * every controller and moves the particles with a sway, a leftward drift and a fall. Draw wraps
 * each particle into a band around the camera's view rectangle and paints it with its controller's
 * current frame. GetIntensity sets how many particles both Update and Draw handle, and its value
 * is shown in the disabled "SNOW" debug watch category.
 */
#region Using Directives

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.Graphics;

#endregion

namespace Game
{
    /// <summary>
    /// Map object
    /// </summary>
    [CreatorBrowsable]
    public class Snow : DrawableGameObject
    {
        #region Types

        /// <summary>
        /// Snowballs
        /// </summary>
        private class Particle
        {
            /// <summary>
            /// Velocity scales the sway, the drift and the fall together. X and Y grow without
            /// bound and are wrapped only when drawn. Animator is an index into _animators.
            /// </summary>
            public float Velocity;
            public float X;
            public float Y;
            public int Animator;
        }

        #endregion Types

        #region Public

        public Snow()
        {
            ActivationBounds = new RectangleF( 0, 0, 1f, 1f );
            Priority = GameObjectPriority.Background - 1;
            LayerId = MapLayerId.BackgroundLevel;
        }

        public override void Initialize()
        {
            base.Initialize();

            for ( int i = 0; i < 8; i++ )
            {
                SpriteAnimatationController ctl = new SpriteAnimatationController();
                ctl.Play( SpriteSheet["snow"], SpriteAnimationLoop.Circular, -1 );
                _animators.Add( ctl );
            }

            Animator.Play( SpriteSheet["snow"], SpriteAnimationLoop.Circular );
            Sprite.Frame = Animator.Frame;
            Sprite.Position = TransformedPosition;

            for ( int i = 0; i < _particles.Length; ++i )
            {
                Particle p = new Particle();
                // Next(200) yields 0..199, so speeds range from 100 to 299.
                p.Velocity = 100 + Math2.Random.Next( 200 );
                // Start positions cover the viewport plus a 64-unit margin on each side; for
                // example, a 1280-wide viewport gives X in -64..1343.
                p.X = -64 + Math2.Random.Next( GraphicsDevice.Viewport.Width + 128 );
                p.Y = -64 + Math2.Random.Next( GraphicsDevice.Viewport.Height + 128 );
                p.Animator = Math2.Random.Next( _animators.Count );
                _particles[i] = p;
            }

            InitDiagnostics();
        }
        private DebugWatchCategory DebugCategory;

        private void InitDiagnostics()
        {
            DebugCategory = Singleton<DebugWatch>.Instance.Add( "SNOW" );
            DebugCategory.Enabled = false;
            DebugCategory.Add( "Intensity", GetIntensityText );
        }

        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );
            Position = World.Camera.Position;

            for ( int i = 0; i < _animators.Count; ++i )
            {
                SpriteAnimatationController ctl = _animators[i];
                ctl.Update( gameTime );
            }

            float elapsed = gameTime.ElapsedGameSeconds();
            // GetIntensity returns 1, so all 64 particles move; a smaller value would leave the
            // tail of the array both frozen and undrawn.
            int count = (int)( _particles.Length * GetIntensity() );
            for ( int i = 0; i < count; ++i )
            {
                Particle p = _particles[i];
                // Sideways sway whose sign and strength depend on height, because the product of
                // two sines of Y sets its direction.
                p.X += p.Velocity * (float)( elapsed * 0.5 * System.Math.Sin( p.Y * 0.01f ) * System.Math.Sin( p.Y * 0.015f ) );
                p.X -= p.Velocity * elapsed * 0.3f;
                // The fall factor |sin(total ms)| + 0.2 lies between 0.2 and 1.2, so the fall
                // speed of every flake pulses together over time.
                p.Y += p.Velocity * elapsed * (float)( System.Math.Abs( System.Math.Sin( gameTime.TotalGameTime.TotalMilliseconds ) ) + 0.2 );

                _particles[i] = p;
            }
        }

        private float GetIntensity()
        {
            float result = 1f;

            return result;
        }

        public override void Draw()
        {
            if ( World.Edit )
            {
                return;
            }

            int count = (int)( _particles.Length * GetIntensity() );
            for ( int i = 0; i < count; ++i )
            {
                Particle p = _particles[i];

                Vector2 position = Vector2.Zero;

                position.X = p.X;
                position.Y = p.Y;

                position.X -= World.Camera.ViewRectangle.Left;
                position.Y -= World.Camera.ViewRectangle.Top;

                // Wraps the view-relative X into a band 128 units wider than the view that starts
                // 64 units left of it. For example, with Left 1000, width 800 and X 2900: 1900 mod
                // 928 = 44, and minus 64 gives -20, which the check below turns into 780; the
                // world offset then makes it 1780.
                position.X = Math2.Mod( position.X, World.Camera.ViewRectangle.Width + 128 ) - 64;
                if ( position.X < 0 )
                {
                    position.X += World.Camera.ViewRectangle.Width;
                }

                position.Y = Math2.Mod( position.Y, World.Camera.ViewRectangle.Height + 128 ) - 64;
                if ( position.Y < 0 )
                {
                    position.Y += World.Camera.ViewRectangle.Height;
                }
                // Center minus half the width is the view's left edge, so this step turns the
                // wrapped offset back into world coordinates for PaintJobTransformMode.World.
                position.X += World.Camera.ViewRectangle.Center.X - ( World.Camera.ViewRectangle.Width * 0.5f );
                position.Y += World.Camera.ViewRectangle.Center.Y - ( World.Camera.ViewRectangle.Height * 0.5f );

                Painter.DrawSprite( PaintJobTransformMode.World, Texture, _animators[p.Animator].Frame.TexFrame, position, Depth, new Color( Tint ),
                    0f, _animators[p.Animator].Frame.Pivot, Scale, Flipping, Blending, DepthStencilMode, SamplerMode, Passes.Standard );
            }
        }

        /// <summary>
        /// Updates the object in the editor.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Editor_Update( GameTime gameTime )
        {
            base.Editor_Update( gameTime );

            Position = World.Camera.Position;
            EditorBounds = new RectangleF( 0, 0, 100, 100 );
        }

        /// <summary>
        /// Particles share these controllers instead of owning their own, and Update advances all
        /// of them however many particles are active.
        /// </summary>
        private List<SpriteAnimatationController> _animators = new List<SpriteAnimatationController>();
        private Particle[] _particles = new Particle[64];

        private bool GetIntensityText( out string text )
        {
            text = string.Format( "{0:f}", GetIntensity() );
            return true;
        }

        #endregion Public
    }
}
