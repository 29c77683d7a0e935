/*
 * Sends each level outcome as a custom analytics event carrying the level name and the move count.
 * The three public methods differ only in the event name and share one private sender, so every
 * event has the same two fields.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    public void ReportLevelPassed(string levelName, int moves)
    {
        Report("level_passed", levelName, moves);
    }

    public void ReportLevelFailed(string levelName, int moves)
    {
        Report("level_failed", levelName, moves);
    }

    public void ReportLevelRestarted(string levelName, int moves)
    {
        Report("level_restarted", levelName, moves);
    }

    void Report(string eventName, string levelName, int moves)
    {
        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "level", levelName },
            { "moves", moves }
        });
    }
}
