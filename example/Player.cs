/*
 * Drives the game without a screen: Execute splits a text command and hands it to Tap, Press, Wait
 * or Show. Each action advances the engine through EngineLoop.RunFrame in steps of FrameTime, so a
 * tap or click has taken effect before the next command is read. Tap injects a touch, Press fires
 * a button's click, Wait runs frames in a loop, and Show reads state back from the game's
 * singletons and the Scene into one text report. Press looks buttons up in the Scene's name table
 * and then among the levels menu cells, and Show uses Cells to map grid positions to cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the scene's frames and does what a player does: taps the screen, presses buttons, waits
/// and looks.
/// </summary>
public class Player
{
    /// <summary>
    /// Seconds per simulated frame, one thirtieth. Tap and Press each run one such frame, and Wait
    /// runs as many as fit in its time.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// Supplies the named buttons that Press looks up and the results panel that Show checks.
    /// </summary>
    readonly Scene scene;

    public Player(Scene scene)
    {
        this.scene = scene;
    }

    /// <summary>
    /// Runs one command line; false once the player quits.
    /// </summary>
    public bool Execute(string line)
    {
        // Runs of spaces produce no empty words, so a blank or all-space line gives zero words and
        // is skipped with true.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        switch (words[0])
        {
            // A tap needs exactly two integer words after it. "tap 3" or "tap a b" fails the guard
            // and falls through to the usage line.
            case "tap" when words.Length == 3 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y):
                Tap(x, y);
                break;
            case "press" when words.Length >= 2:
                // The name is rebuilt from the remaining words joined by single spaces, so "press
                // a   b" looks up "a b".
                if (!Press(string.Join(" ", words.Skip(1))))
                {
                    Console.WriteLine("no button to press: " + string.Join(" ", words.Skip(1)));
                }
                break;
            // The number is parsed with the invariant culture, so "0.5" reads as half a second
            // whatever the machine's locale. A malformed number falls through to the usage line.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Wait(seconds);
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                return false;
            // Unknown commands and commands whose guard fails print the usage and still return
            // true, so the input loop keeps going.
            default:
                Console.WriteLine("commands: tap X Y | press NAME | wait SECONDS | show | quit");
                break;
        }
        return true;
    }

    /// <summary>
    /// A touch on the screen where cell (x, y) stands.
    /// </summary>
    public void Tap(int x, int y)
    {
        // Cell coordinates are world units here. The camera turns the world point (x, y, 0) into
        // the screen position that the touch carries.
        Camera camera = CameraManager.Instance.mainCamera;
        Input.AddTouch(new Touch { position = camera.WorldToScreenPoint(new Vector3(x, y)), phase = TouchPhase.Began });
        // One frame is run so the began touch is present during a frame before the next command
        // runs.
        EngineLoop.RunFrame(FrameTime);
    }

    /// <summary>
    /// Clicks a button by its name, or a level of the levels menu by the name it shows; a button
    /// that is hidden, off or not interactable does not answer.
    /// </summary>
    public bool Press(string name)
    {
        Button button;
        // Scene buttons are checked first, so a level cell whose shown name equals a button name
        // can't be reached this way.
        if (!scene.buttons.TryGetValue(name, out button))
        {
            // Falls back to matching the text shown on level cells. With no match, the ?. yields
            // null and the press is refused.
            button = LevelCells().FirstOrDefault(c => c.text.text == name)?.button;
        }
        // Any one of these returns false without invoking the click: the component is disabled,
        // the button is not interactable, or its object or a parent is inactive.
        if (button == null || !button.enabled || !button.interactable || !button.gameObject.activeInHierarchy)
        {
            return false;
        }
        button.onClick.Invoke();
        // One frame is run after the click so work the click hands to the engine loop gets a step
        // before the next command.
        EngineLoop.RunFrame(FrameTime);
        return true;
    }

    public void Wait(float seconds)
    {
        // The 1e-4 slack absorbs float error in the summed frame times. After thirty additions of
        // 1/30 the total can land a hair under 1, and without the slack Wait(1) would run a 31st
        // frame. Zero or negative seconds run no frames.
        for (float time = 0; time < seconds - 1e-4f; time += FrameTime)
        {
            EngineLoop.RunFrame(FrameTime);
        }
    }

    /// <summary>
    /// What the player sees: the grid (top row first), the level, moves and lives, the tutorial prompt,
    /// the open window, the results screen and the levels menu.
    /// </summary>
    public string Show()
    {
        var text = new StringBuilder();
        MovesSlider slider = GameManager.Instance.movesSlider;
        // When the infinity object is active, "endless" replaces the lives count.
        string lives = GameStateController.Instance.infinity.activeSelf ? "endless" : slider.livesText.text;
        text.AppendLine($"{slider.levelText.text} | moves {slider.text.text} | lives {lives} | theme {(ColorController.Instance.isDark ? "dark" : "light")} | sound {(GameStateController.Instance.GetSoundMuted() ? "off" : "on")}");

        Dictionary<Vector2Int, Cell> cells = Cells();
        int sizeX = GameManager.Instance.sizeX;
        // Rows are printed from the largest y down, so y grows upward as on screen. Each row
        // starts with its y.
        for (int y = GameManager.Instance.sizeY - 1; y >= 0; y--)
        {
            text.Append(y + " ");
            for (int x = 0; x < sizeX; x++)
            {
                // A position with no active cell prints "?".
                text.Append(cells.TryGetValue(new Vector2Int(x, y), out Cell cell) ? Glyph(cell) : '?');
            }
            text.AppendLine();
        }
        // The footer gives each column's last digit. For example, a width of 12 prints
        // 012345678901 after the two-space indent.
        text.AppendLine("  " + string.Concat(Enumerable.Range(0, sizeX).Select(x => x % 10)) + "   (O lit, . unlit; diagonal X x; disabled # -)");

        Prompt prompt = TutorialManager.Instance.prompt;
        if (prompt.gameObject.activeSelf)
        {
            // The prompt's world position is rounded to the cell it marks, in the same coordinates
            // that tap takes.
            text.AppendLine($"prompt: tap ({Math.Round(prompt.transform.position.x)}, {Math.Round(prompt.transform.position.y)})");
        }

        ModalWindowController window = ModalWindowController.Instance;
        if (window.showingWindow)
        {
            text.Append("window: " + window.informationText.text);
            if (window.okHolder.activeSelf)
            {
                text.Append(" [ok]");
            }
            if (window.okCancelHolder.activeSelf)
            {
                text.Append(" [yes] [no]");
            }
            // Only option buttons whose own object is active are listed, each with its child
            // label, plus ", off" when it is not interactable.
            foreach (Button button in window.textButtons.Where(b => b.gameObject.activeSelf))
            {
                text.Append($" [{button.name}: {button.GetComponentInChildren<Text>().text}{(button.interactable ? "" : ", off")}]");
            }
            text.AppendLine();
        }

        if (scene.resultsPanel.activeSelf)
        {
            ResultsMenuController results = ResultsMenuController.Instance;
            if (results.Win.activeSelf)
            {
                // Stars are created at 0.6 scale by Scene.Star, so only stars grown to about full
                // size count. The 0.99 limit allows for a scale just under 1.
                int stars = new[] { results.star1, results.star2, results.star3 }.Count(s => s.transform.localScale.x >= 0.99f);
                // Perfect is read from the internal slider animator's current state on layer 0,
                // compared by the hash of its full state path.
                bool perfect = results.internalSliderAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.Perfect");
                text.AppendLine($"results: win, {results.winLevelText.text}, stars {stars}{(perfect ? ", perfect" : "")} [next] [replay]");
            }
            else
            {
                text.AppendLine($"results: lose, {results.loseLevelText.text} [retry]");
            }
        }

        LevelsMenuDrawer levels = LevelsMenuDrawer.Instance;
        if (levels.showingWindow)
        {
            text.AppendLine("levels menu [closeLevels]:");
            foreach (Transform group in levels.groups)
            {
                // The free mode button stands among the category groups.
                if (group.GetComponent<Button>() == null)
                {
                    // Each category group is labelled by its Image colour as a hex string.
                    text.Append("  " + Hex(group.GetComponent<Image>().color) + ":");
                    foreach (Transform item in group)
                    {
                        var cell = item.GetComponent<LevelsMenuCell>();
                        int stars = new[] { cell.star1, cell.star2, cell.star3 }.Count(s => s.gameObject.activeSelf);
                        // A playable level shows its stars padded with dots to three, so two stars
                        // give "**.". A level whose button isn't interactable shows "locked".
                        text.Append($" {cell.text.text} " + (cell.button.interactable ? new string('*', stars).PadRight(3, '.') : "locked"));
                    }
                    text.AppendLine();
                }
            }
            // The free mode state follows the lock image: an active lock means locked.
            text.AppendLine("  FREE " + (levels.freeModeLockImage.gameObject.activeSelf ? "locked" : "open"));
        }
        return text.ToString();
    }

    static char Glyph(Cell cell)
    {
        // Each cell type has its own pair of symbols, the first for an active cell. Any type other
        // than Diagonal or Disabled uses O and ".".
        switch (cell.type)
        {
            case CellType.Diagonal:
                return cell.active ? 'X' : 'x';
            case CellType.Disabled:
                return cell.active ? '#' : '-';
            default:
                return cell.active ? 'O' : '.';
        }
    }

    static string Hex(Color color)
    {
        // Each channel is scaled to 0–255, rounded and written as two lower-case hex digits, and
        // alpha is dropped. For (1, 0.5, 0), 127.5 rounds to the even 128, giving #ff8000.
        return "#" + string.Concat(new[] { color.r, color.g, color.b }.Select(c => ((int)Math.Round(c * 255)).ToString("x2")));
    }

    /// <summary>
    /// The cells of the round by where they stand.
    /// </summary>
    public static Dictionary<Vector2Int, Cell> Cells()
    {
        // Inactive children of the container are left out of the map.
        var cells = new Dictionary<Vector2Int, Cell>();
        foreach (Transform child in GameManager.Instance.cellContainer)
        {
            if (child.gameObject.activeSelf)
            {
                // Positions are rounded to whole cells. If two active children round to the same
                // spot, the later child stays in the map.
                cells[new Vector2Int((int)Math.Round(child.position.x), (int)Math.Round(child.position.y))] = child.GetComponent<Cell>();
            }
        }
        return cells;
    }

    IEnumerable<LevelsMenuCell> LevelCells()
    {
        // Walks every child of every group and keeps those that have a LevelsMenuCell, which drops
        // the lock and text children of the free mode button.
        return LevelsMenuDrawer.Instance.groups.Cast<Transform>().SelectMany(g => g.Cast<Transform>()).Select(t => t.GetComponent<LevelsMenuCell>()).Where(c => c != null);
    }
}
