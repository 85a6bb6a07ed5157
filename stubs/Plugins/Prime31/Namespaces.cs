// Stand-in for Prime31's other namespaces: src only names them in using lines, so they hold no member.
namespace P31.ResourceLoader { internal static class NamespaceMarker { } }
namespace P31.MiniJson { internal static class NamespaceMarker { } }
namespace P31RestKit { internal static class NamespaceMarker { } }
