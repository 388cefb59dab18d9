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
public partial class PlayerGhostTape {
	public const int DefaultCapacity = 0;
	public PlayerGhostTape(int capacity) { }
	public bool IsFull { get; set; }
	public bool IsEmpty { get; set; }
	public void CopyTo(PlayerGhostTape t) { throw new NotImplementedException(); }
	public void Load(BinaryReaderAdapter r) { throw new NotImplementedException(); }
	public void Save(BinaryWriterAdapter w) { throw new NotImplementedException(); }
}
public partial class WorkingCopyInfo {
	public int Revision { get; set; }
}
}
