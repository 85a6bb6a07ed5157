/*
 * Lowers the number shown in counterText by one on each ChangeText call, parsing the displayed
 * text as an int.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceRewardCounter : MonoBehaviour {

    public Text counterText;

    public void ChangeText()
    {
        int count = int.Parse(counterText.text);
        count--;
        counterText.text = count.ToString();
    }
}
