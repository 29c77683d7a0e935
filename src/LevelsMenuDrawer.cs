/*
 * Builds and refreshes the level-selection menu. FirstDraw runs once from Start: it creates a
 * group per category and a cell per level, colors them from the category hue, and stores each cell
 * by level name. The buttons call GameManager.ShowChangeLevel with the level name, or with "FREE"
 * for the free-mode button. Redraw recolors shared UI from the current ColorGenerator hue, enables
 * only the names returned by LevelManager.GetAllowedLevels and shows stars from saved results.
 * OpenWindow and CloseWindow drive the animator's levelsOpen bool and set showingWindow, which
 * InputManager reads to ignore field touches.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс, который отображает меню уровней
/// </summary>
public class LevelsMenuDrawer : Singleton<LevelsMenuDrawer>
{
    public Transform groups;
    public GameObject groupTemplate;
    public GameObject levelTemplate;
    public Button freeModeButton;
    public Image freeModeLockImage;
    public Text freeModeText;

    /// <summary>
    /// This is refreshed on every Redraw and stays null until the first Redraw.
    /// </summary>
    List<string> allowedLevels;
    /// <summary>
    /// Cells are keyed by level name, so a duplicate name in a later category replaces the earlier
    /// entry, and Redraw then updates only the later cell.
    /// </summary>
    Dictionary<string, LevelsMenuCell> cells;
    bool rebuilt = false;

    Animator levelsAnim;
    int levelsOpenHash;
    [HideInInspector]
    public bool showingWindow = false;

    public Image[] colorizeLight;
    public Image[] colorizeDark;
    public Text[] colorizeDarkText;

    protected override void Awake()
    {
        base.Awake();
        levelsAnim = GetComponent<Animator>();
        levelsOpenHash = Animator.StringToHash("levelsOpen");
        // The dictionary is created in Awake so it already exists when Start calls FirstDraw to
        // fill it.
        cells = new Dictionary<string, LevelsMenuCell>();
    }
    
    void Start()
    {
        FirstDraw();
    }

    /// <summary>
    /// Создаёт разметку меню, выдаёт кнопкам событие входа в нужный уровень
    /// </summary>
    void FirstDraw()
    {
        foreach(var category in LevelManager.Instance.levelCategories)
        {
            Color colorDark;
            Color colorDisabled;
            Color colorLight;

            GameObject group = Instantiate(groupTemplate, groups);
            Image image = group.GetComponent<Image>();
            // Each category gets its own colors: light for the group background and the cell text
            // and stars, dark for the cell background, and disabled stored on the cell.
            ColorGenerator.Instance.SetColorsFromHue(category.hue, out colorDark, out colorDisabled, out colorLight);
            image.color = colorLight;

            foreach (var level in category.levels)
            {
                GameObject cellObj = Instantiate(levelTemplate, group.transform);
                LevelsMenuCell cell = cellObj.GetComponent<LevelsMenuCell>();
                cells[level.name] = cell;
                cell.text.text = level.name;
                cell.background.color = colorDark;
                cell.text.color = colorLight;
                cell.colorDisabled = colorDisabled;
                cell.colorEnabled = colorLight;
                cell.star1.color = cell.colorEnabled;
                cell.star2.color = cell.colorEnabled;
                cell.star3.color = cell.colorEnabled;
                // The lambda captures the loop variable level. Since C# 5 each foreach iteration
                // has a fresh variable, so each button opens its own level.
                cell.button.onClick.AddListener(() =>
                {
                    GameManager.Instance.ShowChangeLevel(level.name);
                });
                cell.button.onClick.AddListener(AudioManager.Instance.PlayClick);
            }
        }

        // Moves the free-mode button after the generated groups in the hierarchy, so the layout
        // places it last.
        freeModeButton.transform.SetAsLastSibling();
        freeModeButton.onClick.AddListener(() =>
        {
            GameManager.Instance.ShowChangeLevel("FREE");
        });
        freeModeButton.onClick.AddListener(AudioManager.Instance.PlayClick);
    }

    public void Redraw()
    {
        // Forces the groups' layout to be computed immediately, so freshly instantiated groups
        // have sizes before the menu is shown.
        LayoutRebuild();

        GetAllowedLevels();

        Color colorDark;
        Color colorDisabled;
        Color colorLight;
        ColorGenerator.Instance.SetColorsFromHue(ColorGenerator.Instance.hue, out colorDark, out colorDisabled, out colorLight);

        foreach (var i in colorizeLight)
        {
            i.color = colorLight;
        }

        foreach (var i in colorizeDark)
        {
            i.color = colorDark;
        }

        foreach (var i in colorizeDarkText)
        {
            i.color = colorDark;
        }

        foreach (var cell in cells)
        {
            // Cells whose names are not allowed become unclickable. CloseWindow disables every
            // cell, so Redraw must run again before reopening to restore the allowed ones.
            cell.Value.button.interactable = allowedLevels.Contains(cell.Key);

            switch (GameStateController.Instance.GetStars(cell.Key))
            {
                // NotPassed and Zero both hide all stars. One, Two and Three show that many stars,
                // filling from star1 onward.
                case Stars.NotPassed:
                    cell.Value.star1.gameObject.SetActive(false);
                    cell.Value.star2.gameObject.SetActive(false);
                    cell.Value.star3.gameObject.SetActive(false);
                    break;
                case Stars.Zero:
                    cell.Value.star1.gameObject.SetActive(false);
                    cell.Value.star2.gameObject.SetActive(false);
                    cell.Value.star3.gameObject.SetActive(false);
                    break;
                case Stars.One:
                    cell.Value.star1.gameObject.SetActive(true);
                    cell.Value.star2.gameObject.SetActive(false);
                    cell.Value.star3.gameObject.SetActive(false);
                    break;
                case Stars.Two:
                    cell.Value.star1.gameObject.SetActive(true);
                    cell.Value.star2.gameObject.SetActive(true);
                    cell.Value.star3.gameObject.SetActive(false);
                    break;
                case Stars.Three:
                    cell.Value.star1.gameObject.SetActive(true);
                    cell.Value.star2.gameObject.SetActive(true);
                    cell.Value.star3.gameObject.SetActive(true);
                    break;
            }
        }

        bool freeAvailable = allowedLevels.Contains("FREE");
        freeModeButton.interactable = freeAvailable ;
        freeModeLockImage.gameObject.SetActive(!freeAvailable);
        // When locked, the free-mode button gets the disabled color and light text; when unlocked,
        // it gets a light background and dark text.
        freeModeButton.GetComponent<Image>().color = freeAvailable ? colorLight : colorDisabled;
        freeModeText.color = freeAvailable ? colorDark : colorLight;
        freeModeLockImage.color = colorDark;
    }

    void GetAllowedLevels()
    {
        allowedLevels = LevelManager.Instance.GetAllowedLevels();
    }

    void LayoutRebuild()
    {
        if (!rebuilt)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(groups as RectTransform);
        }
    }

    public void OpenWindow()
    {
        // The guard prevents the sound and the animator bool from being set again while the window
        // is already open.
        if (!showingWindow)
        {
            showingWindow = true;
            levelsAnim.SetBool(levelsOpenHash, true);
            AudioManager.Instance.PlayWindowLong();
        }
    }

    public void CloseWindow()
    {
        showingWindow = false;
        // Every level button is disabled as the window closes, so no level can be picked while it
        // closes; Redraw re-enables the allowed ones.
        foreach (var cell in cells.Values)
        {
            cell.button.interactable = false;
        }
        levelsAnim.SetBool(levelsOpenHash, false);
        AudioManager.Instance.PlayWindowLong();
    }
}
