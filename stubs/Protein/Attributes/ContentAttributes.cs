// Stand-in for the Protein engine's Protein.Attributes: names and reader hints of world objects.
using System;

namespace Protein.Attributes {
/// <summary>Another name of a world-object class; a content element may name the class by it.</summary>
[AttributeUsage(AttributeTargets.Class)]
public partial class GameObjectAttribute : Attribute {
	public GameObjectAttribute(string name) { Name = name; }
	public string Name { get; }
}

/// <summary>A file the class's content reader depends on (used by the original content build only).</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public partial class ReaderDependencyAttribute : Attribute {
	public ReaderDependencyAttribute(string path) { Path = path; }
	public string Path { get; }
}

/// <summary>A member the generic content reader leaves out (the class's own ContentTypeReader reads it, if anything).</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public partial class ReaderIgnoreAttribute : Attribute {
}
}
