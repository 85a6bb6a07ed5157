// Stand-in for TextMesh Pro: src only names the namespace in a using line, so it holds no member.
namespace TMPro { internal static class NamespaceMarker { } }
