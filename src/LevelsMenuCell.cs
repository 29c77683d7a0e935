using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс для управления объектом в меню уровней
/// </summary>
public class LevelsMenuCell : MonoBehaviour
{
    public Image background;
    public Button button;
    public Text text;
    public Image star1;
    public Image star2;
    public Image star3;
    /// <summary>
    /// These defaults are overwritten in FirstDraw from the category hue.
    /// </summary>
    public Color colorEnabled = Color.blue;
    public Color colorDisabled = Color.yellow;
}
