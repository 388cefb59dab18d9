// SKELETON (generated): each type moves to its own file with real behaviour
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Protein;

namespace DalriNo {
public partial struct Gamertag {
	public Gamertag(string s) : this() { }
	public bool Valid { get; set; }
	public bool Equals(ref Gamertag o) { throw new NotImplementedException(); }
	public int CompareTo(ref Gamertag o) { throw new NotImplementedException(); }
	public void Read(BinaryReader r) { throw new NotImplementedException(); }
	public void Write(BinaryWriter w) { throw new NotImplementedException(); }
}
public partial class OnlineDataSyncManager : IGameComponent {
	public OnlineDataSyncManager(int x, Microsoft.Xna.Framework.Game g) { }
	public void Initialize() { throw new NotImplementedException(); }
	public State MyState { get; set; }
	public bool Enabled { get; set; }
	public bool isStopping() { throw new NotImplementedException(); }
	public void start(object gamer, TopScoreListContainer c) { throw new NotImplementedException(); }
	public void stop(object o, bool b) { throw new NotImplementedException(); }
}
public partial class TopScoreListContainer {
	public TopScoreListContainer(int a, int b) { }
	public TopScoreListContainer(Stream s) { }
	public void save(Stream s) { throw new NotImplementedException(); }
	public int GetList(int levelNr, object player, bool b, TopScoreFilter f, object list) { throw new NotImplementedException(); }
	public void UpdateStatistic(int levelNr, object entry) { throw new NotImplementedException(); }
	public void addEntry(int levelNr, object entry, OnlineDataSyncManager m) { throw new NotImplementedException(); }
}
public partial class OnlineDataSyncManager {
	public enum State { SEND, RECEIVE }
}
}
namespace Game {
public partial class BouncingObject : DrawableGameObject {
	public float Bounciness { get; set; }
	public CollisionQueryResult<CollisionObject> CollisionResult { get; set; }
	public void ApplyForce(Vector2 f) { throw new NotImplementedException(); }
}
public partial class ElevatorBase : DrawableGameObject {
	public InteractionObject Interaction { get; set; }
	public Vector2 Movement { get; set; }
	public bool Locked { get; set; }
	public virtual TriggerAction SupportedTriggerActions { get; set; }
	public virtual bool OnTrigger(GameObject sender, TriggerEventArgs args) { throw new NotImplementedException(); }
	protected virtual Vector2 DispatchTransportInteraction(InteractionObject sender, TransportInteractionProperty.Context context) { throw new NotImplementedException(); }
}
public partial class GameWorldInfo {
	public static void AddInfo(GameWorldInfo i) { throw new NotImplementedException(); }
	public static GameWorldInfo GetInfo(int levelNr) { throw new NotImplementedException(); }
	public static int GetInfoCount() { throw new NotImplementedException(); }
	public HashString UID { get; set; }
	public HashString Name { get; set; }
	public HashString Screenshot { get; set; }
	public int LevelNr { get; set; }
	public int RareCollectableCount { get; set; }
	public bool RecordGhost { get; set; }
	public int TimeBronze { get; set; }
	public int TimeSilver { get; set; }
	public int TimeGold { get; set; }
	public int TimePlatin { get; set; }
	public bool TimeBronzeJustComplete { get; set; }
	public bool TimeSilverJustComplete { get; set; }
	public bool TimeGoldJustComplete { get; set; }
	public bool TimePlatinJustComplete { get; set; }
	public Vector4 GetTimeColor(int time, GameDifficulty d) { throw new NotImplementedException(); }
}
public partial class GameWorldInfoCollection {
	public int Count { get; set; }
	public GameWorldInfo this[int i] { get { throw new NotImplementedException(); } }
	public GameWorldInfo this[HashString uid] { get { throw new NotImplementedException(); } }
}
public partial class GhostRecorder {
	public PlayerGhostTape Tape { get; set; }
	public void Stop() { throw new NotImplementedException(); }
}
public partial class GUIFocusGraph {
	public HashString Up { get; set; }
	public HashString Down { get; set; }
	public HashString Left { get; set; }
	public HashString Right { get; set; }
	public HashString TargetGroup { get; set; }
	public bool HasLink { get; set; }
	public void Clear() { throw new NotImplementedException(); }
}
public partial class GUIStyleData {
	public static GUIStyleData Empty { get; set; }
	public HashString UID { get; set; }
	public Vector4 Color { get; set; }
	public Vector2 Position { get; set; }
	public Vector2 Scale { get; set; }
	public float Duration { get; set; }
	public HashString Sound { get; set; }
	public static GUIStyleData Lerp(GUIStyleData a, GUIStyleData b, float t, float visibility, float stateTime) { throw new NotImplementedException(); }
}
public partial struct GUIWidgetClickEventArgs {
	public HashString TargetGroup { get; set; }
}
public interface IGameDifficultyService {
	GameDifficulty GameDifficulty { get; }
	bool IsInsideGameDifficulty(GameDifficulty min, GameDifficulty max);
}
public interface IGameWorldInfoService {
	GameWorldInfoCollection GameWorldInfoCollection { get; }
}
public interface IGhostService {
	GhostRecorder GhostRecorder { get; }
}
public interface IIngameStateService {
	bool IsPaused { get; }
	void RestartLevel(GameDifficulty d);
	void Switch(HashString name, object data, GameStateChangeDelegate change, IGameStateTransition enter, IGameStateTransition leave);
}
public partial class InvisibleDeathReplacer : IGameWorldOptimizer {
}
public partial class InvisibleWaterReplacer : IGameWorldOptimizer {
}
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
public partial class PlayerGhostTape {
	public const int DefaultCapacity = 0;
	public PlayerGhostTape(int capacity) { }
	public bool IsFull { get; set; }
	public bool IsEmpty { get; set; }
	public void CopyTo(PlayerGhostTape t) { throw new NotImplementedException(); }
	public void Load(BinaryReaderAdapter r) { throw new NotImplementedException(); }
	public void Save(BinaryWriterAdapter w) { throw new NotImplementedException(); }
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
public partial class WorkingCopyInfo {
	public int Revision { get; set; }
}
public enum CollisionDetectionClass { Shotable }
public partial class PlayerInteractionResult {
	public enum InteractionFlagsEnum { Brake }
}
}
