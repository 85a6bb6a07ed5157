// Stand-in for I2 Localization: src only names the namespace in a using line, so it holds no member.
namespace I2.Loc { internal static class NamespaceMarker { } }
