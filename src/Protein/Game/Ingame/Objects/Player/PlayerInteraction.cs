using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Graphics;

namespace Game
{
	/// <summary>
	/// What the player does with the level objects it touches: each partner's interaction property is executed when
	/// the player has the matching ability, and the result is applied to the player and its statistic.
	/// </summary>
	public partial class Player
	{
		/// <summary>Milliseconds taken off the completion time for each time collectable.</summary>
		private const float TimeCollectableBonus = 1000.0f;

		/// <summary>Speed a shot leaves the muzzle with, facing right (pixels per second).</summary>
		private static readonly Vector2 ShotForce = new Vector2(900.0f, -150.0f);
		private const int ShotPoolSize = 8;

		/// <summary>Frame of a simple shot; a bouncy shot names its own.</summary>
		private static readonly HashString ShotFrameName = "shot";

		/// <summary>What the player can always do with level objects.</summary>
		private const ulong BaseAbilities = Interactions.Collect | Interactions.SpaceWarp | Interactions.Teleport | Interactions.Powerup |
			Interactions.PlayerContact | Interactions.Bounce | Interactions.Grind | Interactions.Swing | InteractionAbility.Death |
			InteractionAbility.ExternalMovement;

		private PlayerFightInteractionProperty _fightProperty;
		private InteractionObject _transport;
		private List<InteractionObject> _contacts = new List<InteractionObject>();
		private List<InteractionObject> _previousContacts = new List<InteractionObject>();
		private bool _waterResistent;
		private Type _shot;
		private bool _teleporting;
		private bool _switched;

		private void InitializeInteraction()
		{
			Interaction = new InteractionObject(this, World.Map.Interaction);
			_fightProperty = new PlayerFightInteractionProperty(Interaction, DispatchPlayerFightInteraction);

			World.CreatePool(typeof(PlayerShotSimple), ShotPoolSize);
			World.CreatePool(typeof(PlayerShotBouncy), ShotPoolSize);
		}

		private void ResetInteraction()
		{
			_transport = null;
			Elevator = null;
			_contacts.Clear();
			_previousContacts.Clear();
			_waterResistent = false;
			_shot = null;
			_teleporting = false;

			Interaction.DeactivateAbility(ulong.MaxValue);
			Interaction.ActivateAbility(BaseAbilities);
			Interaction.ActivateProperty(ulong.MaxValue);
			Interaction.Enabled = true;
			UpdateInteractionBounds();
			InteractionResult.Clear();
		}

		/// <summary>
		/// The feet touch what the player stands on, and what it rides as far as that moved down in this frame.
		/// </summary>
		private void UpdateInteractionBounds()
		{
			RectangleF bounds = Protein.Graphics.Sprite.GetBounds(Animator.Frame, Animator.InteractionRectangle, Position, Scale, Rotation, Flipping);
			bounds.Height += 1.0f + (Elevator != null ? Math.Max(Elevator.Movement.Y, 0.0f) : 0.0f);
			Interaction.Bounds = bounds;
		}

		private void UpdateInteraction(GameTime gameTime)
		{
			UpdateInteractionBounds();

			// A player that is not rising looks for elevators to land on; a swimmer keeps its water.
			bool landing = Acceleration.Y >= 0.0f && Interaction.HasAbility(BaseAbilities) &&
				!Interaction.HasAbility(Interactions.Transport) && StateHandler.Current != "grind";
			if (landing)
				Interaction.ActivateAbility(Interactions.Transport);
			if (StateHandler.Current == "swim")
				Interaction.ActivateAbility(PlayerAbility.Swimming);

			World.InteractionHandler.Intersect(Interaction, InteractionResult);

			if (landing)
				Interaction.DeactivateAbility(Interactions.Transport);

			_switched = false;
			for (int i = 0; i < _states.Count && !_switched; ++i)
			{
				_switched = _states[i].HandleInteraction(gameTime);
			}

			HandleDeath();
			HandleTransport();
			HandleContacts();
			HandleActionButton();

			for (int i = 0; i < InteractionResult.Count; ++i)
			{
				InteractionObject other = InteractionResult[i];
				HandleCollect(other);
				HandlePunkCollect(other);
				HandlePowerup(other);
				HandleEnemyFight(other);
				HandleBounce(other);
				HandleTeleport(other);
				HandleSpaceWarp(other);
				HandleSwing(other, gameTime);
				HandleWater(other);
				HandleExternalMovement(other);
			}
		}

		private void Switch(string name, object data)
		{
			if (!_switched)
			{
				_switched = true;
				StateHandler.Switch(name, data);
			}
		}

		private bool CanUse(InteractionObject other, ulong ability)
		{
			return Interaction.HasAbility(ability) && other.GetProperty(ability) != null;
		}

		#region Death, stun and fight

		/// <summary>
		/// The player dies; the die state brings it back to the last checkpoint.
		/// </summary>
		private void Kill()
		{
			if (StateHandler.Current != "die")
			{
				_switched = false;
				Switch("die", null);
			}
		}

		private void HandleDeath()
		{
			DeathInteractionProperty.Context context = DeathInteractionProperty.Context.Empty;
			if (!DeathInteractionProperty.CheckDeath(Interaction, InteractionResult, ref context))
				return;

			if (context.KillPlayer)
			{
				Kill();
			}
			else if (context.StunPlayer && Balancing.StunEnabled && StateHandler.Current != "stun")
			{
				Switch("stun", null);
			}
		}

		/// <summary>
		/// An enemy touched the player. A player that is fighting itself (falling on the enemy, gliding into it) wins.
		/// </summary>
		private void DispatchPlayerFightInteraction(InteractionObject sender, ref PlayerFightInteractionProperty.Context context)
		{
			if (Interaction.HasAbility(InteractionAbility.EnemyFight))
				return;

			Kill();
		}

		private void HandleEnemyFight(InteractionObject other)
		{
			if (!CanUse(other, InteractionAbility.EnemyFight))
				return;

			var fight = other.GetProperty(InteractionAbility.EnemyFight) as EnemyFightInteractionProperty;
			if (fight == null)
				return;

			EnemyFightInteractionProperty.Context context;
			context.PartnerMovement = Movement;
			fight.Execute(Interaction, ref context);

			// jumping on an enemy bounces off its head; a glide goes through
			if (StateHandler.Current != "glide")
				Switch("bounce", Balancing.BounceForce);
		}

		#endregion

		#region Collectables and powerups

		private void HandleCollect(InteractionObject other)
		{
			if (!CanUse(other, Interactions.Collect))
				return;

			var collect = (CollectInteractionProperty)other.GetProperty(Interactions.Collect);
			CollectInteractionProperty.Context context = new CollectInteractionProperty.Context();
			context.PartnerMovement = Movement;
			collect.Execute(Interaction, ref context);

			Collected(other, context.Out_Category, context.Out_Score);
		}

		private void HandlePunkCollect(InteractionObject other)
		{
			if (!CanUse(other, PlayerAbility.Punk))
				return;

			var collect = (PunkCollectInteractionProperty)other.GetProperty(PlayerAbility.Punk);
			PunkCollectInteractionProperty.Context context = new PunkCollectInteractionProperty.Context();
			context.PartnerMovement = Movement;
			collect.Execute(Interaction, ref context);

			Collected(other, context.Out_Category, context.Out_Score);
		}

		private void Collected(InteractionObject other, CollectableCategory category, int score)
		{
			Statistic.Player.Score += score;

			switch (category)
			{
				case CollectableCategory.Rare:
					Statistic.World.RareCollectables.Collect(other.Owner.UID);
					break;

				case CollectableCategory.Time:
					Statistic.World.TimeCollectablesFound += 1;
					Statistic.Bonustime += TimeCollectableBonus;
					break;
			}
		}

		private void HandlePowerup(InteractionObject other)
		{
			if (!CanUse(other, Interactions.Powerup))
				return;

			var powerup = (PowerupInteractionProperty)other.GetProperty(Interactions.Powerup);
			PowerupTypes type = powerup.Execute(Interaction);

			switch (type)
			{
				case PowerupTypes.None:
					return;

				case PowerupTypes.Punk:
					Interaction.ActivateAbility(PlayerAbility.Punk);
					break;

				case PowerupTypes.WaterResistent:
					_waterResistent = true;
					break;

				case PowerupTypes.Shot:
				case PowerupTypes.SmartShot:
					_shot = typeof(PlayerShotSimple);
					break;

				case PowerupTypes.BouncyShot:
					_shot = typeof(PlayerShotBouncy);
					break;
			}

			_switched = false;
			Switch("powerup", null);
		}

		/// <summary>
		/// With a shot powerup the fire button throws a shot from the muzzle in the direction the player faces.
		/// </summary>
		private void UpdateShooting()
		{
			if (_shot == null || !Input.GetClicked("fire") || !Interaction.HasAbility(BaseAbilities))
				return;

			IPlayerShot shot = _shot == typeof(PlayerShotBouncy) ? (IPlayerShot)World.FromPool<PlayerShotBouncy>() : World.FromPool<PlayerShotSimple>();
			if (shot == null)
				return;

			PlayerShotSimple simple = shot as PlayerShotSimple;
			if (simple != null)
				simple.FrameName = ShotFrameName;

			float direction = Flipping == SpriteFlipping.Horizontally ? -1.0f : 1.0f;
			Vector2 muzzle = new Vector2(MuzzleOffset.X * direction, MuzzleOffset.Y);
			shot.Fire(Position + muzzle, new Vector2(ShotForce.X * direction, ShotForce.Y));
		}

		#endregion

		#region Level mechanics

		/// <summary>
		/// A player that lands on an elevator stands on its top and rides along; the elevator is told when the player
		/// gets on and off. Rising players pass through it.
		/// </summary>
		private void HandleTransport()
		{
			InteractionObject transport = null;
			RectangleF bounds = CollisionBounds;
			if (Interaction.HasAbility(Interactions.Transport) || Acceleration.Y >= 0.0f)
			{
				for (int i = 0; i < InteractionResult.Count && transport == null; ++i)
				{
					InteractionObject other = InteractionResult[i];
					ElevatorBase elevator = other.Owner as ElevatorBase;
					if (elevator == null || other.GetProperty(Interactions.Transport) == null)
						continue;

					// the feet reached the top in this frame's movement (a rider may be off by the elevator's move)
					float top = other.Bounds.Top;
					float tolerance = other == _transport ? 8.0f + Math.Abs(elevator.Movement.Y) : 1.0f;
					if (bounds.Bottom >= top - tolerance && bounds.Bottom - Math.Max(Movement.Y, 0.0f) <= top + tolerance)
						transport = other;
				}
			}

			if (_transport != null && _transport != transport)
			{
				var leave = _transport.GetProperty(Interactions.Transport) as TransportInteractionProperty;
				if (leave != null)
				{
					TransportInteractionProperty.Context context;
					context.Action = TransportInteractionProperty.Action.Leave;
					leave.Execute(Interaction, context);
				}
			}

			if (transport != null)
			{
				TransportInteractionProperty.Context context;
				context.Action = transport == _transport ? TransportInteractionProperty.Action.Transport : TransportInteractionProperty.Action.Enter;
				var property = (TransportInteractionProperty)transport.GetProperty(Interactions.Transport);
				Vector2 carry = property.Execute(Interaction, context);

				// carried sideways, standing on the top
				Position = new Vector2(Position.X + carry.X, Position.Y + transport.Bounds.Top - bounds.Bottom);
			}

			_transport = transport;
			Elevator = transport != null ? (ElevatorBase)transport.Owner : null;
		}

		/// <summary>
		/// Tells objects with a player-contact property when the player enters, touches and leaves them.
		/// </summary>
		private void HandleContacts()
		{
			List<InteractionObject> previous = _previousContacts;
			_previousContacts = _contacts;
			_contacts = previous;
			_contacts.Clear();

			bool action = Input.GetClicked("action");

			if (Interaction.HasAbility(Interactions.PlayerContact))
			{
				for (int i = 0; i < InteractionResult.Count; ++i)
				{
					InteractionObject other = InteractionResult[i];
					var contact = other.GetProperty(Interactions.PlayerContact) as PlayerContactInteractionProperty;
					if (contact == null)
						continue;

					_contacts.Add(other);

					PlayerContactInteractionProperty.Context context;
					context.Action = _previousContacts.Contains(other) ? PlayerContactInteractionProperty.Action.Contact : PlayerContactInteractionProperty.Action.Enter;
					context.ActionButtonPressed = action;
					contact.Execute(Interaction, context);
				}
			}

			for (int i = 0; i < _previousContacts.Count; ++i)
			{
				InteractionObject other = _previousContacts[i];
				if (_contacts.Contains(other))
					continue;

				var contact = other.GetProperty(Interactions.PlayerContact) as PlayerContactInteractionProperty;
				if (contact != null)
				{
					PlayerContactInteractionProperty.Context context;
					context.Action = PlayerContactInteractionProperty.Action.Leave;
					context.ActionButtonPressed = action;
					contact.Execute(Interaction, context);
				}
			}
		}

		/// <summary>
		/// The action button triggers the touched objects that react to it (an enemy dies of it).
		/// </summary>
		private void HandleActionButton()
		{
			if (!Input.GetClicked("action"))
				return;

			for (int i = 0; i < InteractionResult.Count; ++i)
			{
				var target = InteractionResult[i].Owner as ITriggerableObject;
				if (target != null && (target.SupportedTriggerActions & TriggerAction.ActionButtonA) != 0)
					target.OnTrigger(this, new TriggerEventArgs(TriggerAction.ActionButtonA));
			}
		}

		private void HandleBounce(InteractionObject other)
		{
			if (!CanUse(other, Interactions.Bounce) || Acceleration.Y < 0.0f)
				return;

			var bounce = (BounceInteractionProperty)other.GetProperty(Interactions.Bounce);
			BounceInteractionProperty.Context context;
			context.Force = Balancing.BounceForce;
			bounce.Execute(Interaction, ref context);

			Switch("bounce", context.Force);
		}

		private void HandleTeleport(InteractionObject other)
		{
			if (_teleporting || !CanUse(other, Interactions.Teleport))
				return;

			var teleport = (TeleportInteractionProperty)other.GetProperty(Interactions.Teleport);
			TeleportInteractionProperty.Context context = TeleportInteractionProperty.Context.Empty;
			if (!teleport.Execute(Interaction, ref context))
				return;

			IIngameStateService ingame = Game.Services.GetService(typeof(IIngameStateService)) as IIngameStateService;
			if (context.Transition && ingame != null)
			{
				_teleporting = true;
				ingame.Switch("game", null, data => Teleport(context),
					GameStateTransitionPreset.CreateFastFadeIn(Game.GraphicsDevice), GameStateTransitionPreset.CreateFastFadeOut(Game.GraphicsDevice));
			}
			else
			{
				Teleport(context);
			}
		}

		private void Teleport(TeleportInteractionProperty.Context context)
		{
			_teleporting = false;
			Position = context.Target;
			Movement = Vector2.Zero;
			Acceleration = Vector2.Zero;
			if (World.Camera != null)
				World.Camera.SetPosition(context.Target + context.CameraOffset);
		}

		private void HandleSpaceWarp(InteractionObject other)
		{
			if (!CanUse(other, Interactions.SpaceWarp))
				return;

			var warp = (SpaceWarpInteractionProperty)other.GetProperty(Interactions.SpaceWarp);
			SpaceWarpInteractionProperty.Context context = new SpaceWarpInteractionProperty.Context();
			context.IsWarpButtonPressed = Input.GetPressed("warp");
			warp.Execute(Interaction, context);
		}

		/// <summary>
		/// Passing through a rope swings it: the rope where it was hit takes on the player's speed.
		/// </summary>
		private void HandleSwing(InteractionObject other, GameTime gameTime)
		{
			if (!CanUse(other, Interactions.Swing))
				return;

			var swing = (SwingInteractionProperty)other.GetProperty(Interactions.Swing);
			SwingInteractionProperty.Context context = new SwingInteractionProperty.Context();
			context.Reset();
			context.Position = Position;
			context.Movement = Movement;
			context.Acceleration = Acceleration;
			float dt = gameTime.ElapsedGameSeconds();
			if (swing.Execute(Interaction, ref context) && context.Rope != null && dt > 0.0f)
				context.Rope.Impulse(context.RopePosition, Acceleration / dt);
		}

		/// <summary>
		/// Falling into water: the player swims if it can, or drowns.
		/// </summary>
		private void HandleWater(InteractionObject other)
		{
			if (!CanUse(other, PlayerAbility.Swimming) || StateHandler.Current == "swim")
				return;

			var water = other.GetProperty(PlayerAbility.Swimming) as WaterInteractionProperty;
			if (water != null)
			{
				WaterInteractionProperty.Context context = new WaterInteractionProperty.Context();
				water.Execute(Interaction, ref context);
			}

			if (Balancing.SwimEnabled || _waterResistent)
			{
				SwimDataCache.StartingAcceleration = Acceleration;
				Switch("swim", SwimDataCache);
			}
			else
			{
				Kill();
			}
		}

		/// <summary>
		/// An object that moves the player throws it like a catapult.
		/// </summary>
		private void HandleExternalMovement(InteractionObject other)
		{
			if (!CanUse(other, InteractionAbility.ExternalMovement))
				return;

			var external = (ExternalMovementInteractionProperty)other.GetProperty(InteractionAbility.ExternalMovement);
			ExternalMovementInteractionProperty.Context context = new ExternalMovementInteractionProperty.Context();
			context.Reset();
			external.Execute(Interaction, ref context);

			if (context.Movement != Vector2.Zero)
			{
				CatapultDataCache.Acceleration = context.Movement;
				Switch("catapult", CatapultDataCache);
			}
		}

		#endregion
	}
}
