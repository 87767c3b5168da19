/*
 * Runs a ladder dive: platforms are climbed in order, and a failed jump on a platform is retried
 * until it passes. Each failure adds a foul, and going over totalLives shows the game-over menu
 * and waits for play. Two bribes change the run from outside the loop: BribeForExtraAttempt raises
 * totalLives, and BribeToSkipLevel advances currentStartIndex, which the retry loop detects and
 * answers by setting up the next platform. The best platform reached is stored in PlayerPrefs
 * through highestPlatform, and the pregame and postgame panels turn it into bandage icons, with
 * newly earned ones animated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LadderCompetition : CompetitionSequenceBase
{
	/// <summary>
	/// -1 until a run starts; RunCompetitionSequence resets it to 0.
	/// </summary>
	public int fouls = -1;
	public int totalLives = 3;
	private int bribes;
	private int freeBribes;

	private int runningScore;

	public override string GetCompetitionDisplayTitle()
	{
		return mySequenceCollection.myLevelDisplayMode;
	}

	/// <summary>
	/// Forces judge-point scoring before the base setup runs.
	/// </summary>
	public void InitializeGame()
	{
		scoreGoalIsJudgePoints = true;
		InGameMenuController.main.ExitMenu();
		base.InitializeGame();
	}
	
	public override IEnumerator RunCompetitionSequence()
	{
		// Initialize Ladder Game
		Debug.Log ("Beginning Competition Sequence '" + gameObject.name + "' of Ladder");

		// Log event
		System.Collections.Hashtable emptyVariables = new System.Collections.Hashtable();
		// The story-order events fire only when storyOrder is non-empty, tagged with storyOrder
		// and the object name.
		StatisticsManager.RegisterEvent("Competition Begun" + gameObject.name);
		if (storyOrder != null && storyOrder.Length > 0) {
			StatisticsManager.RegisterEvent("StoryCompetitionBegan","Competition",storyOrder + "-" + gameObject.name, emptyVariables);
		}

		FlurryAnalytics.logEvent("Competition Begun" + gameObject.name, true);

		// Set Game Rules
		fouls = 0;
		currentStartIndex = 0;
		runningScore = 0;

		// Run through each platform with the programmed requirements
		while(currentStartIndex < sequence.allPlatforms.Length)
		{
			// Reset for every platform, so the bribe count logged below covers only the platform
			// just passed, while freeBribes keeps counting across the run.
			bribes = 0;
			CompetitionPlatform thisPlatform = sequence.allPlatforms[currentStartIndex];
			bool retryingJump = true;
			bool showInfoMenuNextTry = true;
			
			// Prepare to start jump at newly set platform
			AddDialogTextsFromPreviousJumpResults();
			StartPositions.main.ResetZombie(thisPlatform.jumpFrom);
			Wind.main.Set(thisPlatform.minWind, thisPlatform.maxWind);
			current.timesBribedThisJump = 0;
			// Called once per platform, before the retry loop, not for every attempt.
			CompetitionPlatform.RandomizeRequirementsIndex();
			yield return StartCoroutine(RunStoryAction(thisPlatform.actionsBeforeJump));

			// Run Through Jump Sequence
			while(retryingJump) 
			{
				// BribeToSkipLevel can change currentStartIndex while the menu is waiting; the
				// outer loop then sets up that platform, its wind, requirements and actions.
				if(thisPlatform != sequence.allPlatforms[currentStartIndex])
				{
					break;
				}
				// A collision or a game over sets this false, so the next attempt skips the info
				// menu.
				if(showInfoMenuNextTry)
				{
					yield return StartCoroutine(InGameMenuController.main.InfoMenu(thisPlatform.jumpFrom, thisPlatform.requirements, fouls, totalLives, true));
				}
				showInfoMenuNextTry = true;
				InGameMenuController.main.ExitMenu();
				yield return new WaitForSeconds(0.2f);
				BeginJump(thisPlatform.requirements);
				Dialog.AddStringsToDialogPool(thisPlatform.randomDialogStrings);
				Dialog.AddStringsToDialogPool(thisPlatform.jumpFrom.dialogTexts);
				yield return StartCoroutine(Dialog.ShowRandomDialogFromPool());
				yield return StartCoroutine(WaitForJumpToEnd());
				EndJump();
				if(currentResult == JumpResult.JumpPassed)
				{
					// The setter only stores increases, so passing index 2 records 3 only if the
					// stored best is below 3.
					highestPlatform = currentStartIndex + 1;
					yield return StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData));
					retryingJump = false;
					runningScore += lastJumpScoreData.rawScore;
				}
				else
				{
					if(currentResult == JumpResult.JumpFailedByTrick)
					{
						yield return StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData));
						yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByTrick));
					}
					else if(currentResult == JumpResult.JumpFailedByCollision)
					{
						yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByCollision));
						yield return StartCoroutine( Dialog.main.CrashDialog());
						showInfoMenuNextTry = false;
					}
					retryingJump = true;
					fouls ++;
					// The game-over menu appears once fouls exceed totalLives. With 3 lives, that
					// is the fourth foul, and every later failure repeats it until a bribe raises
					// the limit.
					if (fouls > totalLives)
					{
						showInfoMenuNextTry = false;
						quoteAfterDefeatAtThisLevel = Utilities.ChooseRandom(thisPlatform.mainMenuTextsIfFailedHere);
						InGameMenuController.main.GameOverMenu(runningScore);
						yield return StartCoroutine(InGameMenuController.main.WaitForPlayButton());
					}
				}
				// Uses currentStartIndex instead of thisPlatform, so a skip bribe places the
				// zombie on the new platform.
				StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
				SpotlightCircle.FreeSpotlight();
				// Waits one frame before the next attempt.
				yield return 0;
			}
			// A skipped platform is not passed: the next one starts from the top of the loop.
			if(retryingJump)
			{
				continue;
			}
			
			// Register Jump Passed Event
			string ladderEventName = "LadderDiveFailed";
			CompetitionSequenceBase lastProgressionSequence = CompetitionSequenceBase.GetLastPassedProgressionSequence();
			// Completion is judged by the platforms the last passed progression sequence asks for.
			// For example, with 5 to climb, passing index 4 gives 5 >= 5. The event name is chosen
			// from this check.
			if(lastProgressionSequence != null && currentStartIndex + 1 >= lastProgressionSequence.numLadderPlatformsToClimb)
			{
				hasBeenCompleted = true;
				ladderEventName = "LadderDiveCompleted";
			}

			// Set up variables for logging
			Hashtable variablesDiveCompleted = new Hashtable(){
				{"PlayerLevel", Score.level},
				{"Score", runningScore},
				{"BiscuitBalance", Score.biscuitsRaw},
				{"CakeBalance", Score.cakes},
				{"NumberOfBribes", bribes},
				{"PlatformReached", currentStartIndex + 1},
				{"FreeBiscuitButtonUsed", freeBribes},
				{"PurchasesMade", Score.purchasesMade},
				{"BiscuitsSpent", Score.biscuitsSpent},
				{"CakesSpent", Score.cakesSpent},
			};

			StatisticsManager.RegisterEvent(ladderEventName, "Competition", gameObject.name, variablesDiveCompleted);

			Dictionary<string, string> dictionaryDiveCompleted = new Dictionary<string, string>();    // Dictionary for needed by FlurryAnalytics Version
			dictionaryDiveCompleted.Add("PlayerLevel", Score.level.ToString());
			dictionaryDiveCompleted.Add("Score", runningScore.ToString());
			dictionaryDiveCompleted.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
			dictionaryDiveCompleted.Add("CakeBalance", Score.cakes.ToString());
			dictionaryDiveCompleted.Add("PlatformReached", (currentStartIndex + 1).ToString());
			dictionaryDiveCompleted.Add("FreeBiscuitButtonUsed", freeBribes.ToString());
			dictionaryDiveCompleted.Add("PurchasesMade", Score.purchasesMade.ToString());
			dictionaryDiveCompleted.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
			dictionaryDiveCompleted.Add("CakesSpent", Score.cakesSpent.ToString());

			if (storyOrder != null && storyOrder.Length > 0)	
			{
				StatisticsManager.RegisterEvent("StoryCompetitionComplete", "Competition", storyOrder+ "-" + gameObject.name, emptyVariables);
			}
			FlurryAnalytics.logEventWithParameters(ladderEventName + gameObject.name, dictionaryDiveCompleted, false);

			yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterPassing));
			// The last platform ends the loop without incrementing. The increment after the loop
			// then leaves currentStartIndex equal to the platform count.
			if(currentStartIndex >= sequence.allPlatforms.Length - 1)
			{
				break;
			}
			currentStartIndex ++;
		}
		currentStartIndex ++;

		InGameMenuController.main.VictoryMenu(runningScore);
		hasBeenCompleted = true;	
		yield return StartCoroutine(InGameMenuController.main.WaitForPlayButton());

		// NEW POSTGAME PANEL
		NewMenuController.DisplayPostgamePanelFromOtherScene(this,true, sequence.allPlatforms.Length,biscuitsRunningTotal, biscuitRewardAfterPassing,0);
	}
	
	/// <summary>
	/// Prefers the quote chosen for the platform where the game was lost. If it is empty or the
	/// literal text "null", a random general defeat quote is used.
	/// </summary>
	public string quoteAfterDefeat
	{
		get
		{
			if (quoteAfterDefeatAtThisLevel != string.Empty && quoteAfterDefeatAtThisLevel != "null")
			{
				return quoteAfterDefeatAtThisLevel;
			}
			else
			{
				return Utilities.ChooseRandom(quotesAfterDefeat);
			}
		}
	}
	
	public override int GetCurrentScore()
	{
		return runningScore;
	}

	public override void SetCompetitionSpecificInfoFields(SubmenuController forInfoBoard, ScoreRequirements forRequirements)
	{
		// While fouls are under totalLives the counters are shown; once they reach it, only the
		// "full" icon and text are shown.
		if (fouls < totalLives)
		{
			InGameMenuController.main.SetBoardFieldText(forInfoBoard, "Field Fouls", fouls);
			InGameMenuController.main.SetBoardFieldText(forInfoBoard, "Field Fouls Total", totalLives);
			InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Text of fouls", true);

		InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Icon Fouls Full", false);


InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Text Fouls Full", false);
		}
		else
		{
			InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Field Fouls", false);
			InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Field Fouls Total", false);
			InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Text of fouls", false);

		InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Icon Fouls Full", true);


InGameMenuController.main.SetBoardFieldActiveState(forInfoBoard, "Text Fouls Full", true);
		}

	}
	
	public override void SetCompetitionSpecificScoreFields(SubmenuController forScoreBoard, ScoreData revealingScore, int judgeIndex)
	{
		// The running total appears from judge index 1 on, and only if the judges' total meets the
		// required points.
		if (judgeIndex > 0 && revealingScore.totalJudgeScore >= revealingScore.myRequirements.requiredJudgePoints)
		{
			forScoreBoard.SetBoardFieldText("Field Score Total", runningScore + revealingScore.rawScore);
		}
	}

	public override void SetPregameRightSideFields(SubmenuController rightSide)
	{
		Debug.Log("SET PREGAME");
		// All five bandages are hidden first, then 1 to the current level are shown. The level is
		// kept so the postgame panel can tell which bandages are new.
		rightSide.SetBoardFieldActive("bandage1", false);
		rightSide.SetBoardFieldActive("bandage2", false);
		rightSide.SetBoardFieldActive("bandage3", false);
		rightSide.SetBoardFieldActive("bandage4", false);
		rightSide.SetBoardFieldActive("bandage5", false);
		int bandageLevel = LadderBandanas.main.GetBandageLevelFromHighestPlatform(highestPlatform);
		previousHighestBandage = bandageLevel;
		for(int i = 1; i <= bandageLevel; i ++)
		{
			rightSide.SetBoardFieldActive("bandage" + i, true);
		}

	}

	/// <summary>
	/// Static, so the level recorded by the pregame panel is still there when the postgame panel or
	/// GetBandageUnlockText reads it.
	/// </summary>
	static int previousHighestBandage = 0;
	public override void SetPostgameRightSideFields(SubmenuController rightSide)
	{
		Debug.Log("SET POSTGAME");
		StartCoroutine(_SetPostgameRightSideFields(rightSide));
	}
	
	public string GetBandageUnlockText()
	{
		int bandageLevel = LadderBandanas.main.GetBandageLevelFromHighestPlatform(highestPlatform);
		// Returns text only while the stored best bandage level is above the one recorded. The
		// postgame coroutine records the new level when it finishes, after which this returns
		// null.
		if (bandageLevel > previousHighestBandage)
		{
			return LadderBandanas.main.GetBandageTextFromHighestPlatform(highestPlatform);
		}
		return null;
	}

	private IEnumerator _SetPostgameRightSideFields(SubmenuController rightSide)
	{
		rightSide.SetBoardFieldActive("bandage1", false);
		rightSide.SetBoardFieldActive("bandage2", false);
		rightSide.SetBoardFieldActive("bandage3", false);
		rightSide.SetBoardFieldActive("bandage4", false);
		rightSide.SetBoardFieldActive("bandage5", false);

		int bandageLevel = LadderBandanas.main.GetBandageLevelFromHighestPlatform(highestPlatform);
		bool delayed = false;
		for(int i = 1; i <= bandageLevel; i ++)
		{
			// Bandages already held appear at once, and there is one 1-second pause before the
			// first new one. For example, going from 2 to 4 shows 1 and 2, waits, then shows 3 and
			// 4.
			if (i > previousHighestBandage && !delayed)
			{
				yield return new WaitForSeconds(1);
				delayed = true;
			}

			rightSide.SetBoardFieldActive("bandage" + i, true);
			if (i > previousHighestBandage)
			{
				if (!delayed)
				{
					yield return new WaitForSeconds(1.5f);
					delayed = true;
				}

				// Looked up by the path under the panel's name. Each new bandage plays the unlock
				// sound and springs from zero scale to full size over 0.5 seconds.
				GameObject bandage = GameObject.Find(rightSide.name + "/bandage" + i);
				if (bandage != null)
				{
					NewMenuController.main.audio.clip =  LadderBandanas.main.bandanaUnlockSound;
					NewMenuController.main.audio.volume = 1.0f;
					NewMenuController.main.audio.Play();
					bandage.transform.localScale = new Vector3(0,0,0);
					iTween.ScaleTo(bandage, iTween.Hash(new object[]{"scale", Vector3.one, "time", 0.5f, "easetype", "spring"}));
				}
			}
		}
		// Recording the level here stops the next postgame panel from animating the same bandages
		// again.
		previousHighestBandage = bandageLevel;
	}
	
	public override void SetCompetitionSpecificVictoryFields(SubmenuController forVictoryBoard)
	{
	}

	public override BribeOption[] GetBribeOptions()
	{
		// The skip option is only offered below the last platform, so BribeToSkipLevel's increment
		// stays in range. Its cost grows by 150 per platform: 200 at index 0 and 500 at index 2.
		if (current.currentStartIndex < sequence.allPlatforms.Length - 1)
		{
			return new BribeOption[] {new BribeOption("Judges, let's make a deal!\nChew those biscuits while I\njump one more time.",
			                                          "Alright, you can try \none more time.\n\n- The Judges", 
			                                          current.CalculateCurrentBribeCost(), null, BribeForExtraAttempt),
									  new BribeOption("Judges, I have an offer!\nHere's a proper brain snack\nif I can skip this platform.",
			                                          "Alright, you can skip \nthis platform.\n\n- The Judges", 
			                                          200+ current.currentStartIndex * 150, null, BribeToSkipLevel)};
		}
		else
		{
			return new BribeOption[] {new BribeOption("Judges, let's make a deal!\nChew those biscuits while I\njump one more time.",
			                                          "Alright, you can try \none more time.\n\n- The Judges", 
			                                          current.CalculateCurrentBribeCost(), null, BribeForExtraAttempt)};
		}
	}
	
	public void BribeToSkipLevel(bool freeBribe)
	{
		bribes ++;
		if (freeBribe)
		{
			freeBribes++;
		}
		// Moving the index while the menu waits is what the retry loop checks for. It breaks out,
		// and the outer loop sets up this platform without counting the skipped one as passed.
		currentStartIndex ++;
		StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
		InGameMenuController.main.previousJumpWasBribed = true;
		Dialog.AddStringsToDialogPool(new string[] {"Was Bribed to skip: On to the next platform!"});
		
		GameObject playButton = GameObject.Find("Play (play)");
		playButton.SetActiveRecursively(true);
		
		playButton.SendMessage("SetMenuActive",true);
		Debug.Log("Bribe button pressed");
	}

	public override void BribeForExtraAttempt(bool freeBribe)
	{
		bribes ++;

		if (freeBribe)
		{
			freeBribes++;
		}

		// Raises the game-over limit by one. For example, at 4 fouls with 3 lives, the limit
		// becomes 4, and the next failure, which makes 5 fouls, exceeds it again.
		totalLives ++;
		InGameMenuController.main.previousJumpWasBribed = true;
		GameObject playButton = GameObject.Find("Play (play)");
		playButton.SetActiveRecursively(true);
		
		playButton.SendMessage("SetMenuActive",true);
		Debug.Log("Bribe button pressed");
	}


	//////// ---------------// Static Variable Settings // --------------- ////////

	public static int highestPlatform
	{
		get
		{
			return PlayerPrefs.GetInt("Ladder_highestPlatform", 0);
		}
		set
		{
			// Values at or below the stored best are ignored, so achievements fire and the value
			// is saved only the first time a higher platform is reached.
			if(value <= highestPlatform)
			{
				return;
			}
			if(value == AchievementManager.MouseInTheHouseLadderPlatform)
			{
				AchievementManager.LogAchievement(Achievement.MouseintheHouse);
			}
			if (value == AchievementManager.EggtraordinaryLadderPlatform)
			{
				AchievementManager.LogAchievement(Achievement.Eggtraordinary);
			} 
			if (value == AchievementManager.OnTopoftheWorldLadderPlatform)
			{
				AchievementManager.LogAchievement(Achievement.OnTopoftheWorld);
			}

			PlayerPrefs.SetInt("Ladder_highestPlatform", value);
		}
	}


	public override void CompetitionEnded()
	{
		
	}

	////// Jump Score Zone Overrides

	public override float GetNeedlePass()
	{
		// Pass mark as a fraction of the 30-point needle: for example, 15 required judge points
		// give 0.5.
		CompetitionPlatform thisPlatform = sequence.allPlatforms[currentStartIndex];
		int neededScore = thisPlatform.requirements.requiredJudgePoints;
		return (float)neededScore / 30f;
	}
	
	public override int GetNeedleMax()
	{
		return 30;
	}
	
	public override int GetNeedleCurrent()
	{
		// Reads the last finished jump, so it depends on EndJump having filled lastJumpScoreData.
		return lastJumpScoreData.totalJudgeScore;
	}

}
