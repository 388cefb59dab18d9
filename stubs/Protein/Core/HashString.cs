// Stand-in for the Protein engine's HashString: a string with a hash that is the same on every run and machine.
using System;

namespace Protein {
/// <summary>An immutable string identifier carrying a stable 31-bit FNV-1a hash of its characters.</summary>
public readonly partial struct HashString : IEquatable<HashString> {
	readonly string _value;
	readonly int _hash;

	public HashString(string s) {
		_value = s;
		_hash = Compute(s);
	}

	/// <summary>The empty identifier (same as <c>default</c>).</summary>
	public static HashString Empty => default;

	public static bool IsNullOrEmpty(HashString s) => string.IsNullOrEmpty(s._value);

	/// <summary>FNV-1a over the UTF-16 code units, masked to a non-negative int; 0 for null or empty.</summary>
	static int Compute(string s) {
		if (string.IsNullOrEmpty(s)) return 0;
		uint h = 2166136261;
		foreach (char c in s) { h ^= c; h *= 16777619; }
		return (int)(h & 0x7FFFFFFF);
	}

	/// <summary>Self-test run at start: the hash must match the stored constant, conversions and equality must hold.</summary>
	public static void FunctionalTest() {
		var a = new HashString("Face-Plant Adventures");
		bool ok = a.GetHashCode() == 597780333
			&& a == "Face-Plant Adventures" && a != "face-plant adventures"
			&& (string)a == "Face-Plant Adventures" && a.Equals((object)"Face-Plant Adventures")
			&& Empty == new HashString("") && IsNullOrEmpty(default) && !IsNullOrEmpty(a)
			&& Empty.GetHashCode() == 0 && (string)Empty == "";
		if (!ok) throw new InvalidOperationException("HashString FunctionalTest failed");
	}

	public bool Equals(HashString other) => _hash == other._hash && string.Equals(_value ?? "", other._value ?? "", StringComparison.Ordinal);
	public override bool Equals(object obj) => obj is HashString h ? Equals(h) : obj is string s && Equals(new HashString(s));
	public override int GetHashCode() => _hash;
	public override string ToString() => _value ?? "";

	public static implicit operator HashString(string s) => new HashString(s);
	public static implicit operator string(HashString s) => s._value ?? "";
	public static bool operator ==(HashString a, HashString b) => a.Equals(b);
	public static bool operator !=(HashString a, HashString b) => !a.Equals(b);
}
}
