/*
 * Runs the menu flow through the scene harness. It covers the loader and splash, the age gate,
 * moving between front menu, map, store and settings, sliding panels, map unlocks and their
 * animations, pregame boards, ticket spending and refills, and starting a competition in its
 * level. Tests advance time with RunFrames and RunSeconds, then read results from PlayerPrefs,
 * statics and recorded analytics calls. BuildMap and MakeCupStage build shared map scenes.
 * BuildMap keeps what it creates in fields so a level builder can hand the objects to the test.
 */
using System.Collections;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
	/// <summary>
	/// Menu statics are reset before each test so state left by one test does not affect the next.
	/// </summary>
	public MenuTests()
	{
		ResetMenuStatics();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LoaderDropsTheLogoFillsTheBarAndLoadsTheMenuWhenFuseAnswers(bool sessionFails)
	{
		// Both cases must reach the main menu; a failed Fuse session only leaves fuseAvailable
		// false.
		if (sessionFails) Fuse.FailNextSession();
		Engine.RegisterLevel(2, "Main Menu", null);
		GameObject logo = Make("Logo");
		var bar = Make<tk2dProgressBar>("Bar");
		var back = Make<tk2dSprite>("Bar Background");
		Build<LoadLevelAtSetTime>("Loader", l => { l.zalrizoSplashScreen = logo; l.progressBar = bar; l.progressBarBackground = back; });
		// At 2.9 s the logo is still up and the age gate is set up. By 3.1 s the logo object is
		// destroyed. 1.5 s later the bar stands between 0.2 and 0.3 while the menu is still not
		// loaded.
		Engine.RunSeconds(2.9f);
		Assert.True(logo && AgeGate.Initialised);
		Engine.RunSeconds(0.2f);
		Assert.False(logo);
		Engine.RunSeconds(1.5f);
		Assert.InRange(bar.progress, 0.2f, 0.3f);
		Assert.NotEqual("Main Menu", Application.loadedLevelName);
		// The menu loads only after Fuse answers, within the limit given to RunUntil.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 120));
		Assert.Equal(!sessionFails, FuseConfig.fuseAvailable);
		AssertNoErrors();
	}

	[Fact]
	public void SplashFadesTheCoverAndVolumeAndOnlyOneSurvivesLevelLoads()
	{
		Make<AudioMuter>("Muter");
		SplashScreen splash = MakeSplash();
		Engine.RegisterLevel(2, "Next", () => { Make<AudioMuter>("Muter"); MakeSplash(); });
		Engine.RunFrames(1);
		// The cover fades in over about a second. Halfway, its alpha and the listener volume are
		// both near 0.5, and the muter stays off until the fade ends.
		SplashScreen.Show();
		Engine.RunSeconds(0.5f);
		Assert.InRange(splash.background.material.color.a, 0.4f, 0.6f);
		Assert.InRange(AudioListener.volume, 0.4f, 0.6f);
		Assert.False(AudioMuter.main.enabled);
		Engine.RunSeconds(0.6f);
		Assert.Equal(1f, splash.background.material.color.a);
		Assert.True(splash.loadingText.submenuActive && AudioMuter.main.enabled);
		// Loading a level whose scene builds another splash must leave the first splash as the
		// only one and as main.
		Application.LoadLevel(2);
		Engine.RunFrames(2);
		Assert.Single(Object.FindObjectsOfType(typeof(SplashScreen)));
		Assert.Same(splash, SplashScreen.main);
		// Hiding fades the cover out on the same timing, then switches off the background and the
		// loading text.
		SplashScreen.Hide();
		Engine.RunSeconds(0.5f);
		Assert.InRange(splash.background.material.color.a, 0.4f, 0.6f);
		Engine.RunSeconds(0.6f);
		Assert.False(splash.background.gameObject.active || splash.loadingText.submenuActive);
		AssertNoErrors();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MenuShowsTheAgeGateUntilAnsweredThenFinishesStartingUp(bool underage)
	{
		// The gate shows after about a second and holds back the device login until answered. Only
		// an adult answer registers for push and shows the friend mode icon. The -1 default proves
		// the underage flag was written either way.
		NewMenuController menu = MakeMenu();
		Engine.RunSeconds(1.1f);
		Assert.True(AgeGate.Shown);
		Assert.DoesNotContain(Analytics.Fuse, e => e.call == "DeviceLogin");
		AgeGate.Answer(!underage);
		Engine.RunSeconds(2f);
		Assert.Equal(underage ? 1 : 0, PlayerPrefs.GetInt("IsPlayerUnderage", -1));
		Assert.Contains(Analytics.Fuse, e => e.call == "DeviceLogin");
		Assert.Equal(!underage, Analytics.Fuse.Exists(e => e.call == "RegisterForPushNotifications"));
		Assert.Equal(!underage, menu.friendModeIcon.active);
		Assert.Contains("Offers.activateOffersUI BottomRight", Ads.Requests);
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
		AssertNoErrors();
	}

	[Fact]
	public void FrontMenuToMapFirstThroughTheStoryThenBackSettingsStoreAndAchievements()
	{
		NewMenuController menu = MakeMenu();
		UIButton play = MakeButton(menu, "GoToBoard", new Vector3(0, -2, 0), menu.frontMenu);
		UIButton settings = MakeButton(menu, "ActivateSettingsMenu", new Vector3(-4, 3, 0), menu.frontMenu);
		UIButton achievements = MakeButton(menu, "ActivateAchievementsMenu", new Vector3(-2, 3, 0), menu.frontMenu);
		UIButton store = MakeButton(menu, "GoToStore", new Vector3(4, 3, 0), menu.levelMap);
		UIButton back = MakeButton(menu, "BackButton", new Vector3(-5, 4, 0), menu.backButton.transform);
		Engine.RunFrames(2);
		// Pressing Play marks the start page as seen only on release, and the story page then
		// shows. Its button slides the menu to the map at x −20, each screen deeper moves another
		// 20 left, and Back reverses each step.
		Vector3 over = Camera.main.WorldToScreenPoint(play.transform.position);
		Controls.PressMouse(new Vector2(over.x, over.y));
		Engine.RunFrames(2);
		Assert.Equal(0, PlayerPrefs.GetInt("SeenGameStartPage"));
		Controls.ReleaseMouse();
		Engine.RunFrames(1);
		Assert.Equal(1, PlayerPrefs.GetInt("SeenGameStartPage"));
		Engine.RunSeconds(6f);
		Assert.True(menu.gameStartAgentPage.gameObject.active);
		Assert.Equal(Vector3.zero, menu.transform.position);
		Press(menu.gameStartAgentPage.transform.Find("ButtonRight/Holder/Button"));
		Engine.RunSeconds(1.5f);
		Assert.Equal(new Vector3(-20, 0, 0), menu.transform.position);
		Assert.True(menu.levelMapSubmenu.submenuActive && menu.backButton.submenuActive && menu.isShowingBoard);
		Assert.False(menu.settingsButton.submenuActive || menu.backGround.submenuActive);
		Press(store);
		Engine.RunSeconds(1.5f);
		Assert.Equal(new Vector3(-40, 0, 0), menu.transform.position);
		Assert.True(menu.storeItemsMenu.submenuActive);
		Assert.Contains(Analytics.Fuse, e => e.name == "StorePageOpened");
		Press(back);
		Engine.RunSeconds(1.5f);
		Assert.Equal(new Vector3(-20, 0, 0), menu.transform.position);
		Press(back);
		Engine.RunSeconds(1.5f);
		Assert.Equal(Vector3.zero, menu.transform.position);
		Assert.True(menu.settingsButton.submenuActive && menu.backGround.submenuActive);
		Assert.False(menu.backButton.submenuActive || menu.backButton.gameObject.active);
		// Settings fade in: after 2.5 s the contents are active, the collider is on and the
		// background is fully opaque.
		Press(settings);
		Engine.RunSeconds(2.5f);
		Assert.True(menu.settingsMenu.menuContents.submenuActive && menu.settingsMenu.collider.enabled);
		Assert.Equal(1f, menu.settingsMenu.background.material.color.a);
		// Achievements open the Game Center board straight away.
		Press(achievements);
		Assert.Equal(1, GameCenter.AchievementBoardShows);
		AssertNoErrors();
	}

	[Fact]
	public void PanelsSlideOutThenSwitchOffAndSlideBackIn()
	{
		SubmenuController board = MakeBoard("Board", Make("Menu").transform, "Field");
		GameObject field = board.transform.Find("Field").gameObject;
		// Deactivating slides the board from x 0 to x −1 over about a second, with its children
		// still active until it arrives; then it switches everything off. Reactivating switches
		// all of it on at once and slides back to 0.
		board.submenuActive = false;
		Engine.RunSeconds(0.5f);
		Assert.InRange(board.transform.localPosition.x, -0.9f, -0.5f);
		Assert.True(field.active);
		Engine.RunSeconds(0.6f);
		Assert.Equal(-1f, board.transform.localPosition.x);
		Assert.False(board.gameObject.active || field.active);
		board.submenuActive = true;
		Assert.True(board.gameObject.active && field.active);
		Engine.RunSeconds(0.5f);
		Assert.InRange(board.transform.localPosition.x, -0.5f, -0.1f);
		Engine.RunSeconds(0.6f);
		Assert.Equal(0f, board.transform.localPosition.x);
	}

	[Fact]
	public void SetMenuActiveShowsAHiddenPanelAtOnceAndHidesItAgain()
	{
		SubmenuController board = MakeBoard("Board", Make("Menu").transform, false);
		Engine.RunFrames(1);
		Assert.Equal(-1f, board.transform.localPosition.x);
		// As the bribes bring back the play button: switched on, then shown.
		board.gameObject.SetActiveRecursively(true);
		board.SetMenuActive(true);
		Assert.True(board.submenuActive);
		Assert.Equal(0f, board.transform.localPosition.x);
		board.SetMenuActive(false);
		Assert.False(board.submenuActive);
		Assert.Equal(-1f, board.transform.localPosition.x);
	}

	[Fact]
	public void ASpriteChangeOnABoardLogsAFieldErrorOnlyForAFieldWithNoSprite()
	{
		// fieldErrors is a private static list on InGameMenuController, reset here by name and
		// read back by reflection after the calls.
		SetStatic(typeof(InGameMenuController), "fieldErrors", null);
		SubmenuController board = MakeBoard("Board", Make("Menu").transform, "Icon", "Field");
		tk2dSprite icon = board.transform.Find("Icon").GetComponent<tk2dSprite>();
		// Setting a sprite by index or by name on a sprite child logs nothing; only the call on
		// Field, which has no sprite, logs one error.
		board.SetBoardSpriteIndex("Icon", 3);
		board.SetBoardSpriteIndex("Icon", "star");
		Assert.Equal(icon.GetSpriteIdByName("star"), icon.spriteId);
		board.SetBoardSpriteIndex("Field", 3);
		var errors = (System.Collections.Generic.List<string>)typeof(InGameMenuController).GetField("fieldErrors",
			System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.Equal(new[] { "UI Element Field is not the right kind!" }, errors);
	}

	/// <summary>
	/// Set by BuildMap each time the level is built, so after a reload they refer to the new
	/// scene's objects.
	/// </summary>
	NewMenuController menu;
	LevelSelector stage;
	MapPathTracer path;
	UIButton play, back;

	void BuildMap()
	{
		menu = MakeMenu();
		// Finishing the tutorial unlocks the cup. The cup's map button shows cup_locked or
		// cup_open by lock state, and the path from tutorial to cup has two dots.
		SequenceCollection tutorial = MakeCollection("Mine", ModeType.Tutorial), cup = MakeCollection("Mine", ModeType.Cup);
		tutorial.current.unlockMineCup = true;
		tutorial.current.nextMode = ModeType.Cup;
		cup.current.mapButtonSpriteLocked = "cup_locked";
		cup.current.mapButtonSpriteUnlocked = "cup_open";
		MakeStage("Tutorial", tutorial, menu.levelMap, new Vector3(-3, 0, 0));
		stage = MakeStage("Cup", cup, menu.levelMap, new Vector3(3, 0, 0));
		stage.mapPaths = Make("Paths", Vector3.zero, menu.levelMap);
		path = Make<MapPathTracer>("TutorialToMine", Vector3.zero, stage.mapPaths.transform);
		path.pathPoints = new[] { Make<tk2dSprite>("Dot 1", new Vector3(-1, 0, 0), path.transform), Make<tk2dSprite>("Dot 2", new Vector3(1, 0, 0), path.transform) };
		play = MakeButton(menu, "GoToBoard", new Vector3(0, -2, 0), menu.frontMenu);
		back = MakeButton(menu, "BackButton", new Vector3(-5, 4, 0), menu.backButton.transform);
	}

	[Fact]
	public void MapUnlocksAStageByProgressAndPlaysItsUnlockAndPathOnce()
	{
		// Marking the start page as seen sends Play straight to the map instead of the story page.
		PlayerPrefs.SetInt("SeenGameStartPage", 1);
		Engine.RegisterLevel(2, "Main Menu", BuildMap);
		Application.LoadLevel("Main Menu");
		Engine.RunFrames(2);
		Press(play);
		Engine.RunSeconds(1.5f);
		tk2dSprite sprite = stage.GetComponent<tk2dSprite>();
		Assert.False(stage.myButton.enabled);
		Assert.Equal(sprite.GetSpriteIdByName("cup_locked"), sprite.spriteId);
		// A locked stage's button is disabled, so pressing it does not open the pregame board.
		Press(stage);
		Assert.False(menu.levelPregameSubmenu.submenuActive);

		SequenceCollection.FindByMode(ModeType.Tutorial).current.hasBeenCompleted = true;
		Application.LoadLevel("Main Menu");
		Engine.RunFrames(2);
		Press(play);
		// On the first map visit after unlocking, the unlock icon shows and the path draws dot by
		// dot. A second later the sprite switches to cup_open and the button is enabled.
		Engine.RunSeconds(1.6f);
		sprite = stage.GetComponent<tk2dSprite>();
		Assert.True(stage.unlockIcon.gameObject.active);
		Assert.Equal(sprite.GetSpriteIdByName("cup_locked"), sprite.spriteId);
		Assert.Equal(1, path.pathPoints.Count(p => p.gameObject.active));
		Engine.RunSeconds(1f);
		Assert.Equal(sprite.GetSpriteIdByName("cup_open"), sprite.spriteId);
		Assert.True(stage.myButton.enabled && path.pathPoints.All(p => p.gameObject.active));
		Assert.Contains(Analytics.Fuse, e => e.name == "NewModeUnlocked");
		// Calling Play again while the path is still playing must still end with every dot shown
		// and the tracer stopped.
		path.Play();
		Engine.RunSeconds(0.6f);
		path.Play();
		Engine.RunSeconds(1.1f);
		Assert.True(path.pathPoints.All(p => p.gameObject.active) && !path.isPlaying);

		Press(stage);
		Engine.RunSeconds(1.5f);
		Assert.True(menu.levelPregameSubmenu.submenuActive);
		// Returning to the map does not replay the unlock: the icon stays off, the path stays
		// drawn and the unlock event is logged only once.
		Press(back);
		Engine.RunFrames(2);
		Assert.False(stage.unlockIcon.gameObject.active);
		Assert.True(path.pathPoints.All(p => p.gameObject.active));
		Assert.Single(Analytics.Fuse, e => e.name == "NewModeUnlocked");
		AssertNoErrors();
	}

	[Fact]
	public void MapShowsTheDailyWindowAndSendsTheFriendStageToLoginFirst()
	{
		PlayerPrefs.SetInt("SeenGameStartPage", 1);
		PlayerPrefs.SetInt("PlayerHasPlayed_Daily", 1);
		NewMenuController menu = MakeMenu();
		SequenceCollection tutorial = MakeCollection("Mine", ModeType.Tutorial), daily = MakeCollection("Mine", ModeType.Daily);
		SequenceCollection friends = MakeCollection("Mine", ModeType.FriendMode);
		tutorial.current.unlockDailyDive = tutorial.current.unlockFriendDive = true;
		tutorial.current.hasBeenCompleted = true;
		// The daily was played just now, so its label counts down as hh:mm:ss and the stage is
		// closed. Moving lastPlayed back a day opens it, with its name and an Open for: countdown.
		daily.SetLastPlayedToNow();
		LevelSelector dailyStage = MakeStage("Daily", daily, menu.levelMap, new Vector3(-3, 0, 0));
		dailyStage.dailyDiveSticky = MakeBoard("Sticky", dailyStage.transform);
		LevelSelector friendStage = MakeStage("FriendCompetition", friends, menu.levelMap, new Vector3(3, 0, 0));
		UIButton play = MakeButton(menu, "GoToBoard", new Vector3(0, -2, 0), menu.frontMenu);
		Engine.RunFrames(2);
		Press(play);
		Engine.RunSeconds(1.5f);
		Assert.Matches(@"^\d\d:\d\d:\d\d$", dailyStage.labelText.text);
		Assert.False(dailyStage.myButton.enabled || daily.IsAvailable());
		PlayerPrefs.SetString("Mine.Daily.lastPlayed", System.DateTime.Now.AddDays(-1).Ticks.ToString());
		Engine.RunFrames(1);
		Assert.Equal("Daily", dailyStage.labelText.text);
		Assert.StartsWith("Open for:", dailyStage.mapInfoBox.GetComponentInChildren<tk2dTextMesh>().text);
		Assert.True(dailyStage.myButton.enabled);
		Assert.Equal("1 ticket\nFree event !!!", friendStage.mapInfoBox.GetComponentInChildren<tk2dTextMesh>().text);
		// Without a Facebook session the friend stage leads to the login board, not to either
		// pregame board.
		Press(friendStage);
		Engine.RunSeconds(1.5f);
		Assert.True(menu.facebookLoginSubmenu.submenuActive);
		Assert.False(menu.levelPregameSubmenu.submenuActive || menu.facebookPregameSubmenu.submenuActive);
		AssertNoErrors();
	}

	[Fact]
	public void PregameBoardShowsTheStageAndStepsTheOpponentsConversation()
	{
		NewMenuController menu = MakeMenu();
		SequenceCollection tutorial = MakeCollection("Mine", ModeType.Tutorial), cup = MakeCollection("Mine", ModeType.Cup), boss = MakeCollection("Mine", ModeType.Boss);
		tutorial.current.unlockMineCup = tutorial.current.unlockBossDive = true;
		tutorial.current.hasBeenCompleted = true;
		var dive = (StandardCompetition)cup.current;
		dive.myTitle = "Mine Cup";
		dive.myDescriptions = new[] { "Land two flips" };
		dive.biscuitRewardAfterPassing = 150;
		dive.opponentName = "Zomboss";
		// The cup's opponent speaks in two lines: the next button advances to the second and then
		// has its collider disabled.
		dive.dialogBeforeGame = Conversation("Ready to sink?", "Then dive!");
		// The boss needs player level 3 and can be bribed early for 40 cakes. The level-too-low
		// board shows both values while the usual right-side board stays closed.
		boss.current.unlocksAtPlayerLevel = 3;
		boss.current.unlockEarlyBribeCost = 40;
		boss.current.dialogBeforeGame = Conversation("Grow up.");
		Object.DestroyImmediate(menu.rightSideNotHighEnoughLevelSubmenu.GetComponent<RightBoard>());
		LevelSelector cupStage = MakeStage("Cup", cup, menu.levelMap, new Vector3(3, 0, 0));
		LevelSelector bossStage = MakeStage("Boss", boss, menu.levelMap, new Vector3(-3, 0, 0));
		UIButton back = MakeButton(menu, "BackButton", new Vector3(-5, 4, 0), menu.backButton.transform);
		menu.GoToBoardInstant();
		Engine.RunFrames(2);
		Press(cupStage);
		Engine.RunSeconds(2f);
		SubmenuController right = menu.rightSidePregameSubmenu;
		Assert.True(menu.levelPregameSubmenu.submenuActive && right.submenuActive);
		Assert.Equal("Mine Cup", Text(right, "Field Competition Name"));
		Assert.Equal("Land two flips", Text(right, "Text Competition Requirements"));
		Assert.Equal("150", Text(right, "Field Competition Reward"));
		Assert.Equal("Zomboss", Text(menu.levelPregameSubmenu, "Field Opponent Name"));
		tk2dTextMesh speech = menu.speachBubble.GetComponentInChildren<tk2dTextMesh>();
		Assert.Equal("Ready to sink?", speech.text);
		UIButton next = right.GetComponent<RightBoard>().nextConversationButton.GetComponent<UIButton>();
		Assert.True(next.gameObject.active && next.collider.enabled);
		Press(next);
		Engine.RunSeconds(1f);
		Assert.Equal("Then dive!", speech.text);
		Assert.False(next.collider.enabled);

		Press(back);
		Engine.RunSeconds(1.2f);
		Press(bossStage);
		Engine.RunSeconds(1.2f);
		Assert.True(menu.rightSideNotHighEnoughLevelSubmenu.submenuActive);
		Assert.False(right.submenuActive);
		Assert.Equal("3", Text(menu.rightSideNotHighEnoughLevelSubmenu, "Field Level Required"));
		Assert.Equal("40", Text(menu.rightSideNotHighEnoughLevelSubmenu, "Field Bribe Cakes"));
		Assert.Equal("Grow up.", speech.text);
		AssertNoErrors();
	}

	/// <summary>
	/// Builds a cup stage already unlocked by a completed tutorial and jumps the menu to the map
	/// with no slide; shared by the ticket and play tests.
	/// </summary>
	LevelSelector MakeCupStage(NewMenuController menu)
	{
		SequenceCollection tutorial = MakeCollection("Mine", ModeType.Tutorial), cup = MakeCollection("Mine", ModeType.Cup);
		tutorial.current.unlockMineCup = true;
		tutorial.current.hasBeenCompleted = true;
		menu.GoToBoardInstant();
		return MakeStage("Cup", cup, menu.levelMap, new Vector3(3, 0, 0));
	}

	[Fact]
	public void OutOfTicketsOpensTheBuyBoardWhereCakesBuyARefillThenPlaySpendsOne()
	{
		// With no tickets and the free refill already used, the stage opens the buy board. Buying
		// spends 12 cakes (20 → 8) for 5 tickets, saved to PlayerPrefs, and playing then spends
		// one (5 → 4).
		PlayerPrefs.SetInt("Tickets", 0);
		PlayerPrefs.SetInt("FreeRefillGranted", 1);
		Score.cakes = 20;
		NewMenuController menu = MakeMenu();
		LevelSelector stage = MakeCupStage(menu);
		UIButton buy = MakeButton(menu, "BuyTicketsButton", new Vector3(0, -2, 0), menu.buyTicketsSubmenu.transform);
		Engine.RunFrames(2);
		Press(stage);
		Engine.RunSeconds(1.2f);
		Assert.True(menu.buyTicketsSubmenu.submenuActive);
		Assert.False(menu.levelPregameSubmenu.submenuActive);
		Press(buy);
		Engine.RunSeconds(2f);
		Assert.Equal(8, Score.cakes);
		Assert.Equal(5, Tickets.tickets);
		Assert.Equal(5, PlayerPrefs.GetInt("Tickets"));
		Assert.False(menu.buyTicketsSubmenu.submenuActive);
		Assert.True(menu.levelMapSubmenu.submenuActive);
		Press(stage);
		Engine.RunSeconds(1.2f);
		Press(menu.playButton);
		Assert.Equal(4, PlayerPrefs.GetInt("Tickets"));
		AssertNoErrors();
	}

	[Fact]
	public void TheFreeRefillIsGivenOnceThenTheBuyBoardShows()
	{
		// FreeRefillGranted is unset here, so the first empty press shows the ticket refill agent
		// page instead of the buy board. Collecting gives 5 tickets and sets the flag, so the next
		// empty press goes to the buy board.
		PlayerPrefs.SetInt("Tickets", 0);
		NewMenuController menu = MakeMenu();
		LevelSelector stage = MakeCupStage(menu);
		Engine.RunFrames(2);
		Press(stage);
		Engine.RunSeconds(5f);
		AgentPage page = AgentPageController.GetPageOfType(AgentPageType.TICKET_REFILL);
		Assert.True(page.gameObject.active);
		Assert.False(menu.levelPregameSubmenu.submenuActive);
		Transform collect = page.transform.Find("ButtonRight/Holder/Button");
		Press(collect);
		Engine.RunSeconds(1f);
		Press(collect);
		Engine.RunSeconds(8f);
		Assert.False(page.gameObject.active);
		Assert.Equal(5, Tickets.tickets);
		Assert.Equal(1, PlayerPrefs.GetInt("FreeRefillGranted"));
		Tickets.Buy(5);
		Press(stage);
		Engine.RunSeconds(1.2f);
		Assert.True(menu.buyTicketsSubmenu.submenuActive);
		Assert.False(page.gameObject.active);
		AssertNoErrors();
	}

	[Fact]
	public void TicketsComeBackOnePerIntervalUpToTheMaximumWhileTheMenuRuns()
	{
		// One ticket, last change 310 s ago: two intervals of 150 s add two tickets (1 → 3) and
		// leave about 140 s until the next one.
		PlayerPrefs.SetInt("Tickets", 1);
		PlayerPrefs.SetString("LastTicketChange", System.DateTime.UtcNow.AddSeconds(-310).Ticks.ToString());
		MakeMenu();
		Engine.RunFrames(1);
		Assert.Equal(3, Tickets.tickets);
		Assert.Equal(3, PlayerPrefs.GetInt("Tickets"));
		Assert.InRange(Tickets.TimeUntilNextTicket().TotalSeconds, 139, 141);
		// lastTicketTime is in ticks (10,000,000 per second), so this moves the last change back
		// 600 s, enough to fill to the maximum on the next frame.
		Tickets.lastTicketTime -= 600 * 10000000L;
		Engine.RunFrames(1);
		Assert.Equal(Tickets.maxTickets, Tickets.tickets);
		Assert.Equal(0, Tickets.GetTimeUntilTicketsFullyRefilled().Ticks);
		AssertNoErrors();
	}

	/// <summary>
	/// Counts each start of the sequence in a static and does nothing else, so the play test can
	/// see the competition started exactly once.
	/// </summary>
	class StartedCompetition : StandardCompetition
	{
		public static int runs;

		public override IEnumerator RunCompetitionSequence()
		{
			runs++;
			yield break;
		}
	}

	[Fact]
	public void PlayStoresTheCompetitionAndItsLevelStartsIt()
	{
		StartedCompetition.runs = 0;
		NewMenuController menu = MakeMenu();
		LevelSelector stage = MakeCupStage(menu);
		SequenceCollection game = null;
		// Level 3 is a bare dive level: score, an in-game menu, a camera, one platform and a
		// zombie prefab, with behaviours switched off so only the competition start runs.
		Engine.RegisterLevel(3, "Mine", () =>
		{
			Make<Score>("Score");
			var menuInGame = Make("In-Game Menu").AddComponent<InGameMenuController>();
			menuInGame.enabled = false;
			menuInGame.rotateHuboButton = MakeBoard("Rotate Button", menuInGame.transform);
			Make<CameraFollower>("Camera").enabled = false;
			var platform = Make<StartPosition>("Platform", Vector3.zero, Make<StartPositions>("Platforms").transform);
			platform.enableAllSpawners = new ObstacleSpawner[0];
			var zombie = Engine.MakePrefab("Zombie").AddComponent<ZombieControl>();
			zombie.enabled = false;
			zombie.body = zombie.transform;
			game = MakeCollection<StartedCompetition>("Mine", ModeType.Cup);
			game.current.zombiePrefab = zombie.gameObject;
			game.current.sequence.allPlatforms = new[] { new CompetitionPlatform { jumpFrom = platform } };
		});
		Engine.RunFrames(2);
		Press(stage);
		Engine.RunSeconds(1.2f);
		// Play stores the competition key in a static and marks the cup as played before the level
		// loads; the loaded level then starts that competition once.
		Press(menu.playButton);
		Assert.Equal("Mine.Cup.0.", CompetitionSequenceBase.loadCompetitionUponLevelStarting);
		Assert.True(SequenceCollection.HasPlayedMode(ModeType.Cup));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Mine", 90));
		Engine.RunFrames(2);
		Assert.Same(game.current, CompetitionSequenceBase.current);
		Assert.Equal(1, StartedCompetition.runs);
		AssertNoErrors();
	}

	[Fact]
	public void UnlockRulesFollowTheLastPassedProgressionSequence()
	{
		// Unlocks follow the last progression sequence passed in order. Completing boss before cup
		// does not make boss the last passed, so boss stays locked until cup is completed.
		SequenceCollection tutorial = MakeCollection("Mine", ModeType.Tutorial), cup = MakeCollection("Mine", ModeType.Cup), boss = MakeCollection("Mine", ModeType.Boss);
		tutorial.current.unlockMineCup = true;
		tutorial.current.nextMode = ModeType.Cup;
		cup.current.unlockMineCup = cup.current.unlockBossDive = true;
		cup.current.nextMode = ModeType.Boss;
		Assert.True(tutorial.isUnlocked && SequenceCollection.IsNextMode(ModeType.Tutorial));
		Assert.False(cup.isUnlocked || cup.wasRecentlyUnlocked);
		tutorial.current.hasBeenCompleted = true;
		Assert.True(cup.isUnlocked && cup.wasRecentlyUnlocked && SequenceCollection.IsNextMode(ModeType.Cup));
		Assert.False(boss.isUnlocked || LevelSelector.playedAvailableAnimations);
		boss.current.hasBeenCompleted = true;
		Assert.Same(tutorial.current, CompetitionSequenceBase.GetLastPassedProgressionSequence());
		cup.current.hasBeenCompleted = true;
		Assert.True(boss.isUnlocked && boss.wasRecentlyUnlocked && cup.isUnlocked);
		Assert.False(cup.wasRecentlyUnlocked || tutorial.wasRecentlyUnlocked);
		// game_progress lists completed sequences in the order they were completed, joined by |.
		Assert.Equal("Mine.Tutorial.0.|Mine.Boss.0.|Mine.Cup.0.", PlayerPrefs.GetString("game_progress"));
	}

	[Fact]
	public void TicketCountsCostsAndTiming()
	{
		// Tickets start full at 5, so nothing is left to refill; buying more than are held fails
		// and spends nothing.
		Assert.Equal(5, Tickets.tickets);
		Assert.Equal(0, Tickets.GetTimeUntilTicketsFullyRefilled().Ticks);
		Assert.False(Tickets.Buy(6));
		Assert.True(Tickets.Buy(2));
		Assert.Equal(3, PlayerPrefs.GetInt("Tickets"));
		// After spending 2, both the countdown text and the time to a full refill are expected at
		// 150 s.
		Assert.Equal("02:30", Tickets.GetTimeString());
		Assert.Equal(150, (int)Tickets.GetTimeUntilTicketsFullyRefilled().TotalSeconds);
		// Moving the last change back 200 s leaves no wait for the next ticket.
		Tickets.lastTicketTime -= 200 * 10000000L;
		Assert.Equal(0, (int)Tickets.TimeUntilNextTicket().TotalSeconds);
		Tickets.tickets = 4;
		Assert.InRange(Tickets.TimeSinceLastTicket().TotalSeconds, 0, 1);
		// With Fuse available, its TicketInterval value sets the interval in seconds.
		FuseConfig.fuseAvailable = true;
		Fuse.Config["TicketInterval"] = "60";
		Assert.Equal(60, Tickets.ticketInterval);
		// The tutorial is free, the daily is free until friend mode has been played and then costs
		// 1, and the cup costs 1.
		Assert.Equal(0, MakeCollection("Mine", ModeType.Tutorial).ticketCost);
		SequenceCollection daily = MakeCollection("Mine", ModeType.Daily);
		Assert.Equal(0, daily.ticketCost);
		SequenceCollection.SetModePlayed(ModeType.FriendMode);
		Assert.Equal(1, daily.ticketCost);
		Assert.Equal(1, MakeCollection("Mine", ModeType.Cup).ticketCost);
	}

	[Fact]
	public void TheDailyWindowOpensAtTheResetAfterAPlayAndLastsADay()
	{
		SequenceCollection daily = MakeCollection("Mine", ModeType.Daily, 3);
		System.DateTime lastReset = System.DateTime.Now.AddHours(-6);
		// The reset time is set to 6 h ago, so the next reset is 18 h away.
		daily.dailyDiveResetTime = lastReset.ToString("HH:mm:ss");
		daily.sequenceIndex = 2;
		System.Action<double> played = hours => PlayerPrefs.SetString("Mine.Daily.lastPlayed", lastReset.AddHours(hours).Ticks.ToString());
		// Played 1 h after the last reset: not open again yet, and the countdown reads just under
		// 18 h.
		played(1);
		Assert.False(daily.DailyDiveOpened() || daily.DailyDiveExpired() || daily.IsAvailable());
		Assert.Matches(@"^17:59:5\d$", daily.GetTimeUntilString());
		// Played 1 h before the last reset: the window is open and the sequence index stays at 2.
		played(-1);
		Assert.True(daily.DailyDiveOpened() && daily.IsAvailable());
		Assert.Equal(2, daily.sequenceIndex);
		// Played 25 h before the last reset: the window opened by the reset after that play has
		// lasted its day, so it counts as expired. It is still available, and the sequence index
		// restarts at 0.
		played(-25);
		Assert.True(daily.DailyDiveExpired() && daily.IsAvailable());
		Assert.False(daily.DailyDiveOpened());
		Assert.Equal(0, daily.sequenceIndex);
	}
}
