/*
 * Scene tests for the competition modes: standard, ladder, cumulative cup, friend dive and
 * tutorial. Each test builds a level through SceneTest helpers, dives by dragging or by Dive with
 * a turn, and runs engine time past the judging. It then checks the boards InGameMenuController
 * shows, the scores, bribes and prefs, and what NewMenuController's statics hand back to the main
 * menu. A turned Dive(200) is the failed dive in these tests, a plain Dive or drag the passed one,
 * per the results they assert.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class CompetitionTests : SceneTest, System.IDisposable
{
	/// <summary>The hand-back leaves the postgame in the menu's statics for the next menu; no menu comes here, so clear them.</summary>
	public void Dispose()
	{
		NewMenuController.displayPanelOnLaunch = NewMenuController.displaySequenceDictString = string.Empty;
		NewMenuController.displayXPAdded = NewMenuController.displayBiscuitsCollected = NewMenuController.displayBonusBiscuits = 0;
		NewMenuController.comingFromGame = NewMenuController.displayPostgameBoardOnLaunch = NewMenuController.displayLevelUp = false;
		CompetitionSequenceBase.loadCompetitionUponLevelStarting = null;
		FacebookLeaderboard.main = null;
	}

	/// <summary>
	/// Requirements without a somersault; 20 judge points pass unless a higher threshold is given,
	/// and 31 is more than the three judges' 30 can reach.
	/// </summary>
	static ScoreRequirements NoSpin(int judgePoints = 20)
	{
		return new ScoreRequirements { spinRequired = 0, requiredJudgePoints = judgePoints };
	}

	[Fact]
	public void TheStandardCompetitionScoresEachPassAndEndsInGameOverWithTheBribeOffer()
	{
		StandardCompetition std = BuildLevel<StandardCompetition>(ModeType.Cup, NoSpin(), NoSpin());
		// Two attempts on the second platform before the game is over.
		std.sequence.allPlatforms[1].maxAttempts = 2;
		InGameMenuController menu = InGameMenuController.main;
		WaitToAim();
		DragAndRelease(poolPull);
		// Ten seconds covers the flight, landing and judging until the score board shows.
		Engine.RunSeconds(10);
		Assert.True(menu.scoreBoard.submenuActive);
		Assert.Equal("Jump succeeded!", Text(menu.scoreBoard, "Text Jump Success"));
		menu.PlayButton();
		Engine.RunFrames(1);
		// The passed first platform is worth 10000; the two failures below add nothing.
		Assert.Equal(10000, std.GetCurrentScore());
		for (int attempt = 1; attempt <= 2; attempt++)
		{
			Dive(200);
			Engine.RunSeconds(10);
			Assert.Equal("Jump failed!", Text(menu.scoreBoard, "Text Jump Success"));
			Assert.False(menu.gameOverBoard.submenuActive);
			menu.PlayButton();
		}
		Engine.RunFrames(2);
		Assert.True(menu.gameOverBoard.submenuActive && menu.bribeButton.submenuActive);
		// The first retry bribe costs 100 biscuits.
		Assert.Equal("100", Text(menu.bribeButton, "Field Biscuits Required"));
		Assert.Equal(10000, std.GetCurrentScore());
		AssertNoErrors();
	}

	[Fact]
	public void TheStandardCompetitionDivesEachPlatformFromItsOwnStartShowsTheJudgePointsOnTheNeedleAndHandsBackTheWin()
	{
		// The last dive asks no somersault: its flight shows no spin meter.
		StandardCompetition std = BuildLevel<StandardCompetition>(ModeType.Cup, NoSpin(), NoSpin(), new ScoreRequirements { spinTrickPointValue = 0, spinRequired = 0 });
		// A third start position, P2, for the third platform.
		Make<StartPosition>("P2", new Vector3(-8, 4, 0), StartPositions.main.transform);
		StartPositions.main.SetAllChildrenHeights();
		InGameMenuController menu = InGameMenuController.main;
		var starts = new System.Collections.Generic.List<float>();
		var meters = new System.Collections.Generic.List<bool>();
		for (int platform = 0; platform < 3; platform++)
		{
			starts.Add(WaitToAim().transform.position.y);
			DragAndRelease(poolPull);
			Engine.RunSeconds(0.5f);
			meters.Add(LiveSpinMeter.main.mySubmenuController.submenuActive);
			Engine.RunSeconds(9.5f);
			if (platform == 0)
			{
				// Three judges at 10 each give 30 points and a needle at 262 degrees; the pass
				// earns 50 biscuits.
				Assert.Equal(("30", 262f), (Text(menu.scoreBoard, "Field Judge Points"), menu.GetNeedleAngle()));
				Assert.Equal(50, std.biscuitsRunningTotal);
			}
			menu.PlayButton();
		}
		// Each platform starts from its own height: 9, 1 and 5.
		Assert.Equal(new float[] { 9, 1, 5 }, starts);
		Assert.Equal(new[] { true, true, false }, meters);
		Engine.RunFrames(5);
		Assert.True(menu.victoryBoard.submenuActive && std.hasBeenCompleted);
		menu.PlayButton();
		Engine.RunSeconds(2);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.True(NewMenuController.displayVictory);
		// 25000 is the score handed to the menu for the three passed platforms.
		Assert.Equal(25000, NewMenuController.displayLastScoreTotal);
		AssertNoErrors();
	}

	[Fact]
	public void TheLadderCountsFoulsSavesTheHighestPlatformAndHandsBackAWinAtTheTop()
	{
		LadderCompetition ladder = BuildLevel<LadderCompetition>(ModeType.Ladder, NoSpin(), NoSpin());
		ladder.totalLives = 1;
		InGameMenuController menu = InGameMenuController.main;
		// A foul, then two passes; with one life the ladder goes on after the foul.
		foreach (float turned in new float[] { 200, 0, 0 })
		{
			Dive(turned);
			Engine.RunSeconds(10);
			menu.PlayButton();
			Engine.RunFrames(1);
		}
		Engine.RunSeconds(0.5f);
		Assert.Equal(1, ladder.fouls);
		Assert.Equal(2, PlayerPrefs.GetInt("Ladder_highestPlatform"));
		// The highest platform of the start positions is kept per level; another level reads its own.
		Score.currentLevel = "Beach";
		Assert.Equal(0, Score.highestPlatformInt);
		Score.currentLevel = "Mine";
		Assert.True(menu.victoryBoard.submenuActive);
		Assert.True(ladder.hasBeenCompleted);
		menu.PlayButton();
		Engine.RunSeconds(2);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.True(NewMenuController.displayVictory);
		Assert.Equal(2, NewMenuController.displayLastPlatformReached);
		AssertNoErrors();
	}

	[Fact]
	public void ALadderSkipBoughtAfterAFoulStartsTheNextPlatformWithItsOwnWindAndStory()
	{
		LadderCompetition ladder = BuildLevel<LadderCompetition>(ModeType.Ladder, NoSpin(), NoSpin());
		CompetitionPlatform next = ladder.sequence.allPlatforms[1];
		// The skipped-to platform gets a fixed wind of 2 and a story line before its jump, both
		// checked after the skip.
		next.minWind = next.maxWind = 2;
		next.actionsBeforeJump = new[] { new StoryAction { myDialogText = new DialogData("Up we go!") } };
		// No lives, so the first foul ends in the game over with the bribe offer.
		ladder.totalLives = 0;
		Score.biscuits = 200;
		InGameMenuController menu = InGameMenuController.main;
		Dive(200);
		Engine.RunSeconds(10);
		menu.PlayButton();
		Engine.RunFrames(2);
		// The coroutine moves the offer to its right-hand choice, the skip, before BribeMenu buys
		// it.
		menu.StartCoroutine("SwitchBribeButtonRight");
		Engine.RunSeconds(0.5f);
		menu.BribeMenu();
		menu.PlayButton();
		Engine.RunSeconds(1);
		Assert.Equal("Up we go!", Dialog.main.textMesh.text);
		Assert.Equal(2, Wind.main.velocity.x);
		AssertNoErrors();
	}

	[Fact]
	public void ALadderIsCompleteAtTheClimbTargetOfTheLastProgressionAndKeepsOnlyItsHighestPlatform()
	{
		GameCenterBinding.authenticateLocalPlayer();
		LadderCompetition ladder = BuildLevel<LadderCompetition>(ModeType.Ladder, NoSpin(), NoSpin());
		// One platform to climb: with the previousProgressionSequence pref set below, a single
		// passed dive completes the ladder.
		ladder.numLadderPlatformsToClimb = 1;
		PlayerPrefs.SetString("previousProgressionSequence", "Mine.Cup.0.");
		Dive();
		Engine.RunSeconds(10);
		InGameMenuController.main.PlayButton();
		Engine.RunFrames(5);
		Assert.True(ladder.hasBeenCompleted);
		Assert.Equal((1, 1), (ladder.currentStartIndex, LadderCompetition.highestPlatform));
		// Setting highestPlatform in any order keeps the largest, 21, in the pref.
		foreach (int platform in new[] { 8, 7, 16, 21, 5 }) LadderCompetition.highestPlatform = platform;
		Assert.Equal(21, PlayerPrefs.GetInt("Ladder_highestPlatform"));
		// Completing the ladder grants Eggtraordinary and OnTopoftheWorld but not MouseintheHouse.
		Assert.False(GameCenter.Achievements.ContainsKey(Achievement.MouseintheHouse));
		Assert.True(GameCenter.Achievements.ContainsKey(Achievement.Eggtraordinary) && GameCenter.Achievements.ContainsKey(Achievement.OnTopoftheWorld));
		// A retry bought through the base, as ending a competition after a taken special offer buys it, is one more life.
		((CompetitionSequenceBase)ladder).BribeForExtraAttempt(false);
		Assert.Equal(4, ladder.totalLives);
		AssertNoErrors();
	}

	[Fact]
	public void ACupAddsEveryDiveTowardItsGoalOffersTheBribeWhenShortAndWinsItsLeague()
	{
		GameCenterBinding.authenticateLocalPlayer();
		CumulativeScoreCompetition cup = BuildLevel<CumulativeScoreCompetition>(ModeType.Cup, NoSpin(), NoSpin());
		// A goal of 70 with 150 biscuits, enough for one 100-biscuit retry.
		cup.totalScoreGoal = 70;
		Score.biscuits = 150;
		InGameMenuController menu = InGameMenuController.main;
		foreach (float turned in new float[] { 0, 200 })
		{
			Dive(turned);
			Engine.RunSeconds(10);
			menu.PlayButton();
		}
		Engine.RunFrames(5);
		// A pass scores 30 and a failure 16 here: 30 + 16 = 46, short of 70.
		Assert.Equal(46, cup.currentScore);
		Assert.True(menu.gameOverBoard.submenuActive && menu.bribeButton.submenuActive);

		// The diver is moved far below first, so the aim at height 1 below shows the retry placed
		// it anew.
		ZombieControl.main.transform.position = new Vector3(0, -10, 0);
		menu.BribeMenu();
		Assert.True(menu.bribeAcceptedBoard.submenuActive);
		// The retry costs 100 of the 150 biscuits.
		Assert.Equal(50, Score.biscuits);
		menu.PlayButton();
		// The retry restarts on the second platform, whose start is at height 1.
		Assert.Equal(1, WaitToAim().transform.position.y);
		Dive();
		Engine.RunSeconds(10);
		menu.PlayButton();
		Engine.RunFrames(5);
		Assert.True(menu.victoryBoard.submenuActive);
		// 46 + 30 = 76 reaches the goal of 70.
		Assert.Equal(("76", "70"), (Text(menu.victoryBoard, "Field Score Total"), Text(menu.victoryBoard, "Field Score Goal")));
		Assert.True(cup.hasBeenCompleted);
		Assert.True(GameCenter.Achievements.ContainsKey(Achievement.NoMoreRookies));
		menu.PlayButton();
		Engine.RunSeconds(2);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.True(NewMenuController.displayVictory);
		Assert.Equal(76, NewMenuController.displayLastScoreTotal);
		AssertNoErrors();
	}

	[Fact]
	public void TheScoreBoardRevealsTheJudgesOneByOneThenTheChecksNeedleAndBiscuitsForAPassOnly()
	{
		LadderCompetition ladder = BuildLevel<LadderCompetition>(ModeType.Ladder, NoSpin(), NoSpin(31));
		InGameMenuController menu = InGameMenuController.main;
		JudgeAnimationControl[] judges = new JudgeAnimationControl[3];
		// Judges are indexed by myIndex, so judges[i] matches judgeHands[i].
		foreach (JudgeAnimationControl j in Object.FindObjectsOfType(typeof(JudgeAnimationControl))) judges[j.myIndex] = j;
		Dive();
		Engine.RunSeconds(3.5f);
		// At 3.5 s only the first judge's hand and score are shown; the others stay off screen.
		Assert.True(menu.judgeHands[0].submenuActive && !menu.judgeHands[1].submenuActive);
		Assert.Equal(("HighScore", "OffScreen"), (judges[0].lastAnim, judges[1].lastAnim));
		Engine.RunSeconds(6);
		Assert.True(menu.judgeHands[1].submenuActive && menu.judgeHands[2].submenuActive);
		Assert.All(judges, j => Assert.Equal("HighScore", j.lastAnim));
		// Each judge gives 10, and the points total 30.
		Assert.Equal(("10", "30"), (menu.fieldsJudgeRatings[2].text, Text(menu.scoreBoard, "Field Judge Points")));
		SubmenuController board = menu.scoreBoard;
		System.Func<string, int> mark = field => board.transform.Find(field).GetComponent<tk2dSprite>().spriteId;
		// The three met checks share one sprite id, and the unmet Extra check has another, the id
		// a failed check also shows below.
		Assert.Equal(new[] { 27, 27, 27, 10 }, new[] { mark("Checkmark Jump"), mark("Checkmark SS"), mark("Checkmark DiveIn"), mark("Checkmark Extra") });
		Assert.Equal(262, menu.GetNeedleAngle());
		Assert.Equal(120, menu.passNeedle.eulerAngles.z, 3);
		Assert.Equal("+50", Text(board, "Field Stickynote Total"));
		Assert.True(board.transform.Find("BG Stickynote Total").GetComponent<SubmenuController>().submenuActive);
		Assert.Equal(50, ladder.biscuitsRunningTotal);

		// The next platform asks more than the judges can give: full marks on the needle, a failure, no biscuits.
		menu.PlayButton();
		ladder.displayJudgeScoreAsBoolean = true;
		Dive();
		Engine.RunSeconds(10);
		Assert.Equal("Jump failed!", Text(board, "Text Jump Success"));
		Assert.Equal(10, mark("Checkmark Jump"));
		// The needle still shows the full 30, but 31 are needed, so the dive fails.
		Assert.Equal(262, menu.GetNeedleAngle());
		Assert.False(board.transform.Find("BG Stickynote Total").GetComponent<SubmenuController>().submenuActive);
		Assert.Equal(50, ladder.biscuitsRunningTotal);
		Assert.Equal("Not good enough", string.Join(" ", System.Array.ConvertAll(JudgeSignControl.main.baseTexts, w => w.text)));
		// The failure puts up the judges' sign reading Not good enough.
		Assert.True(JudgeSignControl.main.signSubmenus[0].submenuActive);
		// The biscuit sign that follows shows its biscuit in the middle slot without the old word.
		JudgeSignControl.main.ActivateRandomWantBiscuitsSigns();
		Engine.RunSeconds(1.5f);
		Assert.True(JudgeSignControl.main.biscuitSprites[1].gameObject.active && !JudgeSignControl.main.baseTexts[1].gameObject.active);
		AssertNoErrors();
	}

	[Fact]
	public void AJudgesLoopingSoundEndsWithItsOutroWhenTheNextAnimationIsSet()
	{
		// Intro, loop and outro of one second each.
		LoopingAudioClip voice = new LoopingAudioClip { start = Assets.AudioClip("Intro", 1), loop = Assets.AudioClip("Loop", 1), end = Assets.AudioClip("Outro", 1) };
		JudgeAnimationControl judge = Build<JudgeAnimationControl>("Judge", j =>
		{
			j.allLoopingClips = new[] { voice };
			j.judgeHead = j.gameObject.AddComponent<Animation>();
			j.judgeBody = Make<Animation>("Body", Vector3.zero, j.transform);
			j.judgeHeadSpriteAnim = Make<tk2dAnimatedSprite>("Face", Vector3.zero, j.transform);
		});
		// Set again once the loop plays, then while the intro still plays: the outro is heard either way.
		foreach (float wait in new[] { 1.5f, 0.5f })
		{
			judge.Set("WantBiscuits");
			Engine.RunSeconds(wait);
			judge.Set("Idle");
			Engine.RunSeconds(0.7f);
			// The judge makes an AudioSource under this name for the looping clip set with
			// WantBiscuits.
			AudioSource sound = GameObject.Find("Generated AudioSource for looping: WantBiscuits").audio;
			Assert.True(sound.isPlaying && sound.clip == voice.end);
		}
	}

	[Fact]
	public void BribesBuyAnotherAttemptOrASkipAtRisingCostsAndAreDeniedWhenBiscuitsRunShort()
	{
		GameCenterBinding.authenticateLocalPlayer();
		StandardCompetition std = BuildLevel<StandardCompetition>(ModeType.Cup, NoSpin(), new ScoreRequirements { spinRequired = 360, requiredJudgePoints = 20 });
		std.sequence.allPlatforms[1].maxAttempts = 2;
		Score.biscuits = 150;
		InGameMenuController menu = InGameMenuController.main;
		// The first dive hits a wall: a crash, no score board before the game over.
		GameObject wall = Make("Wall", new Vector3(-2, 4, 0));
		wall.AddComponent<BoxCollider>().size = new Vector3(1, 10, 1);
		WaitToAim();
		DragAndRelease(poolPull);
		Assert.True(Engine.RunUntil(() => ZombieControl.main.isCrashed, 300));
		Engine.RunSeconds(1);
		Tap();
		Engine.RunFrames(2);
		UnityEngine.Object.Destroy(wall);
		Assert.True(menu.gameOverBoard.submenuActive);
		// Two bribe choices: a retry for 100 and a skip for 200.
		Assert.Equal(new[] { 100, 200 }, System.Array.ConvertAll(menu.bribeOptions, o => o.biscuitsRequired));
		Assert.StartsWith("Judges, let's make a deal!", Text(menu.gameOverBoard, "Field Bribe Text"));

		menu.BribeMenu();
		Assert.True(menu.bribeAcceptedBoard.submenuActive && !menu.gameOverBoard.submenuActive);
		// 150 - 100 leaves 50 biscuits, 100 spent and one bribe counted.
		Assert.Equal((50, 100, 1), (Score.biscuits, Score.biscuitsSpent, PlayerPrefs.GetInt("TotalTimesBribed")));
		Assert.True(GameCenter.Achievements.ContainsKey(Achievement.NibbleThat));
		menu.PlayButton();
		Dive(200);
		Engine.RunSeconds(10);
		menu.PlayButton();
		Engine.RunFrames(2);
		Assert.True(menu.gameOverBoard.submenuActive);
		// The second retry costs 120: the price rises after a bribe.
		Assert.Equal("120", Text(menu.bribeButton, "Field Biscuits Required"));

		menu.StartCoroutine("SwitchBribeButtonRight");
		Engine.RunSeconds(0.5f);
		Assert.Equal("200", Text(menu.gameOverBoard, "Field Biscuits Required"));
		Assert.StartsWith("Judges, I have an offer!", Text(menu.gameOverBoard, "Field Bribe Text"));
		// 50 biscuits cannot pay the 200 skip, so it is denied, and playing an ad here adds none.
		menu.BribeMenu();
		Assert.True(menu.bribeDeniedBoard.submenuActive && !menu.bribeAcceptedBoard.submenuActive);
		Assert.Equal(50, Score.biscuits);
		menu.PlayAd();
		Engine.RunFrames(2);
		Assert.Equal(50, Score.biscuits);
		Score.biscuits = 250;
		menu.BribeMenu();
		Assert.True(menu.bribeAcceptedBoard.submenuActive);
		// With 250 the skip is paid, leaving 50, and the competition moves to start index 1 at
		// height 1.
		Assert.Equal((50, 1), (Score.biscuits, std.currentStartIndex));
		Assert.Equal(1, ZombieControl.main.transform.position.y);
		// The dive after the skip is judged on the next platform's somersault: a clean throw fails it.
		menu.PlayButton();
		WaitToAim();
		DragAndRelease(poolPull);
		Engine.RunSeconds(10);
		// The skipped-to platform's requirements judge this dive, and its somersault demand fails
		// it by trick.
		Assert.Same(std.sequence.allPlatforms[1].requirements, std.lastJumpScoreData.myRequirements);
		Assert.Equal(JumpResult.JumpFailedByTrick, std.currentResult);
		// That platform's own two attempts count afresh: its first failure is no game over.
		menu.PlayButton();
		Engine.RunFrames(2);
		Assert.False(menu.gameOverBoard.submenuActive);
		// Its second failure is; the free offer is then accepted and costs nothing.
		WaitToAim();
		DragAndRelease(poolPull);
		Engine.RunSeconds(10);
		menu.PlayButton();
		Engine.RunFrames(2);
		Assert.True(menu.gameOverBoard.submenuActive);
		menu.FreeBribe();
		Assert.True(menu.bribeAcceptedBoard.submenuActive);
		Assert.Equal(50, Score.biscuits);
		AssertNoErrors();
	}

	[Fact]
	public void TheInfoCardPauseAndRestartWorkAndEndingAMissedCupHandsBackALoss()
	{
		CumulativeScoreCompetition cup = BuildLevel<CumulativeScoreCompetition>(ModeType.Cup, NoSpin(), NoSpin());
		cup.totalScoreGoal = 70;
		// An info card shown before each dive, with an end-game button as its child.
		cup.infoCard = MakeBoard("Info Card", null, false);
		InfoCardEndGameButton endGame = Make<InfoCardEndGameButton>("End Game", Vector3.zero, cup.infoCard.transform);
		cup.showInfoCardBeforeDive = true;
		InGameMenuController menu = InGameMenuController.main;
		menu.ingameButtons = new[] { MakeBoard("Pause Button", menu.transform, false) };
		Engine.RunSeconds(1);
		// Before the first dive the card blocks the launch and the in-game buttons and hides the
		// end-game button.
		Assert.True(cup.infoCard.submenuActive && !endGame.gameObject.active);
		Assert.False(ZombieControl.main.canBeLaunched && menu.ingameButtonsEnabled);
		menu.SendMessage("DismissInfoCard");
		Dive();
		Engine.RunSeconds(10);
		menu.PlayButton();

		WaitToAim();
		menu.SendMessage("InfoMenuButton");
		// Opened mid-competition from the info button, the card offers to end the game.
		Assert.True(cup.infoCard.submenuActive && endGame.gameObject.active);
		menu.SendMessage("DismissInfoCard");
		Engine.RunFrames(2);
		Assert.False(cup.infoCard.submenuActive);
		menu.SendMessage("PauseMenu");
		Assert.True(menu.pauseBoard.submenuActive && menu.restartGameButton.submenuActive);
		// Pausing disables the in-game buttons; play closes the pause menu and enables them again.
		Assert.False(menu.ingameButtonsEnabled);
		menu.PlayButton();
		Engine.RunFrames(2);
		Assert.True(!menu.pauseMenu.submenuActive && menu.ingameButtonsEnabled);

		menu.SendMessage("ResetButton");
		menu.SendMessage("DismissInfoCard");
		// ResetButton restarts at the first platform, height 9, with the score and start index
		// back to 0.
		Assert.Equal(9, WaitToAim().transform.position.y);
		Assert.Equal((0, 0), (cup.currentScore, cup.currentStartIndex));
		foreach (float turned in new float[] { 200, 200 })
		{
			Dive(turned);
			Engine.RunSeconds(10);
			menu.PlayButton();
		}
		Engine.RunFrames(5);
		// A missed cup offers the bribe and the level select.
		Assert.True(menu.gameOverBoard.submenuActive && menu.bribeButton.submenuActive && menu.levelSelectButton.submenuActive);
		menu.SendMessage("EndCompetitionButton");
		Engine.RunSeconds(2);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.False(NewMenuController.displayVictory);
		// Two failures at 16 each hand back 32 as a loss, counting one failed competition.
		Assert.Equal(32, NewMenuController.displayLastScoreTotal);
		Assert.Equal(1, AgentPageController.failedCompetitions);
		// The loss still counts the cup mode as played.
		Assert.True(SequenceCollection.HasPlayedMode(ModeType.Cup));
		AssertNoErrors();
	}

	/// <summary>
	/// Each row as 'Name Score', the rows joined with '|' in child order.
	/// </summary>
	static string Rows(Transform rows)
	{
		string[] shown = new string[rows.childCount];
		for (int i = 0; i < shown.Length; i++)
			shown[i] = Text(rows.GetChild(i), "Name") + " " + Text(rows.GetChild(i), "Score");
		return string.Join("|", shown);
	}

	[Fact]
	public void AFriendDiveShowsTheFriendsAfterEachPlatformAndItsEndPostsTheBestAndKeepsTheStreak()
	{
		// A friend level with a previous best of 9000 over two platforms.
		BuildFriendLevel(9000, NoSpin(), NoSpin());
		InGameMenuController menu = InGameMenuController.main;
		SubmenuController friends = menu.nonStandardBoards[0];
		Transform rows = friends.transform.Find("Friends Page/List");
		for (int platform = 0; platform < 2; platform++)
		{
			// Each platform opens with the info board, dismissed by play.
			Engine.RunSeconds(1);
			Assert.True(menu.infoBoard.submenuActive);
			menu.PlayButton();
			Dive();
			Engine.RunSeconds(10);
			Assert.Equal("Jump succeeded!", Text(menu.scoreBoard, "Text Jump Success"));
			// Each passed platform adds 2 to the win streak.
			Assert.Equal(2 * (platform + 1), FriendModeWinStreak.main.currentWinStreak);
			menu.PlayButton();
			Engine.RunFrames(2);
			Assert.True(friends.submenuActive);
			// After one of two platforms the previous best shows half of 9000 and the player
			// 10,200; after both, the full 9,000 and 20,600.
			Assert.Equal(platform == 0 ? "Ann Smith 15,000|Local Player 10,200|Previous Best 4,500" : "Ann Smith 30,000|Local Player 20,600|Previous Best 9,000", Rows(rows));
			if (platform == 0) menu.PlayButton();
		}
		// After the last platform the board offers only leaving, not another play.
		Assert.True(menu.levelSelectButton.submenuActive && !menu.playButton.submenuActive);
		menu.SendMessage("EndCompetitionButton");
		Engine.RunSeconds(2);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		// The best total is posted as score × 1000 + Score.level.
		Assert.Equal(20600 * 1000 + Score.level, FacebookService.Scores[FacebookService.PlayerId]);
		// Two platforms at 2 each leave a saved streak of 4.
		Assert.Equal(4, PlayerPrefs.GetInt("CurrentFriendDiveWinStreak"));
		Assert.Equal((102, 2), (NewMenuController.displayBiscuitsCollected, NewMenuController.displayBonusBiscuits));
		AssertNoErrors();
	}

	[Fact]
	public void AFriendDiveEndedFromTheInfoCardOnTheNextPlatformPostsTheCountedTotalOnce()
	{
		FriendModeCompetition friend = BuildFriendLevel(9000, NoSpin(), NoSpin());
		friend.infoCard = MakeBoard("Info Card", null, false);
		Make<InfoCardEndGameButton>("End Game", Vector3.zero, friend.infoCard.transform);
		InGameMenuController menu = InGameMenuController.main;
		Engine.RunSeconds(1);
		menu.PlayButton();
		Dive();
		Engine.RunSeconds(10);
		menu.PlayButton();
		Engine.RunFrames(2);
		// Past the friends' board and the next platform's info board, then aim and end from the
		// info card.
		menu.PlayButton();
		Engine.RunSeconds(1);
		menu.PlayButton();
		WaitToAim();
		menu.SendMessage("InfoMenuButton");
		menu.SendMessage("EndCompetitionButton");
		Engine.RunSeconds(2);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		// Only the 10200 counted on the first platform is posted, and the leaderboard's last score
		// agrees.
		Assert.Equal((10200, 10200 * 1000 + Score.level), (FacebookLeaderboard.main.lastScore, FacebookService.Scores[FacebookService.PlayerId]));
	}

	[Fact]
	public void TheWinStreakIsBoostedWithCakesWarnsOnAFailAndIsLostWhenTheBribeClockRunsOut()
	{
		PlayerPrefs.SetInt("HasBoostedWinStreakBefore", 1);
		// Level 7 with 20 cakes and 150 biscuits for the boost and the bribe.
		Score.level = 7;
		Score.cakes = 20;
		Score.biscuits = 150;
		BuildFriendLevel(9000, NoSpin(), NoSpin());
		InGameMenuController menu = InGameMenuController.main;
		Engine.RunSeconds(1);
		menu.PlayButton();
		Dive();
		Engine.RunSeconds(10);
		FriendModeWinStreak streak = FriendModeWinStreak.main;
		Assert.Equal(2, streak.currentWinStreak);
		Assert.True(menu.boostButton.submenuActive);
		// The first press opens the boost board and spends nothing even a second later; the second
		// press pays 14 cakes, 20 to 6, and lifts the streak from 2 to 15.
		menu.SendMessage("BoostWinStreakButton");
		Assert.True(menu.boostBoard.submenuActive);
		Engine.RunSeconds(1.1f);
		Assert.Equal(20, Score.cakes);
		menu.SendMessage("BoostWinStreakButton");
		Assert.Equal((6, 15), (Score.cakes, streak.currentWinStreak));
		Assert.True(streak.IsWinStreakBoosted());

		// Past the friends' board and the next platform's info, then a failed dive.
		menu.PlayButton();
		Engine.RunSeconds(1);
		menu.PlayButton();
		Engine.RunSeconds(1);
		menu.PlayButton();
		Dive(200);
		Engine.RunSeconds(10);
		Assert.Equal("Jump failed!", Text(menu.scoreBoard, "Text Jump Success"));
		// The failed dive dims green light 2 as the warning but keeps the streak at 15.
		Assert.Equal(0, streak.greenLights.transform.Find("2").GetComponent<tk2dSprite>().color.a);
		Assert.Equal(15, streak.currentWinStreak);
		menu.PlayButton();
		Engine.RunSeconds(1);
		Assert.True(menu.bribeButton.submenuActive);
		// When the bribe button times out unused, the streak drops to 1 and the pref follows.
		Engine.RunSeconds(8);
		Assert.False(menu.bribeButton.submenuActive);
		Assert.Equal(1, streak.currentWinStreak);
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentFriendDiveWinStreak"));
		AssertNoErrors();
	}

	[Fact]
	public void TheTutorialGuidesItsDivesWithPausesAndStoryAndIsWonOnceForItsXP()
	{
		Tutorial tutorial = BuildLevel<Tutorial>(ModeType.Tutorial, NoSpin(), NoSpin());
		// The line shown when the diver is ready to aim.
		tutorial.gameObject.AddComponent<JumppingDialog>().jumpStrings = new[] { "Pull me back and let go!" };
		CompetitionPlatform first = tutorial.sequence.allPlatforms[0];
		first.actionsBeforeJump = new[] { new StoryAction { myDialogText = new DialogData("Welcome to the pool!"), autoAdvanceAfterTime = 2 },
			new StoryAction { myDialogText = new DialogData("Aim for the oil!") } };
		first.pauseAfterSeconds1 = 0.3f;
		first.actionsAfterFirstPause = new[] { new StoryAction { myDialogText = new DialogData("Tap and hold to tuck!") } };
		first.pauseAfterSeconds2 = 1;
		first.actionsAfterThirdPause = new[] { new StoryAction { myDialogText = new DialogData("Tap to tuck again!") } };
		Make<LaunchPath>("Launch Path - previous trajectory");
		Make<SubmenuController>("TutorialTapHere").gameObject.AddComponent<Animation>();
		Build<TutorialPathTracer>("TutorialDragHere", p =>
		{
			p.tutorialLaunchPath = Make<LaunchPath>("Tutorial Path");
			p.pathTracer = Make<tk2dSprite>("Hand");
			p.pathPoints = new[] { Make<tk2dSprite>("Dot 1"), Make<tk2dSprite>("Dot 2") };
		});
		tk2dTextMesh said = Dialog.main.textMesh;
		GameObject bit = Make("Thought Bit", Vector3.zero, Dialog.main.transform);
		Dialog.main.thoughtBubbleBits = new[] { bit };
		Dialog.main.bubbleReturnPosition = new Vector3(3, 2, 0);
		Engine.RunSeconds(1);
		// The one small bubble sits 0.3 + 0.5 x (0.9 - 0.3) of the way from the speaker to the bubble.
		Assert.Equal(0.6f, bit.transform.localPosition.x / Dialog.main.backgrounds.transform.localPosition.x, 2);
		Assert.Equal("Welcome to the pool!", said.text);
		// Tapped before its two seconds run out, the welcome's timer does not end the next line.
		Tap();
		Engine.RunSeconds(2);
		Assert.Equal("Aim for the oil!", said.text);
		// While the story runs, the in-game buttons stay off.
		Assert.False(InGameMenuController.main.ingameButtonsEnabled);
		Tap();
		ZombieControl zombie = WaitToAim();
		Assert.Equal("Pull me back and let go!", said.text);
		Assert.True(GameObject.Find("TutorialDragHere"));
		DragAndRelease(poolPull);
		Engine.RunSeconds(1);
		// The timed freeze stops time: timeScale 0, the diver held still and the dialogue shown.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("Tap and hold to tuck!", said.text);
		Vector3 frozen = zombie.transform.position;
		Engine.RunSeconds(0.5f);
		Assert.Equal(frozen, zombie.transform.position);
		Assert.True(Dialog.main.backgrounds.active);
		// Let go at once, the hold window ends early, and a later tap still brings the tap lesson.
		Tap();
		Engine.RunSeconds(1.5f);
		Tap();
		// The later tap freezes time again with the tap lesson.
		Assert.Equal(("Tap to tuck again!", 0f), (said.text, Time.timeScale));
		Engine.RunSeconds(0.2f);
		Tap();
		Assert.True(Engine.RunUntil(() => !zombie.isInFlight, 300));
		Assert.Equal(JumpResult.JumpPassed, tutorial.currentResult);
		// A passed jump leaves time running normally again.
		Assert.Equal(1, Time.timeScale);

		// The second platform has no timed freeze: a real throw flies, lands and is judged.
		zombie = WaitToAim();
		DragAndRelease(poolPull);
		Assert.True(Engine.RunUntil(() => !zombie.isInFlight, 300));
		// Ten more seconds bring the judging of the second platform.
		Engine.RunSeconds(10);
		Assert.Equal("Jump succeeded!", Text(InGameMenuController.main.scoreBoard, "Text Jump Success"));
		InGameMenuController.main.PlayButton();
		Engine.RunSeconds(2);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.True(NewMenuController.displayVictory);
		// The tutorial's win hands back 6 XP and sets both the tutorial-won pref and the cup
		// sequence's completed pref checked here.
		Assert.Equal(6, NewMenuController.displayXPAdded);
		Assert.Equal(1, PlayerPrefs.GetInt("HasWonTutorial"));
		Assert.Equal(1, PlayerPrefs.GetInt("Mine.Cup.0.hasBeenCompleted"));
		AssertNoErrors();
	}
}
