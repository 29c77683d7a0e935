using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class AdsManager : Singleton<AdsManager>
{
    [Header("Настройки рекламы")]
    public string gameId = "1000001";
    public string betweenLevelsPlacement = "video";
    public string rewardedPlacement = "rewardedVideo";

    void Start()
    {
        Advertisement.Initialize(gameId);
    }

    public bool IsReady(AdType type)
    {
        return Advertisement.IsReady(Placement(type));
    }

    /// <summary>
    /// True when an ad is shown; the game then goes on through GameManager.ContinueGameAfterAd
    /// once it closes. False for paid players or when no ad is ready, and the caller goes on.
    /// </summary>
    public bool ShowAd(AdType type)
    {
        if (GameStateController.Instance.GetPaid() || !IsReady(type))
        {
            return false;
        }
        Show(type, () => GameManager.Instance.ContinueGameAfterAd());
        return true;
    }

    public void ShowAdForAHint()
    {
        ShowOrSkip(AdType.Hint, () => GameManager.Instance.ContinueGameAfterAd(true));
    }

    public void ShowAdForALife()
    {
        ShowOrSkip(AdType.Life, () =>
        {
            GameStateController.Instance.RestoreLife(true);
            ModalWindowController.Instance.HideWindow();
            GameManager.Instance.ContinueGameAfterAd();
        });
    }

    /// <summary>
    /// Paid players get the reward without an ad; others only after one, and nothing when no ad is
    /// ready.
    /// </summary>
    void ShowOrSkip(AdType type, UnityAction reward)
    {
        if (GameStateController.Instance.GetPaid())
        {
            reward();
        }
        else if (IsReady(type))
        {
            Show(type, reward);
        }
    }

    /// <summary>
    /// A reward needs the ad watched to the end; the game goes on after a between-levels ad however
    /// it ends.
    /// </summary>
    void Show(AdType type, UnityAction afterAd)
    {
        Advertisement.Show(Placement(type), new ShowOptions
        {
            resultCallback = result =>
            {
                if (result == ShowResult.Finished || type == AdType.BetweenLevels)
                {
                    afterAd();
                }
            }
        });
    }

    string Placement(AdType type)
    {
        return type == AdType.BetweenLevels ? betweenLevelsPlacement : rewardedPlacement;
    }
}
