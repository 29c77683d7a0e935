/*
 * Drives the end-of-level results panel. ShowWin and ShowLose both open it through Show, which
 * enables its buttons, fires the open trigger, hides the game menu and hides the moves slider. On
 * a win, an internal slider eases from the level's perfect count toward a target derived from
 * currentMoves, and stars and a perfect badge appear on staggered timers according to
 * movesCountAll minus currentMoves. Hide disables the buttons, closes the panel and shows the menu
 * again. Animator parameter and state names are hashed once in Awake.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class ResultsMenuController : Singleton<ResultsMenuController> {

    public GameObject Win;
    public GameObject Lose;

    public Animator menuAnim;
    public MovesSlider movesSlider;

    private Animator resultsAnim;

    public Animator internalSliderAnimator;
    public Slider internalSlider;

    public Text winLevelText;
    public Text loseLevelText;

    public Image star1;
    public Image star2;
    public Image star3;

    public Button[] buttons;

    private int hideMenuHash;
    private int showMenuHash;
    private int fieldClickHash;
    private int menuOpenHash;
    private int resultsOpenHash;
    private int resultsCloseHash;
    private int showPerfectHash;

    private float internalSliderValueTarget;

    protected override void Awake()
    {
        base.Awake();
        // Needs an Animator on the same GameObject; otherwise the triggers in Show and Hide fail.
        resultsAnim = GetComponent<Animator>();
        hideMenuHash = Animator.StringToHash("hideMenu");
        showMenuHash = Animator.StringToHash("showMenu");
        fieldClickHash = Animator.StringToHash("fieldClick");
        // A full-path state hash, compared in Show against layer 0's current state; it is not a
        // trigger.
        menuOpenHash = Animator.StringToHash("Base Layer.Open");
        resultsOpenHash = Animator.StringToHash("resultsOpen");
        resultsCloseHash = Animator.StringToHash("resultsClose");
        showPerfectHash = Animator.StringToHash("showPerfect");
    }

    public void ShowWin(Level currentLevel, int currentMoves)
    {
        Show();
        Win.SetActive(true);
        Lose.SetActive(false);

        // The slider spans movesCountPerfect to movesCountAll and starts at its minimum.
        internalSlider.maxValue = currentLevel.movesCountAll;
        internalSlider.minValue = currentLevel.movesCountPerfect;
        internalSlider.value = internalSlider.minValue;

        // Target is currentMoves plus the perfect count, capped at the maximum: with all=20,
        // perfect=5 and currentMoves=8 it is 13; with currentMoves=18 it would be 23 and is capped
        // to 20.
        internalSliderValueTarget = currentMoves + currentLevel.movesCountPerfect;
        internalSliderValueTarget = internalSliderValueTarget > internalSlider.maxValue ? internalSlider.maxValue : internalSliderValueTarget;

        // Each threshold is checked on its own, and each one that movesDiff does not exceed
        // schedules a reveal 0.375 s after the previous one. Example: all=20 and currentMoves=8
        // give 12; with bronze 15, silver 12 and gold 10, star1 and star2 appear.
        int movesDiff = currentLevel.movesCountAll - currentMoves;

        if (movesDiff <= currentLevel.movesCountBronze)
        {
            Invoke("ShowStar1", 0.375f);
        }
        if (movesDiff <= currentLevel.movesCountSilver)
        {
            Invoke("ShowStar2", 0.75f);
        }
        if (movesDiff <= currentLevel.movesCountGold)
        {
            Invoke("ShowStar3", 1.125f);
        }
        if (movesDiff <= currentLevel.movesCountPerfect)
        {
            Invoke("ShowPerfect", 1.5f);
        }

        winLevelText.text = LevelText(currentLevel);
    }

    public void ShowLose(Level currentLevel)
    {
        Show();
        Win.SetActive(false);
        Lose.SetActive(true);

        loseLevelText.text = LevelText(currentLevel);

        AudioManager.Instance.PlayLose();
    }

    private void Show()
    {
        ButtonsSetInteractable(true);
        resultsAnim.SetTrigger(resultsOpenHash);
        // fieldClick is sent only when layer 0 of the menu Animator is in the Open state, and it
        // comes before hideMenu.
        if (menuAnim.GetCurrentAnimatorStateInfo(0).fullPathHash == menuOpenHash)
        {
            menuAnim.SetTrigger(fieldClickHash);
        }
        menuAnim.SetTrigger(hideMenuHash);
        movesSlider.HideSlider();
    }

    public void Hide()
    {
        ButtonsSetInteractable(false);
        resultsAnim.SetTrigger(resultsCloseHash);
        menuAnim.SetTrigger(showMenuHash);
    }

    private string LevelText(Level currentLevel)
    {
        // Joins the localized "level" string, a space and the level's name.
        return LocalizationManager.Instance.GetString("level") + " " + currentLevel.name;
    }

    public void ButtonsSetInteractable(bool enable)
    {
        foreach (Button button in buttons)
        {
            button.interactable = enable;
        }
    }

    public void ShowPerfect()
    {
        internalSliderAnimator.SetTrigger(showPerfectHash);
        // The sound follows the badge trigger after 0.35 s.
        Invoke("PlayPerfect", 0.35f);
    }

    public void PlayPerfect()
    {
        AudioManager.Instance.PlayPerfect();
    }

    private void ShowStar1()
    {
        // The string form of StartCoroutine passes the star as the coroutine's single argument.
        StartCoroutine("ActivateStar", star1);
        AudioManager.Instance.PlayStar1();
    }

    private void ShowStar2()
    {
        StartCoroutine("ActivateStar", star2);
        AudioManager.Instance.PlayStar2();
    }

    private void ShowStar3()
    {
        StartCoroutine("ActivateStar", star3);
        AudioManager.Instance.PlayStar3();
    }

    IEnumerator ActivateStar(Image star)
    {
        Color originColor = star.color;
        Vector3 scaleOrigin = star.transform.localScale;
        float accumulator = 0f;
        while (accumulator < 1f)
        {
            // Rises by 2×deltaTime per frame, so a star takes about half a second; both Lerps
            // clamp t, so the final frame lands exactly on the activated color and unit scale.
            accumulator += Time.deltaTime * 2;
            star.color = Color.Lerp(originColor, GameManager.Instance.colorActivated, accumulator);
            star.transform.localScale = Vector3.Lerp(scaleOrigin, Vector3.one, accumulator);
            yield return null;
        }
    }

    void Update()
    {
        if (!Mathf.Approximately(internalSlider.value, internalSliderValueTarget))
        {
            // Same easing as the moves slider, at 2×deltaTime of the remaining gap per frame.
            internalSlider.value = Mathf.Lerp(internalSlider.value, internalSliderValueTarget, Time.deltaTime * 2);
        }
    }
}
