// Stand-in for Dark Tonic's Master Audio: src only names the namespace in using lines, so it holds no member.
namespace DarkTonic.MasterAudio { internal static class NamespaceMarker { } }
