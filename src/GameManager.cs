/*
 * Runs one round of a cell-toggling puzzle and the flow between rounds. GameRestart builds the
 * grid from the current level, or from a generated free-mode level, and links each cell to the
 * cells it affects. It then plays the level's scripted moves in a coroutine and only afterwards
 * sets gameStatus to On. Moves go through MakeMove, and CheckConditions turns the board into a win
 * or a loss. Restarts and level changes run through ProcessLose, then TryToContinueGame and
 * ContinueGame_Int, which call GameRestart again. Update broadcasts color edits made at runtime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A non-generic subclass so Unity can serialize the event and show it in the inspector.
/// </summary>
[System.Serializable]
public class ColorEvent : UnityEvent<Color>
{
}

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Larger of the two grid dimensions, e.g. a 5x3 level gives 5.
    /// </summary>
    [HideInInspector]
    public int Size => Mathf.Max(this.sizeX, this.sizeY);

    /// <summary>
    /// sizeX and sizeY are overwritten from the level's size on every GameRestart, so the values
    /// here only matter before the first round.
    /// </summary>
    [Header("Настройка игры")]
    [HideInInspector]
    public int sizeX = 4;
    [HideInInspector]
    public int sizeY = 4;
    public Transform cellContainer;

    /// <summary>
    /// Changing any of these three colors at runtime fires the matching ColorEvent on the next
    /// Update.
    /// </summary>
    [Header("Настройка цветов")]
    public Color colorBackground = Color.black;
    public Color colorNotActivated = Color.gray;
    public Color colorActivated = Color.white;

    [Header("Настройка размеров ячеек")]
    public float scaleNotActivated = 0.4f;
    public float scaleActivated = 0.8f;

    [Header("Настройка скорости изменения ячеек")]
    public float scaleSmooth = 10;
    public float colorSmooth = 10;
    /// <summary>
    /// PauseAllDisconnected_Int drops this to 0.01 and ramps it back to 1.
    /// </summary>
    public float promptSmooth = 1;

    [Header("Настройка случайных уровней")]
    public float randomMoves = 5;
    /// <summary>
    /// When useSineMovePeriod is set, Start replaces this with the SineManager period before
    /// building the cached waits.
    /// </summary>
    public float randomMovePeriod = .5f;
    public bool useSineMovePeriod = true;

    [Header("Через сколько раундов показываем просьбу оценить приложение")]
    public int rateTimeout = 6;

    [HideInInspector]
    public GameStatus gameStatus;
    /// <summary>
    /// Indexed [x, y]; rebuilt on every GameRestart.
    /// </summary>
    private Cell[,] cells;
    /// <summary>
    /// Both waits are created once in Start and reused by every coroutine. The before-round wait is
    /// 1.5 move periods, e.g. 0.5 s gives 0.75 s.
    /// </summary>
    private WaitForSeconds movePeriodObj;
    private WaitForSeconds beforeRoundPeriodObj;
    /// <summary>
    /// Last broadcast colors, compared in Update to detect edits.
    /// </summary>
    private Color lastColorBackground;
    private Color lastColorNotActivated;
    private Color lastColorActivated;
    [HideInInspector]
    public ColorEvent colorChangedBackground;
    [HideInInspector]
    public ColorEvent colorChangedNotActivated;
    [HideInInspector]
    public ColorEvent colorChangedActivated;

    [Header("Показ количества ходов")]
    public MovesSlider movesSlider;
    /// <summary>
    /// maxMoves is the level's budget. currentMoves counts down from it and reaching 0 loses.
    /// realDoneMoves counts only moves the player made.
    /// </summary>
    [SerializeField] private int maxMoves;
    [SerializeField] private int currentMoves;
    [SerializeField] private int realDoneMoves;
    [HideInInspector]
    public bool freeMode;
    [HideInInspector]
    public Level currentLevel;

    [Header("Объект подсказки")]
    public Animator prompt;

    /// <summary>
    /// Incremented on each GameRestart that starts while loseStreak is 0; it drives the rate
    /// prompt.
    /// </summary>
    private int gamesInARow = 0;
    /// <summary>
    /// Handle to the running scripted-moves coroutine, stopped on restart so old moves never toggle
    /// the new grid.
    /// </summary>
    private Coroutine lastPredefined;

    /// <summary>
    /// Set by ProcessLose for forced restarts and level changes so TryToContinueGame skips the
    /// between-levels ad. GameRestart clears it.
    /// </summary>
    private bool afterForceRestart = false;
    /// <summary>
    /// Consecutive forced restarts. It reaches 2 to unlock the rage-restart achievement and is
    /// reset by a win, an ordinary loss or a level change.
    /// </summary>
    private int forceRestartCounter = 0;

    /// <summary>
    /// Records the starting colors so Update only reacts to later edits, and creates any events
    /// that serialization left null.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.lastColorBackground = this.colorBackground;
        this.lastColorNotActivated = this.colorNotActivated;
        this.lastColorActivated = this.colorActivated;

        if (this.colorChangedBackground == null)
        {
            this.colorChangedBackground = new ColorEvent();
        }
        if (this.colorChangedNotActivated == null)
        {
            this.colorChangedNotActivated = new ColorEvent();
        }
        if (this.colorChangedActivated == null)
        {
            this.colorChangedActivated = new ColorEvent();
        }
    }

    private void Start()
    {
        // Other managers are enabled before any of them is used below.
        Singleton<LevelManager>.Instance.enabled = true;
        Singleton<CameraManager>.Instance.enabled = true;
        Singleton<InputManager>.Instance.enabled = true;
        Singleton<SineManager>.Instance.enabled = true;

        if (this.useSineMovePeriod)
        {
            this.randomMovePeriod = Singleton<SineManager>.Instance.Period();
        }

        // The period must be settled before these cached waits are built, since they capture its
        // value.
        this.movePeriodObj = new WaitForSeconds(randomMovePeriod);
        this.beforeRoundPeriodObj = new WaitForSeconds(randomMovePeriod * 1.5f);

        // Selects the last played level by name before the first round starts.
        Singleton<LevelManager>.Instance.SetLevelByName(Singleton<GameStateController>.Instance.GetLastPlayedLevel());

        this.GameRestart();
    }

    /// <summary>
    /// Polls the three colors every frame and invokes each event once per change, then stores the
    /// new value so it does not fire again.
    /// </summary>
    private void Update()
    {
        if (this.lastColorBackground != this.colorBackground && colorChangedBackground != null)
        {
            this.lastColorBackground = this.colorBackground;
            this.colorChangedBackground.Invoke(this.colorBackground);
        }
        if (this.lastColorNotActivated != this.colorNotActivated && colorChangedNotActivated != null)
        {
            this.lastColorNotActivated = this.colorNotActivated;
            this.colorChangedNotActivated.Invoke(this.colorNotActivated);
        }
        if (this.lastColorActivated != this.colorActivated && colorChangedActivated != null)
        {
            this.lastColorActivated = this.colorActivated;
            this.colorChangedActivated.Invoke(this.colorActivated);
        }
    }

    /// <summary>
    /// Offers three choices when lives run out: wait (close), tell friends (close, share and record
    /// when sharing was used), or watch an ad for a life. Paid players get a different ad label.
    /// </summary>
    private void ShowNoLives()
    {
        UnityAction opt1 = new UnityAction(Singleton<ModalWindowController>.Instance.HideWindow);
        UnityAction opt2 = new UnityAction(Singleton<ModalWindowController>.Instance.HideWindow);
        opt2 += new UnityAction(Singleton<SharingManager>.Instance.ShareText);
        opt2 += new UnityAction(Singleton<GameStateController>.Instance.SetTellFriendsUsedAt);
        UnityAction opt3 = new UnityAction(Singleton<AdsManager>.Instance.ShowAdForALife);

        Singleton<ModalWindowController>.Instance.ShowWindow(
            new ModalWindowAttributes(
                ModalWindowType.NoLives,
                Singleton<LocalizationManager>.Instance.GetString("nomorelives"),
                false,
                new TextActionPair(Singleton<LocalizationManager>.Instance.GetString("buttonwaitfor"), opt1),
                new TextActionPair(Singleton<LocalizationManager>.Instance.GetString("sharetexttitle"), opt2),
                new TextActionPair(Singleton<GameStateController>.Instance.GetPaid() ? Singleton<LocalizationManager>.Instance.GetString("buttonwatchad_paid") : Singleton<LocalizationManager>.Instance.GetString("buttonwatchad"), opt3)
            )
        );
    }

    private void ShowHint()
    {
        // Accepting watches an ad and clears the window queue; declining has no action.
        UnityAction opt1 = new UnityAction(Singleton<AdsManager>.Instance.ShowAdForAHint);
        opt1 += new UnityAction(Singleton<ModalWindowController>.Instance.ClearQueue);

        Singleton<ModalWindowController>.Instance.ShowWindow(
            new ModalWindowAttributes(
                ModalWindowType.TwoTextButtons,
                Singleton<LocalizationManager>.Instance.GetString("hint"),
                true,
                new TextActionPair(Singleton<GameStateController>.Instance.GetPaid() ? Singleton<LocalizationManager>.Instance.GetString("hintyes_paid") : Singleton<LocalizationManager>.Instance.GetString("hintyes"), opt1),
                new TextActionPair(Singleton<LocalizationManager>.Instance.GetString("hintno"))
            )
        );
    }

    /// <summary>
    /// Chooses the prompt by free mode, then paid status, then remaining lives. Every branch except
    /// unpaid with no lives offers a restart, which goes through TryToRestartGame as a forced loss
    /// and closes the main menu.
    /// </summary>
    public void ShowRestart()
    {
        if (this.freeMode)
        {
            UnityAction opt1 = new UnityAction(this.TryToRestartGame);
            opt1 += new UnityAction(Singleton<InputManager>.Instance.HideMainMenu);

            Singleton<ModalWindowController>.Instance.ShowWindow(
                new ModalWindowAttributes(
                    ModalWindowType.TwoButtons,
                    Singleton<LocalizationManager>.Instance.GetString("restart_freemode"),
                    true,
                    new TextActionPair("yes", opt1),
                    new TextActionPair("no")
                )
            );
        }
        else
        {
            if (Singleton<GameStateController>.Instance.GetPaid())
            {
                UnityAction opt1 = new UnityAction(this.TryToRestartGame);
                opt1 += new UnityAction(Singleton<InputManager>.Instance.HideMainMenu);

                Singleton<ModalWindowController>.Instance.ShowWindow(
                    new ModalWindowAttributes(
                        ModalWindowType.TwoButtons,
                        Singleton<LocalizationManager>.Instance.GetString("restart_paid"),
                        true,
                        new TextActionPair("yes", opt1),
                        new TextActionPair("no")
                    )
                );
            }
            else
            {
                if (Singleton<GameStateController>.Instance.GetLives() > 0)
                {
                    UnityAction opt1 = new UnityAction(this.TryToRestartGame);
                    opt1 += new UnityAction(Singleton<InputManager>.Instance.HideMainMenu);

                    Singleton<ModalWindowController>.Instance.ShowWindow(
                        new ModalWindowAttributes(
                            ModalWindowType.TwoButtons,
                            Singleton<LocalizationManager>.Instance.GetString("restart"),
                            true,
                            new TextActionPair("yes", opt1),
                            new TextActionPair("no")
                        )
                    );
                }
                else
                {
                    Singleton<ModalWindowController>.Instance.ShowWindow(
                        new ModalWindowAttributes(
                            ModalWindowType.OneButton,
                            Singleton<LocalizationManager>.Instance.GetString("cant_restart"),
                            true,
                            new TextActionPair("yes")
                        )
                    );
                }
            }
        }
    }

    /// <summary>
    /// "FREE" stands for free mode and skips the lives check. Other names need at least one life,
    /// and the name is inserted in place of "$1" in the prompt.
    /// </summary>
    public void ShowChangeLevel(string levelName)
    {
        if (levelName == "FREE")
        {
            UnityAction opt1 = new UnityAction(delegate { this.TryToChangeLevel("FREE"); });
            opt1 += new UnityAction(Singleton<LevelsMenuDrawer>.Instance.CloseWindow);
            opt1 += new UnityAction(Singleton<InputManager>.Instance.HideMainMenu);

            Singleton<ModalWindowController>.Instance.ShowWindow(
                new ModalWindowAttributes(
                    ModalWindowType.TwoButtons,
                    Singleton<LocalizationManager>.Instance.GetString("change_freemode"),
                    true,
                    new TextActionPair("yes", opt1),
                    new TextActionPair("no")
                )
            );
        }
        else
        {
            if (Singleton<GameStateController>.Instance.GetLives() > 0)
            {
                UnityAction opt1 = new UnityAction(delegate { this.TryToChangeLevel(levelName); });
                opt1 += new UnityAction(Singleton<LevelsMenuDrawer>.Instance.CloseWindow);
                opt1 += new UnityAction(Singleton<InputManager>.Instance.HideMainMenu);

                Singleton<ModalWindowController>.Instance.ShowWindow(
                    new ModalWindowAttributes(
                        ModalWindowType.TwoButtons,
                        Singleton<LocalizationManager>.Instance.GetString("change_level").Replace("$1", levelName),
                        true,
                        new TextActionPair("yes", opt1),
                        new TextActionPair("no")
                    )
                );
            }
            else
            {
                Singleton<ModalWindowController>.Instance.ShowWindow(
                    new ModalWindowAttributes(
                        ModalWindowType.OneButton,
                        Singleton<LocalizationManager>.Instance.GetString("cant_restart"),
                        true,
                        new TextActionPair("yes")
                    )
                );
            }
        }
    }

    /// <summary>
    /// Only shown until the player rates or declines. "Rate" opens the app link and marks it rated,
    /// "never" only marks it rated, and "later" does nothing, so the prompt can return at the next
    /// multiple of rateTimeout.
    /// </summary>
    private void ShowRate()
    {
        if (!Singleton<GameStateController>.Instance.GetAlreadyRated())
        {
            UnityAction opt1 = new UnityAction(() =>
            {
                Application.OpenURL(Singleton<SharingManager>.Instance.appLink);
                Singleton<GameStateController>.Instance.SetAlreadyRated();
            });
            UnityAction opt2 = new UnityAction(() => Singleton<GameStateController>.Instance.SetAlreadyRated());

            Singleton<ModalWindowController>.Instance.ShowWindow(
                new ModalWindowAttributes(
                    ModalWindowType.ThreeTextButtons,
                    Singleton<LocalizationManager>.Instance.GetString("rate_text"),
                    true,
                    new TextActionPair(Singleton<LocalizationManager>.Instance.GetString("rate_rate"), opt1),
                    new TextActionPair(Singleton<LocalizationManager>.Instance.GetString("rate_later")),
                    new TextActionPair(Singleton<LocalizationManager>.Instance.GetString("rate_never"), opt2)
                )
            );
        }
    }

    private void GameRestart(bool withHint = false)
    {
        // Nothing in the round reacts to input until MakePredefinedMoves sets On again.
        this.gameStatus = GameStatus.Off;
        this.afterForceRestart = false;
        this.freeMode = false;

        if (this.lastPredefined != null)
        {
            StopCoroutine(this.lastPredefined);
        }

        this.currentLevel = Singleton<LevelManager>.Instance.CurrentLevel;

        // A null current level means free mode, so a level is generated from the stored highest
        // free mode value.
        if (this.currentLevel == null)
        {
            this.freeMode = true;
            int hfm = Singleton<GameStateController>.Instance.GetHFM();
            this.currentLevel = Singleton<FreeModeManager>.Instance.GenerateLevel(hfm);
        }

        if (!this.freeMode)
        {
            // Outside free mode a round costs a life. Without one, the lose screen is shown and
            // the method returns before the old grid is touched.
            if (!Singleton<GameStateController>.Instance.TryToTakeLife())
            {
                Singleton<ResultsMenuController>.Instance.ShowLose(this.currentLevel);
                return;
            }
        }
        else
        {
            // The two free-mode intro windows are requested only once, because the flag is saved
            // right after.
            if (!Singleton<GameStateController>.Instance.GetTutorialShown_FreeMode())
            {
                Singleton<ModalWindowController>.Instance.ShowWindow(
                    new ModalWindowAttributes(
                        ModalWindowType.OneButton,
                        Singleton<LocalizationManager>.Instance.GetString("game_end1"),
                        true)
                );
                Singleton<ModalWindowController>.Instance.ShowWindow(
                    new ModalWindowAttributes(
                        ModalWindowType.OneButton,
                        Singleton<LocalizationManager>.Instance.GetString("game_end2"),
                        true)
                );

                Singleton<GameStateController>.Instance.SetTutorialShown_FreeMode(true);
            }
        }

        // Marking the level as hinted before the checks below suppresses its message and the rate
        // prompt, and makes the scripted moves play slowly.
        if (withHint)
        {
            Singleton<LevelManager>.Instance.SetLastHintedLevel();
        }

        this.sizeX = this.currentLevel.size.x;
        this.sizeY = this.currentLevel.size.y;

        // The move budget is refilled on every restart, including a restart of the same level.
        this.maxMoves = this.currentLevel.movesCountAll;
        this.currentMoves = this.maxMoves;

        if (!this.freeMode)
        {
            this.movesSlider.SetMaxMovesLivesAndLevelName(this.currentMoves, Singleton<GameStateController>.Instance.GetLives(), this.currentLevel.name);
        }

        // Levels without showMadeMoves hide the slider, and MakeMove leaves their counters
        // untouched.
        if (this.currentLevel.showMadeMoves)
        {
            this.movesSlider.ShowSlider();
        }
        else
        {
            this.movesSlider.HideSlider();
        }

        this.realDoneMoves = 0;

        if (Singleton<GameStateController>.Instance.loseStreak == 0)
        {
            this.gamesInARow++;
        }

        // A level's own message takes priority; otherwise the rate prompt is considered only with
        // no losing streak. E.g. rateTimeout 6 and gamesInARow 12 gives 12 % 6 == 0, so ShowRate
        // runs.
        if (!Singleton<LevelManager>.Instance.AlreadyHintedLevel())
        {
            if (this.currentLevel.messageCode != string.Empty)
            {
                Singleton<ModalWindowController>.Instance.ShowWindow(
                    new ModalWindowAttributes(
                        ModalWindowType.OneButton,
                        Singleton<LocalizationManager>.Instance.GetString(this.currentLevel.messageCode),
                        true)
                );
            }
            else if (Singleton<GameStateController>.Instance.loseStreak == 0)
            {
                if (this.gamesInARow > 0)
                {
                    if (this.gamesInARow % this.rateTimeout == 0)
                    {
                        this.ShowRate();
                    }
                }
            }
        }

        Singleton<TutorialManager>.Instance.Reset();

        // Free mode is saved as "FREE", the same name ShowChangeLevel and Start use to return to
        // it.
        if (!this.freeMode)
        {
            Singleton<GameStateController>.Instance.TryToSetLastPlayedLevel(this.currentLevel.name);
        }
        else
        {
            Singleton<GameStateController>.Instance.TryToSetLastPlayedLevel("FREE");
        }

        // Order matters: old cells are hidden, the grid is filled, and only then can connections
        // reference every cell.
        this.DeleteField();
        this.PrepareField();
        this.PrepareConnections();

        Singleton<CameraManager>.Instance.Prepare();

        // Hinted levels replay the scripted moves with a pause before each.
        if (!this.freeMode)
        {
            this.lastPredefined = StartCoroutine(this.MakePredefinedMoves(Singleton<LevelManager>.Instance.AlreadyHintedLevel()));
        }
        else
        {
            this.lastPredefined = StartCoroutine(this.MakePredefinedMoves());
        }
    }

    private void DeleteField()
    {
        // Cells are deactivated rather than destroyed.
        foreach (Transform child in this.cellContainer.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each cell is Standart by default, Diagonal if listed, and Disabled if listed as disabled.
    /// The disabled check runs last, so it wins when a cell is in both lists. Cells are placed at
    /// their grid coordinates.
    /// </summary>
    private void PrepareField()
    {
        this.cells = new Cell[this.sizeX, this.sizeY];

        for (int i = 0; i < this.sizeX; ++i)
        {
            for (int j = 0; j < this.sizeY; ++j)
            {
                CellType cellType = CellType.Standart;
                foreach (var cell in this.currentLevel.diagonal)
                {
                    if (i == cell.x && j == cell.y)
                    {
                        cellType = CellType.Diagonal;
                    }
                }
                foreach (var cell in this.currentLevel.disabled)
                {
                    if (i == cell.x && j == cell.y)
                    {
                        cellType = CellType.Disabled;
                    }
                }
                this.cells[i, j] = Singleton<Pooler>.Instance.GetPooledObject(cellType, new Vector2(i, j), Quaternion.identity).GetComponent<Cell>();
                this.cells[i, j].SetCoords(i, j);
            }
        }
    }

    /// <summary>
    /// Compares every ordered pair of distinct cells, so cost grows with the fourth power of size.
    /// Links are one-way from cells[i, j]. Standart cells link their whole row and column, e.g.
    /// (1,2) on 4x4 gets 6 links. Diagonal cells link both diagonals, e.g. (1,2) gets (0,1),(2,3)
    /// and (0,3),(2,1),(3,0). Disabled cells link nothing.
    /// </summary>
    private void PrepareConnections()
    {
        for (int i = 0; i < this.sizeX; ++i)
        {
            for (int j = 0; j < this.sizeY; ++j)
            {
                for (int k = 0; k < this.sizeX; ++k)
                {
                    for (int l = 0; l < this.sizeY; ++l)
                    {
                        if (i != k || j != l)
                        {
                            switch (this.cells[i, j].type)
                            {
                                case CellType.Standart:
                                    if (i == k || j == l)
                                    {
                                        this.cells[i, j].AddConnection(this.cells[k, l]);
                                    }
                                    break;
                                case CellType.Diagonal:
                                    // Cells on the same down-diagonal share x - y; the else branch
                                    // catches the other diagonal, where x + y is equal.
                                    int diff = i - j;
                                    if (k - l == diff)
                                    {
                                        this.cells[i, j].AddConnection(this.cells[k, l]);
                                    }
                                    else
                                    {
                                        float mirror = i + j;
                                        if (k + l == mirror)
                                        {
                                            this.cells[i, j].AddConnection(this.cells[k, l]);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the level's scripted toggles, with a before-round wait ahead of each one only when
    /// hinting. One more move period passes before play opens.
    /// </summary>
    private IEnumerator MakePredefinedMoves(bool showHint = false)
    {
        foreach (var move in this.currentLevel.moves)
        {

            if (showHint)
            {
                yield return this.beforeRoundPeriodObj;
            }

            this.cells[move.x, move.y].Toggle(true, false, showHint);
        }
        yield return this.movePeriodObj;

        this.gameStatus = GameStatus.On;
    }

    /// <summary>
    /// The default -1 is one player move and also increments realDoneMoves. Positive values give
    /// moves back, capped at maxMoves, e.g. max 10, current 8, MakeMove(5) gives 10. Nothing
    /// changes when the level does not show moves.
    /// </summary>
    public void MakeMove(int move = -1)
    {
        if (this.currentLevel.showMadeMoves)
        {
            if (move == -1)
            {
                this.realDoneMoves++;
            }

            if (this.currentMoves + move > this.maxMoves)
            {
                this.currentMoves = this.maxMoves;
            }
            else
            {
                this.currentMoves += move;
            }
            this.movesSlider.UpdateValues(this.currentMoves);
        }
    }

    public void CheckConditions()
    {
        // Win is checked first, so a move that both completes the board and uses the last move
        // counts as a win. Free mode can never lose.
        if (this.Win)
        {
            StartCoroutine(this.ProcessWin());
        }
        else if (!this.freeMode)
        {
            if (this.currentMoves <= 0)
            {
                StartCoroutine(this.ProcessLose());
            }
        }
    }

    /// <summary>
    /// Cells are frozen and marked as won, and progress is saved before any wait. Free mode raises
    /// the highest free mode value so the next generated level uses it. Analytics names replace
    /// spaces with underscores.
    /// </summary>
    private IEnumerator ProcessWin()
    {
        this.forceRestartCounter = 0;
        this.gameStatus = GameStatus.Off;
        this.LevelEnd(true);

        if (!this.freeMode)
        {
            Singleton<GameStateController>.Instance.TryToSetLevelState(this.currentLevel, this.currentMoves, this.realDoneMoves);
        }
        else
        {
            Singleton<GameStateController>.Instance.SetHFM(Singleton<GameStateController>.Instance.GetHFM() + 1);
        }

        yield return this.movePeriodObj;

        this.WinFadeOut();
        Singleton<AudioManager>.Instance.PlayWin();

        yield return this.movePeriodObj;

        Singleton<GameStateController>.Instance.loseStreak = 0;
        Singleton<ResultsMenuController>.Instance.ShowWin(this.currentLevel, this.currentMoves);

        Singleton<AnalyticsManager>.Instance.ReportLevelPassed(this.currentLevel.name.Replace(" ", "_"), this.currentMoves);
    }

    /// <summary>
    /// Ends the round as a loss and branches on the flags: an ordinary loss shows the lose screen,
    /// forceRestart replays, and changeLevel switches to levelName. loseStreak rises on every path,
    /// though a level change resets it afterwards.
    /// </summary>
    private IEnumerator ProcessLose(bool forceRestart = false, bool changeLevel = false, string levelName = "")
    {
        this.gameStatus = GameStatus.Off;
        this.LevelEnd(false);
        yield return this.movePeriodObj;

        Singleton<GameStateController>.Instance.loseStreak++;

        if (!forceRestart && !changeLevel)
        {
            this.forceRestartCounter = 0;
            Singleton<ResultsMenuController>.Instance.ShowLose(this.currentLevel);
            Singleton<AnalyticsManager>.Instance.ReportLevelFailed(this.currentLevel.name.Replace(" ", "_"), this.currentMoves);
            Singleton<AchievementsManager>.Instance.UnlockLose();
        }
        else if (forceRestart)
        {
            this.forceRestartCounter++;

            if (this.forceRestartCounter == 2)
            {
                Singleton<AchievementsManager>.Instance.UnlockRageRestart();
            }

            this.afterForceRestart = true;
            // Waits one frame before continuing the game.
            yield return null;
            this.TryToContinueGame();
            Singleton<AnalyticsManager>.Instance.ReportLevelRestarted(this.currentLevel.name.Replace(" ", "_"), this.currentMoves);
        }
        else
        {
            this.forceRestartCounter = 0;
            this.afterForceRestart = true;
            yield return null;
            Singleton<LevelManager>.Instance.SetLevelByName(levelName);
            Singleton<GameStateController>.Instance.loseStreak = 0;
            this.TryToContinueGame();
        }
    }

    /// <summary>
    /// Remembered so ContinueGameAfterAd resumes with the same next-level choice as the call that
    /// triggered the ad.
    /// </summary>
    private bool lastNextLevel;

    /// <summary>
    /// Continues when lives remain or LevelManager is in free mode; otherwise it shows the no-lives
    /// window. Forced restarts skip the ad. If ShowAd returns true nothing else happens here, and
    /// the round resumes only through ContinueGameAfterAd.
    /// </summary>
    public void TryToContinueGame(bool nextLevel = false)
    {
        this.lastNextLevel = nextLevel;
        if (Singleton<GameStateController>.Instance.GetLives() > 0 || Singleton<LevelManager>.Instance.FreeMode)
        {
            if (this.afterForceRestart)
            {
                StartCoroutine(this.ContinueGame_Int(nextLevel));
            }
            else
            {
                if (Singleton<AdsManager>.Instance.ShowAd(AdType.BetweenLevels))
                {
                    // do nothing
                }
                else
                {
                    StartCoroutine(this.ContinueGame_Int(nextLevel));
                    Singleton<ResultsMenuController>.Instance.Hide();
                }
            }
        }
        else
        {
            this.ShowNoLives();
        }
    }

    private void TryToRestartGame()
    {
        // A manual restart is handled as a forced loss.
        StartCoroutine(this.ProcessLose(true));
    }

    private void TryToChangeLevel(string levelName)
    {
        // Leaving an active round counts as a loss; otherwise the level is switched directly.
        if (this.gameStatus == GameStatus.On)
        {
            StartCoroutine(this.ProcessLose(false, true, levelName));
        }
        else
        {
            Singleton<LevelManager>.Instance.SetLevelByName(levelName);
            this.TryToContinueGame();
        }
    }

    /// <summary>
    /// With a hint, the results menu is left as is.
    /// </summary>
    public void ContinueGameAfterAd(bool withHint = false)
    {
        StartCoroutine(this.ContinueGame_Int(this.lastNextLevel, withHint));
        if (!withHint)
        {
            Singleton<ResultsMenuController>.Instance.Hide();
        }
    }

    /// <summary>
    /// With a hint, the current round is frozen first. After the before-round wait, nextLevel
    /// advances the level, or only corrects the hue in free mode. A replay also resets dark-mode
    /// coloring. On a replay that needs a hint, the hint offer replaces the losing streak.
    /// GameRestart then builds the next round.
    /// </summary>
    private IEnumerator ContinueGame_Int(bool nextLevel = false, bool withHint = false)
    {
        if (withHint)
        {
            this.gameStatus = GameStatus.Off;
            this.LevelEnd();
        }
        yield return this.beforeRoundPeriodObj;

        if (nextLevel)
        {
            if (!this.freeMode)
            {
                Singleton<LevelManager>.Instance.NextLevel();
            }
            else
            {
                Singleton<LevelManager>.Instance.CorrectHue();
            }
        }
        else
        {
            Singleton<LevelManager>.Instance.CorrectHue();

            if (Singleton<LevelManager>.Instance.darkModeReached)
            {
                Singleton<ColorGenerator>.Instance.ResetHue(false);
                Singleton<LevelManager>.Instance.darkModeReached = false;
            }
        }

        if (!Singleton<LevelManager>.Instance.AlreadyHintedLevel() && !nextLevel && !withHint)
        {
            if (Singleton<GameStateController>.Instance.NeedToShowHint && !this.freeMode)
            {
                this.ShowHint();
                Singleton<GameStateController>.Instance.loseStreak = 0;
            }
        }

        this.GameRestart(withHint);
    }

    private void LevelEnd(bool win = false)
    {
        // Winning cells are marked before the shared level-end call.
        foreach (var cell in this.cells)
        {
            if (win)
            {
                cell.SetWin();
            }
            cell.SetLevelEnd();
        }
    }

    private void WinFadeOut()
    {
        foreach (var cell in this.cells)
        {
            cell.WinFadeOut();
        }
    }

    /// <summary>
    /// True only when every cell, disabled ones included, is active; a 0x0 grid also counts as won.
    /// </summary>
    private bool Win
    {
        get
        {
            for (int i = 0; i < this.sizeX; ++i)
            {
                for (int j = 0; j < this.sizeY; ++j)
                {
                    if (!this.cells[i, j].active)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Dark mode triggers at most once until ContinueGame_Int clears darkModeReached, and never in
    /// free mode or noob levels. It refunds movesCountSilver moves through MakeMove, still capped
    /// at maxMoves and not counted as a player move.
    /// </summary>
    public void CheckAllDisabled()
    {
        if (!Singleton<LevelManager>.Instance.darkModeReached && this.AllDisabled)
        {
            if (!this.freeMode)
            {
                if (!Singleton<LevelManager>.Instance.NoobLevel)
                {
                    Singleton<TutorialManager>.Instance.CheckAllDisabled();

                    this.MakeMove(this.currentLevel.movesCountSilver);
                    Singleton<ColorGenerator>.Instance.DarkMode();
                    Singleton<AudioManager>.Instance.PlayDarkMode();

                    Singleton<AchievementsManager>.Instance.UnlockAllDisabled();
                }
            }
        }
    }

    /// <summary>
    /// True when no non-disabled cell is active; disabled cells are ignored either way.
    /// </summary>
    private bool AllDisabled
    {
        get
        {
            for (int i = 0; i < this.sizeX; ++i)
            {
                for (int j = 0; j < this.sizeY; ++j)
                {
                    if (this.cells[i, j].active && this.cells[i, j].type != CellType.Disabled)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public bool GetCellState(int i, int j)
    {
        return this.cells[i, j].active;
    }

    public void PauseAllDisconnected(int i, int j, float seconds)
    {
        StartCoroutine(this.PauseAllDisconnected_Int(i, j, seconds));
    }

    /// <summary>
    /// After 1.25 s, and only if the prompt is active and its animator's base layer is not
    /// transitioning, it brightens the cell and its linked cells. It then ramps promptSmooth from
    /// 0.01 to 1 by 0.0066 per frame, about 150 frames.
    /// </summary>
    private IEnumerator PauseAllDisconnected_Int(int i, int j, float seconds)
    {
        yield return new WaitForSeconds(1.25f);

        if (this.prompt.gameObject.activeSelf && !this.prompt.IsInTransition(0))
        {
            this.promptSmooth = .01f;
            this.cells[i, j].SetBright();

            foreach (var cell in this.cells[i, j].connectedCells)
            {
                cell.SetBright();
            }

            while (this.promptSmooth < 1)
            {
                this.promptSmooth += .0066f;
                yield return null;
            }

            this.promptSmooth = 1f;
        }
    }
}
