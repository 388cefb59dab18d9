// Stand-in for the Protein engine's Protein.ComponentModel attributes: property-grid metadata of its level editor.
// Nothing in the program reads them; they keep what they were given.
using System;

namespace Protein.ComponentModel {
/// <summary>Whether the editor shows a member.</summary>
public partial class BrowsableAttribute : Attribute {
	public BrowsableAttribute(bool browsable) { Browsable = browsable; }
	public bool Browsable { get; }
}

/// <summary>The editor's category of a member.</summary>
public partial class CategoryAttribute : Attribute {
	public CategoryAttribute(string category) { Category = category; }
	public string Category { get; }
}

/// <summary>Whether the editor offers the class in its object creator.</summary>
[AttributeUsage(AttributeTargets.Class)]
public partial class CreatorBrowsableAttribute : Attribute {
	public CreatorBrowsableAttribute() : this(true) { }
	public CreatorBrowsableAttribute(bool browsable) { Browsable = browsable; }
	public bool Browsable { get; }
}

/// <summary>The editor's description of a member.</summary>
public partial class DescriptionAttribute : Attribute {
	public DescriptionAttribute(string description) { Description = description; }
	public string Description { get; }
}

/// <summary>The editor's value editor of a member.</summary>
public partial class EditorAttribute : Attribute {
	public EditorAttribute(Type editor, Type baseType) { EditorType = editor; EditorBaseType = baseType; }
	public Type EditorType { get; }
	public Type EditorBaseType { get; }
}
}
