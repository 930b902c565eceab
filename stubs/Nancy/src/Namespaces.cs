// Stand-in for the package Nancy (1.x): namespaces the program names in using lines only. A namespace exists in an
// assembly only through a type in it, hence the empty marker classes.
namespace Nancy.Extensions { internal static class NamespaceMarker { } }
namespace Nancy.Security { internal static class NamespaceMarker { } }
namespace Nancy.Responses.Negotiation { internal static class NamespaceMarker { } }
