/*
 * When destroyed, clears the splash image and logo sprites, skipping either reference that is
 * unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour 
{
    [SerializeField]
    private Image splashScreenImage;

    [SerializeField]
    private Image logo;

    public string version;
    void OnDestroy()
    {
        if (splashScreenImage != null)
        {
            splashScreenImage.sprite = null;
        }

        if (logo != null)
        {
            logo.sprite = null;
        }
    }
}
