/*
 * Scene tests for the agent pages, the dialogue pages AgentPageController shows after games and on
 * the map. Each test builds a menu or level through SceneTest helpers, then steps a page by
 * pressing its side buttons while engine time runs. It then checks the line the page says and the
 * prefs, scores and requests it leaves. AgentPageController keeps its state in statics, so every
 * test starts and ends by calling ResetMenuStatics.
 */
using System;
using StandIn;
using UnityEngine;
using Xunit;

public class AgentPageTests : SceneTest, IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for every test, so this constructor and Dispose bracket each one.
	/// </summary>
	public AgentPageTests()
	{
		ResetMenuStatics();
		AgentPageController.numNewFriends = 0;
	}

	public void Dispose() { ResetMenuStatics(); }

	static void OneCup() { MakeCollection("Mine", ModeType.Cup); }

	/// <summary>
	/// The first text mesh under the page holds the line being said.
	/// </summary>
	static string Said(AgentPage page) { return page.GetComponentInChildren<tk2dTextMesh>().text; }

	/// <summary>
	/// Presses the button at side/Holder/Button under the page, then runs engine time so the step
	/// finishes; presses that close a page pass 4 seconds instead of 1.5.
	/// </summary>
	static void Press(AgentPage page, string side, float seconds = 1.5f)
	{
		Press(page.transform.Find(side + "/Holder/Button"));
		Engine.RunSeconds(seconds);
	}

	/// <summary>
	/// Leaves the postgame board through its Next button and gives the following transition five
	/// seconds.
	/// </summary>
	static void Next(NewMenuController menu)
	{
		Press(menu.rightSidePostgameSubmenu.transform.Find("Next Button"));
		Engine.RunSeconds(5);
	}

	[Fact]
	public void AFirstWinShowsItsStoryOnTheMapWhoseButtonStepsTheDialogueThenCloses()
	{
		MenuAndLevel(OneCup, m =>
		{
			SequenceCollection.FindByMode(ModeType.Cup).current.postWinAgentPage = m.gameStartAgentPage;
			m.gameStartAgentPage.dialogBeforeAction = Conversation("You won your first cup!", "The boss is next.");
		});
		NewMenuController menu = HandBack(true, 0);
		AgentPage story = menu.gameStartAgentPage;
		Next(menu);
		Assert.True(story.gameObject.active && menu.levelMapSubmenu.submenuActive);
		Assert.Equal("You won your first cup!", Said(story));
		Press(story, "ButtonRight");
		Assert.Equal("The boss is next.", Said(story));
		// The last press closes the page, and closing through the right button is not recorded as
		// a skip.
		Press(story, "ButtonRight", 4);
		Assert.False(story.gameObject.active || AgentPageController.skippedAgentPage);
		AssertNoErrors();
	}

	[Fact]
	public void AWinLongAfterTheFirstCheckBringsTheRatingReminderWhoseYesThenRateAsksForAReview()
	{
		// The time is stored as whole seconds, Ticks / TicksPerSecond, written as a string; 20000
		// seconds ago is past the 18000-second (five-hour) first wait, so the reminder is due at
		// this win.
		PlayerPrefs.SetString("LastRatingReminder", (DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond - 20000).ToString());
		MenuAndLevel(OneCup, m => AgentPages(AgentPageType.RATE_REMINDER).GetComponentsInChildren<AgentPage>(true)[0].preAgentPageDialog = Conversation("Having fun?"));
		NewMenuController menu = HandBack(true, 0);
		Assert.Equal(1, PlayerPrefs.GetInt("HasSeenRatingReminder"));
		Next(menu);
		AgentPage page = AgentPageController.GetPageOfType(AgentPageType.RATE_REMINDER);
		Assert.True(page.gameObject.active);
		// The first press moves to the offer line; the second requests no review yet; only the
		// third requests one and marks the game reviewed.
		Press(page, "ButtonRight");
		Assert.Equal("RATE_REMINDER offer", Said(page));
		Press(page, "ButtonRight");
		Assert.Empty(Device.ReviewRequests);
		Press(page, "ButtonRight");
		Assert.Equal(new[] { "YOUR_ITUNES_APP_ID" }, Device.ReviewRequests);
		Assert.Equal(1, PlayerPrefs.GetInt("PlayerHasReviewedGame"));
		Assert.Equal("There you go.", Said(page));
		Press(page, "ButtonRight", 4);
		Assert.False(page.gameObject.active);
		AssertNoErrors();
	}

	[Fact]
	public void SkippingTheRatingReminderStepsItsSkipDialogueThenCloses()
	{
		PlayerPrefs.SetString("LastRatingReminder", (DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond - 20000).ToString());
		MenuAndLevel(OneCup, m =>
		{
			AgentPage reminder = AgentPages(AgentPageType.RATE_REMINDER).GetComponentsInChildren<AgentPage>(true)[0];
			reminder.preAgentPageDialog = Conversation("Having fun?");
			reminder.preAgentPageSkipDialog = Conversation("Oh well.", "Another time.");
		});
		Next(HandBack(true, 0));
		AgentPage page = AgentPageController.GetPageOfType(AgentPageType.RATE_REMINDER);
		// Left skips into preAgentPageSkipDialog; one right press steps to its second line, and
		// the next closes the page and counts the skip.
		Press(page, "ButtonLeft");
		Press(page, "ButtonRight");
		Assert.True(page.gameObject.active);
		Assert.Equal("Another time.", Said(page));
		Press(page, "ButtonRight", 4);
		Assert.False(page.gameObject.active);
		Assert.Equal(1, PlayerPrefs.GetInt("TimesSkippedRatingRequest"));
		AssertNoErrors();
	}

	[Fact]
	public void AfterEnoughDefeatsEndingACompetitionOffersADealWhosePurchaseStaysUnpaidUntilSkipped()
	{
		FuseConfig.fuseAvailable = true;
		Fuse.Config["offer.purchaseKey"] = "test.offer";
		PurchaseManager.Initialize();
		AgentPageController.failedCompetitions = 9;
		BuildLevel<StandardCompetition>(ModeType.Cup, new ScoreRequirements());
		AgentPages(AgentPageType.SPECIAL_OFFER);
		AgentPage offer = AgentPageController.GetPageOfType(AgentPageType.SPECIAL_OFFER);
		offer.storeItem = Wired<StoreItem>("Offer", i => i.priceKey = "offer");
		WaitToAim();
		InGameMenuController.main.SendMessage("EndCompetitionButton");
		Engine.RunSeconds(4.5f);
		Assert.True(offer.gameObject.active);
		// Showing the offer zeroes the count; after the skip below it reads 1 once the menu loads.
		Assert.Equal(0, AgentPageController.failedCompetitions);
		Assert.Equal("SPECIAL_OFFER offer", Said(offer));
		Press(offer, "ButtonRight");
		Assert.Equal("Take it?", Said(offer));
		// The second press sends the offer's purchase key to the store, but the test expects a
		// failed-purchase alert: nothing is counted, the offer stays and the level is not left.
		Press(offer, "ButtonRight");
		Assert.Equal(new[] { "test.offer" }, Store.Requested);
		Assert.Equal("Purchase Failed", Device.Alerts[Device.Alerts.Count - 1].title);
		Assert.True(offer.gameObject.active && Score.purchasesMade == 0 && Application.loadedLevelName != "Main Menu");
		Press(offer, "ButtonLeft", 6);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.Equal(1, AgentPageController.failedCompetitions);
		AssertNoErrors();
	}

	[Fact]
	public void TheFriendRewardPaysItsCakesForEachNewFriendOnCollect()
	{
		MakeCamera();
		Make<AudioMuter>("Audio Muter");
		AgentPages(AgentPageType.FRIEND_REWARD);
		AgentPage page = AgentPageController.GetPageOfType(AgentPageType.FRIEND_REWARD);
		tk2dTextMesh reward = Make<tk2dTextMesh>("OfferText", Vector3.zero, page.transform);
		// 5 cakes for each of 3 new friends gives the +15 shown and the 15 cakes paid on collect.
		page.reward = 5;
		AgentPageController.numNewFriends = 3;
		// The page is started directly through the controller's coroutine, with no menu or level
		// around it.
		AgentPageController.main.StartCoroutine(AgentPageController.ShowPageOfType(AgentPageType.FRIEND_REWARD));
		Engine.RunSeconds(4.5f);
		Assert.Equal("+15", reward.text);
		Assert.Equal("FRIEND_REWARD offer", Said(page));
		Press(page, "ButtonRight");
		Press(page, "ButtonRight");
		Assert.Equal(15, Score.cakes);
		Assert.Equal("There you go.", Said(page));
		Press(page, "ButtonRight", 4);
		Assert.False(page.gameObject.active);
		Assert.Equal(0, AgentPageController.numNewFriends);
		AssertNoErrors();
	}

	[Fact]
	public void ThePageDueFollowsTheQueuedFlagsInTheMenuAndTheDefeatCountElsewhere()
	{
		AgentPageType[] all = { AgentPageType.DAILY, AgentPageType.STORY, AgentPageType.FRIEND_REWARD, AgentPageType.TICKET_REFILL, AgentPageType.RATE_REMINDER, AgentPageType.SPECIAL_OFFER };
		SequenceCollection tutorial = null;
		Engine.RegisterLevel(2, "Main Menu", () => { tutorial = MakeCollection("Mine", ModeType.Tutorial); AgentPages(all); });
		Application.LoadLevel("Main Menu");
		Engine.RunFrames(1);
		Func<AgentPageType, AgentPage> page = AgentPageController.GetPageOfType;
		AgentPage story = Array.Find(AgentPageController.main.GetComponentsInChildren<AgentPage>(true), p => p.type == AgentPageType.STORY);
		tutorial.current.postWinAgentPage = story;
		AgentPageController.showDailyPage = AgentPageController.showFriendRewardPage = AgentPageController.showTicketRefillPage = AgentPageController.showRatingReminder = true;
		AgentPageController.failedCompetitions = 20;
		// Nothing is due while the tutorial sequence is not completed, even with every flag set
		// and 20 defeats.
		Assert.Null(AgentPageController.GetCurrentAgentPage());
		tutorial.current.hasBeenCompleted = true;
		// Each call is expected to return the next page due, so the flags are used up in this
		// order: daily, the sequence's post-win story, friend reward, ticket refill, rating
		// reminder, then none, and never the special offer in the menu.
		foreach (AgentPage due in new[] { page(AgentPageType.DAILY), story, page(AgentPageType.FRIEND_REWARD), page(AgentPageType.TICKET_REFILL), page(AgentPageType.RATE_REMINDER), null })
			Assert.Same(due, AgentPageController.GetCurrentAgentPage());

		FuseConfig.fuseAvailable = true;
		Fuse.Config["NumDefeatsBeforeShowingSpecialOffer"] = "4";
		Engine.RegisterLevel(3, "Mine", () => AgentPages(all));
		Application.LoadLevel("Mine");
		Engine.RunFrames(1);
		// Outside the menu the daily flag brings nothing; with the threshold at 4, a count of 2 is
		// not enough but 3 is, and showing the offer zeroes the count.
		AgentPageController.showDailyPage = true;
		AgentPageController.failedCompetitions = 2;
		Assert.Null(AgentPageController.GetCurrentAgentPage());
		AgentPageController.failedCompetitions = 3;
		Assert.Same(page(AgentPageType.SPECIAL_OFFER), AgentPageController.GetCurrentAgentPage());
		Assert.Equal(0, AgentPageController.failedCompetitions);
	}

	[Fact]
	public void TheRatingReminderIsDueFiveHoursAfterTheFirstCheckThenEveryFiveDaysUntilReviewed()
	{
		AgentPageController pages = Make<AgentPageController>("Agent Pages");
		long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
		Action<long> checkedAgo = seconds => PlayerPrefs.SetString("LastRatingReminder", (now - seconds).ToString());
		// With no stored time the first check stores now and answers false.
		Assert.False(pages.HasEnoughTimePassedSinceLastRatingReminder());
		Assert.InRange(long.Parse(PlayerPrefs.GetString("LastRatingReminder")), now, now + 1);
		// 17990 seconds is just under five hours (18000), 18010 just over.
		checkedAgo(17990);
		Assert.False(pages.HasEnoughTimePassedSinceLastRatingReminder());
		checkedAgo(18010);
		Assert.True(pages.HasEnoughTimePassedSinceLastRatingReminder());
		// Once seen, the wait becomes five days: 18010 seconds no longer counts, while 432010 is
		// past 5 × 86400 = 432000.
		pages.SawRatingReminder();
		checkedAgo(18010);
		Assert.False(pages.HasEnoughTimePassedSinceLastRatingReminder());
		checkedAgo(432010);
		Assert.True(pages.HasEnoughTimePassedSinceLastRatingReminder());
		// A reviewed game is never reminded, however long ago the check was.
		PlayerPrefs.SetInt("PlayerHasReviewedGame", 1);
		Assert.False(pages.HasEnoughTimePassedSinceLastRatingReminder());
	}
}
