using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Одна ячейка поля. A tap inverts it and, through its connections, the cells it reaches.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(BoxCollider2D))]
public class Cell : MonoBehaviour
{
    public CellType type;
    [HideInInspector]
    public bool active = true;
    [HideInInspector]
    public List<Cell> connectedCells = new List<Cell>();

    Vector2Int coords;
    SpriteRenderer spriteRenderer;
    bool bright;
    bool win;
    bool levelEnd;
    bool fadeOut;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// A pooled cell is reused, so each round it starts lit and with no connections.
    /// </summary>
    public void SetCoords(int x, int y)
    {
        coords = new Vector2Int(x, y);
        active = true;
        connectedCells.Clear();
        bright = false;
        win = false;
        levelEnd = false;
        fadeOut = false;
        Snap();
    }

    public void AddConnection(Cell cell)
    {
        connectedCells.Add(cell);
    }

    /// <summary>
    /// A disabled cell does not answer a tap, though its neighbours still invert it. A hidden
    /// toggle jumps to its new look at once.
    /// </summary>
    public void Toggle(bool propagate, bool byPlayer, bool visible)
    {
        if (byPlayer && type == CellType.Disabled)
        {
            return;
        }

        active = !active;
        if (!visible)
        {
            Snap();
        }

        if (propagate)
        {
            foreach (var cell in connectedCells)
            {
                cell.Toggle(false, false, visible);
            }
        }

        if (byPlayer)
        {
            GameManager.Instance.MakeMove();
            TutorialManager.Instance.SetMove(coords);
            GameManager.Instance.CheckAllDisabled();
            GameManager.Instance.CheckConditions();
        }
    }

    public void SetBright()
    {
        bright = true;
    }

    public void SetWin()
    {
        win = true;
    }

    public void SetLevelEnd()
    {
        levelEnd = true;
    }

    public void WinFadeOut()
    {
        fadeOut = true;
    }

    Color TargetColor
    {
        get
        {
            if (fadeOut)
            {
                return GameManager.Instance.colorBackground;
            }
            return active || win ? GameManager.Instance.colorActivated : GameManager.Instance.colorNotActivated;
        }
    }

    Vector3 TargetScale
    {
        get
        {
            float scale = active ? GameManager.Instance.scaleActivated : GameManager.Instance.scaleNotActivated;
            return new Vector3(scale, scale, 1f);
        }
    }

    void Snap()
    {
        spriteRenderer.color = TargetColor;
        transform.localScale = TargetScale;
    }

    void Update()
    {
        // While a prompt shows, promptSmooth holds back every cell but the bright ones it points at;
        // they stay bright until it is back at 1.
        if (bright && GameManager.Instance.promptSmooth >= 1f)
        {
            bright = false;
        }
        float smooth = bright ? 1f : GameManager.Instance.promptSmooth;

        Color color = bright ? Color.Lerp(TargetColor, Color.white, 0.5f) : TargetColor;
        spriteRenderer.color = Color.Lerp(spriteRenderer.color, color, Time.deltaTime * GameManager.Instance.colorSmooth * smooth);

        // The pulse stops once the round ends.
        Vector3 scale = levelEnd ? TargetScale : SineManager.Instance.Sine(TargetScale, (coords.x + coords.y) % SineManager.Instance.offsetCount);
        transform.localScale = Vector3.Lerp(transform.localScale, scale, Time.deltaTime * GameManager.Instance.scaleSmooth * smooth);
    }
}
