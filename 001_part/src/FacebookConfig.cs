/// <summary>The Facebook layer's settings and texts; templates use the [friend], [score] and [me] placeholders.</summary>
public static class FacebookConfig
{
	/// <summary>
	/// These are static fields, so every script reads and changes one shared copy, and each starts
	/// from its initializer when the program runs; isLoggedIn starts false.
	/// </summary>
	public static bool isLoggedIn;
	public static int loginReward = 500;
	public static string appId = "YOUR_FACEBOOK_APP_ID";
	public static string inviteFriendsTitle = "Dive with me!";
	public static string inviteFriendsMessage = "Come and beat my high score in the weekly diving tournament!";
	public static string shareLink = "YOUR_SHARE_LINK";
	public static string shareImage = "YOUR_SHARE_IMAGE_URL";
	/// <summary>
	/// All three templates below carry [me] and [score]; only this one also names [friend].
	/// </summary>
	public static string beatFriendsScoreMessage = "[me] just beat [friend]'s score with [score] points!";
	public static string shareHighScoreMessage = "[me] set a new high score: [score] points!";
	public static string topScoreMessage = "[me] has the top score among friends this week: [score] points!";
}
