// SKELETON (generated): each type moves to its own file with real behaviour
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Protein;

namespace Game {
public partial class Player : DrawableGameObject, IPlayableGameObject {
	public Vector2 Acceleration { get; set; }
	public bool AnimationCompleted { get; set; }
	public PlayerBalancing Balancing { get; set; }
	public PlayerStateCatapult.ActivateData CatapultDataCache { get; set; }
	public PlayerStateFall.ActivateData FallDataCache { get; set; }
	public PlayerStateJump.ActivateData JumpDataCache { get; set; }
	public PlayerStateJumpfall.ActivateData JumpfallDataCache { get; set; }
	public PlayerStateSwim.ActivateData SwimDataCache { get; set; }
	public CollisionQueryResult<CollisionObject> CollisionResult { get; set; }
	public CollisionQueryResult<InteractionObject> InteractionResult { get; set; }
	public InteractionObject Interaction { get; set; }
	public InputScheme Input { get; set; }
	public ElevatorBase Elevator { get; set; }
	public Vector2 Movement { get; set; }
	public bool HasElevator { get; set; }
	public int MotionBlurCount { get; set; }
	public Vector2 MuzzleOffset { get; set; }
	public StateHandler StateHandler { get; set; }
	public GameStatistic Statistic { get; set; }
	public bool UseCollision { get; set; }
	public bool UseGravity { get; set; }
	public bool PushUseCollision(bool use) { throw new NotImplementedException(); }
	public bool PopUseCollision() { throw new NotImplementedException(); }
	public bool PushUseGravity(bool use) { throw new NotImplementedException(); }
	public bool PopUseGravity() { throw new NotImplementedException(); }
	public PlayerStateDef StateDefBounce1 { get; set; }
	public PlayerStateDef StateDefBounce2 { get; set; }
	public PlayerStateDef StateDefBrake1 { get; set; }
	public PlayerStateDef StateDefBrake2 { get; set; }
	public PlayerStateDef StateDefCatapult1 { get; set; }
	public PlayerStateDef StateDefCatapult2 { get; set; }
	public PlayerStateDef StateDefDie1 { get; set; }
	public PlayerStateDef StateDefDie2 { get; set; }
	public PlayerStateDef StateDefDoubleJump1 { get; set; }
	public PlayerStateDef StateDefDoubleJump2 { get; set; }
	public PlayerStateDef StateDefFall1 { get; set; }
	public PlayerStateDef StateDefFall2 { get; set; }
	public PlayerStateDef StateDefGlide1 { get; set; }
	public PlayerStateDef StateDefGlide2 { get; set; }
	public PlayerStateDef StateDefGrind1 { get; set; }
	public PlayerStateDef StateDefGrind2 { get; set; }
	public PlayerStateDef StateDefGroundPound1 { get; set; }
	public PlayerStateDef StateDefGroundPound2 { get; set; }
	public PlayerStateDef StateDefIdle1 { get; set; }
	public PlayerStateDef StateDefIdle2 { get; set; }
	public PlayerStateDef StateDefJump1 { get; set; }
	public PlayerStateDef StateDefJump2 { get; set; }
	public PlayerStateDef StateDefJumpfall1 { get; set; }
	public PlayerStateDef StateDefJumpfall2 { get; set; }
	public PlayerStateDef StateDefPowerup1 { get; set; }
	public PlayerStateDef StateDefPowerup2 { get; set; }
	public PlayerStateDef StateDefStun1 { get; set; }
	public PlayerStateDef StateDefStun2 { get; set; }
	public PlayerStateDef StateDefSwim1 { get; set; }
	public PlayerStateDef StateDefSwim2 { get; set; }
	public PlayerStateDef StateDefTumble1 { get; set; }
	public PlayerStateDef StateDefTumble2 { get; set; }
	public PlayerStateDef StateDefWalk1 { get; set; }
	public PlayerStateDef StateDefWalk2 { get; set; }
	public PlayerStateDef StateDefWalljump1 { get; set; }
	public PlayerStateDef StateDefWalljump2 { get; set; }
	public PlayerStateDef StateDefWallslide1 { get; set; }
	public PlayerStateDef StateDefWallslide2 { get; set; }
}
public static class PlayerAbilities {
	public const ulong TUMBLE = 0;
}
public static class PlayerAbility {
	public const ulong ActivityDetection = 0;
	public const ulong BounceOnEnemy = 0;
	public const ulong CanWallJump = 0;
	public const ulong DirectionalJump = 0;
	public const ulong Gliding = 0;
	public const ulong PowerJump = 0;
	public const ulong Swim = 0;
	public const ulong Swimming = 0;
	public const ulong Walljump = 0;
	public const ulong Wallslide = 0;
}
public partial class PlayerInteractionResult {
}
public partial class PlayerStateJump {
}
public partial class PlayerStateJump {
	public partial class ActivateData {
		public float JumpAcceleration { get; set; }
		public float JumpDeceleration { get; set; }
		public float JumpGravity { get; set; }
		public float JumpMaxAcceleration { get; set; }
		public Vector2 StartingAcceleration { get; set; }
		public void JumpBalancing(bool b = false) { throw new NotImplementedException(); }
		public void DoubleJumpBalancing() { throw new NotImplementedException(); }
		public void GrindBalancing(Vector2 moveWith) { throw new NotImplementedException(); }
		public void JumpFromTransporterBalancing(Vector2 movement, GameTime gt) { throw new NotImplementedException(); }
	}
}
public enum CollisionDetectionClass { Shotable }
public partial class PlayerInteractionResult {
	public enum InteractionFlagsEnum { Brake }
}
}
