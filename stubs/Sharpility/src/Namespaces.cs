// Stand-in for the package Sharpility: namespaces the program names in using lines only. A namespace exists in an
// assembly only through a type in it, hence the empty marker classes.
namespace Sharpility.Base { internal static class NamespaceMarker { } }
namespace Sharpility.Util { internal static class NamespaceMarker { } }
