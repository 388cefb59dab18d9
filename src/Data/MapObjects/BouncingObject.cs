using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;

namespace Game
{
	/// <summary>
	/// An object thrown by a force that falls, bounces off solid ground and walls and loses speed with each bounce.
	/// </summary>
	public class BouncingObject : DrawableGameObject
	{
		/// <summary>Downward acceleration in pixels per second².</summary>
		private const float Gravity = 1500.0f;

		private Vector2 _velocity;


		/// <summary>
		/// Share of the speed kept by a bounce (0 = stops, 1 = bounces back fully).
		/// </summary>
		[ContentSerializer(Optional=true)]
		public float Bounciness { get; set; }

		/// <summary>
		/// Result of this frame's collision query; None when the object moved freely.
		/// </summary>
		[ContentSerializerIgnore]
		[Browsable(false)]
		public CollisionQueryResult<CollisionObject> CollisionResult { get; private set; }


		public BouncingObject()
		{
			Bounciness = 0.5f;
			CollisionResult = new CollisionQueryResult<CollisionObject>();
		}



		/// <summary>
		/// Adds a push to the object's speed (pixels per second).
		/// </summary>
		public void ApplyForce(Vector2 force)
		{
			_velocity += force;
		}


		public override void Reset()
		{
			base.Reset();
			
			_velocity = Vector2.Zero;
			CollisionResult.Clear();
		}


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			float dt = gameTime.ElapsedGameSeconds();
			_velocity.Y += Gravity * dt;

			RectangleF colRect = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
			World.CollisionHandler.Query(colRect, CollisionType.Normal, _velocity * dt, CollisionResult);
			Position += CollisionResult.Movement;

			if (CollisionResult.Bottom || CollisionResult.Top)
			{
				_velocity.Y = -_velocity.Y * Bounciness;
				_velocity.X *= Bounciness;
			}

			if (CollisionResult.Left || CollisionResult.Right)
			{
				_velocity.X = -_velocity.X * Bounciness;
			}
		}
	}
}
