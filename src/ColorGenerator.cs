using UnityEngine;

/// <summary>
/// Builds the game's colours from one hue. The dark colour is the background and the light one a
/// lit cell, or the other way round once ColorController has swapped them.
/// </summary>
public class ColorGenerator : Singleton<ColorGenerator>
{
    [Header("Текущий оттенок (0..1)")]
    public float hue;

    [Header("Насыщенность (x) и яркость (y) цветов")]
    public Vector2 darkColor = new Vector2(0.6f, 0.15f);
    public Vector2 disabledColor = new Vector2(0.45f, 0.45f);
    public Vector2 lightColor = new Vector2(0.2f, 0.95f);

    [Header("Яркость тёмного режима")]
    public float darkModeBrightness = 0.35f;

    float lastHue = -1f;

    void Update()
    {
        if (hue != lastHue)
        {
            lastHue = hue;
            SetGameColors(1f);
        }
    }

    public void SetColorsFromHue(float hue, out Color dark, out Color disabled, out Color light)
    {
        GetColors(hue, 1f, out dark, out disabled, out light);
    }

    public void DarkMode()
    {
        SetGameColors(darkModeBrightness);
        LevelManager.Instance.darkModeReached = true;
    }

    /// <summary>
    /// Back from dark mode to the colours of the hue, which has not changed: a retry passes false,
    /// the next level of the same category true.
    /// </summary>
    public void ResetHue(bool nextLevel)
    {
        SetGameColors(1f);
    }

    void GetColors(float hue, float brightness, out Color dark, out Color disabled, out Color light)
    {
        dark = Color.HSVToRGB(hue, darkColor.x, darkColor.y * brightness);
        disabled = Color.HSVToRGB(hue, disabledColor.x, disabledColor.y * brightness);
        light = Color.HSVToRGB(hue, lightColor.x, lightColor.y * brightness);
    }

    void SetGameColors(float brightness)
    {
        Color dark;
        Color disabled;
        Color light;
        GetColors(hue, brightness, out dark, out disabled, out light);

        GameManager.Instance.colorNotActivated = disabled;
        GameManager.Instance.colorBackground = ColorController.Instance.isDark ? dark : light;
        GameManager.Instance.colorActivated = ColorController.Instance.isDark ? light : dark;
    }
}
