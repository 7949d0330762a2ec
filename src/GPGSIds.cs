/// <summary>
/// Holds, in one static class, the string keys the game passes to the online game service when it
/// unlocks an achievement or posts a leaderboard score. Each member is a compile-time constant, so
/// code that uses one gets the text built into it and must be recompiled after a value here
/// changes. Entries follow no order, and only the name prefix tells achievements from leaderboards.
/// </summary>
public static class GPGSIds {
	/// <summary>
	/// The distance achievements form a ladder of thresholds from 5 km to 1000 km, scattered
	/// through the list rather than grouped.
	/// </summary>
	public const string achievement_400_km = "ACHIEVEMENT_400_KM_ID"; // <GPGSID>
	public const string achievement_10_km = "ACHIEVEMENT_10_KM_ID"; // <GPGSID>
	public const string achievement_800_km = "ACHIEVEMENT_800_KM_ID"; // <GPGSID>
	public const string achievement_league_i = "ACHIEVEMENT_LEAGUE_I_ID"; // <GPGSID>
	public const string achievement_1000_km = "ACHIEVEMENT_1000_KM_ID"; // <GPGSID>
	public const string achievement_league_v = "ACHIEVEMENT_LEAGUE_V_ID"; // <GPGSID>
	public const string achievement_mageward = "ACHIEVEMENT_MAGEWARD_ID"; // <GPGSID>
	public const string achievement_300_km = "ACHIEVEMENT_300_KM_ID"; // <GPGSID>
	/// <summary>
	/// Leaderboard keys are mixed in among the achievement keys. Largest distance and distance
	/// traveled are separate keys with different values.
	/// </summary>
	public const string leaderboard_largest_distance = "LEADERBOARD_LARGEST_DISTANCE_ID"; // <GPGSID>
	public const string achievement_100_km = "ACHIEVEMENT_100_KM_ID"; // <GPGSID>
	public const string achievement_5_km = "ACHIEVEMENT_5_KM_ID"; // <GPGSID>
	public const string achievement_league_vi = "ACHIEVEMENT_LEAGUE_VI_ID"; // <GPGSID>
	public const string achievement_league_iii = "ACHIEVEMENT_LEAGUE_III_ID"; // <GPGSID>
	public const string leaderboard_distance_traveled = "LEADERBOARD_DISTANCE_TRAVELED_ID"; // <GPGSID>
	public const string achievement_summerhand = "ACHIEVEMENT_SUMMERHAND_ID"; // <GPGSID>
	public const string leaderboard_monster_killer = "LEADERBOARD_MONSTER_KILLER_ID"; // <GPGSID>
	public const string achievement_league_ii = "ACHIEVEMENT_LEAGUE_II_ID"; // <GPGSID>
	public const string achievement_20_km = "ACHIEVEMENT_20_KM_ID"; // <GPGSID>
	public const string achievement_50_km = "ACHIEVEMENT_50_KM_ID"; // <GPGSID>
	public const string achievement_150_km = "ACHIEVEMENT_150_KM_ID"; // <GPGSID>
	public const string achievement_500_km = "ACHIEVEMENT_500_KM_ID"; // <GPGSID>
	public const string leaderboard_arena_wins = "LEADERBOARD_ARENA_WINS_ID"; // <GPGSID>
	public const string achievement_league_iv = "ACHIEVEMENT_LEAGUE_IV_ID"; // <GPGSID>
	public const string achievement_250_km = "ACHIEVEMENT_250_KM_ID"; // <GPGSID>
	public const string achievement_oxhorn = "ACHIEVEMENT_OXHORN_ID"; // <GPGSID>
	public const string achievement_sleetspire = "ACHIEVEMENT_SLEETSPIRE_ID"; // <GPGSID>
	public const string leaderboard_tower_height = "LEADERBOARD_TOWER_HEIGHT_ID"; // <GPGSID>
	public const string achievement_200_km = "ACHIEVEMENT_200_KM_ID"; // <GPGSID>
	/// <summary>
	/// A new entry needs only a new constant, because nothing in the class lists or counts the set.
	/// </summary>
	public const string achievement_league_vii = "ACHIEVEMENT_LEAGUE_VII_ID"; // <GPGSID>
}
