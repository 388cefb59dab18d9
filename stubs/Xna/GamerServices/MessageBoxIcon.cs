// Stands in for XNA's GamerServices MessageBoxIcon (MonoGame has no GamerServices).
namespace Microsoft.Xna.Framework.GamerServices {
/// <summary>The icon of a Guide message box.</summary>
public enum MessageBoxIcon {
	None,
	Error,
	Warning,
	Alert,
}
}
