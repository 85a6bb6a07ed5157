// Stand-in for Easy Mobile: src only names the namespace in a using line, so it holds no member.
namespace EasyMobile { internal static class NamespaceMarker { } }
