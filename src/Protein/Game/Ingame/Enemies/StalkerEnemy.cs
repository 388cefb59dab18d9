/*
 * Drives a patrolling ground enemy through a named-state machine ("move", "fall", "jump",
 * "jumpfall", "hit", "die"). Each state handler adds to a per-frame movement vector, and Update
 * then resolves that vector against solid collision before applying it to the position. Turning
 * around depends on where the player is, on walls and ledges, and on AI-suggestion interaction
 * areas, which can also start jumps. Hits are counted against a per-difficulty limit. A short hit
 * state and a blinking invincibility window come before the final hit, which goes to the base
 * fight handling. Initialize must run before Reset, because Reset switches into a registered
 * state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;

namespace Game
{
	[CreatorBrowsable(false)]
	public class StalkerEnemy : EnemyBase, ILifeInfoProvider
	{
		[ContentSerializer]
		[Description("SpriteFrame-name when Enemy is moving")]
		[Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public HashString MoveFrameName { get; set; }

		[Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ContentSerializer]
		[Description("SpriteFrame-name when Enemy is dying")]
		public HashString DieFrameName { get; set; }

		[Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ContentSerializer]
		[Description("SpriteFrame-name when Enemy is hit")]
		public HashString HitFrameName { get; set; }

		/// <summary>
		/// Scaled by _direction and the elapsed seconds in each moving state: at 100 px/s and 16
		/// ms, the enemy moves 1.6 px per frame.
		/// </summary>
		[ContentSerializer]
		[Description("Horizontal speed in Pixels per Second")]
		public float Velocity { get; set; }
		
		/// <summary>
		/// Together with MaxTurnDistance this forms a horizontal window. The move state turns
		/// toward the player only while the absolute X distance lies inside that window.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Horizontal distance in Pixels. Player must be at least this far away before the Enemy turns around")]
		public float MinTurnDistance { get; set; }
		
		[ContentSerializer(Optional = true)]
		[Description("Horizontal distance in Pixels. If Player is further away than this, the Enemy is not interested in the Player anymore")]
		public float MaxTurnDistance { get; set; }

		[ContentSerializer(Optional = true)]
		[Description("Time in Milliseconds. Minimum Time between turn-arounds")]
		public int MinTurnDelay { get; set; }

		[ContentSerializer(Optional = true)]
		[Description("Time in Milliseconds. Maximum Time between turn-arounds")]
		public int MaxTurnDelay { get; set; }

		/// <summary>
		/// When true, the move state probes a 1x1 area just past the leading bottom corner of the
		/// hit box. It reverses direction when that area holds nothing solid.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Time in Milliseconds. Maximum Time between turn-arounds")]
		public bool TurnIfGroundless { get; set; }

		/// <summary>
		/// A value of zero makes Update drop the resolved vertical movement and keeps the move
		/// state from ever entering "fall".
		/// </summary>
		[Description("Value that pulls the Stalker down")]
		[ContentSerializer(Optional = true)]
		public float Gravity { get; set; }

		[Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ContentSerializer(Optional = true)]
		[Description("SpriteFrame-name when Enemy is jumping")]
		public HashString JumpFrameName { get; set; }

		/// <summary>
		/// Copied into _jumpDelayMilliseconds when a jump starts. A new jump is only accepted once
		/// that counter has fallen below zero.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Time in Milliseconds. Minimum Time between jumps")]
		public int MinJumpDelay { get; set; }

		/// <summary>
		/// Applied by State_HitDeactivate, so the invincibility window starts when the hit
		/// animation ends, not when the hit lands.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Time in Milliseconds Stalker is invincible after he got hit")]
		public int HitInvincibleDuration { get; set; }

		/// <summary>
		/// Reset picks one of the three counts by difficulty into _hitCount. With a count of 1, the
		/// very first hit skips the hit state and goes straight to the base fight handling.
		/// </summary>
		[Description("How many hits are required to kill the Stalker on Easy difficulty")]
		[ContentSerializer(Optional = true)]
		public int HitCountEasy { get; set; }
		
		[Description("How many hits are required to kill the Stalker on Normal difficulty")]
		[ContentSerializer(Optional = true)]
		public int HitCountNormal { get; set; }
		
		[ContentSerializer(Optional = true)]
		[Description("How many hits are required to kill the Stalker on Hard difficulty")]
		public int HitCountHard { get; set; }

		/// <summary>
		/// Holds the registered state callbacks by name. DispatchEnemyFightInteraction compares its
		/// Current value with "hit".
		/// </summary>
		private StateHandler StateHandler = new StateHandler();

		private Vector2 _playerPosition;						// last known player coordinates
		private float _direction;								// current walking direction
		private float _turnDelayMilliseconds;					// milliseconds until the next turn is allowed
		private float _jumpDelayMilliseconds;					// milliseconds until the next jump is allowed
		private float _jumpAccel;								// current jump acceleration
		private Vector2 _movement;								// frame movement
		private int _hits;										// current hit count (current means since last respawn)
		private int _hitCount;									// the amount of hits required to kill the stalker
		private int _invincibleDuration;						// the time to still be invincible after the last hit was dealt 
		private int _invincibleBlinkTime;						// milliseconds to wait before blinking when invincible
		private int _invincibleBlink;							// uneven = draw, even = don't draw

		/// <summary>
		/// Content that leaves an optional property out keeps the default set here, for example a
		/// 1000 to 2000 ms turn delay and 5000 ms between jumps.
		/// </summary>
		public StalkerEnemy()
			: base()
		{
			Velocity = 100f;
			Gravity = 800f;

			MinTurnDistance = 200;
			MaxTurnDistance = 1000f;
			MinTurnDelay = 1000;
			MaxTurnDelay = 2000;
			TurnIfGroundless = true;

			MinJumpDelay = 5000;
		
			HitCountEasy = 1;
			HitCountNormal = 1;
			HitCountHard = 1;
		}

		/// <summary>
		/// Registers the state callbacks as activate, deactivate and update. Only "hit" has a
		/// deactivate callback, and it restores the interaction abilities that "hit" turns off.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			StateHandler.Register("move", State_MoveActivate, null, State_MoveUpdate, null);
			StateHandler.Register("fall", State_FallActivate, null, State_FallUpdate, null);
			StateHandler.Register("jump", State_JumpActivate, null, State_JumpUpdate, null);
			StateHandler.Register("jumpfall", State_JumpfallActivate, null, State_JumpfallUpdate, null);
			StateHandler.Register("die", State_DieActivate, null, State_DieUpdate, null);
			StateHandler.Register("hit", State_HitActivate, State_HitDeactivate, State_HitUpdate, null);
		}

		/// <summary>
		/// Puts all runtime state back to its spawn values and re-enables the interaction abilities
		/// that the hit and die states turn off. It ends in "move", which therefore must already be
		/// registered by Initialize.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			// depending on the current game difficulty, the hit count varies
			_hitCount = HitCountNormal;
			// If no difficulty service is registered, or it reports an unlisted difficulty,
			// _hitCount keeps the Normal value set just above.
			IGameDifficultyService gameDifficultyService = Game.Services.GetService(typeof(IGameDifficultyService)) as IGameDifficultyService;
			if(gameDifficultyService != null) {
				switch(gameDifficultyService.GameDifficulty) {
					case Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy: _hitCount = HitCountEasy; break;
					case Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal: _hitCount = HitCountNormal; break;
					case Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard: _hitCount = HitCountHard; break;
				}
			}			

			_hits = 0;
			_invincibleDuration = 0;
			_invincibleBlink = 0;
			_invincibleBlinkTime = 0;

			// The enemy always starts walking left (-1). The zeroed delays allow both an immediate
			// turn and, as soon as the next Update makes it negative, a jump.
			_movement = Vector2.Zero;
			_direction = -1f;
			_turnDelayMilliseconds = 0;
			_jumpDelayMilliseconds = 0;

			// enable AI-Suggestions
			Interaction.ActivateAbility((UInt64)InteractionAbility.AISuggestion);
			
			// enable enemy to take fight interaction
			Interaction.ActivateAbility((UInt64)InteractionAbility.EnemyFight);
		
			// Switching here also runs State_MoveActivate, which starts the looping move
			// animation.
			StateHandler.Switch("move");
		}

		/// <summary>
		/// The order matters: the movement is rebuilt from zero, timers tick, the state handler
		/// adds its movement, and only then is collision queried and the result applied. So the
		/// collision flags the state handlers test come from the previous frame's query.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// reset movement
			_movement = Vector2.Zero;
			// Adds a small constant downward push, 10 px per second, before any state runs. This
			// is independent of the Gravity property.
			_movement.Y += 10 * gameTime.ElapsedGameSeconds();

			// read the player position, which is needed by the AI-Suggestion-Interactions
			_playerPosition = (Game as Game1).Ingame.Player.Position;

			// update timers
			_jumpDelayMilliseconds -= gameTime.ElapsedGameMilliseconds();
			// Clamped at zero so the "> 0" checks stay reliable. The jump delay above is not
			// clamped and keeps running negative.
			_invincibleDuration = (int)System.Math.Max(0, _invincibleDuration - gameTime.ElapsedGameMilliseconds());

			// update blink
			if(_invincibleDuration > 0) {
				// While invincible, every 40 ms the blink counter goes up by one, and Draw skips
				// odd values. So the sprite toggles visibility every 40 ms until the window ends.
				_invincibleBlinkTime = (int)System.Math.Max(0, _invincibleBlinkTime - gameTime.ElapsedGameMilliseconds());
				if(_invincibleBlinkTime <= 0) {
					_invincibleBlink += 1; // do not use modulo, just do not overflow (we will only encounter up to 4 hits in most cases)
					_invincibleBlinkTime = 40;
				}
			} else {
				// end blinking
				_invincibleBlink = 0;
				_invincibleBlinkTime = 0;
			}

			// animation
			base.Update(gameTime);

			// update current state
			StateHandler.Update(gameTime);

			// interaction
			World.InteractionHandler.Intersect(Interaction, InteractionResult);

			// collision
			RectangleF bounds = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
			// Collision resolves _movement against solid geometry. CollisionResult then holds the
			// allowed movement and the Top, Bottom, Left and Right contact flags.
			World.CollisionHandler.Query(bounds, CollisionType.Solid, _movement, CollisionResult);

			// With zero gravity, only the horizontal part of the resolved movement is applied, so
			// the constant downward push has no effect.
			if(System.Math.Abs(Gravity) < float.Epsilon) {
				Position += new Vector2(CollisionResult.Movement.X, 0);
			} else {
				Position += CollisionResult.Movement;
			}

			// ai-actions
			HandleAIActionInteraction();

			// player-fight
			HandlePlayerFightInteraction();

			// flipping
			if(CollisionResult.Movement.X > 0) {
				// Any horizontal movement that is not positive, including standing still, flips
				// the sprite horizontally.
				Flipping = SpriteFlipping.None;
			} else {
				Flipping = SpriteFlipping.Horizontally;
			}
		}

		/// <summary>
		/// Draws only on even blink counts. Outside invincibility the count is reset to 0, so the
		/// enemy is always drawn then.
		/// </summary>
		public override void Draw()
		{
			if(_invincibleBlink % 2 == 0) {
				base.Draw();
			}
		}
	
		/// <summary>
		/// Copies only the configurable properties to another StalkerEnemy. Runtime fields such as
		/// hits, direction and timers are not copied, and Reset sets them up again.
		/// </summary>
		public override void Copy(GameObject dest)
		{
			base.Copy(dest);

			StalkerEnemy destStalker = dest as StalkerEnemy;
			if(destStalker != null) {
				destStalker.DieFrameName = DieFrameName;
				destStalker.MoveFrameName = MoveFrameName;
				destStalker.JumpFrameName = JumpFrameName;
				destStalker.Velocity = Velocity;
				destStalker.MinTurnDelay = MinTurnDelay;
				destStalker.MaxTurnDelay = MaxTurnDelay;
				destStalker.MinTurnDistance = MinTurnDistance;
				destStalker.MaxTurnDistance = MaxTurnDistance;
				destStalker.TurnIfGroundless = TurnIfGroundless;
				destStalker.Gravity = Gravity;
				destStalker.MinJumpDelay = MinJumpDelay;
				destStalker.HitFrameName = HitFrameName;
				destStalker.HitCountEasy = HitCountEasy;
				destStalker.HitCountNormal = HitCountNormal;
				destStalker.HitCountHard = HitCountHard;
				destStalker.HitInvincibleDuration = HitInvincibleDuration;
			}
		}

		/// <summary>
		/// Reports remaining lives from the hit counters. For example, with _hitCount 3 and one hit
		/// taken, TotalLives is 3 and CurrentLives is 2.
		/// </summary>
		public void GetLifeInfo(ref LifeInfo target)
		{
			target.TotalLives = _hitCount;
			target.CurrentLives = _hitCount - _hits;
		}

		/// <summary>
		/// Clears the turn delay so the enemy may turn toward the player on its first move frame
		/// after landing, being hit or spawning.
		/// </summary>
		private void State_MoveActivate(object data)
		{
			_turnDelayMilliseconds = 0;
			PlayAnimation(MoveFrameName, SpriteAnimationLoop.Endless);
		}

		/// <summary>
		/// State changes and turns are checked first, and the walk step is added last using the
		/// final _direction for this frame.
		/// </summary>
		private void State_MoveUpdate(GameTime gameTime)
		{
			// is there a ground?
			if(!CollisionResult.Bottom && Gravity > 0) {
				StateHandler.Switch("fall");
				return;
			}

			// turn around on player-crossing
			Vector2 playerCrossing = _playerPosition - Position;
			// Example with the defaults: if the player is 300 px to the right while _direction is
			// -1, the distance lies in 200..1000, the signs differ, and with no pending delay the
			// enemy turns.
			if(System.Math.Abs(playerCrossing.X) >= MinTurnDistance && 
				System.Math.Abs(playerCrossing.X) <= MaxTurnDistance &&
				playerCrossing.X.Sign() != _direction.Sign() && 
				_turnDelayMilliseconds <= 0 ) {
					_direction *= -1;
					// Only this player-based turn sets a new random delay. Ledge, wall and
					// suggestion turns leave it unchanged.
					_turnDelayMilliseconds = Math2.RandomBetween(MinTurnDelay, MaxTurnDelay);
			} 
			
			// turn around if groundless
			if(TurnIfGroundless) {
				RectangleF stalkerHitBox = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
				// Picks the left or right bottom corner of the hit box by walking direction, so
				// only the ground ahead is checked.
				RectangleF groundCheckArea = new RectangleF(
					_direction < 0 ? stalkerHitBox.Left : stalkerHitBox.Right,
					stalkerHitBox.Bottom,
					1,
					1);
				// Requires ground contact, so a ledge probe is not made while already airborne.
				if(CollisionResult.Bottom && World.CollisionHandler.Intersect(groundCheckArea, CollisionType.Solid) == null) {
					_direction *= -1; 
				}
			}

			// turn around if we run into something
			if(CollisionResult.Left || CollisionResult.Right) {
				_direction *= -1;
			}

			_movement.X += _direction * Velocity * gameTime.ElapsedGameSeconds();
			// The turn delay only counts down while in this state.
			_turnDelayMilliseconds -= gameTime.ElapsedGameMilliseconds();
		}

		/// <summary>
		/// Starts the fall with zero vertical speed. The move frame plays once rather than looping
		/// here.
		/// </summary>
		private void State_FallActivate(object data)
		{
			_jumpAccel = 0;
			PlayAnimation(MoveFrameName);
		}

		private void State_FallUpdate(GameTime gameTime)
		{
			// reached the ground?
			if(CollisionResult.Bottom) {
				StateHandler.Switch("move");
				return;
			}

			// _jumpAccel acts as an upward speed, and gravity lowers it every frame. For example,
			// with Gravity 800 and 16 ms frames it drops by 12.8, adding about 0.2 px of downward
			// movement in the first frame and more each frame after.
			_jumpAccel -= Gravity * gameTime.ElapsedGameSeconds();
			_movement.Y -= _jumpAccel * gameTime.ElapsedGameSeconds();
		}

		/// <summary>
		/// Turns off the enemy-fight ability, so further fight hits are ignored and
		/// HandleAIActionInteraction stops acting on suggestions.
		/// </summary>
		private void State_DieActivate(object data)
		{
			Interaction.DeactivateAbility((UInt64)InteractionAbility.EnemyFight);
			PlayAnimation(DieFrameName);
		}

		/// <summary>
		/// A dead enemy keeps falling under gravity until it touches ground, but never moves
		/// horizontally.
		/// </summary>
		private void State_DieUpdate(GameTime gameTime)
		{
			// apply gravity, pull down
			if(!CollisionResult.Bottom) {
				_jumpAccel -= Gravity * gameTime.ElapsedGameSeconds();
				_movement.Y -= _jumpAccel * gameTime.ElapsedGameSeconds();
			} else {
				_jumpAccel = 0;
			}
		}

		/// <summary>
		/// Starts the jump cooldown. _jumpAccel has already been set from the suggestion's jump
		/// force before this switch.
		/// </summary>
		private void State_JumpActivate(object data)
		{
			_jumpDelayMilliseconds = MinJumpDelay;
			PlayAnimation(JumpFrameName);
		}

		/// <summary>
		/// The rise ends either at a ceiling contact or at the apex, where gravity has brought
		/// _jumpAccel below zero. Either way, "jumpfall" continues from zero vertical speed.
		/// </summary>
		private void State_JumpUpdate(GameTime gameTime)
		{
			// reached a block ?
			if(CollisionResult.Top || _jumpAccel < 0) {
				_jumpAccel = 0;
				StateHandler.Switch("jumpfall");
				return;
			}

			// movement
			_jumpAccel -= Gravity * gameTime.ElapsedGameSeconds();
			_movement.X += _direction * Velocity * gameTime.ElapsedGameSeconds();
			_movement.Y -= _jumpAccel * gameTime.ElapsedGameSeconds();
		}

		/// <summary>
		/// Keeps the horizontal motion of the jump while descending, unlike "fall", which has no
		/// horizontal movement.
		/// </summary>
		private void State_JumpfallActivate(object data)
		{
			PlayAnimation(MoveFrameName);
		}

		private void State_JumpfallUpdate(GameTime gameTime)
		{
			// reached the ground?
			if(CollisionResult.Bottom) {
				_jumpAccel = 0;
				StateHandler.Switch("move");
				return;
			}

			// movement
			_jumpAccel -= Gravity * gameTime.ElapsedGameSeconds();
			_movement.X += _direction * Velocity * gameTime.ElapsedGameSeconds();
			_movement.Y -= _jumpAccel * gameTime.ElapsedGameSeconds();
		}

		/// <summary>
		/// Turns off the suggestion, projectile and fight abilities while the hit animation plays,
		/// so the enemy can neither be hit again nor steered.
		/// </summary>
		private void State_HitActivate(object data)
		{
			Interaction.DeactivateAbility((UInt64)InteractionAbility.AISuggestion);
			Interaction.DeactivateAbility((UInt64)InteractionAbility.EnemyHitByProjectile);
			Interaction.DeactivateAbility((UInt64)InteractionAbility.EnemyFight);
			FightInteraction.Deactivate(); // deactivate entire interaction (may be disabled in the editor - interaction only)

			PlayAnimation(HitFrameName);
		}
		
		/// <summary>
		/// Runs when "hit" is left. Restoring the abilities and only then starting
		/// HitInvincibleDuration keeps a short window in which fight hits are still ignored.
		/// </summary>
		private void State_HitDeactivate()
		{
			FightInteraction.Activate();

			Interaction.ActivateAbility((UInt64)InteractionAbility.AISuggestion);
			Interaction.ActivateAbility((UInt64)InteractionAbility.EnemyHitByProjectile);
			Interaction.ActivateAbility((UInt64)InteractionAbility.EnemyFight);
			_invincibleDuration = HitInvincibleDuration;
		}

		/// <summary>
		/// Waits for the hit animation to finish. Until then the enemy only falls if airborne.
		/// </summary>
		private void State_HitUpdate(GameTime gameTime)
		{
			if(Animator.Completed) {
				_jumpAccel = 0;
				StateHandler.Switch("move");
			} else {
				if(!CollisionResult.Bottom) {
					_jumpAccel -= Gravity * gameTime.ElapsedGameSeconds();
					_movement.Y -= _jumpAccel * gameTime.ElapsedGameSeconds();
				} else {
					_jumpAccel = 0;
				}
			}
		}

		/// <summary>
		/// A hit is ignored while the hit animation runs or invincibility is active. Otherwise the
		/// hit is counted first, then compared with the limit.
		/// </summary>
		protected override void DispatchEnemyFightInteraction(InteractionObject sender, ref EnemyFightInteractionProperty.Context context)
		{
			// ignore if already hit & invincible
			if(StateHandler.Current == "hit" || _invincibleDuration > 0) {
				return;
			}

			// reaction of the hit
			if(++_hits < _hitCount) {
				// Example with _hitCount 3: the first and second hits give _hits 1 and 2 and play
				// "hit", while the third reaches 3 and goes to the base handling.
				_invincibleDuration = 0;
				StateHandler.Switch("hit");
			} else {
				base.DispatchEnemyFightInteraction(sender, ref context);
			}
		}

		/// <summary>
		/// Lets the base class do its death handling first, then enters "die" for the death
		/// animation and gravity.
		/// </summary>
		protected override void Die()
		{
			base.Die();
			StateHandler.Switch("die");
		}

		/// <summary>
		/// Returns false without acting while the fight ability is off, which is the case during
		/// the hit and die states.
		/// </summary>
		bool HandleAIActionInteraction()
		{
			// handles arbitrary enemy action suggestions (like jump, stop, roll, idle, etc)

			// not active, return
			if(!Interaction.HasAbility((UInt64)InteractionAbility.EnemyFight)) {
				return false;
			}

			bool suggestionExecuted = false;
			// InteractionResult is the list filled by the Intersect call in Update this frame.
			// Every matching suggestion area is executed in turn.
			for(int i = 0; i < InteractionResult.Count; ++i) {
				InteractionObject interactionObject = InteractionResult[i];

				// only respond with this kind of interaction, if it has got a center-instersection
				if(!interactionObject.Bounds.ContainsPt(Position)) { 
					// Only areas that contain the enemy's position react, so a suggestion applies
					// once the enemy's center is inside it.
					continue;
				}

				// only respond with this kind of interaction, if it has got a valid interaction
				InteractionProperty interactionProperty = interactionObject.GetProperty((UInt64)InteractionAbility.AISuggestion);
				if(interactionProperty == null) {
					continue;
				}

				AISuggestionInteractionProperty aiSuggestion = (AISuggestionInteractionProperty)interactionProperty;
				AISuggestionInteractionProperty.Context context = new AISuggestionInteractionProperty.Context();
				// Execute fills the context with the suggested actions and jump force, which
				// ExecuteSuggestion then reads.
				aiSuggestion.Execute(Interaction, ref context);
				suggestionExecuted = true;

				ExecuteSuggestion(context);
			}

			return suggestionExecuted;
		}


		/// <summary>
		/// Jumps take priority: if a jump is suggested and allowed, the turn-to-player suggestion
		/// is not looked at in that call.
		/// </summary>
		private void ExecuteSuggestion(AISuggestionInteractionProperty.Context context)
		{
			// if the player is on top of the jumping direction? or just jump if not
			AISuggestionInteractionProperty.SuggestionType availableSuggestions = AISuggestionInteractionProperty.SuggestionType.None;

			Vector2 playerCrossing = _playerPosition - Position;
			// Screen Y grows downward, so the player counts as above when more than 100 px higher
			// than the enemy.
			bool playerAbove = playerCrossing.Y < -100f;
			if(playerAbove) {
				if(_direction < 0) {
					availableSuggestions |= AISuggestionInteractionProperty.SuggestionType.JumpLeftToPlayerAbove;
				} 

				if(_direction > 0) {
					availableSuggestions |= AISuggestionInteractionProperty.SuggestionType.JumpRightToPlayerAbove;
				}
			} 
			// JumpLeft and JumpRight are always accepted. The "to player above" variants count
			// only when the player is above and the enemy faces that way.
			availableSuggestions |= AISuggestionInteractionProperty.SuggestionType.JumpLeft;
			availableSuggestions |= AISuggestionInteractionProperty.SuggestionType.JumpRight;

			bool jump = ((context.Suggestion & availableSuggestions) != 0);
			// Requires the jump cooldown to have run below zero. The 5000 ms default therefore
			// allows at most one jump about every five seconds.
			if(jump && _jumpDelayMilliseconds < 0) {
				_jumpAccel = context.JumpForce;
				StateHandler.Switch("jump");
				return;
			}

			bool sameDirection = _direction.Sign() == playerCrossing.X.Sign();
			bool turnToPlayer = (context.Suggestion & AISuggestionInteractionProperty.SuggestionType.TurnToPlayer) != 0;
			// Turns toward the player only when facing away and the move state's turn delay has
			// run out. No new delay is set here.
			if(turnToPlayer && !sameDirection && _turnDelayMilliseconds <= 0) {
				_direction *= -1;
			}
		}
	}
}
