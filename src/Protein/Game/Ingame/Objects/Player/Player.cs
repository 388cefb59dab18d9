/*
 * Steers the controllable player through the world each frame. The constructor builds two matching
 * sets of state definitions, the state handler, the input scheme and reusable result and data
 * objects. Initialize must run before Reset and Update, because it sets up the statistic, the
 * interaction object, the bindings and the state list. Update reads the pad and derives a clamped
 * movement with a fall step. It lets the current state adjust that movement, collides it with the
 * world and moves the player. It then runs the interactions from PlayerInteraction.cs, shooting
 * and the camera, in that order. Gravity and collision are switched only through matching push and
 * pop calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Protein;
using Protein.ComponentModel;
using Protein.Graphics;

namespace Game
{
	/// <summary>
	/// The controllable player: reads the pad, runs its states, moves through the world's collision with gravity,
	/// rides elevators, takes what the level objects offer and respawns at the last checkpoint.
	/// Read by <see cref="PlayerReader"/>; the second set of state definitions is used while the punk ability is on.
	/// </summary>
	public partial class Player : DrawableGameObject, IPlayableGameObject, IInteractableObject
	{
		#region Properties

		/// <summary>
		/// Created once here and handed to the jump, jumpfall and fall data caches, so those caches
		/// and Update read the same tuning instance.
		/// </summary>
		public PlayerBalancing Balancing { get; private set; }
		public int MotionBlurCount { get; set; }

		/// <summary>
		/// Each definition is built with this player as owner; Initialize pairs every entry of this
		/// set with the same-named entry of the second set when it creates the state objects.
		/// </summary>
		public PlayerStateDef StateDefIdle1 { get; private set; }
		public PlayerStateDef StateDefWalk1 { get; private set; }
		public PlayerStateDef StateDefDie1 { get; private set; }
		public PlayerStateDef StateDefGrind1 { get; private set; }
		public PlayerStateDef StateDefJump1 { get; private set; }
		public PlayerStateDef StateDefDoubleJump1 { get; private set; }
		public PlayerStateDef StateDefJumpfall1 { get; private set; }
		public PlayerStateDef StateDefPowerup1 { get; private set; }
		public PlayerStateDef StateDefGlide1 { get; private set; }
		public PlayerStateDef StateDefBrake1 { get; private set; }
		public PlayerStateDef StateDefFall1 { get; private set; }
		public PlayerStateDef StateDefBounce1 { get; private set; }
		public PlayerStateDef StateDefWallslide1 { get; private set; }
		public PlayerStateDef StateDefCatapult1 { get; private set; }
		public PlayerStateDef StateDefWalljump1 { get; private set; }
		public PlayerStateDef StateDefSwim1 { get; private set; }
		public PlayerStateDef StateDefTumble1 { get; private set; }
		public PlayerStateDef StateDefGroundPound1 { get; private set; }
		public PlayerStateDef StateDefStun1 { get; private set; }

		public PlayerStateDef StateDefIdle2 { get; private set; }
		public PlayerStateDef StateDefWalk2 { get; private set; }
		public PlayerStateDef StateDefDie2 { get; private set; }
		public PlayerStateDef StateDefGrind2 { get; private set; }
		public PlayerStateDef StateDefJump2 { get; private set; }
		public PlayerStateDef StateDefDoubleJump2 { get; private set; }
		public PlayerStateDef StateDefJumpfall2 { get; private set; }
		public PlayerStateDef StateDefPowerup2 { get; private set; }
		public PlayerStateDef StateDefGlide2 { get; private set; }
		public PlayerStateDef StateDefBrake2 { get; private set; }
		public PlayerStateDef StateDefFall2 { get; private set; }
		public PlayerStateDef StateDefBounce2 { get; private set; }
		public PlayerStateDef StateDefWallslide2 { get; private set; }
		public PlayerStateDef StateDefCatapult2 { get; private set; }
		public PlayerStateDef StateDefWalljump2 { get; private set; }
		public PlayerStateDef StateDefSwim2 { get; private set; }
		public PlayerStateDef StateDefTumble2 { get; private set; }
		public PlayerStateDef StateDefGroundPound2 { get; private set; }
		public PlayerStateDef StateDefStun2 { get; private set; }

		/// <summary>Movement of this frame in pixels.</summary>
		[ContentSerializerIgnore, Browsable(false)]
		public Vector2 Movement { get; set; }

		/// <summary>Velocity in pixels per second, driven by the states.</summary>
		[ContentSerializerIgnore, Browsable(false)]
		public Vector2 Acceleration { get; set; }

		/// <summary>
		/// Set by HandleTransport to the owner of the elevator being ridden and null otherwise;
		/// UpdateInteractionBounds lengthens the feet by its downward movement.
		/// </summary>
		[ContentSerializerIgnore, Browsable(false)]
		public ElevatorBase Elevator { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public bool HasElevator { get { return Elevator != null; } }

		/// <summary>
		/// Created in InitializeInteraction, so it is null until Initialize has run.
		/// </summary>
		[ContentSerializerIgnore, Browsable(false)]
		public InteractionObject Interaction { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public CollisionQueryResult<InteractionObject> InteractionResult { get; private set; }

		/// <summary>
		/// Reused every frame; between frames it still holds the contacts of the last movement,
		/// which Update reads before the new query.
		/// </summary>
		[ContentSerializerIgnore, Browsable(false)]
		public CollisionQueryResult<CollisionObject> CollisionResult { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public InputScheme Input { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public StateHandler StateHandler { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public GameStatistic Statistic { get; private set; }

		/// <summary>
		/// Changed only by PushUseCollision and PopUseCollision; Update skips the world query and
		/// clears the contacts while it is false.
		/// </summary>
		[ContentSerializerIgnore, Browsable(false)]
		public bool UseCollision { get; private set; }

		/// <summary>
		/// While false, Update adds no fall step to the movement.
		/// </summary>
		[ContentSerializerIgnore, Browsable(false)]
		public bool UseGravity { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public bool AnimationCompleted { get { return Animator.Completed; } }

		/// <summary>Where shots leave the player, relative to its position when facing right.</summary>
		[ContentSerializerIgnore, Browsable(false)]
		public Vector2 MuzzleOffset { get; set; }

		/// <summary>
		/// The data caches are reused objects passed as the data argument of state switches, so a
		/// switch does not need a new object; Reset restores each of them.
		/// </summary>
		[ContentSerializerIgnore, Browsable(false)]
		public PlayerStateJump.ActivateData JumpDataCache { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public PlayerStateJumpfall.ActivateData JumpfallDataCache { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public PlayerStateCatapult.ActivateData CatapultDataCache { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public PlayerStateFall.ActivateData FallDataCache { get; private set; }

		[ContentSerializerIgnore, Browsable(false)]
		public PlayerStateSwim.ActivateData SwimDataCache { get; private set; }

		#endregion

		#region Fields

		/// <summary>
		/// The stacks hold the value each push replaced, so nested pushes unwind in reverse order.
		/// </summary>
		private readonly Stack<bool> _useGravityStack = new Stack<bool>();
		private readonly Stack<bool> _useCollisionStack = new Stack<bool>();
		private readonly List<PlayerBaseState> _states = new List<PlayerBaseState>();
		private Vector2 _startPosition;

		#endregion

		public Player()
		{
			Priority = GameObjectPriority.Player;

			Balancing = new PlayerBalancing();

			StateDefIdle1 = new PlayerStateDef(this);
			StateDefWalk1 = new PlayerStateDef(this);
			StateDefDie1 = new PlayerStateDef(this);
			StateDefGrind1 = new PlayerStateDef(this);
			StateDefJump1 = new PlayerStateDef(this);
			StateDefDoubleJump1 = new PlayerStateDef(this);
			StateDefJumpfall1 = new PlayerStateDef(this);
			StateDefPowerup1 = new PlayerStateDef(this);
			StateDefGlide1 = new PlayerStateDef(this);
			StateDefBrake1 = new PlayerStateDef(this);
			StateDefFall1 = new PlayerStateDef(this);
			StateDefBounce1 = new PlayerStateDef(this);
			StateDefWallslide1 = new PlayerStateDef(this);
			StateDefCatapult1 = new PlayerStateDef(this);
			StateDefWalljump1 = new PlayerStateDef(this);
			StateDefSwim1 = new PlayerStateDef(this);
			StateDefTumble1 = new PlayerStateDef(this);
			StateDefGroundPound1 = new PlayerStateDef(this);
			StateDefStun1 = new PlayerStateDef(this);

			StateDefIdle2 = new PlayerStateDef(this);
			StateDefWalk2 = new PlayerStateDef(this);
			StateDefDie2 = new PlayerStateDef(this);
			StateDefGrind2 = new PlayerStateDef(this);
			StateDefJump2 = new PlayerStateDef(this);
			StateDefDoubleJump2 = new PlayerStateDef(this);
			StateDefJumpfall2 = new PlayerStateDef(this);
			StateDefPowerup2 = new PlayerStateDef(this);
			StateDefGlide2 = new PlayerStateDef(this);
			StateDefBrake2 = new PlayerStateDef(this);
			StateDefFall2 = new PlayerStateDef(this);
			StateDefBounce2 = new PlayerStateDef(this);
			StateDefWallslide2 = new PlayerStateDef(this);
			StateDefCatapult2 = new PlayerStateDef(this);
			StateDefWalljump2 = new PlayerStateDef(this);
			StateDefSwim2 = new PlayerStateDef(this);
			StateDefTumble2 = new PlayerStateDef(this);
			StateDefGroundPound2 = new PlayerStateDef(this);
			StateDefStun2 = new PlayerStateDef(this);

			StateHandler = new StateHandler();
			Input = new InputScheme();
			CollisionResult = new CollisionQueryResult<CollisionObject>();
			InteractionResult = new CollisionQueryResult<InteractionObject>();
			UseGravity = true;
			UseCollision = true;

			// The caches built with Balancing read the same tuning instance as the player.
			JumpDataCache = new PlayerStateJump.ActivateData(Balancing);
			JumpfallDataCache = new PlayerStateJumpfall.ActivateData(Balancing);
			CatapultDataCache = new PlayerStateCatapult.ActivateData();
			FallDataCache = new PlayerStateFall.ActivateData(Balancing);
			SwimDataCache = new PlayerStateSwim.ActivateData();
		}

		#region GameObject

		public override void Initialize()
		{
			base.Initialize();

			// Captured once here; Reset falls back to it whenever no checkpoint has been reached.
			_startPosition = Position;

			// GetService returns object, so the cast needs the statistic service registered;
			// without it the next line throws a NullReferenceException.
			IGameStatisticService statistic = (IGameStatisticService)Game.Services.GetService(typeof(IGameStatisticService));
			Statistic = statistic.GameStatistic;

			InitializeInput();
			InitializeInteraction();

			// List order matters: UpdateInteraction asks each state's HandleInteraction in this
			// order and stops at the first that returns true, so earlier states take precedence.
			_states.Add(new PlayerStateIdle(this, "idle", StateDefIdle1, StateDefIdle2));
			_states.Add(new PlayerStateWalk(this, "walk", StateDefWalk1, StateDefWalk2));
			_states.Add(new PlayerStateBrake(this, "brake", StateDefBrake1, StateDefBrake2));
			_states.Add(new PlayerStateJump(this, "jump", StateDefJump1, StateDefJump2));
			_states.Add(new PlayerStateJump(this, "doublejump", StateDefDoubleJump1, StateDefDoubleJump2));
			_states.Add(new PlayerStateJump(this, "walljump", StateDefWalljump1, StateDefWalljump2));
			_states.Add(new PlayerStateJumpfall(this, "jumpfall", StateDefJumpfall1, StateDefJumpfall2));
			_states.Add(new PlayerStateFall(this, "fall", StateDefFall1, StateDefFall2));
			_states.Add(new PlayerStateGlide(this, "glide", StateDefGlide1, StateDefGlide2));
			_states.Add(new PlayerStateWallslide(this, "wallslide", StateDefWallslide1, StateDefWallslide2));
			_states.Add(new PlayerStateSwim(this, "swim", StateDefSwim1, StateDefSwim2));
			_states.Add(new PlayerStateGrind(this, "grind", StateDefGrind1, StateDefGrind2));
			_states.Add(new PlayerStateCatapult(this, "catapult", StateDefCatapult1, StateDefCatapult2));
			_states.Add(new PlayerStateStun(this, "stun", StateDefStun1, StateDefStun2));
			_states.Add(new PlayerStateTumble(this, "tumble", StateDefTumble1, StateDefTumble2));
			_states.Add(new PlayerStatePowerup(this, "powerup", StateDefPowerup1, StateDefPowerup2));
			_states.Add(new PlayerStateDie(this, "die", StateDefDie1, StateDefDie2));
			_states.Add(new PlayerStateBounce(this, "bounce", StateDefBounce1, StateDefBounce2));
			_states.Add(new PlayerStateGroundPound(this, "groundpound", StateDefGroundPound1, StateDefGroundPound2));

			// Every state is initialized only after all of them are registered.
			for (int i = 0; i < _states.Count; ++i)
				_states[i].Initialize();
		}

		/// <summary>
		/// Puts the player at the last checkpoint (or where the level placed it), standing and with its first abilities.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			// The as cast yields null both when no checkpoint was reached and when the last one is
			// not a Checkpoint; either way the start position is used.
			Checkpoint checkpoint = World.CheckpointedHandler.LastCheckpoint as Checkpoint;
			Position = checkpoint != null ? checkpoint.PlayerSpawnPosition : _startPosition;
			Movement = Vector2.Zero;
			Acceleration = Vector2.Zero;
			Flipping = SpriteFlipping.None;

			JumpDataCache.JumpBalancing();
			JumpfallDataCache.Reset();
			CatapultDataCache.Reset();
			FallDataCache.Reset();
			SwimDataCache.Reset();

			for (int i = 0; i < _states.Count; ++i)
				_states[i].Reset();

			// Restores the base abilities, clears contacts and elevator, and rebuilds the
			// interaction bounds at the new position before the state switch.
			ResetInteraction();
			CollisionResult.Clear();

			// The idle state is entered with null data; CameraTarget below depends on this, since
			// the stick look only applies in idle.
			StateHandler.Switch("idle", null);

			// The camera jumps straight to its spawn position here instead of easing over from
			// where it was.
			if (World.Camera != null)
				World.Camera.SetPosition(checkpoint != null ? checkpoint.CameraSpawnPosition : CameraTarget);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			float dt = gameTime.ElapsedGameSeconds();
			Input.Update(gameTime);

			// The states see the movement the acceleration asks for; they may replace it (grind, powerup).
			Vector2 maxMovement = Balancing.MaxMovement * dt;
			// Vector2.Clamp limits each axis separately. Example: MaxMovement (600, 900) and dt
			// 0.016 give limits (9.6, 14.4); an Acceleration of (800, -200) asks for (12.8, -3.2)
			// and yields (9.6, -3.2).
			Vector2 movement = Vector2.Clamp(Acceleration * dt, -maxMovement, maxMovement);
			// Example: FallGravity 1500 and dt 0.02 add 1500 * 0.02 * 0.02 = 0.6 pixels downward;
			// a rising player (negative Acceleration.Y) gets nothing.
			if (UseGravity && Acceleration.Y >= 0.0f)
			{
				// one frame of falling from rest presses the player on the ground, or lets it notice the edge (a rising
				// player is not pulled: its state's gravity shapes the jump)
				movement.Y += Balancing.FallGravity * dt * dt;
			}
			// Published before the states run, so the current state reads this frame's proposed
			// movement through Movement.
			Movement = movement;

			// The contacts are those of the last frame's movement, worked out before its state changed the acceleration:
			// a player that rises in this frame (a swim stroke begun on the floor) has left the floor that movement met.
			if (movement.Y < 0.0f && CollisionResult.Bottom)
				CollisionResult.Clear();

			// The state runs between computing Movement and the collision query, so whatever
			// Movement and Acceleration it leaves are what gets collided and applied.
			StateHandler.Update(gameTime);

			// Facing follows the acceleration after the state has run; an X acceleration within
			// float.Epsilon of zero keeps the previous facing.
			if (Acceleration.X > float.Epsilon)
				Flipping = SpriteFlipping.None;
			else if (Acceleration.X < -float.Epsilon)
				Flipping = SpriteFlipping.Horizontally;

			if (UseCollision)
			{
				// The query uses the bounds at the current position and writes the allowed
				// movement into CollisionResult, which replaces Movement.
				World.CollisionHandler.Query(CollisionBounds, CollisionType.Normal, Movement, CollisionResult);
				Movement = CollisionResult.Movement;
			}
			else
			{
				// Without a query the old contacts are dropped, so next frame's ground check sees
				// no contact.
				CollisionResult.Clear();
			}

			Position += Movement;
			// Only the collided movement counts; position changes made later in this frame by
			// elevators or teleports do not.
			Statistic.Player.MovementTotal += Movement.Length();

			// The interactions run after the move so intersections use the new position; shooting
			// then reads the facing set above, and the camera goes last so it follows elevator
			// carries and teleports.
			UpdateInteraction(gameTime);
			UpdateShooting();
			UpdateCamera(dt);
		}

		#endregion

		#region Gravity and collision

		private RectangleF CollisionBounds
		{
			// Computed on every access from the current frame, position, scale, rotation and
			// flipping, so a read after Position changes returns the moved bounds.
			get { return Protein.Graphics.Sprite.GetBounds(Animator.Frame, Animator.CollisionRectangle, Position, Scale, Rotation, Flipping); }
		}

		/// <summary>
		/// Switches gravity on or off until the matching <see cref="PopUseGravity"/>; returns the previous setting.
		/// </summary>
		public bool PushUseGravity(bool use)
		{
			bool previous = UseGravity;
			_useGravityStack.Push(previous);
			UseGravity = use;
			return previous;
		}

		/// <summary>
		/// Restores the gravity setting of the matching push; returns the restored setting.
		/// </summary>
		public bool PopUseGravity()
		{
			// A pop without a matching push turns gravity on instead of throwing.
			UseGravity = _useGravityStack.Count > 0 ? _useGravityStack.Pop() : true;
			return UseGravity;
		}

		/// <summary>
		/// Switches the world's collision on or off until the matching <see cref="PopUseCollision"/>; returns the previous setting.
		/// </summary>
		public bool PushUseCollision(bool use)
		{
			bool previous = UseCollision;
			_useCollisionStack.Push(previous);
			UseCollision = use;
			return previous;
		}

		/// <summary>
		/// Restores the collision setting of the matching push; returns the restored setting.
		/// </summary>
		public bool PopUseCollision()
		{
			// A pop without a matching push turns collision on instead of throwing.
			UseCollision = _useCollisionStack.Count > 0 ? _useCollisionStack.Pop() : true;
			return UseCollision;
		}

		#endregion

		#region Input and camera

		private void InitializeInput()
		{
			// One logical name can have several bindings, so "left" answers to both the pad and
			// the stick.
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "left", Buttons.DPadLeft));
			Input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "left", Buttons.LeftThumbstickLeft));
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "right", Buttons.DPadRight));
			Input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "right", Buttons.LeftThumbstickRight));
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "down", Buttons.DPadDown));
			Input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "down", Buttons.LeftThumbstickDown));
			Input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "steer_x", Buttons.LeftThumbstickRight, true));
			Input.Add(new GamePadThumbStickInputBinding(LogicalPlayerIndex.One, "steer_y", Buttons.LeftThumbstickUp, true));

			// the batsuit opens while jump is held
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "jump", Buttons.A));
			// A carries both "jump" and "glide", so one press can satisfy both checks.
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "glide", Buttons.A));

			// B is bound to both "warp" and "action", so HandleContacts, HandleActionButton and
			// HandleSpaceWarp can react to one press.
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "warp", Buttons.B));
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "warp", Buttons.DPadUp));
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "action", Buttons.B));
			Input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "fire", Buttons.X));
		}

		private Vector2 CameraTarget
		{
			get
			{
				Vector2 target = Position + Balancing.CameraOffset;
				// Example: steer_y 1 and CameraLookRange.Y 100 lower target.Y by 100; with the
				// stick at rest it is unchanged.
				if (StateHandler.Current == "idle")
				{
					// a standing player looks up and down with the stick
					target.Y -= Input.GetValue("steer_y", false) * Balancing.CameraLookRange.Y;
				}
				return target;
			}
		}

		private void UpdateCamera(float dt)
		{
			if (World.Camera == null)
				return;

			Vector2 position = World.Camera.Position;
			// Eases the camera toward its target: with dt 0.016 the factor is 0.128, so the camera
			// covers 12.8% of the gap this frame; from dt 0.125 up the clamp snaps it to the
			// target.
			World.Camera.SetPosition(position + (CameraTarget - position) * MathHelper.Clamp(dt * 8.0f, 0.0f, 1.0f));
		}

		#endregion
	}
}
