// Stand-in for the Protein engine: namespaces that the game imports but takes no type from.
// A using of a namespace that does not exist does not compile, so each holds one internal marker.

namespace Protein.ComponentModel.Design {
	internal static class NamespaceMarker { }
}

namespace Protein.Components {
	internal static class NamespaceMarker { }
}

namespace Protein.Content {
	internal static class NamespaceMarker { }
}

namespace Protein.DataModel {
	internal static class NamespaceMarker { }
}

namespace Protein.Diagnostics {
	internal static class NamespaceMarker { }
}

namespace Protein.Editing {
	internal static class NamespaceMarker { }
}

namespace Protein.Events {
	internal static class NamespaceMarker { }
}

namespace Protein.GameWorldObjectEditors {
	internal static class NamespaceMarker { }
}

namespace Protein.Geometry {
	internal static class NamespaceMarker { }
}

namespace Protein.Glue {
	internal static class NamespaceMarker { }
}

namespace Protein.Graphics.EditorSymbols {
	internal static class NamespaceMarker { }
}

namespace Protein.Input {
	internal static class NamespaceMarker { }
}

namespace Protein.InteractionListener {
	internal static class NamespaceMarker { }
}

namespace Protein.InteractionProperties {
	internal static class NamespaceMarker { }
}

namespace Protein.Map.ColliderMesh {
	internal static class NamespaceMarker { }
}

namespace Protein.Menu {
	internal static class NamespaceMarker { }
}

namespace Protein.Shapes {
	internal static class NamespaceMarker { }
}

namespace Protein.Sound {
	internal static class NamespaceMarker { }
}

namespace Protein.Text {
	internal static class NamespaceMarker { }
}

namespace Protein.TileEngine {
	internal static class NamespaceMarker { }
}

namespace Protein.TilengineAdapter {
	internal static class NamespaceMarker { }
}

namespace Protein.TweakMethods {
	internal static class NamespaceMarker { }
}

namespace Protein.TweenFunctions {
	internal static class NamespaceMarker { }
}

namespace Protein.Types {
	internal static class NamespaceMarker { }
}

namespace Protein.Windows {
	internal static class NamespaceMarker { }
}

namespace Microsoft.Xna.Framework.Design {
	internal static class NamespaceMarker { }
}

