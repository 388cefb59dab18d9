// Stands in for the Protein engine's VertexGameObject: a kind of game object the game names only to keep it out of
// checkpoints (World.IgnoreSerializeObjects); it adds nothing to GameObject.
namespace Protein {

/// <summary>A game object built from vertices; no level of the game uses one.</summary>
public class VertexGameObject : GameObject {
}
}
