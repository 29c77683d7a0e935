using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : Singleton<TutorialManager>
{
    #region Public
    public Prompt prompt;
    #endregion

    #region Inspector
    bool promptsEnabled = false;
    float timeWithoutPrompt = 0.0f;

    [Header("Подсказку будет видно через (сек.)")]
    [Range(3, 120)]
    public float showPromptTime = 10.0f;

    List<Vector2Int> remainingMoves = new List<Vector2Int>();
    Vector2Int randomRemainingMoveBuffer = Vector2Int.zero;
    bool generateNew = true;
    #endregion

    #region MonoBehaviour methods
    //Awake is always called before any Start functions.
    protected override void Awake()
    {
        base.Awake();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Flipping a cell twice cancels out, so a move is removed if pending and added back if not.
    /// </summary>
    public void SetMove(Vector2Int coord)
    {
        if (!promptsEnabled)
            return;

        // The hint target is picked again, since the previous one may no longer be needed.
        generateNew = true;
        if (!remainingMoves.Remove(coord))
        {
            remainingMoves.Add(coord);
        }
        timeWithoutPrompt = 0.0f;
    }

    public void Reset()
    {
        //Проверяем, нужно ли отключить подсказки для этого уровня
        if(LevelManager.Instance.CurrentLevel == null)
        {
            promptsEnabled = false;
        }
        else
        {
            promptsEnabled = LevelManager.Instance.CurrentLevel.showPrompts;
        }

        //Если подсказки отключены, то данное нам не понадобится
        if (!promptsEnabled)
            return;

        generateNew = true;
        timeWithoutPrompt = 0.0f;
        remainingMoves.Clear();
        //Существует уровень, у которого мы можем посмотреть необходимые нам ходы
        // L3, например
        foreach (Vector2Int move in LevelManager.Instance.CurrentLevel.moves)
        {
            remainingMoves.Add(move);
        }
    }
    #endregion

    #region Debug
    private void DebugView()
    {
        foreach (Vector2Int i in remainingMoves)
        {
            Debug.Log("[DEBUG VIEW] " + i);
        }
    }
    #endregion

    #region MonoBehaviour methods
    private void Update()
    {
        //Проверка на включение подсказок
        if (promptsEnabled)
        {
            //Проверка на то, являются ли подсказки активными (не активна ли подсказка). Когда idle можно нажать на кнопку
            //Проверка state-а игры: не пауза, не finish.
            //Проверка на оставшиеся ходы
            if (!prompt.gameObject.activeSelf && GameManager.Instance.gameStatus == GameStatus.On && remainingMoves.Count > 0)
            {
                //Проверка на задержку подсказки
                if (timeWithoutPrompt > showPromptTime)
                {
                    // Runs only while the prompt is hidden, so it shows once per idle period; the
                    // timer resets only through a new move or Reset.
                    ShowPrompt();
                }
                else
                {
                    timeWithoutPrompt += Time.deltaTime;
                }
            }
        }
    }
    #endregion

    #region Private methods
    //Показать подсказку где нужно сделать ход
    private void ShowPrompt()
    {
        //Генерация ответных нажатий
        Vector2Int coord = randomRemainingMoveBuffer;
        // Keeps showing the same cell until a move is made, instead of a new random one each time.
        if (generateNew)
        {
            coord = remainingMoves[Random.Range(0, remainingMoves.Count)];
            randomRemainingMoveBuffer = coord;
            generateNew = false;
        }

        // RENDER

        //Устанавливаем новую позицию подсказки
        Vector3 position = new Vector3(coord.x, coord.y);
        prompt.transform.position = position;
        //Отключим-включим объект, чтобы контроллер проиграл заново короткий анимационный клип
        prompt.gameObject.SetActive(true);
        //Устанавливаем, как будет выглядеть подсказка
        prompt.SetOutline(GameManager.Instance.GetCellState(coord.x, coord.y));
        //Ставим оставшиеся ячейки на паузу
        GameManager.Instance.PauseAllDisconnected(coord.x, coord.y, 2.0f);
    }
    #endregion

    #region Special methods
    //Событие выполнения уровня - все контейнеры не активны
    public void CheckAllDisabled()
    {
        if (GameStateController.Instance.GetTutorialShown_AllDisabled() == false)
        {
            GameStateController.Instance.SetTutorialShown_AllDisabled(true);
            ModalWindowController.Instance.ShowWindow(new ModalWindowAttributes(ModalWindowType.OneButton, LocalizationManager.Instance.GetString("tutorial_alldisabled")));

        }
    }
    #endregion
}
