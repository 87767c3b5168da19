/*
 * Drives the Facebook features through the scene harness and a scripted FacebookService that
 * records scores, dialogs and permissions. The tests cover login and its one-time reward, loading
 * friends and scores, the friends page and postgame board, the share boards and weekly best
 * keeping. Most tests call SignIn with the player's graph score and friend tuples. They then step
 * frames so queued requests finish before asserting. Dispose clears the static pending competition
 * key so it cannot leak into another test.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class FacebookTests : SceneTest, IDisposable
{
	/// <summary>Stands for the friend competition's map icon, which the login sends on to Play.</summary>
	class PlayIcon : MonoBehaviour
	{
		/// <summary>
		/// Counts how often the login button sent Trigger on to this icon; each successful login is
		/// expected to add one.
		/// </summary>
		public int triggers;
		void Trigger() { triggers++; }
	}

	/// <summary>
	/// Each test starts from reset menu statics, no counted new friends and an authenticated Game
	/// Center player, so achievements can be recorded; shareContinue is switched on for every test
	/// here.
	/// </summary>
	public FacebookTests()
	{
		ResetMenuStatics();
		NewMenuController.shareContinue = true;
		AgentPageController.numNewFriends = 0;
		GameCenterBinding.authenticateLocalPlayer();
	}

	/// <summary>
	/// Clears the static competition key so a value set during one test does not carry into the
	/// next level load.
	/// </summary>
	public void Dispose() { CompetitionSequenceBase.loadCompetitionUponLevelStarting = null; }

	/// <summary>
	/// Builds a friend whose id also fills every name field; plays and me map to isAppUser and
	/// isMe, so leaderboard tests can fill rows without signing in.
	/// </summary>
	static FacebookFriend Friend(string id, int score, bool plays = true, bool me = false)
	{
		return new FacebookFriend { friendId = id, friendName = id, firstName = id, score = score, isAppUser = plays, isMe = me };
	}

	[Fact]
	public void LoginOpensTheSessionPaysTheRewardOnceAndGoesOnToPlay()
	{
		NewMenuController menu = null;
		UIButton login = null;
		PlayIcon play = null;
		// The builder runs on every load of level 1, so after the second load menu, play and login
		// refer to the newest copies.
		Engine.RegisterLevel(1, "Main Menu", () =>
		{
			menu = MakeMenu();
			play = Make<PlayIcon>("FriendCompetition");
			login = MakeButton(Make<FacebookLoginButton>("Login"), "Trigger", new Vector3(0, -2, 0));
			login.messageListener.GetComponent<FacebookLoginButton>().playbutton = play.gameObject;
		});
		// The menu is built again each time a game ends; the login must still work on the new one.
		Application.LoadLevel(1);
		Engine.RunFrames(2);
		Application.LoadLevel(1);
		Engine.RunFrames(2);
		menu.OpenFacebookLogin();

		// The press shows the loading block at once. The login only completes after frames run,
		// and that is when the session, permission, reward and the switch from login board to
		// level map are checked.
		Press(login);
		Assert.True(LoadingBlock.main.gameObject.active);
		Engine.RunFrames(4);
		Assert.True(FacebookBinding.isSessionValid());
		Assert.Contains("publish_actions", FacebookService.Permissions);
		Assert.False(LoadingBlock.main.gameObject.active);
		Assert.Equal(FacebookConfig.loginReward, Score.biscuitsRaw);
		Assert.Contains(Analytics.Fuse, e => e.call == "FacebookLogin" && e.name == FacebookService.PlayerId);
		Assert.True(GameCenter.Achievements.ContainsKey(Achievement.SocialZombie));
		Assert.False(menu.facebookLoginSubmenu.submenuActive);
		Assert.True(menu.levelMapSubmenu.submenuActive);
		Assert.Equal(1, play.triggers);

		// After logging out, a second login still sends Trigger to Play but leaves biscuits at one
		// reward, so the reward is paid once per player, not once per login.
		FacebookBinding.logout();
		Press(login);
		Engine.RunFrames(4);
		Assert.Equal(FacebookConfig.loginReward, Score.biscuitsRaw);
		Assert.Equal(2, play.triggers);
		AssertNoErrors();
	}

	[Fact]
	public void ARefusedLoginHidesTheBlockAndSignsOut()
	{
		MakeCamera();
		Make<LoadingBlock>("Loading").Hide();
		UIButton login = MakeButton(Make<FacebookLoginButton>("Login"), "Trigger", Vector3.zero);
		Engine.RunFrames(1);
		// The scripted service turns down only the next login; the block must still be hidden, no
		// session left open and no biscuits paid.
		FacebookService.RefuseNextLogin();
		Press(login);
		Assert.True(LoadingBlock.main.gameObject.active);
		Engine.RunFrames(2);
		Assert.False(LoadingBlock.main.gameObject.active);
		Assert.False(FacebookBinding.isSessionValid());
		Assert.Equal(0, Score.biscuitsRaw);
		AssertNoErrors();
	}

	[Fact]
	public void LoadBringsFriendsAndWeeklyScoresAndRewardsNewFriendsWhoPlay()
	{
		// Loading before any sign-in does nothing: no request starts and no leaderboard instance
		// exists yet.
		FacebookLeaderboard.Load();
		Assert.False(FacebookLeaderboard.isLoading);
		Assert.Null(FacebookLeaderboard.main);

		var agents = Build<AgentPageController>("Agent Pages", a => Make<AgentPage>("Friend Reward", Vector3.zero, a.transform).type = AgentPageType.FRIEND_REWARD);
		AgentPage page = agents.GetComponentsInChildren<AgentPage>(true)[0];
		// Friends get ids in the order given, starting at "2", so Ann is "2"; the player's own
		// graph score is 2000.
		FacebookLeaderboard board = SignIn(2000, ("Ann Smith", 5000, true), ("Bob Jones", -1, true), ("Cy Young", -1, false), ("Di Long", -1, false));
		Assert.False(FacebookLeaderboard.isLoading);
		// The player is first in the loaded list, followed by every friend in the order returned,
		// whether or not they play.
		Assert.Equal(new[] { "Local Player", "Ann Smith", "Bob Jones", "Cy Young", "Di Long" }, board.facebookFriends.Select(f => f.friendName));
		Assert.Equal((5000, 3, true), (board.GetFriend("2").score, board.GetFriend("2").level, board.GetFriend("2").isAppUser));
		Assert.Equal(2000, board.GetMe().score);
		Assert.True(GameCenter.Achievements.ContainsKey(Achievement.SportsAgent));
		// The first load only notes the friends who already play.
		Assert.False(page.gameObject.active);

		// On a second load two friends are new, but only Eve counts because Fay does not play;
		// that single new friend is enough to show the friend reward page.
		FacebookService.AddFriend("9", "Eve Adams");
		FacebookService.AddFriend("10", "Fay Wray", false);
		FacebookLeaderboard.Load();
		Engine.RunFrames(3);
		Assert.Equal(7, board.facebookFriends.Count);
		Assert.Equal(1, AgentPageController.numNewFriends);
		Assert.True(page.gameObject.active);
		AssertNoErrors();
	}

	[Fact]
	public void TheFriendsPageRanksFriendsWhoPlayThenInvitesAndShowsThreeRowsInARun()
	{
		FacebookPage page = MakeFriendsPage();
		Transform rows = page.transform.Find("List");
		SignIn(3000, ("Ann Smith", 5000, true), ("Bob Jones", 1000, true), ("Cy Young", 9000, false), ("Di Long", 4000, true));

		// Outside a game only friends who play are ranked, by score: Ann 5000, Di 4000, player
		// 3000, Bob 1000. One invite row follows. Cy scored 9000 but does not play, so is left
		// out.
		page.UpdatePage();
		Assert.Equal(5, rows.childCount);
		Assert.Equal(new[] { "Ann Smith", "Di Long", "Local Player", "Bob Jones" }, Enumerable.Range(0, 4).Select(i => Text(rows.GetChild(i), "Name")));
		Assert.Equal(("3,000", "#3."), (Text(rows.GetChild(2), "Score"), Text(rows.GetChild(2), "Rank")));
		Assert.Equal("Invite Row(Clone)", rows.GetChild(4).name);

		// Third of five dives scoring 2,000 so far: friends' scores are scaled to 3/5 of their best.
		page.UpdatePageInGame(2000, 2, 5);
		Engine.RunFrames(1);
		Assert.Equal(new[] { "Di Long", "Local Player", "Previous Best" }, Enumerable.Range(0, 3).Select(i => Text(rows.GetChild(i), "Name")));
		Assert.Equal(new[] { "2,400", "2,000", "1,800" }, Enumerable.Range(0, 3).Select(i => Text(rows.GetChild(i), "Score")));
		AssertNoErrors();
	}

	[Fact]
	public void ANewFriendModeBestIsPostedKeptAndLeadsToItsShareBoards()
	{
		NewMenuController menu = MakeMenu(MakeCollection<FriendModeCompetition>("Mine", ModeType.FriendMode));
		UIButton skip = MakeButton(Make<FacebookSkipButton>("Skip"), "Trigger", new Vector3(0, -3, 0));
		FacebookLeaderboard board = SignIn(3000, ("Ann Smith", 4000, true), ("Bob Jones", 6000, true));
		// As the friend competition does when a run ends with a new best.
		board.oldHighScore = board.GetHighScore();
		board.SaveHighScore(5000);
		board.lastScore = 5000;
		// Once frames run, the save is posted to the service encoded as score × 1000 + level, and
		// is also reported to Game Center.
		Engine.RunFrames(2);
		Assert.Equal(5000 * 1000 + Score.level, FacebookService.Scores[FacebookService.PlayerId]);
		Assert.Equal(5000, board.GetMe().score);
		Assert.Contains(GameCenter.Scores, s => s.score == 5000);

		// At 5000 the player passed Ann (4000) but not Bob (6000), so sharing opens on the
		// beat-friend board. Each skip moves one board on. Since Bob is still higher, the
		// top-score board is passed over for the postgame board.
		menu.OpenFacebookShare();
		Assert.True(menu.facebookBeatFriendSubmenu.submenuActive);
		Assert.Equal("You passed Ann Smith's score!\nTell your friends now!", Text(menu.facebookBeatFriendSubmenu, "FB SubText"));
		Press(skip);
		Assert.False(menu.facebookBeatFriendSubmenu.submenuActive);
		Assert.True(menu.facebookHighScoreSubmenu.submenuActive);
		Assert.Equal("You achieved a new highscore: 5,000!\nBrag to friends now!", Text(menu.facebookHighScoreSubmenu, "FB SubText"));
		Press(skip);
		Assert.False(menu.facebookHighScoreSubmenu.submenuActive || menu.facebookTopScoreSubmenu.submenuActive);
		Assert.True(menu.facebookPostGameSubmenu.submenuActive);
		// Reaching the postgame board clears the new-best flag.
		Assert.False(board.isHighScore);
		AssertNoErrors();
	}

	[Fact]
	public void ShareOpensTheDialogAndTheMenuGoesOnAfterShareOrSkip()
	{
		NewMenuController menu = MakeMenu(MakeCollection<FriendModeCompetition>("Mine", ModeType.FriendMode));
		UIButton share = MakeButton(Make<FacebookShareButton>("Share"), "Trigger", new Vector3(0, -3, 0), parameter: "100");
		UIButton skip = MakeButton(Make<FacebookSkipButton>("Skip"), "Trigger", new Vector3(0, 3, 0));
		// Alone on the board, a first score is both a personal best and the top score.
		FacebookLeaderboard board = SignIn(-1);
		board.SaveHighScore(4200);
		board.lastScore = 4200;
		menu.OpenFacebookShare();
		Assert.True(menu.facebookHighScoreSubmenu.submenuActive);
		// Sharing opens exactly one feed dialog naming the player and score, then moves on to the
		// top-score board; skipping from there adds no second dialog.
		Press(share);
		var dialog = Assert.Single(FacebookService.ShareDialogs);
		Assert.Equal("Local set a new high score: 4,200 points!", dialog["name"]);
		Assert.Equal(FacebookConfig.shareLink, dialog["link"]);
		Assert.True(menu.facebookTopScoreSubmenu.submenuActive);
		Press(skip);
		Assert.True(menu.facebookPostGameSubmenu.submenuActive);
		Assert.Single(FacebookService.ShareDialogs);
		AssertNoErrors();
	}

	[Fact]
	public void ThePostgameBoardComparesWithTheFriendAboveAndInvitesFriendsWhoDontPlay()
	{
		MakeCamera();
		FacebookPostgameBoard board = MakePostgameBoard();
		FacebookLeaderboard lb = SignIn(3000, ("Ann Smith", 6000, true), ("Bob Jones", 4000, true),
			("Cy", -1, false), ("Di", -1, false), ("Eve", -1, false), ("Fay", -1, false), ("Gus", -1, false));
		lb.oldHighScore = lb.GetHighScore();
		lb.SaveHighScore(5000);
		lb.lastScore = 5000;
		// The player goes from 3000 (#3, under Ann 6000 and Bob 4000) to 5000 (#2). The pane
		// therefore compares with Ann one place up: 6000 − 5000 = 1,000 to pass her, and the rank
		// change reads +1.
		board.UpdateBoard();
		Engine.RunFrames(3);
		FacebookPostgameComparisonPane pane = board.pane1;
		Assert.True(pane.gameObject.active && !board.pane2.gameObject.active);
		Assert.Equal(("to pass Ann", "1,000"), (pane.paneTitle.text, pane.paneScore.text));
		Assert.Equal(("Local", "5,000", "#2."), (pane.leftName.text, pane.leftScore.text, pane.leftRank.text));
		Assert.Equal(("Ann", "6,000", "#1."), (pane.rightName.text, pane.rightScore.text, pane.rightRank.text));
		Assert.Equal("+1#", pane.rankChange.text);
		// No network: the avatars stay blank.
		Assert.Null(pane.leftAvatar.material.mainTexture);

		// The four invite slots must hold four different friends who do not play, picked from the
		// five such friends; which four is not fixed.
		string[] invitable = { board.invitableFriendId1, board.invitableFriendId2, board.invitableFriendId3, board.invitableFriendId4 };
		Assert.Equal(4, invitable.Distinct().Count(id => lb.GetFriend(id) != null && !lb.GetFriend(id).isAppUser));
		// Inviting through slot 2 sends one app request to that slot's friend and counts the
		// invite in PlayerPrefs.
		Press(MakeButton(board, "InviteFriend2", Vector3.zero));
		var invite = Assert.Single(FacebookService.Dialogs);
		Assert.Equal(("apprequests", board.invitableFriendId2), (invite.dialog, invite.options["to"]));
		Assert.Equal(1, PlayerPrefs.GetInt("NumTimesInvitedFriends"));
		AssertNoErrors();
	}

	[Fact]
	public void ThisWeeksBestIsKeptPerWeekAndANewWeekStartsFromNothing()
	{
		// Weekly bests are kept under a key ending in the current week identifier, so each new
		// week reads a key of its own.
		string thisWeek = "MyHighScore" + FacebookCountdown.main.GetWeekIdentifier();
		// Last week's best, never posted, does not count this week.
		PlayerPrefs.SetInt("MyHighScore" + FacebookCountdown.WeekIdentifierAt(DateTime.UtcNow.AddDays(-7)), 9000);
		FacebookLeaderboard board = SignIn(3000, ("Ann Smith", 4000, true));
		Assert.Equal(3000, board.GetMe().score);
		Assert.Equal(0, PlayerPrefs.GetInt(thisWeek));

		// A best made while the session had lapsed is kept for this week...
		FacebookService.SessionOpen = false;
		board.SaveHighScore(5000);
		Engine.RunFrames(2);
		Assert.Equal(5000, PlayerPrefs.GetInt(thisWeek));
		// The service still holds the older 3000, since the session was closed when 5000 was
		// saved.
		Assert.Equal(3000 * 1000 + Score.level, FacebookService.Scores[FacebookService.PlayerId]);
		// ...and wins over the graph's older value at the next load, which posts it again.
		FacebookService.SessionOpen = true;
		FacebookLeaderboard.Load();
		Engine.RunFrames(3);
		Assert.Equal(5000, board.GetMe().score);
		Assert.Equal(5000 * 1000 + Score.level, FacebookService.Scores[FacebookService.PlayerId]);
		// Once the best is posted, the local weekly key is cleared back to 0.
		Assert.Equal(0, PlayerPrefs.GetInt(thisWeek));
		AssertNoErrors();
	}

	[Fact]
	public void TheLeaderboardRanksFriendsWhoPlayByScore()
	{
		var board = new FacebookLeaderboard();
		board.facebookFriends.AddRange(new[] { Friend("me", 3000, me: true), Friend("ann", 5000), Friend("bob", 3000), Friend("cy", 9000, false), Friend("di", 1000) });
		// Only friends who play are ranked: cy scores 9000 but is left out.
		var sorted = board.GetSortedLeaderboard();
		// A tie keeps the loaded order; ranks count from 1, GetMyRank from 0.
		Assert.Equal(new[] { "ann", "me", "bob", "di" }, sorted.Select(f => f.friendId));
		Assert.Equal(new[] { 1, 2, 3, 4 }, sorted.Select(f => f.rank));
		Assert.Equal(1, board.GetMyRank());
		Assert.Equal("ann", board.GetNextFriendInList().friendId);
		// GetNumFriends counts friends who play, without the player: ann, bob and di.
		Assert.Equal(3, board.GetNumFriends());
		// The place a score would take: below everyone at or above it.
		Assert.Equal(new[] { 0, 1, 3, 4 }, new[] { 6000, 5000, 3000, 500 }.Select(board.GetRankOfScore));
		// At 6000 the player leads, so the rank is 0 and no friend is left above to chase.
		board.GetMe().score = 6000;
		Assert.Equal(0, board.GetMyRank());
		Assert.Null(board.GetNextFriendInList());
	}

	[Fact]
	public void ScoresAreStoredWithTheLevelInTheLastThreeDigits()
	{
		// Scores are stored as score × 1000 + level. 1234005 reads as score 1234 at level 5, and
		// 999 as score 0 at level 999. Saving 2500 at level 7 posts 2500007.
		Score.level = 7;
		FacebookService.Scores["2"] = 1234005;
		FacebookService.Scores["3"] = 999;
		FacebookLeaderboard board = SignIn(-1, ("Ann", -1, true), ("Bob", -1, true));
		Assert.Equal((1234, 5), (board.GetFriend("2").score, board.GetFriend("2").level));
		Assert.Equal((0, 999), (board.GetFriend("3").score, board.GetFriend("3").level));
		board.SaveHighScore(2500);
		Engine.RunFrames(2);
		Assert.Equal(2500007, FacebookService.Scores[FacebookService.PlayerId]);
	}

	[Fact]
	public void TheFriendDiveBiscuitMultiplierAddsOnePercentPerFriendWhoPlays()
	{
		var board = new FacebookLeaderboard();
		// With no friends, or only the player, the multiplier is 1. Each of the 12 playing friends
		// adds 0.01 and the 3 who do not play add nothing, giving 1.12.
		Assert.Equal(1f, board.GetFriendDiveBiscuitMultiplier());
		board.facebookFriends.Add(Friend("me", 0, me: true));
		Assert.Equal(1f, board.GetFriendDiveBiscuitMultiplier());
		for (int i = 0; i < 15; i++) board.facebookFriends.Add(Friend("f" + i, i, i < 12));
		Assert.Equal(1.12, board.GetFriendDiveBiscuitMultiplier(), 5);
	}
}
