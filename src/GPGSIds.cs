/// <summary>
/// Holds string identifiers for achievements and one leaderboard as named constants, so callers
/// refer to them by name and not by literal.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Being const, each value is copied into calling code at compile time, so changing one
	/// requires recompiling the code that uses it.
	/// </summary>
	public const string achievement_enthusiast = "ACHIEVEMENT_ENTHUSIAST_ID";
	public const string achievement_let_there_be_light_or_not = "ACHIEVEMENT_LET_THERE_BE_LIGHT_OR_NOT_ID";
	public const string achievement_disable_all_cells = "ACHIEVEMENT_DISABLE_ALL_CELLS_ID";
	public const string achievement_try_again = "ACHIEVEMENT_TRY_AGAIN_ID";
	public const string achievement_rage_restart = "ACHIEVEMENT_RAGE_RESTART_ID";
	/// <summary>
	/// Seven per-group entries, letters a through g, for levels passed, then one for all levels.
	/// </summary>
	public const string achievement_a_levels_passed = "ACHIEVEMENT_A_LEVELS_PASSED_ID";
	public const string achievement_b_levels_passed = "ACHIEVEMENT_B_LEVELS_PASSED_ID";
	public const string achievement_c_levels_passed = "ACHIEVEMENT_C_LEVELS_PASSED_ID";
	public const string achievement_d_levels_passed = "ACHIEVEMENT_D_LEVELS_PASSED_ID";
	public const string achievement_e_levels_passed = "ACHIEVEMENT_E_LEVELS_PASSED_ID";
	public const string achievement_f_levels_passed = "ACHIEVEMENT_F_LEVELS_PASSED_ID";
	public const string achievement_g_levels_passed = "ACHIEVEMENT_G_LEVELS_PASSED_ID";
	public const string achievement_all_levels_passed = "ACHIEVEMENT_ALL_LEVELS_PASSED_ID";
	/// <summary>
	/// The same a-through-g sequence plus an all-levels entry, for passing with three stars.
	/// </summary>
	public const string achievement_a_levels_passed_3_stars = "ACHIEVEMENT_A_LEVELS_PASSED_3_STARS_ID";
	public const string achievement_b_levels_passed_3_stars = "ACHIEVEMENT_B_LEVELS_PASSED_3_STARS_ID";
	public const string achievement_c_levels_passed_3_stars = "ACHIEVEMENT_C_LEVELS_PASSED_3_STARS_ID";
	public const string achievement_d_levels_passed_3_stars = "ACHIEVEMENT_D_LEVELS_PASSED_3_STARS_ID";
	public const string achievement_e_levels_passed_3_stars = "ACHIEVEMENT_E_LEVELS_PASSED_3_STARS_ID";
	public const string achievement_f_levels_passed_3_stars = "ACHIEVEMENT_F_LEVELS_PASSED_3_STARS_ID";
	public const string achievement_g_levels_passed_3_stars = "ACHIEVEMENT_G_LEVELS_PASSED_3_STARS_ID";
	public const string achievement_all_levels_passed_3_stars = "ACHIEVEMENT_ALL_LEVELS_PASSED_3_STARS_ID";
	/// <summary>
	/// Two free-mode entries, for the 5x5 and 10x10 sizes.
	/// </summary>
	public const string achievement_free_mode_5x5_passed = "ACHIEVEMENT_FREE_MODE_5X5_PASSED_ID";
	public const string achievement_free_mode_10x10_passed = "ACHIEVEMENT_FREE_MODE_10X10_PASSED_ID";
	/// <summary>
	/// The only leaderboard identifier here.
	/// </summary>
	public const string leaderboard_invertibles = "LEADERBOARD_INVERTIBLES_ID";
}
