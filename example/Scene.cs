/*
 * Assembles the game's object graph in code. Build creates an object for each manager, the UI
 * objects their fields reference, animator state tables with their triggers and enter callbacks,
 * and each button's click handler. Every button made through NewButton goes into the buttons table
 * by name, which Player.Press searches, and the results animator's states switch resultsPanel on
 * and off for Player.Show to read. Prototypes for cells and levels menu entries sit under an
 * inactive templates object. Levels and strings come from JSON files in a Data folder beside the
 * program, and LoadLevels derives each level's move thresholds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the engine's scene would hold: one object for each manager, the UI objects
/// their fields name, the animators' state tables and every button's click. Levels and strings come
/// from the data files that ship with the game (src/Data).
/// </summary>
public class Scene
{
    /// <summary>
    /// The layer given to every cell template. The input mask built from it is 1 &lt;&lt; 8, which
    /// is 256.
    /// </summary>
    public const int CellLayer = 8;

    /// <summary>
    /// Filled by NewButton, one entry per name. In the shown code every button name is distinct, so
    /// no entry replaces another.
    /// </summary>
    public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>
    /// Assigned in BuildResults. The results animator sets it active on entering Open and inactive
    /// on entering Closed.
    /// </summary>
    public GameObject resultsPanel;

    /// <summary>
    /// Parent of the cell, group and level prototypes. It is made inactive at once, so none of its
    /// children is active in the hierarchy.
    /// </summary>
    Transform templates;

    public static Scene Build()
    {
        var scene = new Scene();
        scene.BuildObjects();
        return scene;
    }

    void BuildObjects()
    {
        // The data files are read from a Data folder under the program's base directory rather
        // than the working directory.
        string data = Path.Combine(AppContext.BaseDirectory, "Data");
        templates = NewObject("Templates").transform;
        templates.gameObject.SetActive(false);

        // Each manager gets its own root object. The results of Add are kept only where later code
        // wires a field or passes the manager on.
        var gameManager = Add<GameManager>("GameManager");
        var gameState = Add<GameStateController>("GameStateController");
        var levelManager = Add<LevelManager>("LevelManager");
        var freeMode = Add<FreeModeManager>("FreeModeManager");
        var input = Add<InputManager>("InputManager");
        var tutorial = Add<TutorialManager>("TutorialManager");
        var pooler = Add<Pooler>("Pooler");
        var sine = Add<SineManager>("SineManager");
        var sharing = Add<SharingManager>("SharingManager");
        var social = Add<SocialManager>("SocialManager");
        var iap = Add<IAPManager>("IAPManager");
        var gpgs = Add<GPGSManager>("GPGSManager");
        var gpgsButtons = Add<GPGSButtons>("GPGSButtons");
        var tester = Add<ModalWindowTester>("ModalWindowTester");
        var cameraManager = Add<CameraManager>("CameraManager");
        var audio = Add<AudioManager>("AudioManager");
        Add<AdsManager>("AdsManager");
        var localization = Add<LocalizationManager>("LocalizationManager");
        Add<ColorGenerator>("ColorGenerator");
        Add<AnalyticsManager>("AnalyticsManager");
        Add<AchievementsManager>("AchievementsManager");

        // GameManager.Start turns these on.
        levelManager.enabled = false;
        cameraManager.enabled = false;
        input.enabled = false;
        sine.enabled = false;

        // Read and parsed synchronously, so a missing file or malformed JSON throws here and Build
        // fails.
        levelManager.levelCategories = LoadLevels(File.ReadAllText(Path.Combine(data, "levels.json")));
        localization.strings = new TextAsset(File.ReadAllText(Path.Combine(data, "strings.json")));
        // Player.Tap reaches this camera through CameraManager.Instance.mainCamera.
        cameraManager.mainCamera = Add<Camera>("MainCamera");

        // The clips carry only a name, made by Clip, and the source is added for AudioManager to
        // play them through.
        audio.gameObject.AddComponent<AudioSource>();
        audio.win = Clip("win");
        audio.lose = Clip("lose");
        audio.click = Clip("click");
        audio.windowFast = Clip("windowFast");
        audio.windowLong = Clip("windowLong");
        audio.darkMode = Clip("darkMode");
        audio.star1 = Clip("star1");
        audio.star2 = Clip("star2");
        audio.star3 = Clip("star3");
        audio.perfect = Clip("perfect");

        // The field and its pooled cells.
        Transform cells = NewObject("Cells").transform;
        // GameManager and Pooler share one container, and Player.Cells enumerates that same
        // container to read the grid.
        gameManager.cellContainer = cells;
        pooler.container = cells;
        pooler.standartCell = CellTemplate(CellType.Standart);
        pooler.diagonalCell = CellTemplate(CellType.Diagonal);
        pooler.disabledCell = CellTemplate(CellType.Disabled);
        // Restricts clicks to the cell layer: 1 << 8 is 256.
        input.clickableLayer = 1 << CellLayer;

        // The moves bar, with the level name and the lives.
        var movesSlider = Add<MovesSlider>("MovesSlider");
        movesSlider.slider = Add<Slider>("slider", movesSlider.transform);
        movesSlider.text = Add<Text>("moves", movesSlider.transform);
        movesSlider.livesText = Add<Text>("lives", movesSlider.transform);
        movesSlider.levelText = Add<Text>("level", movesSlider.transform);
        movesSlider.anim = movesSlider.gameObject.AddComponent<Animator>();
        // The "show" trigger flips the bar between Hidden and Shown, starting from Hidden.
        movesSlider.anim.defaultState = "Base Layer.Hidden";
        movesSlider.anim.AddTransition("Base Layer.Hidden", "show", "Base Layer.Shown", true);
        movesSlider.anim.AddTransition("Base Layer.Shown", "show", "Base Layer.Hidden", false);
        gameManager.movesSlider = movesSlider;
        gameState.livesText = movesSlider.livesText.gameObject;
        // Player.Show prints "endless" for lives while this object is active.
        gameState.infinity = NewObject("infinity", movesSlider.transform);

        // The prompt: shown by TutorialManager, put away by its forceDisable trigger.
        GameObject promptObject = NewObject("Prompt");
        var prompt = promptObject.AddComponent<Prompt>();
        prompt.notActivated = NewObject("notActivated", promptObject.transform);
        prompt.activated = NewObject("activated", promptObject.transform);
        prompt.click = Add<SpriteRenderer>("click", promptObject.transform);
        var disableSelf = promptObject.AddComponent<DisableSelf>();
        var promptAnimator = promptObject.AddComponent<Animator>();
        promptAnimator.defaultState = "Base Layer.Show";
        // A null source lets forceDisable fire from any state. Entering Disabled calls
        // DisableSelf.Disable, and entering Show calls prompt.FadeOut.
        promptAnimator.AddTransition(null, "forceDisable", "Base Layer.Disabled");
        promptAnimator.OnEnter("Base Layer.Show", prompt.FadeOut);
        promptAnimator.OnEnter("Base Layer.Disabled", disableSelf.Disable);
        // The prompt starts inactive, so Player.Show prints no prompt line until something
        // activates it.
        promptObject.SetActive(false);
        tutorial.prompt = prompt;
        // GameManager and InputManager both hold the same prompt animator.
        gameManager.prompt = promptAnimator;
        input.promptAnimator = promptAnimator;

        BuildMainMenu(gameManager, gameState, input, iap, gpgs, gpgsButtons, sharing, social, tester);
        BuildModalWindow();
        // Must come after BuildMainMenu, which sets input.menuAnimator. Called earlier, it would
        // hand null to results.menuAnim.
        BuildResults(gameManager, movesSlider, input.menuAnimator);
        BuildLevelsMenu();
    }

    void BuildMainMenu(GameManager gameManager, GameStateController gameState, InputManager input, IAPManager iap, GPGSManager gpgs, GPGSButtons gpgsButtons, SharingManager sharing, SocialManager social, ModalWindowTester tester)
    {
        var menu = Add<Animator>("MainMenu");
        Transform parent = menu.transform;
        menu.defaultState = "Base Layer.Closed";
        // menuClick toggles between Closed and Open, and fieldClick closes an open menu. hideMenu
        // goes to Hidden from any state, and showMenu returns from Hidden to Closed.
        menu.AddTransition("Base Layer.Closed", "menuClick", "Base Layer.Open");
        menu.AddTransition("Base Layer.Open", "menuClick", "Base Layer.Closed");
        menu.AddTransition("Base Layer.Open", "fieldClick", "Base Layer.Closed");
        menu.AddTransition(null, "hideMenu", "Base Layer.Hidden");
        menu.AddTransition("Base Layer.Hidden", "showMenu", "Base Layer.Closed");
        input.menuAnimator = menu;

        NewButton("menu", parent, () => menu.SetTrigger("menuClick"));
        NewButton("restart", parent, gameManager.ShowRestart);
        NewButton("levels", parent, () =>
        {
            // The menu is redrawn before it opens, so the groups hold the cells that Player.Show
            // and LevelCells read.
            LevelsMenuDrawer.Instance.Redraw();
            LevelsMenuDrawer.Instance.OpenWindow();
        });

        Button buy = NewButton("buy", parent, iap.BuyPremium);
        // Starts not interactable, so Player.Press refuses "buy" until its interactable flag is
        // set.
        buy.interactable = false;
        buy.gameObject.AddComponent<IAPInitializedChecker>();
        gameState.noAds = buy;

        Button signOut = NewButton("signOut", parent, gpgs.SignOut);
        Button signIn = NewButton("signIn", parent, gpgs.SignIn);
        // Only signIn starts visible, and Press refuses the inactive signOut.
        signOut.gameObject.SetActive(false);
        // These GPGSButtons fields are not public, so they are written through SetField.
        SetField(gpgsButtons, "onButton", signOut);
        SetField(gpgsButtons, "offButton", signIn);
        SetField(gpgsButtons, "achievementsButton", NewButton("achievements", parent, gpgs.ShowAchievementsUI));
        SetField(gpgsButtons, "leaderboardsButton", NewButton("leaderboards", parent, gpgs.ShowLeaderboardsUI));
        NewButton("savedGames", parent, gpgs.ShowSelectUI);

        NewButton("shareScreenshot", parent, sharing.ShareScreenshot);
        NewButton("shareText", parent, sharing.ShareText);
        Button twitter = NewButton("twitter", parent, social.ShowTwitter);
        twitter.gameObject.AddComponent<Image>();
        gameState.twitter1 = twitter.gameObject;
        gameState.twitter2 = NewButton("twitterPaid", parent, social.ShowTwitter).gameObject;

        NewButton("soundOff", parent, () => gameState.SetSoundMuted(true));
        NewButton("soundOn", parent, () => gameState.SetSoundMuted(false));

        // The theme: the light button shows on the dark theme and the dark one on the light.
        var colors = Add<ColorController>("ColorController");
        colors.lightButton = NewButton("light", colors.transform, colors.LightClick);
        colors.darkButton = NewButton("dark", colors.transform, colors.DarkClick);
        // Press checks enabled, so "dark" is refused until this flag is set again.
        colors.darkButton.enabled = false;
        colors.lightImage = colors.lightButton.gameObject.AddComponent<Image>();
        colors.darkImage = colors.darkButton.gameObject.AddComponent<Image>();
        colors.lightCG = Add<CanvasGroup>("lightUI", colors.transform);
        colors.darkCG = Add<CanvasGroup>("darkUI", colors.transform);
        // One placeholder object per single-element group. The remaining ColorController arrays
        // are empty, so loops over them do nothing.
        colors.images = new[] { Add<Image>("frame", colors.transform) };
        colors.invertedImages = new[] { Add<Image>("background", colors.transform) };
        colors.middleImages = new[] { Add<Image>("bar", colors.transform) };
        colors.texts = new[] { Add<Text>("title", colors.transform) };
        colors.invertedTexts = new Text[0];
        colors.middleTexts = new Text[0];
        colors.srs = new SpriteRenderer[0];
        colors.invertedSrs = new SpriteRenderer[0];
        colors.middleSrs = new SpriteRenderer[0];

        NewButton("demo1", parent, tester.ShowOneButton);
        NewButton("demo2", parent, tester.ShowTwoButtons);
        NewButton("demo3", parent, tester.ShowTwoTextButtons);
        NewButton("demo4", parent, tester.ShowThreeTextButtons);
    }

    void BuildModalWindow()
    {
        var window = Add<ModalWindowController>("ModalWindow");
        Transform parent = window.transform;
        var animator = window.gameObject.AddComponent<Animator>();
        // Both triggers have a null source, so windowShow and windowHide work from any state.
        animator.defaultState = "Base Layer Window.Closed";
        animator.AddTransition(null, "windowShow", "Base Layer Window.Open");
        animator.AddTransition(null, "windowHide", "Base Layer Window.Closed");

        window.informationText = Add<Text>("text", parent);
        window.okHolder = NewObject("okHolder", parent);
        // Created without listeners, since NewButton skips null. They are still entered in the
        // buttons table so Press can find ok, yes and no.
        window.okButton1 = NewButton("ok", window.okHolder.transform, null);
        window.okCancelHolder = NewObject("okCancelHolder", parent);
        window.okButton2 = NewButton("yes", window.okCancelHolder.transform, null);
        window.cancelButton = NewButton("no", window.okCancelHolder.transform, null);
        window.textButtons = new Button[3];
        for (int i = 0; i < window.textButtons.Length; i++)
        {
            window.textButtons[i] = NewButton("option" + (i + 1), parent, null);
            // Each option button gets a child Text, which Player.Show reads through
            // GetComponentInChildren.
            Add<Text>("text", window.textButtons[i].transform);
        }
        window.fullScreenButton = NewButton("window", parent, null);
        // The full-screen button starts disabled, so Press refuses "window".
        window.fullScreenButton.enabled = false;
        // Both holders start inactive, and Player.Show prints [ok] or [yes] [no] only while their
        // holder is active.
        window.okHolder.SetActive(false);
        window.okCancelHolder.SetActive(false);
    }

    void BuildResults(GameManager gameManager, MovesSlider movesSlider, Animator menu)
    {
        var results = Add<ResultsMenuController>("Results");
        var animator = results.gameObject.AddComponent<Animator>();
        resultsPanel = NewObject("panel", results.transform);
        animator.defaultState = "Base Layer.Closed";
        animator.AddTransition(null, "resultsOpen", "Base Layer.Open");
        animator.AddTransition(null, "resultsClose", "Base Layer.Closed");
        // The panel's active flag follows the animator. Player.Show tests resultsPanel.activeSelf
        // to decide whether to print results.
        animator.OnEnter("Base Layer.Open", () => resultsPanel.SetActive(true));
        animator.OnEnter("Base Layer.Closed", () => resultsPanel.SetActive(false));
        results.menuAnim = menu;
        results.movesSlider = movesSlider;

        results.Win = NewObject("win", resultsPanel.transform);
        results.winLevelText = Add<Text>("level", results.Win.transform);
        // Made at 0.6 scale by Star. Player.Show counts a star only once its scale reaches about
        // 1.
        results.star1 = Star("star1", results.Win.transform);
        results.star2 = Star("star2", results.Win.transform);
        results.star3 = Star("star3", results.Win.transform);
        results.internalSlider = Add<Slider>("movesSlider", results.Win.transform);
        results.internalSliderAnimator = results.internalSlider.gameObject.AddComponent<Animator>();
        results.internalSliderAnimator.defaultState = "Base Layer.Idle";
        // showPerfect fires from any state into Perfect, the state whose hash Player.Show
        // compares.
        results.internalSliderAnimator.AddTransition(null, "showPerfect", "Base Layer.Perfect");

        results.Lose = NewObject("lose", resultsPanel.transform);
        results.loseLevelText = Add<Text>("level", results.Lose.transform);

        // next continues with true, while replay and retry pass false to TryToContinueGame.
        results.buttons = new[]
        {
            NewButton("next", results.Win.transform, () => gameManager.TryToContinueGame(true)),
            NewButton("replay", results.Win.transform, () => gameManager.TryToContinueGame(false)),
            NewButton("retry", results.Lose.transform, () => gameManager.TryToContinueGame(false))
        };
    }

    void BuildLevelsMenu()
    {
        var drawer = Add<LevelsMenuDrawer>("LevelsMenu");
        Transform parent = drawer.transform;
        var animator = drawer.gameObject.AddComponent<Animator>();
        animator.defaultState = "Base Layer.Closed";
        // levelsOpen toggles between Closed and Open, starting from Closed.
        animator.AddTransition("Base Layer.Closed", "levelsOpen", "Base Layer.Open", true);
        animator.AddTransition("Base Layer.Open", "levelsOpen", "Base Layer.Closed", false);

        drawer.groups = NewObject("groups", parent).transform;
        drawer.groupTemplate = NewObject("group", templates);
        // The group prototype's Image supplies the colour that Player.Show prints as hex.
        drawer.groupTemplate.AddComponent<Image>();

        drawer.levelTemplate = NewObject("level", templates);
        // The level prototype's parts fill the LevelsMenuCell fields that Player.Show and
        // Player.Press read: button, text and three star images.
        var cell = drawer.levelTemplate.AddComponent<LevelsMenuCell>();
        cell.background = drawer.levelTemplate.AddComponent<Image>();
        cell.button = drawer.levelTemplate.AddComponent<Button>();
        cell.text = Add<Text>("text", drawer.levelTemplate.transform);
        cell.star1 = Add<Image>("star1", drawer.levelTemplate.transform);
        cell.star2 = Add<Image>("star2", drawer.levelTemplate.transform);
        cell.star3 = Add<Image>("star3", drawer.levelTemplate.transform);

        // The free mode button is a direct child of groups. That is why Show skips any group with
        // a Button and LevelCells filters out children without a cell.
        drawer.freeModeButton = NewButton("free", drawer.groups, null);
        drawer.freeModeButton.gameObject.AddComponent<Image>();
        drawer.freeModeLockImage = Add<Image>("lock", drawer.freeModeButton.transform);
        drawer.freeModeText = Add<Text>("text", drawer.freeModeButton.transform);
        drawer.freeModeText.text = "FREE";
        NewButton("closeLevels", parent, drawer.CloseWindow);
        drawer.colorizeLight = new[] { Add<Image>("background", parent) };
        drawer.colorizeDark = new Image[0];
        drawer.colorizeDarkText = new[] { Add<Text>("title", parent) };
    }

    GameObject CellTemplate(CellType type)
    {
        GameObject template = NewObject(type.ToString(), templates);
        // Put on the cell layer, so the input mask matches objects made from this template.
        template.layer = CellLayer;
        template.AddComponent<SpriteRenderer>();
        // The collider gives the cell a 2D shape for hit testing.
        template.AddComponent<BoxCollider2D>();
        template.AddComponent<Cell>().type = type;
        return template;
    }

    Image Star(string name, Transform parent)
    {
        var star = Add<Image>(name, parent);
        // The star gets a StarReset component and a starting scale of 0.6.
        star.gameObject.AddComponent<StarReset>();
        star.transform.localScale = new Vector3(0.6f, 0.6f, 1);
        return star;
    }

    Button NewButton(string name, Transform parent, UnityAction onClick)
    {
        // A null onClick leaves the button with no listener. Either way it is registered under its
        // name for Press.
        var button = Add<Button>(name, parent);
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        buttons[name] = button;
        return button;
    }

    static AudioClip Clip(string name)
    {
        // The clip has a name and no sample data.
        return new AudioClip { name = name };
    }

    static GameObject NewObject(string name, Transform parent = null)
    {
        var gameObject = new GameObject(name);
        // A null parent leaves the object at the root.
        gameObject.transform.SetParent(parent);
        return gameObject;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return NewObject(name, parent).AddComponent<T>();
    }

    static void SetField(object target, string field, object value)
    {
        // Only non-public instance fields are found. A wrong field name makes GetField return
        // null, and SetValue then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Each level's move counts step by its coefficient from a perfect round, which plays its
    /// scripted moves back.
    /// </summary>
    public static LevelCategory[] LoadLevels(string json)
    {
        // Expects a JSON array of category objects with name, hue and levels. GetProperty throws
        // KeyNotFoundException if any of these is absent.
        var categories = new List<LevelCategory>();
        foreach (JsonElement item in JsonDocument.Parse(json).RootElement.EnumerateArray())
        {
            var category = ScriptableObject.CreateInstance<LevelCategory>();
            category.name = item.GetProperty("name").GetString();
            category.hue = item.GetProperty("hue").GetSingle();
            // Each element of levels is turned into a Level by LoadLevel, in file order.
            category.levels = item.GetProperty("levels").EnumerateArray().Select(LoadLevel).ToArray();
            categories.Add(category);
        }
        return categories.ToArray();
    }

    static Level LoadLevel(JsonElement item)
    {
        var level = ScriptableObject.CreateInstance<Level>();
        level.name = item.GetProperty("name").GetString();
        // size is required, while moves, diagonal and disabled may be absent and then become empty
        // arrays.
        level.size = Point(item.GetProperty("size"));
        level.moves = Points(item, "moves");
        level.diagonal = Points(item, "diagonal");
        level.disabled = Points(item, "disabled");
        // showPrompts and messageCode are optional and keep their default values when absent.
        if (item.TryGetProperty("showPrompts", out JsonElement showPrompts))
        {
            level.showPrompts = showPrompts.GetBoolean();
        }
        if (item.TryGetProperty("messageCode", out JsonElement messageCode))
        {
            level.messageCode = messageCode.GetString();
        }
        // The perfect count is the number of scripted moves, so an empty moves list gives 0.
        level.movesCountPerfect = level.moves.Length;
        // Each threshold adds the coefficient to the previous one. With 7 moves and a coefficient
        // of 2, the thresholds are gold 9, silver 11, bronze 13 and all 15.
        level.movesCountGold = level.movesCountPerfect + level.movesCountCoefficient;
        level.movesCountSilver = level.movesCountGold + level.movesCountCoefficient;
        level.movesCountBronze = level.movesCountSilver + level.movesCountCoefficient;
        level.movesCountAll = level.movesCountBronze + level.movesCountCoefficient;
        return level;
    }

    static Vector2Int[] Points(JsonElement item, string name)
    {
        return item.TryGetProperty(name, out JsonElement points) ? points.EnumerateArray().Select(Point).ToArray() : new Vector2Int[0];
    }

    static Vector2Int Point(JsonElement point)
    {
        // Reads a two-element array as [x, y]. Extra elements are ignored, and a shorter array
        // throws.
        return new Vector2Int(point[0].GetInt32(), point[1].GetInt32());
    }
}
