/*
 * Builds a random square puzzle level at runtime for free mode, as a Level instance that is never
 * saved as an asset. GenerateLevel sizes the three coordinate arrays from the grid size and the
 * two inspector percentages, and fills every slot with (-1,-1). It then places diagonal, disabled
 * and move cells in that order by picking random positions until one passes its checks, so each
 * later pass can test against the arrays filled before it. Test generates sizes 2 through 9 and
 * discards the results.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Класс, который содержит логику для Free Mode
/// </summary>
public class FreeModeManager : Singleton<FreeModeManager>
{
    [Header("Настройки FREE MODE")]
    [Range(0, 100)]
    public int diagonalPercentage = 25;
    [Range(0, 50)]
    public int disabledPercentage = 20;

    /// <summary>
    /// Создаёт уровень N * N
    /// </summary>
    public Level GenerateLevel(int size)
    {
        Level level = ScriptableObject.CreateInstance<Level>();

        level.name = "FM " + size + "x" + size;

        level.size = new Vector2Int(size, size);

        int count = size * size;

        // Integer division truncates. For example, size 5 gives count 25, then 25*25/100 = 6
        // diagonal cells and 25*20/100 = 5 disabled cells.
        int diagonal = count * diagonalPercentage / 100;
        int disabled = count * disabledPercentage / 100;
        // The move count grows slowly with size. Size 5 gives 20/9 + 1.25 = 3.47, which truncates
        // to 3; size 9 gives 4 + 1.25, which truncates to 5.
        int moves = (int)((float)size * 4 / 9 + 1.25f);

        level.diagonal = new Vector2Int[diagonal];
        level.disabled = new Vector2Int[disabled];
        level.moves = new Vector2Int[moves];

        // The slots are pre-filled with (-1,-1), which lies outside the grid, so unset slots never
        // match a real position in the Contains checks below. Left at the default (0,0), they
        // would stop cell (0,0) from ever being chosen.
        for (int i = 0; i < level.diagonal.Length; i++)
        {
            level.diagonal[i] = new Vector2Int(-1, -1);
        }
        for (int i = 0; i < level.disabled.Length; i++)
        {
            level.disabled[i] = new Vector2Int(-1, -1);
        }
        for (int i = 0; i < level.moves.Length; i++)
        {
            level.moves[i] = new Vector2Int(-1, -1);
        }

        for (int i = 0; i < diagonal; i++)
        {
            bool isSet = false;
            while(!isSet)
            {
                Vector2Int pos;
                pos = new Vector2Int(Random.Range(0, size), Random.Range(0, size));
                // A position is redrawn until it is not already in the array, so the diagonal
                // cells are distinct.
                if (!level.diagonal.Contains(pos))
                {
                    level.diagonal[i] = pos;
                    isSet = true;
                }
            }
        }

        for (int i = 0; i < disabled; i++)
        {
            bool isSet = false;
            while (!isSet)
            {
                Vector2Int pos;
                pos = new Vector2Int(Random.Range(0, size), Random.Range(0, size));
                // A disabled cell must be distinct from the other disabled cells and must not sit
                // on any diagonal cell.
                if (!level.disabled.Contains(pos) && !level.diagonal.Contains(pos))
                {
                    level.disabled[i] = pos;
                    isSet = true;
                }
            }
        }

        for (int i = 0; i < moves; i++)
        {
            bool isSet = false;
            while (!isSet)
            {
                Vector2Int pos;
                pos = new Vector2Int(Random.Range(0, size), Random.Range(0, size));
                // A move may land on a diagonal cell but never on a disabled one, which is the
                // same rule LevelManager.Start checks on authored levels.
                if (!level.disabled.Contains(pos) && !level.moves.Contains(pos))
                {
                    level.moves[i] = pos;
                    isSet = true;
                }
            }
        }

        // Free-mode levels hide the move counter and use fixed reward thresholds instead of values
        // tuned per level.
        level.showMadeMoves = false;
        level.movesCountCoefficient = 2;
        level.movesCountPerfect = 1;
        level.movesCountGold = 3;
        level.movesCountSilver = 5;
        level.movesCountBronze = 7;
        level.movesCountAll = 9;

        return level;

    }

    public void Test()
    {
        for (int i = 2; i < 10; i++)
            GenerateLevel(i);
    }
}
