/*
 * Opens a profile through the app's URL scheme, then on the web if at most one second of level
 * time passed.
 */
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    public void ShowTwitter()
    {
        float ticks = Time.timeSinceLevelLoad;
        Application.OpenURL("twitter://user?user_id=1000000000000000001");
        if (Time.timeSinceLevelLoad - ticks <= 1.0f)
        {
            Application.OpenURL("https://twitter.com/BraroVan");
        }
    }
}
