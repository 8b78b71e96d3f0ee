// Stand-in namespaces of RhinoCommon and Grasshopper that src/ names in using directives only.
// A referenced assembly shows a namespace only through a type in it, so each namespace below holds
// one empty internal type and nothing else; their parent namespaces exist through them.
namespace Rhino.Collections { class NamespaceMarker { } }
namespace Rhino.Display { class NamespaceMarker { } }
namespace Rhino.DocObjects { class NamespaceMarker { } }
namespace Rhino.Geometry.Intersect { class NamespaceMarker { } }
namespace Rhino.Input.Custom { class NamespaceMarker { } }
namespace Rhino.UI { class NamespaceMarker { } }
namespace Grasshopper.Kernel.Data { class NamespaceMarker { } }
namespace Grasshopper.Kernel.Parameters { class NamespaceMarker { } }
namespace Grasshopper.Kernel.Special { class NamespaceMarker { } }
namespace Grasshopper.Kernel.Types { class NamespaceMarker { } }
