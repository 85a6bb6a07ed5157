// The stand-in player's prefab table: for each Resources prefab path that a job opens, the root object and its
// components with the inspector values the code needs. Blank placeholders fill the other serialized engine fields.
using UnityEngine;

namespace Player
{
	public static class PrefabTable
	{
		public static void Register()
		{
			Resources.RegisterPrefab("Prefabs/UI/DoorLoading/Doors", () =>
			{
				GameObject root = new GameObject("Doors");
				SceneTable.Child(root, "Door", typeof(DoorManager));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/Alerts/AlertView", () => new GameObject("AlertView", typeof(AlertView)));
		}
	}
}
