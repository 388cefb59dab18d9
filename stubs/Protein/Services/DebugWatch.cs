// Stand-in for the Protein engine's DebugWatch: named categories of watched values, the enabled ones drawn as text in
// the top-left corner of the screen each frame (a drawable game component).
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace Protein {
	/// <summary>Gives a watched value's text; false hides the value this frame.</summary>
	public delegate bool DebugWatchTextDelegate(out string text);

	/// <summary>A named group of watched values, drawn while Enabled.</summary>
	public class DebugWatchCategory {
		internal readonly List<KeyValuePair<string, DebugWatchTextDelegate>> Entries = new List<KeyValuePair<string, DebugWatchTextDelegate>>();

		internal DebugWatchCategory(string name) {
			Name = name;
		}

		public string Name { get; }
		public bool Enabled { get; set; }

		public void Add(string name, DebugWatchTextDelegate d) {
			Entries.Add(new KeyValuePair<string, DebugWatchTextDelegate>(name, d));
		}
	}

	/// <summary>The debug overlay.</summary>
	public class DebugWatch : Singleton<DebugWatch>, IGameComponent, IDrawable {
		readonly List<DebugWatchCategory> _categories = new List<DebugWatchCategory>();
		readonly StringBuilder _text = new StringBuilder();

		public void Initialize() { }

		/// <summary>A new category of that name (replacing an older one of the same name).</summary>
		public DebugWatchCategory Add(string name) {
			_categories.RemoveAll(c => c.Name == name);
			var category = new DebugWatchCategory(name);
			_categories.Add(category);
			return category;
		}

		/// <summary>The text drawn this frame: each enabled category's name and its shown values.</summary>
		public string Text {
			get {
				_text.Clear();
				foreach (DebugWatchCategory c in _categories) {
					if (!c.Enabled) continue;
					_text.Append('[').Append(c.Name).Append(']').Append('\n');
					foreach (var entry in c.Entries) {
						if (entry.Value(out string value)) _text.Append(entry.Key).Append(": ").Append(value).Append('\n');
					}
				}
				return _text.ToString().TrimEnd('\n');
			}
		}

		public int DrawOrder => int.MaxValue;
		public bool Visible => true;
		public event EventHandler<EventArgs> DrawOrderChanged;
		public event EventHandler<EventArgs> VisibleChanged;

		public void Draw(GameTime gameTime) {
			string text = Text;
			if (text.Length > 0) {
				Painter.DrawDebugString(PaintJobTransformMode.None, text, new Vector2(16, 16), 0, new Color(0, 0, 0, 0.6f), Color.White, new Vector2(6, 6), PaintPass.Debug);
			}
		}
	}
}
