// Stand-in for System.Drawing.Design.UITypeEditor (WinForms designer, not available here): named only as the base of
// the editor classes in [Editor] attributes, so it has no members.
namespace System.Drawing.Design {
/// <summary>Base of property-grid value editors.</summary>
public partial class UITypeEditor { }
}
