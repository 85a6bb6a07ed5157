/*
 * Relays a dice glow animation to the DiceRewardsPanel on panel: it removes the dragged object
 * when the glow starts and shows the reward when it completes.
 */
using UnityEngine;

public class DiceAnimation : MonoBehaviour
{

    public GameObject panel;
    public void GlowAnimationCompletion()
    {
        // Does nothing if panel has no DiceRewardsPanel.
        if (panel.GetComponent<DiceRewardsPanel>())
        {
            panel.GetComponent<DiceRewardsPanel>().ShowReward();
        }
    }

    public void StartGlowAnimation()
    {
        if (panel.GetComponent<DiceRewardsPanel>() && panel.GetComponent<DiceRewardsPanel>().draggedObject != null)
        {
            Destroy(panel.GetComponent<DiceRewardsPanel>().draggedObject);
            panel.GetComponent<DiceRewardsPanel>().draggedObject = null;
        }
    }

}
