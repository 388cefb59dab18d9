// Part of the content pipeline stand-in (see GameContentManager): compiles an XML asset to an XNB image in memory,
// so that MonoGame's ContentReader runs the project's own ContentTypeReaders for their types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content;

namespace Protein.Content {
/// <summary>
/// Writes an XML asset as XNB: the header lists every reader the data uses (the project's reader of a type when it has
/// one, else <see cref="GenericContentReader{T}"/>), then the root object. A type with a project reader is written by
/// the mirror of that reader below, step by step as the reader reads; every other type by the generic rule.
/// </summary>
internal sealed class XnbCompiler {
	/// <summary>
	/// The writers mirroring the project's 17 ContentTypeReaders: what each reads, in its order, named as ContentReader
	/// names the calls (Raw = ReadRawObject of a base type, Object = ReadObject of a member).
	/// </summary>
	static readonly Dictionary<string, string> Mirrors = new Dictionary<string, string> {
		["PlayerReader"] = "Raw DrawableGameObject; Object Balancing; " + PlayerStateDefs(1) + PlayerStateDefs(2) + "Int32 MotionBlurCount",
		["CameraRestrictionReader"] = "Raw InvisibleBlock",
		["InvisibleBlockReader"] = "Raw InvisibleGameObject; Object CollisionEdges; Boolean SupportWalljump; Boolean SupportWallslide",
		["ElevatorReader"] = "Raw ElevatorBase; Object Trail; Int32 TrailMode; Boolean WaitForPlayer; Boolean WaitForTrigger",
		["ConveyerReader"] = "Raw ElevatorBase; Single Speed",
		["GenericObjectReader"] = "Raw DrawableGameObject; Boolean Collidable; Boolean SupportWalljump; Boolean SupportWallslide; Object CollisionEdges",
		["GenericObject2Reader"] = "Raw GenericObject; Object PlayerEnterFrameName; Int32 PlayerEnterDelay; Int32 PlayerEnterLooptype",
		["CrumbleBridgeReader"] = "Raw GenericObject; Object ActivatedFrameName; Int32 ActivatedLooptype; Int32 ReappearanceDelay",
		["PowerupReader"] = "Raw DrawableGameObject; Object ActivatedFrameName; Object CollectedFrameName; Int32 PowerupType; Object Trail",
		["OcclusionQueryObjectReader"] = "Raw DrawableGameObject; Vector2 OcclusionSize",
		["GrindTrailObjectReader"] = "Raw GameObject; Object Trail; Object FrameName; Vector4 Tint; Boolean SupportLeave; Int32 Blending; "
			+ "Int32 DepthStencilMode; Int32 SamplerMode; Boolean TintLayer",
		["RotatingParallaxObjectReader"] = "Raw DrawableGameObject; Single Degree; Single DegreeMilliseconds",
		["JumpingEnemyReader"] = "Raw EnemyBase; Object DieFrameName; Single Force; Single Gravity",
		["GameObjectGroupReader"] = "Raw InvisibleGameObject",
		["InvisibleAISuggestionReader"] = "Raw InvisibleGameObject; Boolean JumpLeft; Boolean JumpLeftToPlayerAbove; Boolean JumpRight; "
			+ "Boolean JumpRightToPlayerAbove; Boolean TurnToPlayer; Single JumpForce",
		["InvisibleDeathReader"] = "Raw InvisibleGameObject; Boolean KillPlayer; Boolean KillEnemy",
		["InvisibleMusicReader"] = "Raw InvisibleGameObject; String MusicName; Boolean Loop; Single MinVolume; Single MaxVolume",
	};

	static string PlayerStateDefs(int set) =>
		string.Concat("Idle Walk Die Grind Jump DoubleJump Jumpfall Powerup Glide Brake Fall Bounce Wallslide Catapult Walljump Swim Tumble GroundPound Stun"
			.Split(' ').Select(s => $"Object StateDef{s}{set}; "));

	readonly List<Type> _readers = new List<Type>();
	readonly Dictionary<Type, int> _readerIndex = new Dictionary<Type, int>();
	readonly Dictionary<Type, object> _prototypes = new Dictionary<Type, object>();
	readonly MemoryStream _body = new MemoryStream();
	readonly BinaryWriter _w;

	XnbCompiler() { _w = new BinaryWriter(_body); }

	/// <summary>The XNB image of the asset whose root element is <paramref name="root"/>, read as <paramref name="assetType"/>.</summary>
	public static MemoryStream Compile(XElement root, Type assetType) {
		var c = new XnbCompiler();
		c.WriteObject(assetType, root);
		var xnb = new MemoryStream();
		var w = new BinaryWriter(xnb);
		w.Write("XNBd".ToCharArray());
		w.Write((byte)5);
		w.Write((byte)0);
		w.Write(0);
		w.Write7BitEncodedInt(c._readers.Count);
		foreach (var r in c._readers) {
			w.Write(TypeString(r));
			w.Write(0);
		}
		w.Write7BitEncodedInt(0);
		w.Flush();
		c._w.Flush();
		c._body.WriteTo(xnb);
		xnb.Position = 6;
		w.Write((int)xnb.Length);
		xnb.Position = 0;
		return xnb;
	}

	/// <summary>A reader's type name as MonoGame's ContentTypeReaderManager resolves it (no versions).</summary>
	static string TypeString(Type t) {
		string assembly = ", " + t.Assembly.GetName().Name;
		if (!t.IsGenericType) return t.FullName + assembly;
		return t.GetGenericTypeDefinition().FullName + "[" + string.Join(",", t.GetGenericArguments().Select(a => "[" + TypeString(a) + "]")) + "]" + assembly;
	}

	/// <summary>Index of the reader of <paramref name="t"/> in the header, adding it when new.</summary>
	int Reader(Type t) {
		if (!_readerIndex.TryGetValue(t, out int i)) {
			_readerIndex[t] = i = _readers.Count;
			_readers.Add(ContentTypes.ProjectReader(t) ?? typeof(GenericContentReader<>).MakeGenericType(t));
		}
		return i;
	}

	static ContentLoadException Error(XObject at, string message) =>
		new ContentLoadException((at is IXmlLineInfo li && li.HasLineInfo() ? $"line {li.LineNumber}: " : "") + message);

	static string Text(XObject src) => src is XAttribute a ? a.Value : ((XElement)src).Value;
	static string NameOf(XObject src) => src is XAttribute a ? a.Name.LocalName : ((XElement)src).Name.LocalName;
	static IEnumerable<XObject> Sources(XElement el) => el.Attributes().Where(a => !a.IsNamespaceDeclaration).Cast<XObject>().Concat(el.Elements());

	object Parse(Type t, XObject src) {
		try {
			return ContentValue.Parse(t, Text(src));
		} catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) {
			throw Error(src, $"'{NameOf(src)}': {e.Message}");
		}
	}

	/// <summary>As ContentReader.ReadObject reads it: 0 for null, else the reader index + 1 and the object.</summary>
	void WriteObject(Type declared, XElement el) {
		if (el == null) {
			_w.Write7BitEncodedInt(0);
			return;
		}
		Type t;
		try {
			t = ContentTypes.Concrete(ContentTypes.Resolve(el.Name.LocalName, declared));
		} catch (ContentLoadException e) {
			throw Error(el, e.Message);
		}
		_w.Write7BitEncodedInt(Reader(t) + 1);
		if (ContentValue.IsSimple(t)) {
			ContentValue.Write(_w, t, Parse(t, el));
			return;
		}
		var used = new HashSet<string>();
		WriteRaw(t, el, used);
		if (ContentTypes.ItemType(t) != null) return;
		var reader = ContentTypes.ProjectReader(t);
		foreach (var src in Sources(el).Where(s => !used.Contains(NameOf(s))))
			throw Error(src, $"{t.Name} has no content member '{NameOf(src)}'" + (reader != null ? $" that {reader.Name} reads" : ""));
	}

	/// <summary>As ContentReader.ReadRawObject reads it: the object's data without reader index.</summary>
	void WriteRaw(Type t, XElement el, HashSet<string> used) {
		Reader(t);
		Type reader = ContentTypes.ProjectReader(t);
		if (reader != null) {
			WriteMirror(reader, t, el, used);
			return;
		}
		Type item = ContentTypes.ItemType(t);
		if (item != null) {
			var items = el.Elements().ToList();
			_w.Write7BitEncodedInt(items.Count);
			foreach (var i in items) {
				if (ContentValue.IsSimple(item)) ContentValue.Write(_w, item, Parse(item, i));
				else WriteObject(item, i);
			}
			return;
		}
		var members = ContentMember.Of(t);
		var present = Sources(el).Where(s => members.ContainsKey(NameOf(s))).ToList();
		_w.Write7BitEncodedInt(present.Count);
		foreach (var src in present) {
			var m = members[NameOf(src)];
			_w.Write(m.Name);
			WriteMember(m.Type, src);
			used.Add(m.Name);
		}
	}

	/// <summary>A member's value: inline when plain; else an object (a list's items are the member element's children,
	/// another object is its one child element, named after the object's type).</summary>
	void WriteMember(Type type, XObject src) {
		if (ContentValue.IsSimple(type)) {
			ContentValue.Write(_w, type, Parse(type, src));
			return;
		}
		var el = src as XElement ?? throw Error(src, $"'{NameOf(src)}' is a {type.Name}: write it as a child element");
		if (ContentTypes.ItemType(type) != null) {
			Type list = ContentTypes.Concrete(type);
			_w.Write7BitEncodedInt(Reader(list) + 1);
			WriteRaw(list, el, null);
			return;
		}
		var children = el.Elements().ToList();
		if (children.Count > 1) throw Error(el, $"'{el.Name.LocalName}' holds one {type.Name} element, not {children.Count}");
		WriteObject(type, children.FirstOrDefault());
	}

	/// <summary>Writes what the project reader <paramref name="reader"/> reads, taking each member from the element or,
	/// when the element leaves it out, from a new instance of the type.</summary>
	void WriteMirror(Type reader, Type t, XElement el, HashSet<string> used) {
		if (!Mirrors.TryGetValue(reader.Name, out string spec)) throw Error(el, $"no writer mirrors {reader.Name}");
		foreach (var step in spec.Split(';', StringSplitOptions.TrimEntries)) {
			string op = step.Split(' ')[0], name = step.Split(' ')[1];
			if (op == "Raw") {
				Type raw = t.BaseType;
				while (raw != null && raw.Name != name) raw = raw.BaseType;
				WriteRaw(raw ?? throw Error(el, $"{t.Name} has no base {name}"), el, used);
				continue;
			}
			var m = ContentMember.Find(t, name);
			var src = Sources(el).FirstOrDefault(s => NameOf(s) == name);
			used.Add(name);
			if (op == "Object") {
				WriteObjectMember(t, m, src);
				continue;
			}
			object v = src != null ? Parse(m.Type, src) : m.Get(Prototype(t));
			switch (op) {
				case "Int32": _w.Write(Convert.ToInt32(v)); break;
				case "Boolean": _w.Write((bool)v); break;
				case "Single": _w.Write(Convert.ToSingle(v)); break;
				case "String": _w.Write((string)v ?? ""); break;
				default: ContentValue.Write(_w, m.Type, v); break; // Vector2, Vector4
			}
		}
	}

	void WriteObjectMember(Type t, ContentMember m, XObject src) {
		bool simple = ContentValue.IsSimple(m.Type);
		if (src != null) {
			if (simple) _w.Write7BitEncodedInt(Reader(m.Type) + 1);
			WriteMember(m.Type, src);
			return;
		}
		object v = m.Get(Prototype(t));
		if (v == null) {
			_w.Write7BitEncodedInt(0);
			return;
		}
		Type vt = simple ? m.Type : v.GetType();
		_w.Write7BitEncodedInt(Reader(vt) + 1);
		if (simple) ContentValue.Write(_w, vt, v);
		else WriteRaw(vt, new XElement(vt.Name), new HashSet<string>());
	}

	object Prototype(Type t) {
		if (!_prototypes.TryGetValue(t, out var p)) _prototypes[t] = p = Activator.CreateInstance(t, true);
		return p;
	}
}
}
