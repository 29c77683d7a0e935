/*
 * Stores one puzzle as an asset: its grid size, the coordinates of disabled and diagonal cells, a
 * list of move coordinates, display flags, a message code and the move-count thresholds for
 * rewards. Assets are created from the editor menu, or built at runtime by FreeModeManager.
 */
using UnityEngine;

/// <summary>
/// Класс, который описывает информацию об уровне
/// </summary>
[CreateAssetMenu(fileName = "New Level")]
public class Level : ScriptableObject
{
    [Header("Размер уровня")]
    public Vector2Int size;

    [Header("Координаты нестандартных ячеек")]
    public Vector2Int[] disabled;
    public Vector2Int[] diagonal;

    [Header("Автоматические ходы")]
    public Vector2Int[] moves;

    [Header("Показывать подсказки со временем")]
    public bool showPrompts = false;

    [Header("Показывать счётчик ходов")]
    public bool showMadeMoves = true;

    [Header("Код сообщения уровня")]
    public string messageCode = string.Empty;

    [Header("Разница между количествами ходов для наград (золото, серебро)")]
    public int movesCountCoefficient = 2;
    [Header("Количество ходов для победы (считает само)")]
    public int movesCountPerfect = 1;
    public int movesCountGold = 3;
    public int movesCountSilver = 5;
    public int movesCountBronze = 7;
    public int movesCountAll = 9;
}
