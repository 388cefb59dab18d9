/*
 * Base class for player movement states, holding the behaviour shared by all of them. The
 * constructor registers Activate, Deactivate, Update and Draw with the owner's state handler, and
 * most properties simply forward to the owning Player. Subclasses call the Check helpers, each of
 * which tests one transition and switches state, returning true when it did. Activate plays the
 * state definition's sounds, vibration and activation or update animation. Update swaps to the
 * update animation once the activation animation completes. Deactivate stops looping cues and
 * plays the exit sound and vibration. StateDef picks between two definitions by the Punk ability.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using Protein;
using Protein.Glue;
using Protein.Input;
using Protein.Content;
using Protein.Graphics;
using Protein.ComponentModel;

namespace Game
{
    public class PlayerBaseState
    {
        #region Fields

        /// <summary>
        /// Only looping cues are kept, so Deactivate can stop them. One-shot sounds are not stored.
        /// </summary>
        private Cue _activateSoundCue;
        private Cue _activateSound2Cue;

        #endregion
        #region Properties

        public HashString Name { get; private set; }

        protected Player Owner { get; private set; }
        protected Vector2 Movement { get { return Owner.Movement; } set { Owner.Movement = value; } }
        protected Vector2 Acceleration { get { return Owner.Acceleration; } set { Owner.Acceleration = value; } }
        protected bool HasElevator { get { return Owner.HasElevator; } }

        protected GameWorld World { get { return Owner.World; } }
        protected InteractionObject Interaction { get { return Owner.Interaction; } }
        protected CollisionQueryResult<InteractionObject> InteractionResult { get { return Owner.InteractionResult; } }
        protected CollisionQueryResult<CollisionObject> CollisionResult { get { return Owner.CollisionResult; } }
        protected InputScheme Input { get { return Owner.Input; } }
        protected bool UseCollision { get {return Owner.UseCollision; } }
        protected bool UseGravity { get { return Owner.UseGravity; } }
        protected PlayerBalancing Balancing { get { return Owner.Balancing; } }
        protected StateHandler StateHandler { get { return Owner.StateHandler; } }
        protected bool AnimationCompleted { get { return Owner.AnimationCompleted; } }
        protected Vector2 Position { get { return Owner.Position; } set { Owner.Position = value; } }
        protected float Depth { get { return Owner.Depth; } }
        protected GameStatistic Statistic { get { return Owner.Statistic; } }
        /// <summary>
        /// Stick direction with Y negated, normalised to unit length. Example: steer (0.3, 0.4)
        /// becomes (0.3, -0.4) and then (0.6, -0.8). A zero stick is left as zero rather than
        /// normalised.
        /// </summary>
        protected Vector2 SteerDir
        {
            get
            {
                Vector2 t = Vector2.Zero;
                t.X = Input.GetValue("steer_x", false);
                t.Y = -Input.GetValue("steer_y", false);
                if (t.LengthSquared() > float.Epsilon)
                {
                    t.Normalize();
                }

                return t;
            }
        }

        protected PlayerStateJump.ActivateData JumpDataCache { get { return Owner.JumpDataCache; } }
        protected PlayerStateJumpfall.ActivateData JumpfallDataCache { get { return Owner.JumpfallDataCache; } }
        protected PlayerStateCatapult.ActivateData CatapultDataCache { get { return Owner.CatapultDataCache; } }
        protected PlayerStateFall.ActivateData FallDataCache { get { return Owner.FallDataCache; } }

        protected PlayerStateDef StateDef1 { get; set; }
        protected PlayerStateDef StateDef2 { get; set; }
        /// <summary>
        /// Re-evaluated on every access, so Deactivate and Update read whichever definition matches
        /// the ability at that moment.
        /// </summary>
        protected PlayerStateDef StateDef
        {
            get
            {
                PlayerStateDef d = StateDef1;
                if (Interaction.HasAbility(PlayerAbility.Punk))
                    d = StateDef2;
                return d;
            }
        }
        #endregion
        #region Methods

        protected void PlayAnimation(HashString frameName, SpriteAnimationLoop loopType)
        {
            Owner.PlayAnimation(frameName, loopType);
        }

        protected void SwitchState(string name, object activateData = null)
        {
            Owner.StateHandler.Switch(name, activateData);
        }

        /// <summary>
        /// Fills the owner's shared jump cache, using the elevator's movement when standing on one,
        /// and passes it to the jump state as activation data.
        /// </summary>
        protected void SwitchToJump(GameTime gameTime)
        {
            if (HasElevator)
            {
                JumpDataCache.JumpFromTransporterBalancing(Owner.Elevator.Movement, gameTime);
            }
            else
            {
                JumpDataCache.JumpBalancing();
            }
            SwitchState("jump", JumpDataCache);
        }

        protected bool IsState(HashString name)
        {
            return name == Owner.StateHandler.Current;
        }

        /// <summary>
        /// First damps horizontal acceleration above the limit by 3.5% per call, whatever the frame
        /// time, snapping to the limit once below it. Example: limit 200, X 300 becomes 289.5. Then
        /// braking pulls X toward zero by deceleration times seconds without crossing zero. It
        /// applies when always is set or the opposite direction is held, and returns true when it
        /// was applied.
        /// </summary>
        protected bool SimulateBrake(GameTime gameTime, bool always, float deceleration, float maximumHorzAcceleration)
        {
            bool fromAir = false;
            Vector2 accel = Acceleration;
            if (Math.Abs(accel.X) > maximumHorzAcceleration)
            {
                accel.X = accel.X * 0.965f;
                if (Math.Abs(accel.X) < maximumHorzAcceleration)
                {
                    accel.X = maximumHorzAcceleration * accel.X.Sign();
                }
            }

            if (accel.X > float.Epsilon)
            {
                if (always || Input.GetPressed("left"))
                {
                    accel.X = accel.X - deceleration * gameTime.ElapsedGameSeconds();
                    accel.X = MathHelper.Max(accel.X, 0);
                    fromAir = true;
                }
            }
            if (accel.X < -float.Epsilon)
            {
                if (always || Input.GetPressed("right"))
                {
                    accel.X = accel.X + deceleration * gameTime.ElapsedGameSeconds();
                    accel.X = MathHelper.Min(accel.X, 0);
                    fromAir = true;
                }
            }

            Acceleration = accel;

            return fromAir;
        }
        
        /// <summary>
        /// These four helpers only forward to the owner and return its result.
        /// </summary>
        protected bool PushUseGravity(bool use)
        {
            return Owner.PushUseGravity(use);
        }
        protected bool PopUseGravity()
        {
            return Owner.PopUseGravity();
        }
        protected bool PushUseCollision(bool use)
        {
            return Owner.PushUseCollision(use);
        }
        protected bool PopUseCollision()
        {
            return Owner.PopUseCollision();
        }
        /// <summary>
        /// direction is -1, 1 or 0 and scales the horizontal wall-jump force, while the vertical
        /// force is negated. StartingAcceleration is set after JumpBalancing so the balancing call
        /// cannot overwrite it.
        /// </summary>
        protected void PerformWalljump(GameTime gameTime, int direction)
        {
            Vector2 jumpForce = Vector2.Zero;
            jumpForce.X = (direction * Balancing.WalljumpJumpForce.X);
            jumpForce.Y = -(Balancing.WalljumpJumpForce.Y);
            Acceleration = Vector2.Zero;
            JumpDataCache.JumpBalancing();
            JumpDataCache.StartingAcceleration = jumpForce;
            StateHandler.Switch("walljump", JumpDataCache);            
        }

        /// <summary>
        /// returns true if we are going to the wallslide. Also, initiates the walljump, if requested
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        protected bool CheckToWall(GameTime gameTime)
        {
            // Checks in order: a wall jump first, then a wall slide, and returns true if either
            // caused a state switch. The bounds come from the current animation frame's collision
            // rectangle.
            RectangleF collisionBounds = Sprite.GetBounds(
                Owner.Animator.Frame,
                Owner.Animator.CollisionRectangle,
                Owner.Position,
                Owner.Scale,
                Owner.Rotation,
                Owner.Flipping);

            // Distance travelled in this frame at the current acceleration.
            Vector2 speed = Acceleration * gameTime.ElapsedGameSeconds();

            // initiate walljump, since we are colliding with a solid terrain
            // walljump accound AABB, which extends the collision bounds by the last
            // horizontal direction

            RectangleF intersectionRect = collisionBounds;
            // Widens the box horizontally by four times the frame's horizontal travel, kept within
            // 5 to 30. Example: X 300 at 0.016 s travels 4.8, giving 19.2.
            intersectionRect.Inflate(MathHelper.Clamp(System.Math.Abs(speed.X) * 4, 5, 30), 0);

            var overlap = World.CollisionHandler.Intersect(
                intersectionRect,
                CollisionType.Terrain);

            if (overlap != null && Balancing.WalljumpEnabled && Input.GetClicked("jump") && overlap.SupportWalljump)
            {
                int dir = 0;
                RectangleF r = RectangleF.Empty;
                RectangleF.Intersection(ref r, intersectionRect, overlap.Bounds);
                // The side of the wall's centre on which the overlap lies gives the push
                // direction: left of centre gives -1, right gives 1, and exactly centred gives 0,
                // meaning no horizontal force.
                if (r.Center.X < overlap.Bounds.Center.X) dir = -1;
                else if (r.Center.X > overlap.Bounds.Center.X) dir = 1;

                PerformWalljump(gameTime, dir);
                return true;
            }

            // initiate wallslide, since we are slideing down
            {
                RectangleF frameBounds = collisionBounds;
                // A tiny widening, so a wall that only touches the player still counts.
                frameBounds.Inflate(0.01f, 0);
                var wall = World.CollisionHandler.Intersect(
                    frameBounds,
                    CollisionType.Terrain);

                // The slide needs positive vertical acceleration, the feature enabled in balancing
                // and a wall that supports sliding.
                if (wall != null && Acceleration.Y > 0 && Balancing.WallslideEnabled && wall.SupportWallslide)
                {
                    // the switch only happens once the current state has been active for a short while
                    if (Owner.StateHandler.ElapsedMilliseconds > 30)
                    {
                        SwitchState("wallslide", null);
                        return true;
                    }
                }
            }

            return false;
        }

        protected bool CheckToFall(GameTime gameTime)
        {
            // Needs positive vertical acceleration or movement, and neither an elevator nor ground
            // contact below.
            if (Acceleration.Y > float.Epsilon || Movement.Y > float.Epsilon)
            {
                if (!HasElevator && !CollisionResult.Bottom) // Base state Fall might not be compatible with dynamic terrain
                {
                    SwitchState("fall", null);
                    return true;
                }
            }

            return false;
        }

        protected bool CheckToJump(GameTime gameTime)
        {
            // jumppad-charge passthrough
            if (Input.GetClickedMilliseconds("jump") <= 60)
            {
                // Accepts the jump when GetClickedMilliseconds for jump reports 60 or less.
                SwitchToJump(gameTime);
                return true;
            }

            return false;
        }

        protected bool CheckToTumble(GameTime gameTime)
        {
            // The -Tumble command-line switch replaces the balancing threshold with 600.
            float t = Balancing.FallTumbleThreshold;
            if (Commandline.GetBool("-Tumble", false))
            {
                t = 600;
            }

            if (Balancing.TumbleEnabled && Acceleration.Y >= t)
            {
                SwitchState("tumble", null);
                return true;
            }

            return false;
        }

        protected bool CheckToGlide(GameTime gameTime)
        {
            // Gliding needs the glide input held for at least GlideOpenDuration milliseconds.
            if (Balancing.GlideEnabled && Input.GetPressedMilliseconds("glide") >= Balancing.GlideOpenDuration)
            {
                StateHandler.Switch("glide", null);
                return true;
            }
            return false;
        }

        protected bool CheckToWalk(GameTime gameTime)
        {
            // Either horizontal direction held switches to walking.
            if (Input.GetPressed("left") || Input.GetPressed("right"))
            {
                SwitchState("walk", null);
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Registers this state's callbacks with the owner's state handler under Name, so the owner
        /// and its StateHandler must already exist.
        /// </summary>
        public PlayerBaseState(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
        {
            Name = name;
            Owner = owner;
            StateDef1 = def1;
            StateDef2 = def2;
            Owner.StateHandler.Register(Name, Activate, Deactivate, Update, Draw);
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// True from Activate while the activation animation plays. Update clears it when switching
        /// to the update animation.
        /// </summary>
        protected bool IsPlayingActivateGraphic { get; private set; }

        /// <summary>
        /// An empty name plays nothing and leaves the cue null. A looping sound is created as an
        /// instance, returned through soundCue and played. A one-shot sound is played directly and
        /// leaves the cue null.
        /// </summary>
        private void PlaySound(HashString soundName, bool isLoop, out Cue soundCue)
        {
            soundCue = null;
            if (!HashString.IsNullOrEmpty(soundName))
            {
                if (isLoop)
                {
                    soundCue = World.Sounds.CreateInstance(soundName);
                    if (soundCue != null)
                    {
                        soundCue.Play();
                    }
                }
                else
                {
                    World.Sounds.Play(soundName);
                }
            }
        }

        /// <summary>
        /// MuzzleOffset is taken from the definition first. Then both activation sounds play, and
        /// the activation animation runs if set, otherwise the update animation runs straight away.
        /// </summary>
        public virtual void Activate(object data)
        {
            Owner.MuzzleOffset = StateDef.MuzzleOffset;

            PlaySound(StateDef.ActivateSound, StateDef.ActivateSoundLoop, out _activateSoundCue);
            PlaySound(StateDef.ActivateSound2, StateDef.ActivateSound2Loop, out _activateSound2Cue);

            if (!HashString.IsNullOrEmpty(StateDef.ActivateGraphic))
            {
                PlayAnimation(StateDef.ActivateGraphic, StateDef.ActivateLoop);
                IsPlayingActivateGraphic = true;
            }
            else
            {
                PlayAnimation(StateDef.UpdateGraphic, StateDef.UpdateLoop);
                IsPlayingActivateGraphic = false;
            }

            if (!HashString.IsNullOrEmpty(StateDef.ActivateVibration))
            {
                World.Vibrations.Play(StateDef.ActivateVibration);
            }
        }

        /// <summary>
        /// AsAuthored lets each looping cue end the way its sound data defines. The references are
        /// cleared so that a second Deactivate does nothing to them.
        /// </summary>
        public virtual void Deactivate()
        {
            if (_activateSoundCue != null)
            {
                _activateSoundCue.Stop(AudioStopOptions.AsAuthored);
                _activateSoundCue = null;
            }

            if (_activateSound2Cue != null)
            {
                _activateSound2Cue.Stop(AudioStopOptions.AsAuthored);
                _activateSound2Cue = null;
            }

            if (!HashString.IsNullOrEmpty(StateDef.DeactivateSound))
            {
                World.Sounds.Play(StateDef.DeactivateSound);
            }

            if (!HashString.IsNullOrEmpty(StateDef.DeactivateVibration))
            {
                World.Vibrations.Play(StateDef.DeactivateVibration);
            }
        }

        /// <summary>
        /// Base states have nothing to reset.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Switches once from the finished activation animation to the update animation. The flag
        /// is cleared so this does not repeat. If there is no update graphic, the activation
        /// animation stays.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (Owner.Animator.Completed && IsPlayingActivateGraphic && !HashString.IsNullOrEmpty(StateDef.UpdateGraphic))
            {
                IsPlayingActivateGraphic = false;
                PlayAnimation(StateDef.UpdateGraphic, StateDef.UpdateLoop);
            }
        }

        /// <summary>
        /// Base states draw nothing of their own.
        /// </summary>
        public virtual void Draw()
        {
        }

        /// <summary>
        /// returns true if a state change was initiated
        /// </summary>
        public virtual bool HandleInteraction(GameTime gameTime)
        {
            // Base states never start a state change from an interaction.
            return false;
        }
    }
}
