// Stand-in for the Protein engine's IGameContentManager: what worlds and game states need of a content manager.
namespace Protein {
/// <summary>Loads content by asset name and unloads it.</summary>
public interface IGameContentManager {
	T Load<T>(string asset);
	void Unload();
}
}
