/*
 * Clones a character prefab chosen by code and defines an asset listing character names and codes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterData : MonoBehaviour {
	public List<GameObject> characters;

	/// <summary>
	/// Clones the first prefab whose name contains the code, so list order decides between several
	/// matches.
	/// </summary>
	public GameObject GetCharacterFromID (string characterCode) {
		return Instantiate (characters.Find ((GameObject pdata) => {
			return pdata.name.Contains (characterCode);
		}));
	}
}

[CreateAssetMenu (fileName = "Data", menuName = "CharacterList", order = 1)]
public class CharacterLookup : ScriptableObject {

	/// <summary>
	/// Holds the nested CharacterData below, not the MonoBehaviour of the same name, because the
	/// nested type takes precedence inside this class.
	/// </summary>
	public List<CharacterData> charactersList;

	[System.Serializable]
	public class CharacterData {
		public string characterName;
		public string characterCode;
	}

	void Start () {

	}

	void Update () {

	}

}
