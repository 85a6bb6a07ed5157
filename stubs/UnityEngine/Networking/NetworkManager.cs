// Stand-in for Unity's UNet NetworkManager: there is no multiplayer session here, so Shutdown has nothing to end.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static void Shutdown() { }
	}
}
