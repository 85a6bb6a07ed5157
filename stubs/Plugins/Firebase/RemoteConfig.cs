// Stand-in for Firebase Remote Config: src only names the namespace in a using line, so it holds no member.
namespace Firebase.RemoteConfig
{
	internal static class NamespaceMarker { }
}
