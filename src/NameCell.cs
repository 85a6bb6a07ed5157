/*
 * Copies a name into namePrefix, either a PvPNameInfo's pvpName or a plain string; a null argument
 * leaves the previous text untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameCell : MonoBehaviour {

    public Text namePrefix;
    public void Setdata(PvPNameInfo name)
    {
        if (name != null)
        {
            namePrefix.text = name.pvpName;
        }

    }
    public void PlayerSetData(string playerName)
    {
        if (playerName != null)
        {
            namePrefix.text = playerName;
        }

    }


}
