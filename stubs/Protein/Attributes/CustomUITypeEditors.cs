// Stand-in for the Protein engine's Protein.CustomUITypeEditors: value editors of its level editor, named only in
// [Editor] attributes. There is no editor here, so they have no members.
using System.Drawing.Design;

namespace Protein.CustomUITypeEditors {
/// <summary>Editor of flag enums.</summary>
public partial class FlagEnumUITypeEditor : UITypeEditor { }
/// <summary>Editor of sprite frame names.</summary>
public partial class FrameNameUITypeEditor : UITypeEditor { }
/// <summary>Editor of LOC text ids.</summary>
public partial class LocIdUITypeEditor : UITypeEditor { }
/// <summary>Editor of target object UIDs.</summary>
public partial class TargetUIDUITypeEditor : UITypeEditor { }
/// <summary>Editor of RGB colours.</summary>
public partial class Vector3ColorUITypeEditor : UITypeEditor { }
/// <summary>Editor of RGBA colours.</summary>
public partial class Vector4ColorUITypeEditor : UITypeEditor { }
}
