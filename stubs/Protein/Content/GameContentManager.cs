// Stand-in for the Protein engine's GameContentManager, the content pipeline: assets are files under the content root,
// XML data compiled in memory to XNB and read by MonoGame's ContentReader (with the project's own ContentTypeReaders),
// PNG textures, WAV sounds, OGG songs and TTF fonts loaded straight from their files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Protein.Content;
using Protein.Graphics;

namespace Protein {
/// <summary>
/// Loads assets by name (relative to the root, without extension, '/' or '\', any case) from
/// <c>name.xml</c>, <c>.png</c>, <c>.wav</c>, <c>.ogg</c> or <c>.ttf</c>. Levels (worlds) are in Levels/, texts in Text/,
/// fonts in Fonts/, textures in Textures/, sounds in Sounds/, songs in Music/; data assets (neverunload, version, levels,
/// awards) at the root. <see cref="Unload"/> keeps the assets named by <see cref="NeverUnload"/>.
/// </summary>
public partial class GameContentManager : ContentManager, IGameContentManager {
	static readonly ConcurrentDictionary<string, Dictionary<string, string>> _indexes = new ConcurrentDictionary<string, Dictionary<string, string>>();
	static readonly string[] Extensions = { ".xml", ".png", ".wav", ".ogg", ".ttf" };
	[ThreadStatic] static Stream _compiled;

	readonly Dictionary<string, (object Value, List<IDisposable> Disposables)> _assets = new Dictionary<string, (object, List<IDisposable>)>(StringComparer.OrdinalIgnoreCase);
	readonly HashSet<string> _neverUnload = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

	public GameContentManager(IServiceProvider sp, string root) : base(sp, root) { }

	public static string CombineLevelPath(string f) => "Levels/" + f;
	public static string CombineTextPath(string f) => "Text/" + f;
	public static string CombineFontPath(string f) => "Fonts/" + f;
	public static string CombineTexturePath(string f) => "Textures/" + f;
	public static string CombineSoundPath(string f) => "Sounds/" + f;
	public static string CombineMusicPath(string f) => "Music/" + f;

	/// <summary>Indexes the asset files under <paramref name="root"/> (relative to the program's folder); two files of one
	/// asset name are an error.</summary>
	public static void Enumerate(string root) {
		string dir = FullRoot(root);
		var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		if (Directory.Exists(dir)) {
			foreach (var file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)) {
				if (!Extensions.Contains(Path.GetExtension(file).ToLowerInvariant())) continue;
				string key = Key(Path.ChangeExtension(Path.GetRelativePath(dir, file), null));
				if (!map.TryAdd(key, file)) throw new ContentLoadException($"Content asset '{key}' has two files: {map[key]} and {file}");
			}
		}
		_indexes[dir] = map;
	}

	static string FullRoot(string root) => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, root.Replace('\\', '/')));
	static string Key(string name) => name.Replace('\\', '/').Trim('/');

	/// <summary>Marks assets that <see cref="Unload"/> keeps.</summary>
	public void NeverUnload(IEnumerable<HashString> files) {
		lock (_assets) {
			foreach (var f in files) _neverUnload.Add(Key(f));
		}
	}

	public override T Load<T>(string assetName) {
		if (string.IsNullOrEmpty(assetName)) throw new ArgumentNullException(nameof(assetName));
		string key = Key(assetName);
		lock (_assets) {
			if (_assets.TryGetValue(key, out var loaded) && loaded.Value is T t) return t;
		}
		var disposables = new List<IDisposable>();
		object value = Read<T>(key, Find(key), disposables);
		lock (_assets) _assets[key] = (value, disposables);
		return (T)value;
	}

	string Find(string key) {
		string dir = FullRoot(RootDirectory);
		for (int attempt = 0; attempt < 2; attempt++) {
			if (attempt > 0 || !_indexes.ContainsKey(dir)) Enumerate(RootDirectory);
			if (_indexes[dir].TryGetValue(key, out string file)) return file;
		}
		throw new ContentLoadException($"Content asset '{key}' not found in {dir} (as {string.Join(", ", Extensions)})");
	}

	object Read<T>(string key, string file, List<IDisposable> disposables) {
		object value;
		switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".xml":
				try {
					_compiled = XnbCompiler.Compile(XDocument.Load(file, LoadOptions.SetLineInfo).Root, typeof(T));
				} catch (Exception e) when (e is XmlException || e is ContentLoadException) {
					throw new ContentLoadException($"{file}: {e.Message}", e);
				}
				try {
					return ReadAsset<T>(key, disposables.Add);
				} finally {
					_compiled = null;
				}
			case ".png":
				using (var s = File.OpenRead(file)) value = Texture2D.FromStream(Device, s);
				((Texture2D)value).Name = key;
				break;
			case ".wav":
				using (var s = File.OpenRead(file)) value = SoundEffect.FromStream(s);
				break;
			case ".ogg":
				value = Song.FromUri(key, new Uri(file));
				break;
			default:
				value = new SpriteFont2(Device, File.ReadAllBytes(file));
				break;
		}
		if (value is IDisposable d) disposables.Add(d);
		return value;
	}

	GraphicsDevice Device => (ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService)?.GraphicsDevice
		?? throw new ContentLoadException("Loading textures and fonts needs a graphics device");

	/// <summary>The XNB image of the XML asset being loaded (MonoGame's ReadAsset opens the asset through this).</summary>
	protected override Stream OpenStream(string assetName) => _compiled ?? base.OpenStream(assetName);

	/// <summary>Disposes and forgets every asset but the never-unload ones.</summary>
	public override void Unload() {
		lock (_assets) {
			foreach (var key in _assets.Keys.Where(k => !_neverUnload.Contains(k)).ToList()) {
				foreach (var d in _assets[key].Disposables) d.Dispose();
				_assets.Remove(key);
			}
		}
		base.Unload();
	}

	protected override void Dispose(bool disposing) {
		if (disposing) {
			lock (_assets) _neverUnload.Clear();
		}
		base.Dispose(disposing);
	}
}
}
