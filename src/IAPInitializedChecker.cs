/*
 * For players who have not paid, polls once a second from one second after Start and makes the
 * attached Button interactable once the IAP manager reports initialized.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class IAPInitializedChecker : MonoBehaviour {

    bool worked = false;

    void Start()
    {
        if (!GameStateController.Instance.GetPaid())
        {
            // The repeat is never cancelled; the worked flag turns later checks into no-ops.
            InvokeRepeating("CheckIAP", 1f, 1f);
        }
    }

    void CheckIAP()
    {
        if (!worked && IAPManager.Instance.Initialized())
        {
            GetComponent<Button>().interactable = true;
            worked = true;
        }
    }
}
