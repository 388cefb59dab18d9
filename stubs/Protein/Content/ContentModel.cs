// Part of the content pipeline stand-in (see GameContentManager): the types that content elements name, their content
// members (XNA's rules) and the plain values written inline.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein.Attributes;

namespace Protein.Content {
/// <summary>Finds content types by the names elements give them, and the project's own ContentTypeReaders.</summary>
internal static class ContentTypes {
	static readonly object _lock = new object();
	static Dictionary<string, List<Type>> _byName;
	static Dictionary<Type, Type> _readers;
	static int _assemblyCount;

	/// <summary>The type named <paramref name="name"/> that can stand where <paramref name="expected"/> is declared.</summary>
	public static Type Resolve(string name, Type expected) {
		if (expected != null && Names(expected).Contains(name)) return expected;
		for (int attempt = 0; ; attempt++) {
			List<Type> found;
			lock (_lock) {
				Build(attempt > 0);
				found = _byName.TryGetValue(name, out var list)
					? list.Where(t => expected == null || expected.IsAssignableFrom(t)).ToList() : new List<Type>();
			}
			if (found.Count == 1) return found[0];
			if (found.Count > 1) throw new ContentLoadException($"'{name}' is ambiguous: {string.Join(", ", found.Select(t => t.FullName))}");
			if (attempt > 0) throw new ContentLoadException($"no content type '{name}'" + (expected != null ? $" that is a {expected.Name}" : ""));
		}
	}

	/// <summary>The project's ContentTypeReader of exactly <paramref name="target"/>, or null.</summary>
	public static Type ProjectReader(Type target) {
		lock (_lock) {
			Build(false);
			return _readers.TryGetValue(target, out var r) ? r : null;
		}
	}

	/// <summary>The item type when <paramref name="t"/> is an array or a list, else null.</summary>
	public static Type ItemType(Type t) {
		if (t.IsArray) return t.GetElementType();
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>)) return t.GetGenericArguments()[0];
		var list = t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
		return list?.GetGenericArguments()[0];
	}

	/// <summary>A type that can be created for a member declared as <paramref name="t"/> (List&lt;X&gt; for IList&lt;X&gt;).</summary>
	public static Type Concrete(Type t) => t.IsInterface && ItemType(t) is Type item ? typeof(List<>).MakeGenericType(item) : t;

	static IEnumerable<string> Names(Type t) {
		int tick = t.Name.IndexOf('`');
		string name = tick < 0 ? t.Name : t.Name.Substring(0, tick);
		yield return name;
		if (t.DeclaringType != null) yield return t.DeclaringType.Name + "." + name;
		if (!t.IsGenericType && t.FullName != null) yield return t.FullName.Replace('+', '.');
		if (t.GetCustomAttribute<GameObjectAttribute>() is GameObjectAttribute a) yield return a.Name;
	}

	/// <summary>Indexes the stand-in's assembly and every loaded assembly using it (and their references that do).</summary>
	static void Build(bool refresh) {
		var loaded = AppDomain.CurrentDomain.GetAssemblies();
		if (_byName != null && (!refresh || loaded.Length == _assemblyCount)) return;
		_assemblyCount = loaded.Length;
		Assembly stubs = typeof(ContentTypes).Assembly;
		string stubsName = stubs.GetName().Name;
		bool UsesStubs(Assembly a) => a == stubs || !a.IsDynamic && a.GetReferencedAssemblies().Any(n => n.Name == stubsName);
		var assemblies = new HashSet<Assembly> { stubs };
		foreach (var a in loaded.Where(UsesStubs)) {
			assemblies.Add(a);
			foreach (var r in a.GetReferencedAssemblies()) {
				try {
					var ra = Assembly.Load(r);
					if (UsesStubs(ra)) assemblies.Add(ra);
				} catch (IOException) { } catch (BadImageFormatException) { }
			}
		}
		_byName = new Dictionary<string, List<Type>>();
		_readers = new Dictionary<Type, Type>();
		foreach (var t in assemblies.SelectMany(Types)) {
			if (t.IsGenericTypeDefinition || t.Name.Contains('<')) continue;
			foreach (var n in Names(t).Distinct()) {
				if (!_byName.TryGetValue(n, out var list)) _byName[n] = list = new List<Type>();
				list.Add(t);
			}
			if (!t.IsAbstract && typeof(ContentTypeReader).IsAssignableFrom(t)) {
				for (Type b = t.BaseType; b != null; b = b.BaseType)
					if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ContentTypeReader<>)) { _readers.TryAdd(b.GetGenericArguments()[0], t); break; }
			}
		}
	}

	static IEnumerable<Type> Types(Assembly a) {
		try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
	}
}

/// <summary>
/// A content member by XNA's rules: a public field, a public property with public get and set, or any field or property
/// marked [ContentSerializer]; [ContentSerializerIgnore] and [ReaderIgnore] leave a member out.
/// </summary>
internal sealed class ContentMember {
	static readonly ConcurrentDictionary<Type, Dictionary<string, ContentMember>> _cache = new ConcurrentDictionary<Type, Dictionary<string, ContentMember>>();
	const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	readonly FieldInfo _field;
	readonly PropertyInfo _property;

	ContentMember(MemberInfo m) {
		_field = m as FieldInfo;
		_property = m as PropertyInfo;
		Name = m.Name;
		Type = _field?.FieldType ?? _property.PropertyType;
	}

	public string Name { get; }
	public Type Type { get; }
	/// <summary>False for a get-only member: its current value is filled in place.</summary>
	public bool CanSet => _field != null ? !_field.IsInitOnly : _property.SetMethod != null;
	public object Get(object o) => _field != null ? _field.GetValue(o) : _property.GetValue(o);
	public void Set(object o, object v) { if (_field != null) _field.SetValue(o, v); else _property.SetValue(o, v); }

	/// <summary>The content members of <paramref name="t"/> and its bases by name (a derived member hides a base one).</summary>
	public static Dictionary<string, ContentMember> Of(Type t) => _cache.GetOrAdd(t, Collect);

	/// <summary>The field or property <paramref name="name"/> of <paramref name="t"/>, whatever the rules say.</summary>
	public static ContentMember Find(Type t, string name) {
		for (Type k = t; k != null; k = k.BaseType) {
			MemberInfo m = (MemberInfo)k.GetField(name, Declared) ?? k.GetProperty(name, Declared);
			if (m != null) return new ContentMember(m);
		}
		throw new ContentLoadException($"{t.Name} has no member '{name}'");
	}

	static Dictionary<string, ContentMember> Collect(Type t) {
		var members = new Dictionary<string, ContentMember>();
		var seen = new HashSet<string>();
		for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType) {
			foreach (var f in k.GetFields(Declared))
				if (seen.Add(f.Name) && Included(f, f.IsPublic && !f.IsInitOnly)) members[f.Name] = new ContentMember(f);
			foreach (var p in k.GetProperties(Declared))
				if (p.GetIndexParameters().Length == 0 && p.GetMethod != null && seen.Add(p.Name)
					&& Included(p, p.GetMethod.IsPublic && p.SetMethod?.IsPublic == true)) members[p.Name] = new ContentMember(p);
		}
		return members;
	}

	static bool Included(MemberInfo m, bool publicData) =>
		!Attribute.IsDefined(m, typeof(ContentSerializerIgnoreAttribute)) && !Attribute.IsDefined(m, typeof(ReaderIgnoreAttribute))
		&& (publicData || Attribute.IsDefined(m, typeof(ContentSerializerAttribute)));
}

/// <summary>
/// Plain values, written inline: numbers, bools, strings, enums (by name, flags as "A, B"), HashString, and as
/// space-separated numbers Vector2/3/4, Point, Rectangle, RectangleF and Color ("r g b a", a = 255 when left out).
/// </summary>
internal static class ContentValue {
	static readonly Type[] Vectors = { typeof(Vector2), typeof(Point), typeof(Vector3), typeof(Vector4), typeof(Rectangle), typeof(RectangleF), typeof(Color) };

	public static bool IsSimple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(HashString) || Array.IndexOf(Vectors, t) >= 0;

	static int Arity(Type t) => t == typeof(Vector2) || t == typeof(Point) ? 2 : t == typeof(Vector3) ? 3 : 4;

	public static object Parse(Type t, string text) {
		if (t == typeof(string)) return text;
		if (t == typeof(HashString)) return new HashString(text);
		if (t.IsEnum) return Enum.Parse(t, text, true);
		if (t == typeof(bool)) return bool.Parse(text.Trim());
		if (t.IsPrimitive) return Convert.ChangeType(text.Trim(), t, CultureInfo.InvariantCulture);
		float[] f = text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		if (t == typeof(Color) && f.Length == 3) f = new[] { f[0], f[1], f[2], 255f };
		if (f.Length != Arity(t)) throw new FormatException($"'{text}' is not a {t.Name} ({Arity(t)} numbers)");
		return FromFloats(t, f);
	}

	static object FromFloats(Type t, float[] f) {
		if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
		if (t == typeof(Point)) return new Point((int)f[0], (int)f[1]);
		if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
		if (t == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
		if (t == typeof(Rectangle)) return new Rectangle((int)f[0], (int)f[1], (int)f[2], (int)f[3]);
		if (t == typeof(RectangleF)) return new RectangleF(f[0], f[1], f[2], f[3]);
		return new Color((int)f[0], (int)f[1], (int)f[2], (int)f[3]);
	}

	static float[] ToFloats(object v) {
		switch (v) {
			case Vector2 a: return new[] { a.X, a.Y };
			case Point a: return new float[] { a.X, a.Y };
			case Vector3 a: return new[] { a.X, a.Y, a.Z };
			case Vector4 a: return new[] { a.X, a.Y, a.Z, a.W };
			case Rectangle a: return new float[] { a.X, a.Y, a.Width, a.Height };
			case RectangleF a: return new[] { a.X, a.Y, a.Width, a.Height };
			default: var c = (Color)v; return new float[] { c.R, c.G, c.B, c.A };
		}
	}

	public static void Write(BinaryWriter w, Type t, object v) {
		if (t == typeof(string)) { w.Write(v != null); if (v != null) w.Write((string)v); return; }
		if (t == typeof(HashString)) { w.Write((string)(HashString)v); return; }
		if (t.IsEnum) { w.Write(Type.GetTypeCode(t) == TypeCode.UInt64 ? unchecked((long)(ulong)v) : Convert.ToInt64(v)); return; }
		switch (v) {
			case bool x: w.Write(x); return;
			case byte x: w.Write(x); return;
			case sbyte x: w.Write(x); return;
			case char x: w.Write(x); return;
			case short x: w.Write(x); return;
			case ushort x: w.Write(x); return;
			case int x: w.Write(x); return;
			case uint x: w.Write(x); return;
			case long x: w.Write(x); return;
			case ulong x: w.Write(x); return;
			case float x: w.Write(x); return;
			case double x: w.Write(x); return;
		}
		foreach (float f in ToFloats(v)) w.Write(f);
	}

	public static object Read(BinaryReader r, Type t) {
		if (t == typeof(string)) return r.ReadBoolean() ? r.ReadString() : null;
		if (t == typeof(HashString)) return new HashString(r.ReadString());
		if (t.IsEnum) return Enum.ToObject(t, r.ReadInt64());
		switch (Type.GetTypeCode(t)) {
			case TypeCode.Boolean: return r.ReadBoolean();
			case TypeCode.Byte: return r.ReadByte();
			case TypeCode.SByte: return r.ReadSByte();
			case TypeCode.Char: return r.ReadChar();
			case TypeCode.Int16: return r.ReadInt16();
			case TypeCode.UInt16: return r.ReadUInt16();
			case TypeCode.Int32: return r.ReadInt32();
			case TypeCode.UInt32: return r.ReadUInt32();
			case TypeCode.Int64: return r.ReadInt64();
			case TypeCode.UInt64: return r.ReadUInt64();
			case TypeCode.Single: return r.ReadSingle();
			case TypeCode.Double: return r.ReadDouble();
		}
		var f = new float[Arity(t)];
		for (int i = 0; i < f.Length; i++) f[i] = r.ReadSingle();
		return FromFloats(t, f);
	}
}
}
