using UnityEngine;

/// <summary>
/// Класс, обобщающий несколько уровней
/// </summary>
[CreateAssetMenu(fileName = "New Level Category")]
public class LevelCategory : ScriptableObject
{
    /// <summary>
    /// Shared by every level of the category. The array order sets the unlock order.
    /// </summary>
    public float hue;

    public Level[] levels;
}
