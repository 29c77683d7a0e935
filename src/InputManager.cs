/*
 * Turns the first touch into a cell toggle, but only while the game status is On and neither the
 * modal window nor the levels menu is showing. When a touch begins, its screen point is converted
 * to world space and raycast against clickableLayer. On a hit, the code closes the main menu if it
 * is open, cancels any visible prompt, and toggles the Cell on the hit object. Animator parameter
 * and state names are hashed once in Awake so the per-touch calls avoid string lookups.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс для управления входными данными от игрока.
/// </summary>
public class InputManager : Singleton<InputManager>
{
    [Header("Настройка управления")]
    public LayerMask clickableLayer;

    public Animator menuAnimator;
    int fieldClickHash;
    int menuOpenHash;

    public Animator promptAnimator;
    int forceDisable;

    protected override void Awake()
    {
        base.Awake();
        fieldClickHash = Animator.StringToHash("fieldClick");
        menuOpenHash = Animator.StringToHash("Base Layer.Open");
        forceDisable = Animator.StringToHash("forceDisable");
    }

    void Update()
    {
        if (GameManager.Instance.gameStatus == GameStatus.On && !ModalWindowController.Instance.showingWindow && !LevelsMenuDrawer.Instance.showingWindow && Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                Vector2 touchPos = CameraManager.Instance.mainCamera.ScreenToWorldPoint(touch.position);
                // With a zero direction, the cast tests only the point itself, which finds the
                // collider under the finger.
                RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero, Mathf.Infinity, clickableLayer);

                if (hit)
                {
                    HideMainMenu();
                    PromptAbort();
                    // The hit object must carry a Cell component, because GetComponent is used
                    // without a check.
                    hit.collider.gameObject.GetComponent<Cell>().Toggle(true, true, true);
                }
            }
        }
    }

    public void HideMainMenu()
    {
        // The trigger is set only while the menu's base layer is in the Open state, so a touch
        // made with the menu already closed does not leave a stray trigger queued.
        if (menuAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == menuOpenHash)
        {
            menuAnimator.SetTrigger(fieldClickHash);
        }
    }

    void PromptAbort()
    {
        if (promptAnimator.gameObject.activeSelf)
        {
            promptAnimator.SetTrigger(forceDisable);
        }
        // promptSmooth is reset to 1 on every field touch, even when no prompt is visible.
        GameManager.Instance.promptSmooth = 1f;
    }
}
