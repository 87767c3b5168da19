/*
 * Drives the game's service wrappers in a running scene and reads back the calls they record:
 * achievement and score reports to Game Center, earned achievements loaded on sign-in, local
 * notifications set on pause, analytics events, and remote-config lookups with their defaults.
 * Each test sets prefs or remote values first, then advances the engine clock or pauses it. The
 * asserts then check the recorded achievements, scores, notifications and events.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ServicesTests : SceneTest
{
	[Fact]
	public void LogAchievementReportsOnceWhileSignedInWithTheBanner()
	{
		// Reports made before sign-in are dropped, not queued. The Single() check below shows the
		// earlier score of 120 is not replayed after authentication.
		AchievementManager.LogAchievement(Achievement.WaytoGo);
		AchievementManager.ReportScore(120);
		Assert.Empty(GameCenter.Achievements);
		Assert.Empty(GameCenter.Scores);
		GameCenterBinding.authenticateLocalPlayer();
		// Logging the same achievement twice reports it at 100 and raises only one completion
		// banner.
		AchievementManager.LogAchievement(Achievement.WaytoGo);
		AchievementManager.LogAchievement(Achievement.WaytoGo);
		Assert.Equal(100, GameCenter.Achievements[Achievement.WaytoGo]);
		Assert.Equal(1, GameCenter.CompletionBanners);
		AchievementManager.ReportScore(120);
		Assert.Equal(120, GameCenter.Scores.Single().score);
	}

	[Fact]
	public void SigningInToGameCenterLoadsTheAchievementsBack()
	{
		ResetMenuStatics();
		Score.DescriptionsLoaded(null);
		EarnedOnAnEarlierRun(Achievement.WaytoGo);
		// With the underage flag at 0 the menu signs the player in. The test expects sign-in after
		// 2 s but by 3 s, so the earned achievement is loaded only between the two checks.
		PlayerPrefs.SetInt("IsPlayerUnderage", 0);
		MakeMenu();
		Engine.RunSeconds(2f);
		Assert.False(Score.IsAchievementDone(Achievement.WaytoGo));
		Engine.RunSeconds(1f);
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
		Assert.True(Score.IsAchievementDone(Achievement.WaytoGo));
		// TopGun was never earned, so only the loaded achievement counts as done.
		Assert.False(Score.IsAchievementDone(Achievement.TopGun));
		AssertNoErrors();
	}

	[Fact]
	public void PausingSchedulesTheAllowedNotificationsAndResumingCancelsThem()
	{
		// The three notification preferences. At 0 they block every notification, and at 1 each
		// adds its own.
		string[] settings = { "NotificationsTicketsFull", "NotificationsTournaments", "NotificationTimeRemaining" };
		FacebookLeaderboard.main = new FacebookLeaderboard(); // its load has not brought the player's row
		FuseConfig.fuseAvailable = true;
		Fuse.Config["Havent_Played_Notification_Text"] = "Dive soon!";
		// Two tickets, with the last one granted now, give the tickets-restored notice that the
		// test expects at 300 seconds.
		Tickets.ticketsRaw = 2;
		Tickets.lastTicketTime = DateTime.UtcNow.Ticks;
		var daily = Build<SequenceCollection>("Daily", c => { c.levelMode = ModeType.Daily; c.sequences = new CompetitionSequenceBase[0]; });
		daily.SetLastPlayedToNow();
		SequenceCollection.SetModePlayed(ModeType.Daily);
		foreach (string key in settings) PlayerPrefs.SetInt(key, 0);
		Make<NotificationManager>("Notifications");
		// With every setting off, pausing schedules nothing.
		Engine.PauseApplication(true);
		Assert.Empty(Device.Notifications);
		foreach (string key in settings) PlayerPrefs.SetInt(key, 1);
		Engine.PauseApplication(true);
		string[] bodies = Device.Notifications.Select(n => n.body).ToArray();
		Assert.Contains((300, "All of your tickets are now restored.", "Play"), Device.Notifications);
		Assert.Contains("New weekly competition has started!", bodies);
		Assert.Contains("The daily dive event is now open!", bodies);
		// The last five notifications are the not-played reminders at 3, 5, 7, 14 and 30 days. For
		// example, 259200 s is 3 × 86400.
		Assert.Contains((259200, "Dive soon!", "Play"), Device.Notifications);
		Assert.Equal(new[] { 259200, 432000, 604800, 1209600, 2592000 }, Device.Notifications.Skip(bodies.Length - 5).Select(n => n.secondsFromNow));
		// Resuming cancels every scheduled notification.
		Engine.PauseApplication(false);
		Assert.Empty(Device.Notifications);
	}

	[Fact]
	public void StatisticsManagerForwardsEachEventWithItsParameters()
	{
		// Each overload sends one event. A bare name carries null values, a Hashtable passes
		// straight through, and name/value pairs are merged with any trailing table.
		StatisticsManager.RegisterEvent("Opened");
		StatisticsManager.RegisterEvent("StorePageOpened", new Hashtable { { "CakeBalance", 3 } });
		StatisticsManager.RegisterEvent("PurchasedItem", "ItemID", "test.b", new Hashtable { { "PurchasesMade", 1 } });
		StatisticsManager.RegisterEvent("Dive", "Mode", "Daily", "Score", 12.5);
		Assert.Equal(new[] { "Opened", "StorePageOpened", "PurchasedItem", "Dive" }, Analytics.Fuse.Select(e => e.name));
		Assert.Null(Analytics.Fuse[0].values);
		Assert.Equal(3, Analytics.Fuse[1].values["CakeBalance"]);
		Assert.Equal(new object[] { "test.b", 1 }, new[] { Analytics.Fuse[2].values["ItemID"], Analytics.Fuse[2].values["PurchasesMade"] });
		Assert.Equal(new object[] { "Daily", 12.5 }, new[] { Analytics.Fuse[3].values["Mode"], Analytics.Fuse[3].values["Score"] });
	}

	[Fact]
	public void RemoteConfigAnswersTheValueOrTheDefaultAndGameConfigKeepsWhatIsSet()
	{
		// Remote values are stored as strings, and GetInt and GetFloat parse them.
		Fuse.Config["TicketInterval"] = "90";
		Fuse.Config["Rate"] = "0.5";
		Fuse.Config["Empty"] = "";
		Engine.RegisterLevel(1, "Main Menu", () => { });
		// The first splash load runs a failed session, so GetInt falls back to its default of 150.
		// The second load succeeds and returns 90.
		Fuse.FailNextSession();
		Wired<LoadLevelAtSetTime>("Splash", s => { s.zalrizoDelay = 0; s.delay = 0.1f; });
		Engine.RunSeconds(0.5f);
		Assert.Equal(150, FuseConfig.GetInt("TicketInterval", 150));
		Wired<LoadLevelAtSetTime>("Splash", s => { s.zalrizoDelay = 0; s.delay = 0.1f; });
		Engine.RunSeconds(0.5f);
		Assert.Equal(90, FuseConfig.GetInt("TicketInterval", 150));
		Assert.Equal(0.5f, FuseConfig.GetFloat("Rate", 1f));
		// Under de-DE the decimal separator is a comma, yet "0.5" must still read as 0.5, so the
		// parse does not follow the current culture.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { Assert.Equal(0.5f, FuseConfig.GetFloat("Rate", 1f)); }
		finally { CultureInfo.CurrentCulture = culture; }
		// An empty string counts as unset and returns the default, the same as a missing key.
		Assert.Equal("none", FuseConfig.GetString("Empty", "none"));
		Assert.Equal("none", FuseConfig.GetString("Unset", "none"));
		Assert.False(GameConfig.GetConfig("SupersonicAdsEnabled", true)); // no campaigns, so no credits
		// A value set through SetConfig wins over the default passed to GetConfig.
		GameConfig.SetConfig("Kept", 4);
		Assert.Equal(4, GameConfig.GetConfig("Kept", 0));
		AssertNoErrors();
	}
}
