/*
 * Resets the attached Image to the inactive color and 0.6 scale whenever this object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarReset : MonoBehaviour
{
    private Image image;

    void Awake() 
    {
        image = GetComponent<Image>();
    }

    void OnDisable()
    {
        // Without a GameManager instance the color is left as is, but the scale is still reset.
        if (Singleton<GameManager>.Instance != null)
            image.color = Singleton<GameManager>.Instance.colorNotActivated;
        transform.localScale = new Vector3(0.6f, 0.6f, 1);
    }
}
