/*
 * Serializable save data for the player: lives and when they were spent, last played level,
 * highest free mode, per-level results and one-time flags. DebugDisplay prints lives and the spend
 * timestamps.
 */
using System;
using System.Text;
using System.Collections.Generic;

[Serializable]
public class GameState
{
    public int lives = 6;
    /// <summary>
    /// Times lives were spent; each gives its life back once the restoring time has passed.
    /// </summary>
    public List<DateTime> lifesWereTakenAt = new List<DateTime>();

    public string lastPlayedLevel = String.Empty;
    public int highestFreeMode = 2;

    public Dictionary<string, LevelState> playedLevels = new Dictionary<string, LevelState>();

    public bool tutorialShown_AllDisabled;
    public bool tutorialShown_FreeMode;
    public bool paid;

    public DateTime tellFriendsUsedAt = new DateTime(2001, 1, 1, 0, 0, 0);

    public bool alreadyRated;

    public string DebugDisplay()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("Lives: " + this.lives + "\n");
        sb.Append($"Lifes Were Taken At [Count: {this.lifesWereTakenAt.Count}]:\n");
        foreach (var lifesTime in this.lifesWereTakenAt)
        {
            sb.AppendLine(lifesTime.ToString());
        }

        return sb.ToString();
    }
}

/// <summary>
/// Result stored for a won level: moves left from the budget and moves the player actually made, as
/// passed by ProcessWin.
/// </summary>
[System.Serializable]
public struct LevelState
{
    public int remainingMoves;
    public int realMoves;

    public LevelState(int remainingMoves, int realMoves)
    {
        this.remainingMoves = remainingMoves;
        this.realMoves = realMoves;
    }
}
