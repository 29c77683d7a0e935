/*
 * Shows the Google Play Games manager's Working flag through a pair of on/off buttons, and can
 * lock or unlock all four buttons together.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGSButtons : Singleton<GPGSButtons> {

    [SerializeField]
    Button onButton;
    [SerializeField]
    Button offButton;
    [SerializeField]
    Button achievementsButton;
    [SerializeField]
    Button leaderboardsButton;

    /// <summary>
    /// Exactly one of onButton and offButton is active, chosen by Working.
    /// </summary>
    public void Set()
    {
        bool status = GPGSManager.Instance.Working;
        onButton.gameObject.SetActive(status);
        offButton.gameObject.SetActive(!status);
    }

    /// <summary>
    /// Lock() disables all four buttons; Lock(false) enables them again.
    /// </summary>
    public void Lock(bool lock_ = true)
    {
        onButton.interactable = !lock_;
        offButton.interactable = !lock_;
        achievementsButton.interactable = !lock_;
        leaderboardsButton.interactable = !lock_;
    }
}
