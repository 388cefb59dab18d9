/*
 * Player state that makes the Player shootable and clears horizontal acceleration on entry. Once
 * the state handler's elapsed time reaches Balancing.StunDuration, it leaves for jump, walk or
 * idle, while a fall check takes priority at any time.
 */
using Microsoft.Xna.Framework;

namespace Game
{
	/// <summary>
	/// Keeps the Player stunned for a while before returning to idle.
	/// </summary>
	public class PlayerStateStun : PlayerBaseState
	{
		public PlayerStateStun(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2) : base(owner, name, def1, def2)
		{
		}

		public override void Activate(object data)
		{
			base.Activate(data);
			Interaction.ActivateAbility((ulong)CollisionDetectionClass.Shotable);
			Acceleration = new Vector2(0.0f, Acceleration.Y);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			Interaction.DeactivateAbility((ulong)CollisionDetectionClass.Shotable);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (CheckToFall(gameTime))
			{
				return;
			}

			// Until the duration has passed, only falling can end the stun.
			if (StateHandler.ElapsedMilliseconds >= Balancing.StunDuration)
			{
				if (CheckToJump(gameTime))
				{
					return;
				}
				if (CheckToWalk(gameTime))
				{
					return;
				}

				SwitchState("idle", null);
			}
		}
	}
}
