/// <summary>
/// The kind of competition a sequence collection runs. The names are saved in PlayerPrefs keys
/// ("PlayerHasPlayed_" + mode), so they must not change. Friend is the in-game name of FriendMode.
/// </summary>
public enum ModeType
{
	Tutorial,
	Daily,
	Cup,
	Boss,
	Ladder,
	FriendMode,
	Platform,
	Friend = FriendMode
}

/// <summary>
/// Older names for competition modes, compared against ModeType values.
/// </summary>
public static class CompetitionMode
{
	public const ModeType Friend = ModeType.Friend;
	public const ModeType Practice = ModeType.Tutorial;
}
