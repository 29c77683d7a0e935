/*
 * Shows the move count on a slider and a label, along with lives and the level name, and shows or
 * hides the slider through an Animator bool. SetMaxMovesLivesAndLevelName sets the range and
 * labels, UpdateValues moves the target, and Update eases the slider toward it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovesSlider : MonoBehaviour {

    public Slider slider;
    public Animator anim;
    public Text text;

    private int sliderShowHash;

    public Text livesText;
    public Text levelText;

    private float targetValue = 100f;

    void Awake()
    {
        // Hashing the name once means SetBool skips a string lookup on each call.
        sliderShowHash = Animator.StringToHash("show");
    }

    public void SetMaxMovesLivesAndLevelName(int maxMoves, int lives, string levelName)
    {
        slider.maxValue = maxMoves;
        targetValue = maxMoves;
        text.text = maxMoves.ToString();
        livesText.text = lives.ToString();
        levelText.text = levelName;
    }

    public void ShowSlider()
    {
        anim.SetBool(sliderShowHash, true);
    }

    public void HideSlider()
    {
        anim.SetBool(sliderShowHash, false);
    }

    public void UpdateValues(int currentMoves)
    {
        targetValue = currentMoves;
        text.text = currentMoves.ToString();
    }

    public void Update()
    {
        if (!Mathf.Approximately(slider.value, targetValue))
        {
            // Covers 3×deltaTime of the gap each frame, which is 5% of the remaining distance at
            // 60 fps.
            slider.value = Mathf.Lerp(slider.value, targetValue, Time.deltaTime*3);
        }
    }
}
