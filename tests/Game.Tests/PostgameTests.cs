/*
 * Drives the loop between the "Mine" level and the "Main Menu" scene. A run's win or loss is
 * handed back, and the tests read the score statics, board texts and buttons that result. The menu
 * statics and the defeat quote outlive a scene, so they are cleared before and after each test.
 * The last two tests call the score and daily-dive arithmetic directly.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class PostgameTests : SceneTest, System.IDisposable
{
	public PostgameTests()
	{
		ResetMenuStatics();
		CompetitionSequenceBase.quoteAfterDefeatAtThisLevel = string.Empty;
	}

	/// <summary>The results handed back stay in the menu's statics for the next menu; clear them for other tests.</summary>
	public void Dispose() { ResetMenuStatics(); }

	/// <summary>The cup: two competitions, the next opening once one is complete, each paying 3 cakes, with the opponent's lines.</summary>
	static void Cup()
	{
		// ProgressIfComplete lets the collection move on to the second competition once the first
		// is completed, which the Next button relies on.
		SequenceCollection cup = MakeCollection("Mine", ModeType.Cup, 2);
		cup.chooserMethod = SequenceCollectionChooserMethod.ProgressIfComplete;
		foreach (CompetitionSequenceBase c in cup.sequences)
		{
			c.unlockMineCup = true;
			c.braincakesRewardAfterPassing = 3;
			// Yields "Zomboss 1" and "Zomboss 2", the names the pregame board is checked against.
			c.opponentName = "Zomboss " + (c.mySequenceIndex + 1);
			c.dialogAfterVictory = Conversation("You got lucky.");
			c.dialogAfterDefeat = Conversation("Back to the shallow end!");
		}
	}

	static string Said(NewMenuController menu) { return menu.speachBubble.GetComponentInChildren<tk2dTextMesh>().text; }

	static GameObject Child(SubmenuController board, string name) { return board.transform.Find(name).gameObject; }

	static bool Shows(SubmenuController board, string icon, string sprite)
	{
		// Includes inactive children, because the pass/fail icon can sit on a board that is
		// hidden. The sprite is compared by id, looked up through its name.
		tk2dSprite s = System.Array.Find(board.GetComponentsInChildren<tk2dSprite>(true), c => c.name == icon);
		return s.spriteId == s.GetSpriteIdByName(sprite);
	}

	[Fact]
	public void AWinComesBackWithItsXpBiscuitsAndCakesOnTheVictoryBoardAndNextGoesOnToTheNextCompetition()
	{
		MenuAndLevel(Cup);
		NewMenuController menu = HandBack(true, 50);
		SubmenuController board = menu.rightSidePostgameSubmenu;
		// Biscuits are still 0 here because they are counted in over the next second. The 5 xp
		// come from 50 biscuits and the 3 cakes from the win.
		Assert.Equal((5, 3, 0), (Score.xp, Score.cakes, Score.biscuits));
		Assert.True(SequenceCollection.HasPlayedMode(ModeType.Cup));
		Assert.True(board.submenuActive && menu.levelPregameSubmenu.submenuActive);
		Assert.Equal("+50", Text(board, "Field Competition Reward"));
		Assert.Equal("+3", Text(board, "Field Competition Cake Reward"));
		Assert.True(Shows(board, "Icon Pass/Fail", "Button_success"));
		Engine.RunSeconds(1);
		Assert.Equal(50, Score.biscuits);
		Assert.Equal("You got lucky.", Said(menu));
		Assert.Equal("+5", menu.xpAdded.text);
		// Level 0 needs 7 xp, so 5 xp fill 5/7 of the bar.
		Assert.Equal(5f / 7, menu.xpBar.progress, 3);
		Press(Child(board, "Rate Button").transform);
		Assert.Single(Device.ReviewRequests);
		Press(Child(board, "Next Button").transform);
		Engine.RunSeconds(1.5f);
		Assert.True(menu.rightSidePregameSubmenu.submenuActive);
		Assert.Equal("Zomboss 2", Text(menu.levelPregameSubmenu, "Field Opponent Name"));

		Press(menu.playButton);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Mine", 120));
		menu = HandBack(true, 10);
		board = menu.rightSidePostgameSubmenu;
		Engine.RunSeconds(1);
		// The second win adds 10 biscuits (60 in all), 1 xp (6 in all) and another 3 cakes (6 in
		// all).
		Assert.Equal((60, 6, 6), (Score.biscuits, Score.xp, Score.cakes));
		// The rate button is hidden after the single review request made on the first board.
		Assert.False(Child(board, "Rate Button").active);
		Press(Child(board, "Next Button").transform);
		Engine.RunSeconds(1.5f);
		Assert.True(menu.levelMapSubmenu.submenuActive && !board.submenuActive);
		NewMenuController.DisplayMapNoPanel();
		Engine.RunSeconds(3);
		// Showing the map without a panel must not change the totals that were already counted.
		Assert.Equal((60, 6), (Score.biscuits, Score.xp));
		AssertNoErrors();
	}

	[Fact]
	public void ALossComesBackToTheDefeatBoardWhoseRestartOpensThePregameAgain()
	{
		MenuAndLevel(Cup);
		NewMenuController menu = HandBack(false, 12);
		SubmenuController board = menu.rightSidePostgameSubmenu;
		Engine.RunSeconds(1);
		// A loss pays no cakes. Its 12 biscuits still bring 1 xp.
		Assert.Equal((1, 0, 12), (Score.xp, Score.cakes, Score.biscuits));
		Assert.Equal(1, AgentPageController.failedCompetitions);
		Assert.True(board.submenuActive && Shows(board, "Icon Pass/Fail", "Button_fail"));
		Assert.Equal("+0", Text(board, "Field Competition Cake Reward"));
		Assert.Equal("Back to the shallow end!", Said(menu));
		Assert.False(Child(board, "Next Button").active || Child(board, "Rate Button").active);
		Press(Child(board, "Restart Button").transform);
		Engine.RunSeconds(1.5f);
		Assert.True(menu.rightSidePregameSubmenu.submenuActive && !board.submenuActive);
		Assert.Equal("Zomboss 1", Text(menu.levelPregameSubmenu, "Field Opponent Name"));
		AssertNoErrors();
	}

	[Fact]
	public void EnoughXpRaisesTheLevelOnTheLevelUpPageWhoseNextPaysItsCakeAndShowsThePostgame()
	{
		// Starting at 5 xp, the 5 xp from 50 biscuits reach level 0's requirement of 7. Per the
		// last xp test, reaching it raises the level and leaves xp at 0.
		Score.xp = 5;
		UIButton next = null;
		MenuAndLevel(Cup, m =>
		{
			SubmenuController levelUp = SwapBoard(m, "levelUpSubmenu", "Field Level", "Field Cakes Earned", "Text New Score Bonus Title", "Score bonus field");
			levelUp.gameObject.AddComponent<AudioSource>();
			LevelUpPage effect = levelUp.gameObject.AddComponent<LevelUpPage>();
			effect.levelStar = Make("Star", Vector3.zero, levelUp.transform).transform;
			effect.levelUpProgressBar = Make("Bar", Vector3.zero, levelUp.transform).transform;
			effect.particleEffect = Make<ParticleSystem>("Stars", Vector3.zero, levelUp.transform);
			m.levelStar = Make("Level Star", Vector3.zero, m.upperBoard.transform);
			next = MakeButton(m, "LevelupNextButton", new Vector3(0, -2, 0), levelUp.transform);
			levelUp.gameObject.SetActiveRecursively(false);
		});
		NewMenuController menu = HandBack(true, 50);
		SubmenuController page = menu.levelUpSubmenu;
		Assert.Equal((1, 0, 3), (Score.level, Score.xp, Score.cakes));
		Assert.True(page.submenuActive && !menu.rightSidePostgameSubmenu.submenuActive);
		Assert.Equal("1", Text(page, "Field Level"));
		Assert.Equal("+1", Text(page, "Field Cakes Earned"));
		Assert.Equal("Next 'Friend Dive' win streak bonus!", Text(page, "Text New Score Bonus Title"));
		Assert.Equal("5", Text(page, "Score bonus field"));
		// The upper board keeps showing level 0 until the level-up effect has run, and shows 1 two
		// seconds later.
		Assert.Equal("0", Text(menu.upperBoard, "Field Level"));
		Engine.RunSeconds(1);
		Assert.Equal(1f, menu.xpBar.progress, 2);
		Engine.RunSeconds(1);
		Assert.Equal("1", Text(menu.upperBoard, "Field Level"));
		Press(next);
		Engine.RunSeconds(1.5f);
		// Pressing Next on the level-up page pays its "+1" cake on top of the 3 won.
		Assert.Equal(4, Score.cakes);
		Assert.True(menu.rightSidePostgameSubmenu.submenuActive && !page.submenuActive);
		AssertNoErrors();
	}

	[Fact]
	public void TheDailyBoardShowsFiveDaysAndALossOffersARetryThenSubtractsTheLostDay()
	{
		// The saved state says yesterday's dive was index 1 and day 0 was passed, so index 1 is
		// today's open day.
		PlayerPrefs.SetInt("Mine.Daily.sequenceIndex", 1);
		PlayerPrefs.SetString("Mine.Daily.lastPlayed", System.DateTime.Now.AddDays(-1).Ticks.ToString());
		NewMenuController.SaveDailyDiveStatus(0, true);
		LevelSelector stage = null;
		MenuAndLevel(() =>
		{
			SequenceCollection tutorial = MakeCollection("Mine", ModeType.Tutorial), daily = MakeCollection("Mine", ModeType.Daily, 5);
			tutorial.current.unlockDailyDive = true;
			foreach (CompetitionSequenceBase c in daily.sequences) c.biscuitRewardAfterPassing = 40;
		}, m =>
		{
			stage = MakeStage("Daily", SequenceCollection.FindByMode(ModeType.Daily), m.levelMap, new Vector3(-4, 2, 0));
			stage.dailyDiveSticky = MakeBoard("Sticky", stage.transform);
			System.Func<SubmenuController, SubmenuController[]> days = b => System.Array.ConvertAll(new[] { 1, 2, 3, 4, 5 },
				i => MakeBoard("Day " + i, b.transform, false, "Text Below", "Lock", "Sprite Dimmer", "Field Biscuit Reward", "Field Braincake Reward"));
			m.dailyDivesWhenAvailable = days(m.dailyDiveBoardAvailable);
			m.dailyDivesWhenUnavailable = days(m.dailyDiveBoardUnavailable);
			MakeButton(m, "DailyDiveNextButton", new Vector3(2, -2, 0), m.dailyDiveBoardAvailable.transform);
			Tweens("Field Braincake Reward Subtract", m.levelMap, "Pop").AddComponent<tk2dTextMesh>();
			AgentPages(AgentPageType.DAILY);
		});
		// Completing the tutorial, whose competition unlocks the daily dive, makes the daily stage
		// available on the map.
		SequenceCollection.FindByMode(ModeType.Tutorial).current.hasBeenCompleted = true;
		Application.LoadLevel("Main Menu");
		Engine.RunFrames(2);
		NewMenuController menu = NewMenuController.main;
		menu.GoToBoardInstant();
		Press(stage);
		Engine.RunSeconds(1.5f);
		SubmenuController[] days = menu.dailyDivesWhenAvailable;
		Assert.True(menu.dailyDiveBoardAvailable.submenuActive);
		// The open day reads "Event\nAccessible"; the other days keep their numbered labels.
		Assert.Equal(new[] { "Day 1", "Event\nAccessible", "Day 3", "Day 4", "Day 5" }, System.Array.ConvertAll(days, d => Text(d, "Text Below")));
		// The passed first day is dimmed, later days are locked, and the open day is not locked.
		Assert.True(Child(days[0], "Sprite Dimmer").active && Child(days[3], "Lock").active && !Child(days[1], "Lock").active);
		Assert.Equal("40", Text(days[2], "Field Biscuit Reward"));
		Assert.Equal("10", Text(days[4], "Field Braincake Reward"));
		Press(menu.dailyDiveBoardAvailable.transform.Find("DailyDiveNextButton Button"));
		Engine.RunSeconds(1.5f);
		Press(menu.playButton);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Mine", 120));
		// Marking the dive as played now pushes the next day's opening into the future, which the
		// countdown on the third day checks.
		SequenceCollection.FindByMode(ModeType.Daily).SetLastPlayedToNow();

		// A loss with no biscuits. Restarting from it brings up the DAILY agent page, and its left
		// button returns to the unavailable board.
		menu = HandBack(false, 0);
		Press(Child(menu.rightSidePostgameSubmenu, "Restart Button").transform);
		Engine.RunSeconds(4.5f);
		AgentPage page = AgentPageController.GetPageOfType(AgentPageType.DAILY);
		Assert.True(page.gameObject.active);
		Assert.Equal("DAILY offer", page.GetComponentInChildren<tk2dTextMesh>().text);
		Press(page.transform.Find("ButtonLeft/Holder/Button"));
		Engine.RunSeconds(4);
		days = menu.dailyDivesWhenUnavailable;
		Assert.True(menu.dailyDiveBoardUnavailable.submenuActive && !page.gameObject.active);
		Assert.Matches(@"^Opens in:\n\d\d:\d\d:\d\d$", Text(days[2], "Text Below"));
		Assert.True(Child(days[1], "Sprite Dimmer").active && Child(days[2], "Lock").active);
		Assert.Equal("10", Text(days[4], "Field Braincake Reward"));
		Engine.RunSeconds(2);
		// The lost day costs 2 cakes, taking the fifth day's reward from 10 to 8 and showing "-2".
		Assert.Equal("8", Text(days[4], "Field Braincake Reward"));
		Assert.Equal("-2", GameObject.Find("Field Braincake Reward Subtract").GetComponent<tk2dTextMesh>().text);
		AssertNoErrors();
	}

	[Fact]
	public void EachLevelNeedsThreeXpMoreAndTenBiscuitsBringOneXp()
	{
		// Level 0 needs 7 xp and level 1 needs 10.
		Assert.Equal(7, Score.GetXPRequirementForNextLevel());
		Score.xp = 6;
		Assert.Equal((0, 6), (Score.level, Score.xp));
		Score.xp = 9;
		Assert.Equal((1, 0), (Score.level, Score.xp));
		Assert.Equal(10, Score.GetXPRequirementForNextLevel());
		// The returned xp are 1 for 14 biscuits, 2 for 15 and 25, and 3 for 26, so an exact half
		// goes to the even number.
		Assert.Equal(new[] { 1, 2, 2, 3 }, System.Array.ConvertAll(new[] { 14, 15, 25, 26 }, Score.CalculateXPAddedFromBiscuits));
	}

	[Fact]
	public void TheFifthDayOfAFloorPaysFiveDaysOfCakesLessEachLostDay()
	{
		SequenceCollection daily = MakeCollection("Mine", ModeType.Daily, 10);
		// Of the six indices checked, only 4 and 9 are the last day of their run of five.
		Assert.Equal(new[] { 4, 9 }, System.Array.FindAll(new[] { 0, 3, 4, 5, 8, 9 }, NewMenuController.IsDailyDiveSequenceEnd));
		Assert.Equal(0, NewMenuController.GetRewardForDailyDive(3, daily));
		// With no saved results, day 3 pays nothing and day 4 pays 2, one day's worth.
		Assert.Equal(2, NewMenuController.GetRewardForDailyDive(4, daily));
		foreach (int day in new[] { 6, 8 }) NewMenuController.SaveDailyDiveStatus(day, true);
		// With days 6 and 8 saved as passed, day 9 counts three days at 2 each, making 6. Raising
		// day 9's dailyDiveCakesPerDive to 3 gives 9. Marking day 6 lost leaves two days at 3,
		// making 6.
		Assert.Equal(6, NewMenuController.GetRewardForDailyDive(9, daily));
		daily.sequences[9].dailyDiveCakesPerDive = 3;
		Assert.Equal(9, NewMenuController.GetRewardForDailyDive(9, daily));
		NewMenuController.SaveDailyDiveStatus(6, false);
		Assert.Equal(6, NewMenuController.GetRewardForDailyDive(9, daily));
	}
}
