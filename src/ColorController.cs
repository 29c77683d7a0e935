/*
 * Keeps UI images, texts and sprite renderers, sorted into three color groups, in step with the
 * palette held by GameManager. Start paints the Image and Text groups once from GameManager's
 * three colors. GameManager's three color-changed events each start a coroutine that fades one
 * group from its current color to the new one over about a third of a second, locking the theme
 * buttons while it runs. LightClick and DarkClick swap GameManager's background and activated
 * colors and set target alphas that Update eases two canvas groups toward.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class ColorController : Singleton<ColorController> {

    public Image darkImage;
    public Image lightImage;

    public Button darkButton;
    public Button lightButton;

    public CanvasGroup darkCG;
    public CanvasGroup lightCG;

    /// <summary>
    /// Alphas that Update eases darkCG and lightCG toward; the click handlers set them to 0 or 1.
    /// </summary>
    float darkCGTargetAlpha = 0;
    float lightCGTargetAlpha = 0;

    public Image[] images;
    public Text[] texts;

    public Image[] invertedImages;
    public Text[] invertedTexts;

    public Image[] middleImages;
    public Text[] middleTexts;

    public SpriteRenderer[] srs;
    public SpriteRenderer[] invertedSrs;
    public SpriteRenderer[] middleSrs;

    /// <summary>
    /// Flipped by SwapGMColors on every theme click.
    /// </summary>
    public bool isDark = true;

    protected override void Awake()
    {
        base.Awake();

        // The light group starts fully visible and the dark group hidden; copying these into the
        // targets keeps Update idle until the first click.
        darkCG.alpha = 0;
        lightCG.alpha = 1;
        darkCGTargetAlpha = darkCG.alpha;
        lightCGTargetAlpha = lightCG.alpha;
    }

    void OnEnable()
    {
        // If GameManager's Awake has not run yet, Instance is null and no listeners are added
        // until this object is enabled again.
        if (GameManager.Instance) {
            GameManager.Instance.colorChangedActivated.AddListener(SetImagesColor);
            GameManager.Instance.colorChangedBackground.AddListener(SetInvertedImagesColor);
            GameManager.Instance.colorChangedNotActivated.AddListener(SetMiddleImagesColor);
        }
    }

    void OnDisable()
    {
        // Mirrors OnEnable so events raised while this component is disabled do not reach it;
        // skipped when GameManager is already gone.
        if (GameManager.Instance) {
            GameManager.Instance.colorChangedActivated.RemoveListener(SetImagesColor);
            GameManager.Instance.colorChangedBackground.RemoveListener(SetInvertedImagesColor);
            GameManager.Instance.colorChangedNotActivated.RemoveListener(SetMiddleImagesColor);
        }
    }

    // Use this for initialization
    void Start () {
        // Colors are set at once here, with no fade; the sprite renderer arrays are not touched.
        foreach (Image image in images)
        {
            image.color = GameManager.Instance.colorActivated;
        }
        foreach (Image image in invertedImages)
        {
            image.color = GameManager.Instance.colorBackground;
        }
        foreach (Image image in middleImages)
        {
            image.color = GameManager.Instance.colorNotActivated;
        }
        foreach (Text text in texts)
        {
            text.color = GameManager.Instance.colorActivated;
        }
        foreach (Text text in invertedTexts)
        {
            text.color = GameManager.Instance.colorBackground;
        }
        foreach (Text text in middleTexts)
        {
            text.color = GameManager.Instance.colorNotActivated;
        }
    }
	
    /// <summary>
    /// Disables its own button, re-enables the other, and sends the dark canvas group to full alpha
    /// and the light one to zero.
    /// </summary>
    public void LightClick()
    {
        lightButton.enabled = false;
        darkButton.enabled = true;
        lightCGTargetAlpha = 0;
        darkCGTargetAlpha = 1;
        SwapGMColors();
    }

    public void DarkClick()
    {
        darkButton.enabled = false;
        lightButton.enabled = true;
        darkCGTargetAlpha = 0;
        lightCGTargetAlpha = 1;
        SwapGMColors();
    }

    /// <summary>
    /// GameManager's activated color drives the main group, its background color the inverted
    /// group, and its not-activated color the middle group; each event starts a separate fade.
    /// </summary>
    void SetImagesColor(Color color)
    {
        StartCoroutine(ColorChanging(color));
    }

    void SetInvertedImagesColor(Color color)
    {
        StartCoroutine(ColorChanging(color, true));
    }

    void SetMiddleImagesColor(Color color)
    {
        StartCoroutine(ColorChanging(color, true, true));
    }

    /// <summary>
    /// Exchanges background and activated colors through a temporary.
    /// </summary>
    void SwapGMColors()
    {
        isDark = !isDark;
        Color temp = GameManager.Instance.colorBackground;
        GameManager.Instance.colorBackground = GameManager.Instance.colorActivated;
        GameManager.Instance.colorActivated = temp;
    }

    /// <summary>
    /// inverted=false selects the main group whatever middle is; inverted=true with middle=false
    /// selects the inverted group; both true select the middle group.
    /// </summary>
    IEnumerator ColorChanging(Color color, bool inverted = false, bool middle = false)
    {
        // The start color is read from the group's first Image, so that array must not be empty or
        // indexing throws.
        Color colorOrigin;
        if (!inverted)
        {
            colorOrigin = images[0].color;
        } else if (!middle)
        {
            colorOrigin = invertedImages[0].color;
        } else
        {
            colorOrigin = middleImages[0].color;
        }

        // Rises by 3×deltaTime per frame, so a fade lasts about 1/3 s: at 60 fps it gains 0.05 a
        // frame. Color.Lerp clamps t to 1, so the frame that pushes it past 1 sets the exact
        // target color.
        float accumulator = 0f;
        while (accumulator <= 1f)
        {
            // Locked again on every frame; they are unlocked only after the loop ends.
            lightButton.interactable = false;
            darkButton.interactable = false;
            accumulator += Time.deltaTime * 3f;

            Color newColor = Color.Lerp(colorOrigin, color, accumulator);
            if (!inverted)
            {
                foreach (Image image in images)
                {
                    image.color = newColor;
                }
                foreach (Text text in texts)
                {
                    text.color = newColor;
                }
                foreach (SpriteRenderer sr in srs)
                {
                    sr.color = newColor;
                }
            } else if (!middle)
            {
                foreach (Image image in invertedImages)
                {
                    image.color = newColor;
                }
                foreach (Text text in invertedTexts)
                {
                    text.color = newColor;
                }
                foreach (SpriteRenderer sr in invertedSrs)
                {
                    sr.color = newColor;
                }
            } else
            {
                foreach (Image image in middleImages)
                {
                    image.color = newColor;
                }
                foreach (Text text in middleTexts)
                {
                    text.color = newColor;
                }
                foreach (SpriteRenderer sr in middleSrs)
                {
                    sr.color = newColor;
                }
            }
            yield return null;
        }
        lightButton.interactable = true;
        darkButton.interactable = true;
    }

    void Update()
    {
        if (darkCG.alpha != darkCGTargetAlpha)
        {
            // Each frame covers a fraction deltaTime×colorSmooth of the remaining gap, for example
            // a tenth of it when that product is 0.1; Mathf.Lerp clamps t above 1, which snaps
            // straight to the target.
            darkCG.alpha = Mathf.Lerp(darkCG.alpha, darkCGTargetAlpha, Time.deltaTime * GameManager.Instance.colorSmooth);
        }
        if (lightCG.alpha != lightCGTargetAlpha)
        {
            lightCG.alpha = Mathf.Lerp(lightCG.alpha, lightCGTargetAlpha, Time.deltaTime * GameManager.Instance.colorSmooth);
        }
    }
}
