/// <summary>One Facebook friend (or the player) on the leaderboard, as read from the friends and scores query.</summary>
public class FacebookFriend
{
	public string friendId;
	public string friendName;
	public string firstName;
	public string avatarUrl;
	public bool isAppUser;
	public bool isMe;
	public int score;
	public int level;
	public int displayedScore;
	public int rank;
}
