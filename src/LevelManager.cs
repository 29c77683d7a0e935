/*
 * Tracks the current level as a (category, index) pair into levelCategories, where (-1,-1) means
 * free mode, and derives from it the current Level, the color hue and the set of unlocked level
 * names. The navigation methods step to the next index within a category, then to the first level
 * of the next category, and report running past the last level as (-1,-1) or null.
 * GetAllowedLevels combines this stepping with the played-level names saved by GameStateController
 * to decide what the levels menu unlocks. Start checks the authored levels and applies the current
 * category's hue to ColorGenerator.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Класс для управления номерами уровней
/// Помогает находить необходимый по двум параметрам: категории и номеру
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
    [HideInInspector]
    public bool darkModeReached = false;
    /// <summary>
    /// This is compared by reference in AlreadyHintedLevel. In free mode CurrentLevel is null, so
    /// the check can also match null against null.
    /// </summary>
    Level lastHintedLevel;

    public LevelCategory[] levelCategories;
    [HideInInspector]
    public Vector2Int currentLevelNum;

    public Level CurrentLevel
    {
        get
        {
            if (!FreeMode)
            {
                // There is no bounds check here; the indices are trusted to be valid whenever the
                // pair is not (-1,-1).
                return levelCategories[currentLevelNum.x].levels[currentLevelNum.y];
            }
            else
            {
                return null;
            }
        }
    }

    public bool NoobLevel
    {
        get
        {
            // This is true only for the first category.
            return currentLevelNum.x == 0 ? true : false;
        }
    }

    public bool FreeMode
    {
        get
        {
            // NextLevel also sets (-1,-1) after the last level, so finishing the final level reads
            // as free mode too.
            return currentLevelNum == new Vector2Int(-1, -1) ? true : false;
        }
    }

    void Start()
    {
        // Проверка
        foreach (var category in levelCategories)
        {
            foreach (var level in category.levels)
            {
                // The nested loops log one error for each matching pair of move and disabled cell,
                // so one level can be reported several times.
                foreach (var move in level.moves)
                {
                    foreach (var disab in level.disabled)
                    {
                        if (move == disab)
                        {
                            Debug.LogError($"Level {level.name} have errors!");
                        }
                    }
                }
            }
        }

        // Applies the hue for whatever currentLevelNum holds at Start, which is (0,0) unless it
        // was set earlier.
        SetHue();
    }

    public void SetLevelByName(string levelName)
    {
        // "FREE" is the same key used by the free-mode button and by GetAllowedLevels.
        if (levelName == "FREE")
        {
            currentLevelNum = new Vector2Int(-1, -1);
            return;
        }
        else if (levelName != string.Empty)
        {
            for (int category = 0; category < levelCategories.Length; category++)
            {
                for (int level = 0; level < levelCategories[category].levels.Length; level++)
                {
                    if (levelCategories[category].levels[level].name == levelName)
                    {
                        currentLevelNum = new Vector2Int(category, level);
                        return;
                    }
                }
            }
            // An unknown name falls back to the first level of the first category, the same result
            // as an empty name.
            currentLevelNum = new Vector2Int(0, 0);
        }
        else
        {
            currentLevelNum = new Vector2Int(0, 0);
        }
    }

    public Level GetLevelByName(string levelName)
    {
        if (levelName != string.Empty)
        {
            for (int category = 0; category < levelCategories.Length; category++)
            {
                for (int level = 0; level < levelCategories[category].levels.Length; level++)
                {
                    if (levelCategories[category].levels[level].name == levelName)
                    {
                        return levelCategories[category].levels[level];
                    }
                }
            }
            // Returns null for an empty or unknown name. "FREE" also gives null unless a level
            // asset has that name.
            return null;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Возвращает ссылку на следующий уровень
    /// </summary>
    public Level GetNextLevel()
    {
        Vector2Int newLevelNum = currentLevelNum;

        bool isNext = true;

        // For example, with 3 categories of 10 levels each, (0,4) becomes (0,5), (0,9) becomes
        // (1,0), and (2,9) gives null.
        if (newLevelNum.y + 1 < levelCategories[newLevelNum.x].levels.Length)
        {
            newLevelNum.y++;
        }
        else if (newLevelNum.x + 1 < levelCategories.Length)
        {
            newLevelNum.x++;
            newLevelNum.y = 0;
        }
        else
        {
            isNext = false;
        }

        if (isNext)
        {
        }
        else
        {
            // The reset of this local value is discarded; only the null return tells the caller
            // that the end was reached.
            newLevelNum = new Vector2Int(-1, -1);
            return null;
        }

        return levelCategories[newLevelNum.x].levels[newLevelNum.y];
    }

    /// <summary>
    /// Возвращает номер уровня, следующего за указанным
    /// </summary>
    public Vector2Int GetNextLevelNumber(Vector2Int levelNumber)
    {
        // Uses the same stepping as GetNextLevel on a given number, but signals the end by
        // returning (-1,-1) instead of null. It leaves currentLevelNum untouched.
        Vector2Int result = levelNumber;

        bool isNext = true;

        if (result.y + 1 < levelCategories[result.x].levels.Length)
        {
            result.y++;
        }
        else if (result.x + 1 < levelCategories.Length)
        {
            result.x++;
            result.y = 0;
        }
        else
        {
            isNext = false;
        }

        if (isNext)
        {
            
        }
        else
        {
            result = new Vector2Int(-1, -1);
        }

        return result;
    }

    public void NextLevel()
    {
        bool isNext = true;

        bool changedCategory = false;

        if (currentLevelNum.y + 1 < levelCategories[currentLevelNum.x].levels.Length)
        {
            currentLevelNum.y++;
        }
        else if (currentLevelNum.x + 1 < levelCategories.Length)
        {
            // Records whether the step crossed into a new category; the hue handling below depends
            // on it.
            changedCategory = true;
            currentLevelNum.x++;
            currentLevelNum.y = 0;
        }
        else
        {
            isNext = false;
        }

        if (isNext)
        {
        }
        else
        {
            // Stepping past the last level switches into the free-mode state, so SetHue below
            // picks a random hue.
            currentLevelNum = new Vector2Int(-1, -1);
        }

        // SetHue runs first, so a new category's hue is already applied before the darkModeReached
        // branch runs.
        SetHue();
        if (darkModeReached)
        {
            darkModeReached = false;
            // ResetHue(true) is called only when the step stayed inside the same category. After a
            // category change, the hue set by SetHue stands. darkModeReached is cleared either
            // way.
            if (!changedCategory)
            {
                ColorGenerator.Instance.ResetHue(true);
            }
        } 
    }

    /// <summary>
    /// Устанавливает генератор цвета по настройкам категории
    /// </summary>
    public void CorrectHue()
    {
        SetHue();
    }

    public void SetHue()
    {
        if (currentLevelNum != new Vector2Int(-1, -1))
        {
            ColorGenerator.Instance.hue = levelCategories[currentLevelNum.x].hue;
        }
        else
        {
            // In free mode, a new random hue in [0,1] is picked on every call.
            ColorGenerator.Instance.hue = Random.Range(0f, 1f);
        }
    }

    public float GetHue()
    {
        // Unlike SetHue, this has no free-mode branch, so it needs a valid category index.
        return levelCategories[currentLevelNum.x].hue;
    }

    public void SetLastHintedLevel()
    {
        lastHintedLevel = CurrentLevel;
    }

    public bool AlreadyHintedLevel()
    {
        return CurrentLevel == lastHintedLevel;
    }

    public List<string> GetAllowedLevels()
    {
        List<string> playedLevels = GameStateController.Instance.GetPlayedLevels();
        List<string> result = new List<string>();

        if (playedLevels.Count != 0)
        {
            int lastCategory = 0;
            int lastLevel = 0;

            // Выясняем ссылку на последний сыгранный уровень
            // Категория
            for (int category = 0; category < levelCategories.Length; category++)
            {
                for (int level = 0; level < levelCategories[category].levels.Length; level++)
                {
                    // The first pass finds the highest category index that contains any played
                    // level name.
                    if (playedLevels.Contains(levelCategories[category].levels[level].name) && category > lastCategory)
                    {
                        lastCategory = category;
                    }
                }
            }

            // Номер в пределах категории
            for (int i = 0; i < levelCategories[lastCategory].levels.Length; i++)
            {
                // The second pass finds the highest played index within that category. For
                // example, if "A1", "A2" and "B1" were played and B is category 1, the result is
                // lastCategory 1 and lastLevel 0.
                if (playedLevels.Contains(levelCategories[lastCategory].levels[i].name) && i > lastLevel)
                {
                    lastLevel = i;
                }
            }

            // Выясняем ссылку на следующий уровень для последнего
            Vector2Int current = new Vector2Int(lastCategory, lastLevel);
            // next is the level after the furthest one played, which is the newest level the
            // player may open.
            Vector2Int next = GetNextLevelNumber(current);

            // Мы закончили игру!
            if (next == new Vector2Int(-1, -1))
            {
                // Once the furthest played level is the last one, every level plus "FREE" is
                // unlocked.
                for (int category = 0; category < levelCategories.Length; category++)
                {
                    for (int level = 0; level < levelCategories[category].levels.Length; level++)
                    {
                        result.Add(levelCategories[category].levels[level].name);
                    }
                }
                result.Add("FREE");
            }
            else
            {
                // Выясняем, какие уровни сделать доступными
                for (int category = 0; category < levelCategories.Length; category++)
                {
                    for (int level = 0; level < levelCategories[category].levels.Length; level++)
                    {
                        // Every level in a category before next.x is allowed. In next's own
                        // category, levels up to and including next.y are allowed. For example,
                        // next (1,3) unlocks all of category 0 plus levels 0 to 3 of category 1.
                        if (next.x > category)
                        {
                            result.Add(levelCategories[category].levels[level].name);
                        }
                        if (next.x == category && next.y >= level)
                        {
                            result.Add(levelCategories[category].levels[level].name);
                        }
                    }
                }
            }

        }
        else
        {
            // With nothing played yet, only the very first level is unlocked and free mode stays
            // locked.
            result.Add(levelCategories[0].levels[0].name);
        }

        return result;
    }
}
