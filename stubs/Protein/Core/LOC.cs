// Stand-in for the Protein engine's LOC: the localised texts, loaded from the text asset (Content/Text/text.xml).
using System.Collections.Generic;

namespace Protein {
/// <summary>Localised texts by id in the current <see cref="Language"/>, falling back to English.</summary>
public partial class LOC : Singleton<LOC> {
	readonly Dictionary<HashString, Entry> _entries = new Dictionary<HashString, Entry>();

	/// <summary>Current language of the texts.</summary>
	public LanguageId Language { get; set; }

	/// <summary>The text of <paramref name="id"/>: "" for an empty id, the id itself when no entry has it.</summary>
	public string this[HashString id] {
		get {
			if (HashString.IsNullOrEmpty(id)) return "";
			Entry e;
			lock (_entries) {
				if (!_entries.TryGetValue(id, out e)) return id;
			}
			string text = e.Get(Language);
			return string.IsNullOrEmpty(text) ? e.EN ?? "" : text;
		}
	}

	public bool Exists(HashString id) {
		lock (_entries) return _entries.ContainsKey(id);
	}

	/// <summary>Adds the entries (a later entry with the same id replaces the earlier one).</summary>
	public void Add(List<Entry> entries) {
		lock (_entries) {
			foreach (var e in entries) _entries[e.Id] = e;
		}
	}

	/// <summary>One text of the text asset: its id and its text per language.</summary>
	public partial class Entry {
		public HashString Id;
		public string EN, DE, FR, IT, ES;

		internal string Get(LanguageId language) {
			switch (language) {
				case LanguageId.DE: return DE;
				case LanguageId.FR: return FR;
				case LanguageId.IT: return IT;
				case LanguageId.ES: return ES;
				default: return EN;
			}
		}
	}

	/// <summary>The languages; <see cref="English"/> is another name of <see cref="EN"/>.</summary>
	public enum LanguageId {
		EN,
		DE,
		FR,
		IT,
		ES,
		English = EN,
	}
}
}
