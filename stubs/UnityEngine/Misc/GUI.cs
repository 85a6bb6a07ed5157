// Stand-in for Unity's immediate-mode GUI: nothing is drawn (the player never sends OnGUI); the calls keep their values.
namespace UnityEngine
{
	public class GUIStyle { }

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
