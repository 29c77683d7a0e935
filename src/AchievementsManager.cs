/// <summary>
/// Names the game's achievements and leaderboard for GPGSManager, with the ids in GPGSIds.
/// </summary>
public class AchievementsManager : Singleton<AchievementsManager>
{
    public void UnlockLose()
    {
        Unlock(GPGSIds.achievement_try_again);
    }

    public void UnlockRageRestart()
    {
        Unlock(GPGSIds.achievement_rage_restart);
    }

    public void UnlockAllDisabled()
    {
        Unlock(GPGSIds.achievement_disable_all_cells);
    }

    /// <summary>
    /// Categories A to G have an achievement each for passing and for passing with three stars.
    /// </summary>
    public void UnlockPassed(string categoryName, bool threeStars)
    {
        // Matching is exact and case-sensitive. Any category name other than A to G unlocks
        // nothing.
        switch (categoryName)
        {
            case "A":
                // For "B" with threeStars true, both B achievements are unlocked through
                // UnlockCategory.
                UnlockCategory(GPGSIds.achievement_a_levels_passed, GPGSIds.achievement_a_levels_passed_3_stars, threeStars);
                break;
            case "B":
                UnlockCategory(GPGSIds.achievement_b_levels_passed, GPGSIds.achievement_b_levels_passed_3_stars, threeStars);
                break;
            case "C":
                UnlockCategory(GPGSIds.achievement_c_levels_passed, GPGSIds.achievement_c_levels_passed_3_stars, threeStars);
                break;
            case "D":
                UnlockCategory(GPGSIds.achievement_d_levels_passed, GPGSIds.achievement_d_levels_passed_3_stars, threeStars);
                break;
            case "E":
                UnlockCategory(GPGSIds.achievement_e_levels_passed, GPGSIds.achievement_e_levels_passed_3_stars, threeStars);
                break;
            case "F":
                UnlockCategory(GPGSIds.achievement_f_levels_passed, GPGSIds.achievement_f_levels_passed_3_stars, threeStars);
                break;
            case "G":
                UnlockCategory(GPGSIds.achievement_g_levels_passed, GPGSIds.achievement_g_levels_passed_3_stars, threeStars);
                break;
        }
    }

    public void UnlockPassedAll()
    {
        Unlock(GPGSIds.achievement_all_levels_passed);
    }

    public void UnlockPassedAll3Stars()
    {
        Unlock(GPGSIds.achievement_all_levels_passed_3_stars);
    }

    public void UnlockPassedFM5()
    {
        Unlock(GPGSIds.achievement_free_mode_5x5_passed);
    }

    public void UnlockPassedFM10()
    {
        Unlock(GPGSIds.achievement_free_mode_10x10_passed);
    }

    public void PostScore(int score)
    {
        // Every score goes to the same single leaderboard id.
        GPGSManager.Instance.AddScoreToLeaderboard(GPGSIds.leaderboard_invertibles, score);
    }

    void UnlockCategory(string passed, string passed3Stars, bool threeStars)
    {
        // The passed achievement is unlocked on every call. The three-star one is unlocked in
        // addition only when threeStars is true.
        Unlock(passed);
        if (threeStars)
        {
            Unlock(passed3Stars);
        }
    }

    void Unlock(string id)
    {
        // Every unlock in this class goes through this one call to GPGSManager.Instance.
        GPGSManager.Instance.UnlockAchievement(id);
    }
}
