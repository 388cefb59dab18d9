/*
 * Moves a platform straight down while something stands on it and back up after it leaves, using a
 * state handler with idle, contact, drop and raise states. Transport interactions from the base
 * class switch to contact on Enter and to raise on Leave, and contact moves on to drop after Delay
 * milliseconds. Each Update zeroes Movement, lets the active state write this frame's
 * displacement, and then adds it to Position. The fall is tracked as a downward offset from the
 * position captured at Initialize.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;

namespace Game
{
	[CreatorBrowsable]
	public class FallingElevator : ElevatorBase
	{
		/// <summary>
		/// Start position captured in Initialize and moved by Editor_Drag; Reset puts the elevator
		/// back here.
		/// </summary>
		private Vector2 _origin;
		/// <summary>
		/// Downward displacement from _origin, kept on Y only between 0 and Length; the states
		/// derive Movement from how much it changes.
		/// </summary>
		private Vector2 _offset;
		/// <summary>
		/// Current fall speed in pixels per second: it starts at Velocity when dropping and grows
		/// by Gravity each frame.
		/// </summary>
		private float _acceleration;
		private StateHandler _stateHandler;

		[Category("Special")]
		[Description("Delay in milliseconds that the Player has to stay on the Elevator before it starts falling")]
		[ContentSerializer(Optional = true)]
		public int Delay
		{
			get;
			set;
		}

		[Category("Special")]
		[Description("Value that accelerates the Elevator downwards")]
		[ContentSerializer(Optional = true)]
		public float Gravity
		{
			get;
			set;
		}

		[Category("Special")]
		[Description("Value that moves the Elevator upwards")]
		[ContentSerializer(Optional = true)]
		public float Velocity
		{
			get;
			set;
		}

		[Category("Special")]
		[Description("Elevator falls down this length (in pixels)")]
		[ContentSerializer(Optional = true)]
		public float Length
		{
			get;
			set;
		}

		public FallingElevator()
		{
			_stateHandler = new StateHandler();
			_stateHandler.Register("idle", State_ActivateIdle, null, null, null);
			_stateHandler.Register("contact", null, null, State_UpdateContact, null);
			_stateHandler.Register("drop", State_ActivateDrop, null, State_UpdateDrop, null);
			_stateHandler.Register("raise", State_ActivateRaise, null, State_UpdateRaise, null);

			Gravity = 600.0f;
			Velocity = 80.0f;
			Length = 200.0f;
			Delay = 60;
		}

		public override void Initialize()
		{
			base.Initialize();
			_origin = Position;
		}

		public override void Reset()
		{
			base.Reset();
			Position = _origin;
			_offset = Vector2.Zero;
			_stateHandler.Switch("idle");
			UpdateRectangles();
		}

		public override void Update(GameTime gameTime)
		{
			// Movement must start at zero so that states which don't set it (idle and contact)
			// leave Position unchanged.
			Movement = Vector2.Zero;
			_stateHandler.Update(gameTime);
			Position += Movement;
			base.Update(gameTime);

			UpdateRectangles();
		}

		private void UpdateRectangles()
		{
			Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);
		}

		public override void Copy(GameObject dest)
		{
			base.Copy(dest);

			FallingElevator tar = dest as FallingElevator;
			if (tar != null)
			{
				tar.Delay = Delay;
				tar.Gravity = Gravity;
				tar.Velocity = Velocity;
				tar.Length = Length;
			}
		}

		public override void Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);
			UpdateRectangles();
		}

		public override void Editor_Drag(Vector2 position)
		{
			base.Editor_Drag(position);
			_origin = position;
		}

		public override void Editor_Draw()
		{
			base.Editor_Draw();
			Painter.DrawLine(PaintJobTransformMode.TransformToScreen, Position, Position + new Vector2(0.0f, Length), Depth, Color.White, PaintPass.Editor);
		}

		/// <summary>
		/// Called from super-class to notify of new Contexts 
		/// </summary>
		protected override Vector2 DispatchTransportInteraction(InteractionObject sender, TransportInteractionProperty.Context context)
		{
			Vector2 acc = base.DispatchTransportInteraction(sender, context);

			switch (context.Action)
			{
				case TransportInteractionProperty.Action.Enter:
					_stateHandler.Switch("contact");
				break;

				case TransportInteractionProperty.Action.Leave:
					_stateHandler.Switch("raise");
				break;
			}

			return acc;
		}

		private void State_ActivateIdle(object activateData)
		{
			PlayAnimation(FrameName, Looptype);
		}

		private void State_UpdateContact(GameTime gameTime)
		{
			if (_stateHandler.ElapsedMilliseconds > Delay)
			{
				_stateHandler.Switch("drop");
			}
		}

		private void State_ActivateDrop(object activateData)
		{
			_acceleration = Velocity;
		}

		private void State_UpdateDrop(GameTime gameTime)
		{
			Vector2 offset = _offset;
			// Example with the defaults at 1/60 s per frame: the speed goes from 80 to 90, so the
			// offset grows by 1.5 pixels.
			_acceleration = _acceleration + Gravity * gameTime.ElapsedGameSeconds();
			_offset.Y = _offset.Y + _acceleration * gameTime.ElapsedGameSeconds();

			// Once the offset is clamped at Length it stops changing, so Movement is zero and the
			// elevator rests at the bottom while still in drop.
			if (_offset.Y > Length)
			{
				_offset.Y = Length;
			}

			// Compute movement per frame in WorldSpace
			Movement = (_offset - offset);
		}

		private void State_ActivateRaise(object activateData)
		{
			_acceleration = 0.0f;
		}

		private void State_UpdateRaise(GameTime gameTime)
		{
			Vector2 offset = _offset;
			// Rises at the constant Velocity; at 80 and 1/60 s that is about 1.33 pixels per
			// frame, and the clamp keeps it from passing _origin.
			_offset.Y = _offset.Y - Velocity * gameTime.ElapsedGameSeconds();

			if (_offset.Y < 0.0f)
			{
				_offset.Y = 0.0f;
			}

			// Compute movement per frame in WorldSpace
			Movement = (_offset - offset);

			// Back at the origin the elevator returns to idle; an Enter during the rise instead
			// switches to contact, and the next drop starts from the current offset.
			if (_offset.Y <= 0.0f)
			{
				_stateHandler.Switch("idle");
			}
		}
	}
}
