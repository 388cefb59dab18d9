// Stand-in for the Protein engine's Commandline: the program's "-Name value" flags.
using System;
using System.Collections.Concurrent;
using System.Globalization;

namespace Protein {
/// <summary>
/// Command-line flags written "-Name value" (a flag with no value is "true"). Names are case-insensitive;
/// the leading '-' is optional when asking.
/// </summary>
public static partial class Commandline {
	static readonly ConcurrentDictionary<string, string> _params = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	static string Key(string name) => name.TrimStart('-', '/');
	static bool IsFlag(string arg) => arg.Length > 1 && (arg[0] == '-' || arg[0] == '/') && char.IsLetter(arg[1]);

	public static void Parse(string[] args) {
		for (int i = 0; i < args.Length; i++) {
			if (!IsFlag(args[i])) continue;
			bool hasValue = i + 1 < args.Length && !IsFlag(args[i + 1]);
			_params[Key(args[i])] = hasValue ? args[++i] : "true";
		}
	}

	public static bool Exists(string name) => _params.ContainsKey(Key(name));

	public static string GetString(string name, string def) => _params.TryGetValue(Key(name), out var v) ? v : def;

	public static int GetInt(string name, int def) =>
		int.TryParse(GetString(name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;

	public static bool GetBool(string name, bool def) {
		switch (GetString(name, null)?.Trim().ToLowerInvariant()) {
			case "true": case "1": case "yes": case "on": return true;
			case "false": case "0": case "no": case "off": return false;
			default: return def;
		}
	}

	public static void SetParam(string name, bool value) => _params[Key(name)] = value ? "true" : "false";
}
}
