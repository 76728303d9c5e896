// Stand-in for plug-in namespaces the project imports with `using` but takes nothing from (a namespace only exists in an assembly with a type in it).
namespace TMPro { internal static class NamespaceMarker { } }
namespace RTLTMPro { internal static class NamespaceMarker { } }
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace Fabric { internal static class NamespaceMarker { } }
namespace RootMotion.FinalIK { internal static class NamespaceMarker { } }
namespace Railgun { internal static class NamespaceMarker { } }
namespace WPM { internal static class NamespaceMarker { } }
namespace MeshCombiner { internal static class NamespaceMarker { } }
namespace Enviro { internal static class NamespaceMarker { } }
namespace EnviroVoxels { internal static class NamespaceMarker { } }
namespace BezierSplines { internal static class NamespaceMarker { } }
namespace ParkingAmericaEngine { internal static class NamespaceMarker { } }
