/// <summary>Class containing the IDs of the achievements, leaderboards, events and such.</summary>
public static class GPGSIds
{
	/// <summary>
	/// Apprentice
	/// </summary>
	public const string achievement_apprentice = "ACHIEVEMENT_APPRENTICE_ID_PLACEHOLDER";

	/// <summary>
	/// Returning Flagger
	/// </summary>
	public const string achievement_returning_flagger = "ACHIEVEMENT_RETURNING_FLAGGER_ID_PLACEHOLDER";

	/// <summary>
	/// Impressive
	/// </summary>
	public const string achievement_impressive = "ACHIEVEMENT_IMPRESSIVE_ID_PLACEHOLDER";

	/// <summary>
	/// Masterful
	/// </summary>
	public const string achievement_masterful = "ACHIEVEMENT_MASTERFUL_ID_PLACEHOLDER";

	/// <summary>
	/// Pentaflag
	/// </summary>
	public const string achievement_pentaflag = "ACHIEVEMENT_PENTAFLAG_ID_PLACEHOLDER";

	/// <summary>
	/// Flagpas
	/// </summary>
	public const string achievement_flagpas = "ACHIEVEMENT_FLAGPAS_ID_PLACEHOLDER";

	/// <summary>
	/// Flagoliscious
	/// </summary>
	public const string achievement_flagoliscious = "ACHIEVEMENT_FLAGOLISCIOUS_ID_PLACEHOLDER";

	/// <summary>
	/// Flagtastic
	/// </summary>
	public const string achievement_flagtastic = "ACHIEVEMENT_FLAGTASTIC_ID_PLACEHOLDER";

	/// <summary>
	/// Flagged
	/// </summary>
	public const string achievement_flagged = "ACHIEVEMENT_FLAGGED_ID_PLACEHOLDER";

	/// <summary>
	/// Expert
	/// </summary>
	public const string achievement_expert = "ACHIEVEMENT_EXPERT_ID_PLACEHOLDER";

	/// <summary>
	/// Grand Master
	/// </summary>
	public const string achievement_grandmaster = "ACHIEVEMENT_GRANDMASTER_ID_PLACEHOLDER";

	/// <summary>
	/// Skillful
	/// </summary>
	public const string achievement_skillful = "ACHIEVEMENT_SKILLFUL_ID_PLACEHOLDER";

	/// <summary>
	/// Journeyman
	/// </summary>
	public const string achievement_journeyman = "ACHIEVEMENT_JOURNEYMAN_ID_PLACEHOLDER";

	/// <summary>
	/// Flaggasmic
	/// </summary>
	public const string achievement_flaggasmic = "ACHIEVEMENT_FLAGGASMIC_ID_PLACEHOLDER";

	/// <summary>
	/// Novice
	/// </summary>
	public const string achievement_novice = "ACHIEVEMENT_NOVICE_ID_PLACEHOLDER";

	/// <summary>
	/// Master
	/// </summary>
	public const string achievement_master = "ACHIEVEMENT_MASTER_ID_PLACEHOLDER";

	/// <summary>
	/// Addicted
	/// </summary>
	public const string achievement_addicted = "ACHIEVEMENT_ADDICTED_ID_PLACEHOLDER";

	/// <summary>
	/// High Score
	/// </summary>
	public const string leaderboard_highscore = "LEADERBOARD_HIGHSCORE_ID_PLACEHOLDER";

	/// <summary>
	/// Time to Flag Goodbye
	/// </summary>
	public const string achievement_time_to_flag_goodbye = "ACHIEVEMENT_TIME_TO_FLAG_GOODBYE_ID_PLACEHOLDER";

	/// <summary>
	/// Noflagger
	/// </summary>
	public const string achievement_noflagger = "ACHIEVEMENT_NOFLAGGER_ID_PLACEHOLDER";

	/// <summary>
	/// Newflagger
	/// </summary>
	public const string achievement_newflagger = "ACHIEVEMENT_NEWFLAGGER_ID_PLACEHOLDER";
}
