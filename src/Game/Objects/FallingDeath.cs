/*
 * A hazard that hangs over a Trail area, drops when the player enters that area or an Activate
 * trigger fires, and kills or stuns what it hits while falling. Its StateHandler steps through
 * idle, release (skipped when ReleaseFrameName is empty), fall, crash and, with Loop, wait, which
 * calls Reset after LoopDelay milliseconds. The player-contact property is live only in idle, and
 * the death property only from fall onward. UpdateInteractionRectangle matches the interaction
 * bounds to this, using the trail area in idle and the sprite rectangle afterwards.
 */
namespace Game
{
    using Protein;
    using Protein.ComponentModel;
    using Protein.Graphics;
    using System;
    using System.Drawing.Design;
    using Microsoft.Xna.Framework;
    using System.Linq.Expressions;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Media;
    
    // This object falls down when triggered.
    [CreatorBrowsable]
    public class FallingDeath : DrawableGameObject, 
                                TrailWanderer,
                                IInteractableObject,
                                ITriggerableObject
    {
        /// <summary>
        /// Reused on every fall step. Its Movement is the step after wall collision resolves it,
        /// and it is also handed to whatever the object hits.
        /// </summary>
        private CollisionQueryResult<CollisionObject> _collisionResult;
        /// <summary>
        /// Acts as a velocity: each fall step adds AccelerationX/Y times elapsed seconds, then
        /// scales by elapsed seconds again to get the step. With AccelerationY 2500 at 60 steps per
        /// second, the first step gives about 41.7 and a move of about 0.7. After one second it
        /// reaches about 2500, a move of about 41.7 per step.
        /// </summary>
        private Vector2 _acceleration;
        /// <summary>
        /// Active only in idle. Its dispatch starts the drop, and while it is active the
        /// interaction bounds cover the whole trail area.
        /// </summary>
        private PlayerContactInteractionProperty _playerContactProperty;
        /// <summary>
        /// Active only from fall onward; it switches off after its first accepted hit and on the
        /// next idle.
        /// </summary>
        private DeathInteractionProperty _deathProperty;

        // --------------------------------------------------
        // PUBLIC PROPERTIES
        // --------------------------------------------------
        
        [ContentSerializerIgnore]
        [Browsable(false)]
        public InteractionObject Interaction { get; private set; }
        
        /// <summary>
        /// Whatever the adapter supports, plus Activate, which OnTrigger maps to TriggerFall while
        /// idle. A new adapter is built on every read.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        public TriggerAction SupportedTriggerActions
        {
            get
            {
                TriggerableGameObjectAdapter triggerableGameObject = new TriggerableGameObjectAdapter(this);

                return triggerableGameObject.SupportedTriggerActions | TriggerAction.Activate;
            }
        }

        /// <summary>
        /// Its first point is the resting position, restored on Initialize, on Reset and on each
        /// editor draw; its Bounds are the interaction area while idle.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Browsable(false)]
        [Description("When Player comes into the rectangle/area of the Trail, the object starts to release.")]
        public Trail Trail { get; set; }
        
        [ContentSerializer(Optional = true)]
        [Description("SpriteFrame-name when object is releasing.")]
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        public HashString ReleaseFrameName { get; set; }
        
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        [Description("SpriteFrame-name when object is falling.")]
        public HashString FallFrameName { get; set; }
        
        /// <summary>
        /// Each fall step adds this, scaled by elapsed seconds, to the velocity in _acceleration.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Value that moves the object sidewards. Positive values move to the right, negative to the left.")]
        public float AccelerationX { get; set; }
        
        [ContentSerializer(Optional = true)]
        [Description("Value that moves the object vertically. Positive values pull down, negative push up.")]
        public float AccelerationY { get; set; }
        
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        [Description("SpriteFrame-name when object is crashing into collision.")]
        public HashString CrashFrameName { get; set; }
        
        [ContentSerializer(Optional = true)]
        [Description("Loop.")]
        public bool Loop { get; set; }
        
        /// <summary>
        /// Compared with the time spent in the wait state. The default 2000 gives two seconds
        /// between the end of the crash animation and Reset.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Delay in milliseconds to wait before the object loops.")]
        public int LoopDelay { get; set; }
    
        /// <summary>
        /// Copied into the death context, together with KillPlayer and KillEnemy, on each accepted
        /// hit.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Stun Player.")]
        public bool StunPlayer { get; set; }
        
        [ContentSerializer(Optional = true)]
        [Description("Kill Player.")]
        public bool KillPlayer { get; set; }
        
        [ContentSerializer(Optional = true)]
        [Description("Kill Enemy.")]
        public bool KillEnemy { get; set; }

        /// <summary>
        /// Drives the five states registered in Initialize.
        /// </summary>
        private StateHandler StateHandler = new StateHandler();

        // --------------------------------------------------
        // C'TOR/D'TOR
        // --------------------------------------------------
        
        public FallingDeath()
            : base()
        {
            Trail = new Trail();
            
            FallFrameName = HashString.Empty;
            ReleaseFrameName = HashString.Empty;
            CrashFrameName = HashString.Empty;
            
            // By default the object kills players and enemies and does not stun.
            StunPlayer = false;
            KillPlayer = true;
            KillEnemy = true;

            _collisionResult = new CollisionQueryResult<CollisionObject>();

            AccelerationX = 0.0f;
            // 2500 pulls straight down with no sideways drift.
            AccelerationY = 2500.0f;

            LoopDelay = 2000;
        }

        public ITrail GetTrailInterface()
        {
            return Trail;
        }

        // --------------------------------------------------
        // PUBLIC METHODS
        // --------------------------------------------------
        
        // Triggers the object to fall down, regardless
        // if Player is in the trail rectangle or not.
        public void TriggerFall()
        {
            // Clearing Terminated lets a finished non-looping object fall again. Turning contact
            // off also ends the trail-sized bounds, and the release state is skipped.
            Terminated = false;
            _playerContactProperty.Deactivate();

            StateHandler.Switch("fall");
        }

        // --------------------------------------------------
        // PUBLIC METHODS
        // --------------------------------------------------
         
        public bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            // The object handles Activate itself only while idle, which it detects by the contact
            // property being active; in other states, and for other actions, the adapter handles
            // the trigger.
            if (args.Action == TriggerAction.Activate && _playerContactProperty.IsActive())
            {
                TriggerFall();
                
                return true;
            }

            TriggerableGameObjectAdapter triggerableGameObject = new TriggerableGameObjectAdapter(this);

            return triggerableGameObject.OnTrigger(sender, args);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Both interaction properties bind to Interaction, so it must exist before they are
            // created.
            Interaction = new InteractionObject(this, World.Map.Interaction);

            _playerContactProperty = new PlayerContactInteractionProperty(Interaction, 
                                                                          DispatchPlayerContactInteraction);
            _deathProperty = new DeathInteractionProperty(Interaction, 
                                                          DispatchDeathInteraction);

            StateHandler.Register("idle", 
                                  State_IdleActivate,
                                  State_IdleDeactivate,
                                  null,
                                  null);
            StateHandler.Register("release", 
                                  State_ReleaseActivate,
                                  null,
                                  State_ReleaseUpdate,
                                  null);
            StateHandler.Register("fall", 
                                  State_FallActivate,
                                  State_FallDeactivate,
                                  State_FallUpdate,
                                  null);
            StateHandler.Register("crash", 
                                  State_CrashActivate,
                                  null,
                                  State_CrashUpdate,
                                  null);
            StateHandler.Register("wait", 
                                  null,
                                  null,
                                  State_WaitUpdate,
                                  null);
            // Idle arms the contact property and keeps the death property off.
            StateHandler.Switch("idle");

            if (!Trail.Empty)
            {
                // Starts at the trail's first point when the trail has any.
                Position = Trail.First;
            }
        }
        
        public override void Reset()
        {
            // Returns the object to its resting state; State_WaitUpdate and a looping Deactivate
            // also call this.
            base.Reset();
            
            // Zeroing the velocity makes the next fall start at rest.
            _acceleration = Vector2.Zero;

            _collisionResult.Clear();
            _deathProperty.Deactivate();
            _playerContactProperty.Deactivate();

            if (!Trail.Empty)
            {
                Position = Trail.First;
            }
            
            // Entering idle re-arms the contact property, so the bounds refresh below picks the
            // trail area.
            StateHandler.Switch("idle");
            
            Interaction.Enabled = true;
            
            UpdateInteractionRectangle();
        }

        public override void Activate()
        {
            base.Activate();
            
            Interaction.Enabled = true;
        }

        public override void Deactivate()
        {
            // Leaving the active set while not idle restarts a looping object at once and marks
            // any other object terminated. An idle object only has its interaction disabled.
            if (StateHandler.Current != new HashString("idle"))
            {
                if (Loop)
                {
                    Reset();
                }
                else
                {
                    Terminated = true;
                }
            }

            base.Deactivate();
            
            Interaction.Enabled = false;
        }
        
        // --------------------------------------------------
        // PRIVATE METHODS
        // --------------------------------------------------
        
        private void UpdateInteractionRectangle()
        {
            // If still in idle state, we need to use the
            // trail's area here as a dummy interaction
            // rectangle so players can't go through.
            if (_playerContactProperty.IsActive())
            {
                Interaction.Bounds = Trail.Bounds;
            }
            else
            {
                // With contact off, the bounds come from the current animation frame's interaction
                // rectangle, with rotation and flipping applied.
                Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, 
                                                      Rotation, 
                                                      Flipping);
            }
        }
        
        // --------------------------------------------------
        
        public override void Update(GameTime gameTime)
        {
            // Bounds are taken from the state as it stands at the start of the tick;
            // State_ReleaseActivate and Reset refresh them on their own.
            UpdateInteractionRectangle();
            
            base.Update(gameTime);

            StateHandler.Update(gameTime);
        }
        
        // --------------------------------------------------
        
        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            FallingDeath fall = dest as FallingDeath;

            if (fall != null)
            {
                // The trail is transferred through Trail.Copy with the destination's trail.
                Trail.Copy(fall.Trail);
                
                fall.ReleaseFrameName = ReleaseFrameName;
                fall.FallFrameName = FallFrameName;
                fall.AccelerationX = AccelerationX;
                fall.AccelerationY = AccelerationY;
                fall.CrashFrameName = CrashFrameName;
                fall.Loop = Loop;
                fall.LoopDelay = LoopDelay;
                fall.KillPlayer = KillPlayer;
                fall.KillEnemy = KillEnemy;
                fall.StunPlayer = StunPlayer;
            }
        }

        // --------------------------------------------------
        
        public override void Editor_Update(GameTime gameTime)
        {
            // Keeps the bounds refreshed while editing.
            UpdateInteractionRectangle();
            
            base.Editor_Update(gameTime);
        }
        
        public override void Editor_Draw()
        {
            base.Editor_Draw();
                        
            if (!Trail.Empty)
            {
                // In the editor the object is pinned to the trail's first point; Editor_Drag moves
                // the trail so the two stay together.
                Position = Trail.First;
            }

            Trail.DrawDiagnostics();
            // Outlines the trail area in plum as editor coverage.
            Painter.DrawRectangleOutline(PaintJobTransformMode.World, Trail.Bounds, Depth, Color.Plum, PaintPass.EditorCoverage);
        }
        
        public override void Editor_Drag(Vector2 position)
        {
            // The offset is taken before base.Editor_Drag changes Position, so the trail and the
            // object move by the same amount.
            Trail.Move(position - Position);

            base.Editor_Drag(position);
        }

        // --------------------------------------------------
        // PRIVATE MEMBERS
        // --------------------------------------------------
        
        private void DispatchPlayerContactInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
        {
            _playerContactProperty.Deactivate();
            
            // When ReleaseFrameName is empty, the release state is skipped and the object drops at
            // once.
            StateHandler.Switch(HashString.IsNullOrEmpty(ReleaseFrameName) ? "fall" : "release");
        }

        private void DispatchDeathInteraction(InteractionObject sender, ref DeathInteractionProperty.Context context)
        {
            // A partner whose bounds do not overlap the current interaction bounds is ignored, and
            // the property stays active.
            if (!Interaction.Bounds.Intersects(sender.Bounds))
            {
                return;
            }

            // Only the first overlapping partner in each fall gets the context; the property stays
            // off until the next fall.
            _deathProperty.Deactivate();

            context.KillPlayer = KillPlayer;
            context.KillEnemy = KillEnemy;
            context.StunPlayer = StunPlayer;
            // Hands the victim the last resolved fall step.
            context.Movement = _collisionResult.Movement;
        }
        
        private void State_IdleActivate(object data)
        {
            _playerContactProperty.Activate();
            // In idle the object cannot hurt anything.
            _deathProperty.Deactivate();
            
            PlayAnimation(FrameName, Looptype);
        }
        
        private void State_IdleDeactivate()
        {
            _playerContactProperty.Deactivate();
        }

        private void State_ReleaseActivate(object data)
        {
            // Played once; State_ReleaseUpdate waits for Animator.Completed.
            PlayAnimation(ReleaseFrameName, SpriteAnimationLoop.None);
            
            // The dispatch has already turned contact off, so this call switches the bounds to the
            // sprite rectangle now rather than on the next tick.
            UpdateInteractionRectangle();
        }

        private void State_ReleaseUpdate(GameTime gameTime)
        {
            if (Animator.Completed)
            {
                StateHandler.Switch("fall");
            }
        }

        private void State_FallActivate(object data)
        {
            // Each fall begins with an empty collision result.
            _collisionResult.Clear();
            
            PlayAnimation(FallFrameName, SpriteAnimationLoop.None);
            
            // Can't be activated/deactivated by player in this state.
            _playerContactProperty.Deactivate();
            
            // Now it can affect NPCs and Monsters.
            _deathProperty.Activate();
        }

        private void State_FallDeactivate()
        {
            // Zeroed on leaving fall, so a later fall starts at rest.
            _acceleration = Vector2.Zero;
        }

        private void State_FallUpdate(GameTime gameTime)
        {
            _acceleration.X += gameTime.ElapsedGameSeconds() * AccelerationX;
            _acceleration.Y += gameTime.ElapsedGameSeconds() * AccelerationY;
            
            Vector2 movement = _acceleration * gameTime.ElapsedGameSeconds();
            RectangleF bounds = Sprite.GetBounds(Animator.CollisionRectangle, 
                                                 Rotation, 
                                                 Flipping);
            // Only walls are queried, along this step's movement; the result holds the resolved
            // movement and whether anything blocked it.
            World.CollisionHandler.Query(bounds, 
                                         CollisionType.Wall, 
                                         movement, 
                                         _collisionResult);
            // Position takes the resolved movement even on the step that hits, before the switch
            // to crash.
            Position += _collisionResult.Movement;
            
            if (!_collisionResult.None)
            {
                // Crashed into collision.
                StateHandler.Switch("crash");
                
                return;
            }
        }

        private void State_CrashActivate(object data)
        {
            PlayAnimation(CrashFrameName, SpriteAnimationLoop.None);
        }

        private void State_CrashUpdate(GameTime gameTime)
        {
            if (Animator.Completed)
            {
                // After the crash animation, Loop leads to wait; otherwise the object is marked
                // terminated and stays in crash.
                if (Loop)
                {
                    StateHandler.Switch("wait");
                }
                else
                {
                    Terminated = true;
                }
            }
        }

        private void State_WaitUpdate(GameTime gameTime)
        {
            // Counts time spent in wait. At LoopDelay, Reset returns the object to the trail start
            // in idle.
            if (StateHandler.ElapsedMilliseconds >= LoopDelay)
            {
                Reset();
            }
        }
    }
}
