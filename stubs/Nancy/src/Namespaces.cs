// Stand-in for the package Nancy (1.x): namespaces the program names in using lines only.
namespace Nancy.Extensions { }
namespace Nancy.Security { }
namespace Nancy.Responses.Negotiation { }
