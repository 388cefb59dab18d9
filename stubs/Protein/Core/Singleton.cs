// Stand-in for the Protein engine's Singleton<T>: one lazily created, process-wide instance per type.
namespace Protein {
/// <summary>Base of the engine's and the game's singletons, reached as <c>X.Instance</c> or <c>Singleton&lt;X&gt;.Instance</c>.</summary>
public partial class Singleton<T> where T : class, new() {
	static volatile T _instance;
	static readonly object _lock = new object();

	public static T Instance {
		get {
			if (_instance == null) {
				lock (_lock) {
					if (_instance == null) _instance = new T();
				}
			}
			return _instance;
		}
	}
}
}
