/*
 * Runs a competition won by a running total rather than by passing each jump.
 * RunCompetitionSequence is a coroutine that walks the sequence's platforms in order, running
 * story actions, the info menu, the jump and the post-jump menu. It adds a jump's score to
 * currentScore when the jump passed or, with addPointsForFailedDive, met the required
 * requirements. A bribe accepted in a menu sets didBribeForExtraAttempt, which makes the loop
 * repeat the same platform. Once all platforms are done and the total is still short of
 * totalScoreGoal, the game-over menu offers bribes that replay the last platform, and the
 * remaining overrides fill menu boards and the score needle from currentScore, lastJumpScoreData
 * and totalScoreGoal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This competition class is for competitions in which the player competes for a total score instead of a pass/fail jump-by-jump score.
/// These competitions have only a minimal amount of configuration required. They still need StoryActions and such to progress the story.
/// These competitions also require judge Score Requirements (so the zombie can earn judge points).
/// </summary>
public class CumulativeScoreCompetition : CompetitionSequenceBase {

	/// <summary>
	/// Target for currentScore; it also sets the per-jump average in WasJumpSuccessful and the pass
	/// mark in GetNeedlePass.
	/// </summary>
	public int totalScoreGoal = 100;
	/// <summary>
	/// Set to each platform in turn as RunCompetitionSequence reaches it.
	/// </summary>
	public CompetitionPlatform platform;
	public MineCupType mineCupType;
	public CumulativeType cumulativeType;
	public string mainMenuResultsScoreType = "Points earned:";
	public string mainMenuResultsScorePostString = "points";
	
	public bool isBellyFlop = false;
	
	/// <summary>
	/// Attempt and bribe counters that accumulate over a run and are reported by CompetitionEnded;
	/// freeBribes counts only bribes passed in as free.
	/// </summary>
	private int failedAttempts;
	private int bribes = 0;
	private int freeBribes = 0;
	
	public int currentScore;
	/// <summary>
	/// These grow with currentScore on each counted jump: in judge-point mode by 30 and the
	/// recommended judge points, otherwise by the requirement's potential and recommended raw
	/// scores.
	/// </summary>
	private int currentPotentialScore = 0;
	private int currentRecommendedScore = 0;
	
	/// <summary>
	/// Set by BribeForExtraAttempt while a menu is waiting. Both loops in RunCompetitionSequence
	/// read it after the menu returns to decide whether to replay a platform.
	/// </summary>
	private bool didBribeForExtraAttempt = false;
	
	#region Progression Helpers
	/// <summary>
	/// True only when currentStartIndex sits on the last platform's index, for example 3 of 4
	/// platforms. An index past the end, as the main loop leaves it after the run, gives false.
	/// </summary>
	public bool IsGameOver()
	{
		if(currentStartIndex == (sequence.allPlatforms.Length - 1))
		{
			return true;
		}
		return false;
	}
	#endregion
	
	public override string GetCompetitionDisplayTitle ()
	{
		return mySequenceCollection.myLevelDisplayMode;
	}
	
	public override IEnumerator RunCompetitionSequence()
	{
		Debug.Log("Beginning Competition Sequence " + gameObject.name);
		
		//Log Start Competition Events//
		Hashtable startEventValues = new Hashtable();
		StatisticsManager.RegisterEvent("CompetitionBegan", "Competition", gameObject.name, startEventValues);
		if(storyOrder != null && storyOrder.Length > 0)
			StatisticsManager.RegisterEvent("StoryCompetitionBegan", "Competition", storyOrder+"-"+gameObject.name, startEventValues);
		//Log Competition Begin//
		FlurryAnalytics.logEvent("Competition Begun" + gameObject.name, true);
		// Both values start from zero for each run, so a restarted sequence does not carry over
		// the previous total.
		currentStartIndex = 0;
		currentScore = 0;
		foreach(CompetitionPlatform thisPlatform in sequence.allPlatforms)
		{
			platform = thisPlatform;
			
			AddDialogTextsFromPreviousJumpResults();
			
			// Set true only so the inner loop runs at least once. Each pass clears it, and only a
			// bribe during the menus sets it again.
			didBribeForExtraAttempt = true;
			Wind.main.Set(thisPlatform.minWind, thisPlatform.maxWind);
			ScoreRequirements requirements = thisPlatform.requirements;
			// Cleared once per platform, not per attempt, so repeated bribes on one platform are
			// counted together.
			current.timesBribedThisJump = 0;
			while(didBribeForExtraAttempt)
			{
				didBribeForExtraAttempt = false;
				// The indexed platform matches thisPlatform because currentStartIndex advances
				// exactly once per finished platform.
				StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
				yield return StartCoroutine(RunStoryAction(thisPlatform.actionsBeforeJump));
				yield return StartCoroutine(InGameMenuController.main.InfoMenu(thisPlatform.jumpFrom, requirements, -1, -1, true));
	
				InGameMenuController.main.ExitMenu();
				
				BeginJump(requirements);
				yield return new WaitForSeconds(.2f);
				
				
				// Both the platform's lines and the start position's lines go into the pool before
				// a random line is shown.
				Dialog.AddStringsToDialogPool(thisPlatform.randomDialogStrings);
				Dialog.AddStringsToDialogPool(thisPlatform.jumpFrom.dialogTexts);
				
				yield return StartCoroutine(Dialog.ShowRandomDialogFromPool());
				yield return new WaitForSeconds(.2f);
				// lastJumpScoreData is read right after EndJump, so the jump has to be over before
				// any of the scoring below.
				yield return StartCoroutine(WaitForJumpToEnd());
				EndJump();

				// A failed jump is counted and gets a bribe button on the post-jump menu; a passed
				// one hides it.
				if(!lastJumpScoreData.WasJumpPassed())
				{
					failedAttempts ++;
					lastJumpScoreData.showBribeButton = true;
				}
				else
					lastJumpScoreData.showBribeButton = false;
				
				Debug.Log("CURRENT SCORE: " + currentScore);

				// A bribe chosen here sets didBribeForExtraAttempt through BribeForExtraAttempt.
				yield return StartCoroutine(ShowPostJumpMenu(lastJumpScoreData, thisPlatform));

			if(lastJumpScoreData != null)
			{
				// Judge mode counts totalJudgeScore against a fixed 30 per jump, matching
				// CountTotalPoints. Raw mode counts rawScore against the requirement's potential
				// points.
				if(lastJumpScoreData.WasJumpPassed() || (addPointsForFailedDive && MetRequiredRequirements(lastJumpScoreData)))
				{
					if(scoreGoalIsJudgePoints){
						currentScore += lastJumpScoreData.totalJudgeScore;
						currentPotentialScore += 30;
						currentRecommendedScore += lastJumpScoreData.myRequirements.recommendedJudgePoints;
					}
					else
					{
						currentScore += lastJumpScoreData.rawScore;
						currentPotentialScore += lastJumpScoreData.myRequirements.totalPotentialPoints;
						currentRecommendedScore += lastJumpScoreData.myRequirements.recommededRawScore;
					}
					// Zeroing the judge score after it is added keeps GetNeedleCurrent, which adds
					// lastJumpScoreData.totalJudgeScore to the total, from counting this jump
					// twice.
					lastJumpScoreData.totalJudgeScore = 0;
				}
			}
			
				SpotlightCircle.FreeSpotlight();
				// This runs after every attempt on the platform, passed or failed, before the
				// bribe flag is checked.
				yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterPassing));
				
				// Without a bribe the platform is done. With one, the while loop repeats it and
				// the index stays put.
				if(didBribeForExtraAttempt == false)
				{
					currentStartIndex ++;
		
				}
			}
		}
		// Each pass shows the game-over menu and waits for the play button. The loop is left only
		// once currentScore reaches totalScoreGoal, and a bribe is the only path here that raises
		// the score.
		while(currentScore < totalScoreGoal)
		{
			didBribeForExtraAttempt = false;
			InGameMenuController.main.GameOverMenu(currentScore);
			yield return StartCoroutine(InGameMenuController.main.WaitForPlayButton());
			if(didBribeForExtraAttempt)
			{
				// A bribe replays the last platform, whatever the index was.
				currentStartIndex = sequence.allPlatforms.Length - 1;
				CompetitionPlatform thisPlatform = sequence.allPlatforms[currentStartIndex];
				StartPositions.main.ResetZombie(thisPlatform.jumpFrom);
				InGameMenuController.main.ExitMenu();
				// Shows the previous jump's launch velocity on the ideal trajectory path, if that
				// path exists.
				if(InGameMenuController.main.idealTrajectoryLaunchPath)
					InGameMenuController.main.idealTrajectoryLaunchPath.showVelocity = lastJumpTrajectory;
				BeginJump(thisPlatform.requirements);				
				yield return new WaitForSeconds(.2f);
				

				Dialog.AddStringsToDialogPool(thisPlatform.randomDialogStrings);
				Dialog.AddStringsToDialogPool(thisPlatform.jumpFrom.dialogTexts);
				// Here the previous-result lines join the pool after the platform lines, just
				// before a random line is drawn.
				AddDialogTextsFromPreviousJumpResults();
				yield return StartCoroutine(Dialog.ShowRandomDialogFromPool());
				yield return new WaitForSeconds(.2f);
				yield return StartCoroutine(WaitForJumpToEnd());
				EndJump();
				if(!lastJumpScoreData.WasJumpPassed())
					failedAttempts ++;

				yield return StartCoroutine(ShowPostJumpMenu(lastJumpScoreData, thisPlatform));
				// Counted by the same rule and with the same amounts as in the main loop.
				if(lastJumpScoreData.WasJumpPassed() || (addPointsForFailedDive && MetRequiredRequirements(lastJumpScoreData)))
				{
					if(scoreGoalIsJudgePoints){
						currentScore += lastJumpScoreData.totalJudgeScore;
						currentPotentialScore += 30;
						currentRecommendedScore += lastJumpScoreData.myRequirements.recommendedJudgePoints;
					}
					else
					{
						currentScore += lastJumpScoreData.rawScore;
						currentPotentialScore += lastJumpScoreData.myRequirements.totalPotentialPoints;
						currentRecommendedScore += lastJumpScoreData.myRequirements.recommededRawScore;
					}
					lastJumpScoreData.totalJudgeScore = 0;
				}
				
				SpotlightCircle.FreeSpotlight();
				yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterPassing));
				// Raises currentStartIndex to the platform count, as the main loop leaves it, so the
				// loss panel reports every platform reached.
				currentStartIndex ++;
			}
		}
		
		// hasBeenCompleted is set before GrantMineCupAchievements, so this cup already counts as
		// complete when the leagues are checked. CompetitionEnded runs first and logs the win.
		if(currentScore >= totalScoreGoal){
			CompetitionEnded();
			Debug.Log("Won " + currentScore + " >= " + totalScoreGoal);
			hasBeenCompleted = true;
			if(modeType == ModeType.Cup)
				GrantMineCupAchievements();
			
			yield return StartCoroutine(RunStoryAction(sequence.actionsAfterPassing));
			InGameMenuController.main.MineCupVictoryMenu(currentScore, totalScoreGoal);
			yield return StartCoroutine(InGameMenuController.main.WaitForPlayButton());
			// Passes the platform count as the number of platforms reached on a win.
			NewMenuController.DisplayPostgamePanelFromOtherScene(this, true, sequence.allPlatforms.Length, biscuitsRunningTotal, biscuitRewardAfterPassing, 0);
		}else{
			Debug.Log("Lost: " + mySequenceCollection.isDailyDive);
			yield return StartCoroutine(RunStoryAction(sequence.actionsAfterFailing));
			NewMenuController.DisplayPostgamePanelFromOtherScene(this, false, currentStartIndex, biscuitsRunningTotal, biscuitRewardAfterPassing, 0);
		}
	}

	public override int GetCurrentScore ()
	{
		return currentScore;
	}
	
	/// <summary>
	/// Belly-flop requirements swap the height and dive texts and the icon sprite. The angle gets a
	/// trailing asterisk, and the total available is 30 per platform from CountTotalPoints.
	/// </summary>
	public override void SetCompetitionSpecificInfoFields (SubmenuController forInfoBoard, ScoreRequirements forRequirements)
	{
		if(forRequirements.bellyFlop){
			forInfoBoard.SetBoardFieldText("Text Height Belly", "Get belly-flop above:   \n          times in     dives.");
			forInfoBoard.SetBoardFieldText("Text Dive-in belly", "Belly-flop");
			GameObject iconAngle = GameObject.Find("Icon headfirst belly");
			if(iconAngle)
				iconAngle.GetComponent<tk2dSprite>().spriteId = iconAngle.GetComponent<tk2dSprite>().GetSpriteIdByName("Button_bellyflop");
			}
		else{
			forInfoBoard.SetBoardFieldText("Text Height Belly", "Get dive-in below:\n         times in     dives.");
			forInfoBoard.SetBoardFieldText("Text Dive-in belly", "Dive-in");
			GameObject iconAngle = GameObject.Find("Icon headfirst belly");
			if(iconAngle)
				iconAngle.GetComponent<tk2dSprite>().spriteId = iconAngle.GetComponent<tk2dSprite>().GetSpriteIdByName("Button_Headfirst");
			}
		forInfoBoard.SetBoardFieldText("Field Angle Required", string.Format("{0}*", forRequirements.landingAngleTargetRange));
		forInfoBoard.SetBoardFieldText("Field Total Points Available", CountTotalPoints());
		forInfoBoard.SetBoardFieldText("Field Total Points Required", totalScoreGoal);
	}
	
	public void SetMainMenuFields()
	{
		base.SetMainMenuFields();
	}
	
	public override void SetPregameRightSideFields (SubmenuController rightSide)
	{
	}
	
	public override void SetPostgameRightSideFields (SubmenuController rightSide)
	{
		rightSide.SetBoardFieldText("Text Score Description", mainMenuResultsScoreType);
		rightSide.SetBoardFieldText("Text Score Postfix", mainMenuResultsScorePostString);
	}

	/// <summary>
	/// Fixed at 30 points per platform; for example, 5 platforms give 150.
	/// </summary>
	public int CountTotalPoints()
	{
		return sequence.allPlatforms.Length * 30;
	}

	/// <summary>
	/// Called for each judge reveal with judgeIndex. The running total shown adds this jump to
	/// currentScore only if it passes the same counting test used in RunCompetitionSequence.
	/// </summary>
	public override void SetCompetitionSpecificScoreFields (SubmenuController forScoreBoard, ScoreData revealingScore, int judgeIndex)
	{
		forScoreBoard.SetBoardFieldText("Field Angle Required", revealingScore.myRequirements.landingAngleTargetRange + "*");
		
		if(revealingScore.myRequirements.requireTargetedLandingAngle)
		{
			if(revealingScore.myRequirements.bellyFlop)
			{
				forScoreBoard.SetBoardFieldText("Text Best Total Score", "Total dives above");
				forScoreBoard.SetBoardFieldText("Text Dive-in belly", "Belly-flop");
				GameObject iconAngle = GameObject.Find("Icon Angle belly");
				if(iconAngle != null)
					iconAngle.GetComponent<tk2dSprite>().spriteId = iconAngle.GetComponent<tk2dSprite>().GetSpriteIdByName("Button_bellyflop");
			}
			else
			{
				forScoreBoard.SetBoardFieldText("Text Best Total Score", "Total dives under");
				forScoreBoard.SetBoardFieldText("Text Dive-in belly", "Dive-in");
				GameObject iconAngle = GameObject.Find("Icon Angle belly");
				if(iconAngle != null)
					iconAngle.GetComponent<tk2dSprite>().spriteId = iconAngle.GetComponent<tk2dSprite>().GetSpriteIdByName("Button_Headfirst");
			}
		}
		// Judge object smashing display.
		if(scoreGoalIsJudgePoints)
		{
			// In judge mode the smashed-object field reads 0, and the total grows with the partial
			// judge score up to judgeIndex.
			forScoreBoard.SetBoardFieldText("Field Objects Smashed", 0);
			if(revealingScore.WasJumpPassed() || (addPointsForFailedDive && MetRequiredRequirements(lastJumpScoreData)))
				forScoreBoard.SetBoardFieldText("Field Score Total", currentScore + revealingScore.GetPartialJudgeScore(judgeIndex));
		}
		else
		{
			forScoreBoard.SetBoardFieldText("Field Objects Smashed", revealingScore.objectsSmashed);
			
			// The lifetime smash count is stored in PlayerPrefs and raised once a jump, when its
			// last judge (index 3) is revealed, so the achievements at 10 and 100 build up across
			// competitions.
			int totalObjectsSmashed = PlayerPrefs.GetInt("TotalObjectsSmashed", 0);
			
			// For example, a stored 95 with 6 smashed becomes 101 at judge 3, which logs both
			// achievements. At other indices the count is stored back unchanged.
			if(judgeIndex == 3)
				totalObjectsSmashed += revealingScore.objectsSmashed;
			PlayerPrefs.SetInt("TotalObjectsSmashed", totalObjectsSmashed);
			if (totalObjectsSmashed >= 10)
			{
				AchievementManager.LogAchievement(Achievement.SeeingStars);
			}
			if (totalObjectsSmashed >= 100)
			{
				AchievementManager.LogAchievement(Achievement.RockHead);
			}
			// Raw mode shows the running total only from judge index 3 on, adding the full
			// rawScore at once.
			if(judgeIndex >= 3)
			{
				if(revealingScore.WasJumpPassed() || (addPointsForFailedDive && MetRequiredRequirements(lastJumpScoreData)))
					forScoreBoard.SetBoardFieldText("Field Score Total", currentScore + revealingScore.rawScore);
			}
		}
		forScoreBoard.SetBoardFieldText("Field Score Goal", totalScoreGoal);
	}
	
	/// <summary>
	/// The pass mark is the goal spread evenly over the platforms and truncated; for example, 100
	/// over 3 platforms gives 33.33, so 33 points pass.
	/// </summary>
	public bool WasJumpSuccessful(ScoreData scoreData)
	{
		float averagePointsNeeded = totalScoreGoal / (float)sequence.allPlatforms.Length;
		if(scoreGoalIsJudgePoints)
			return scoreData.totalJudgeScore >= (int)averagePointsNeeded;
		else
			return scoreData.rawScore >= (int)averagePointsNeeded;
	}

	public override void SetCompetitionSpecificVictoryFields (SubmenuController forVictoryBoard)
	{
		forVictoryBoard.SetBoardFieldText("Field Score", currentScore);
		forVictoryBoard.SetBoardFieldText("Field Score Goal", totalScoreGoal);
	}
	
	/// <summary>
	/// Offers one bribe whose cost comes from the current competition and whose callback is
	/// BribeForExtraAttempt.
	/// </summary>
	public override BribeOption[] GetBribeOptions ()
	{
		return new BribeOption[] { new BribeOption(
			"Judges, let's make a deal!\nChew those biscuits while I\njump one more time.", 
			"Alright, but no more \nwithout more biscuits!\n\n- The Judges", 
			CompetitionSequenceBase.current.CalculateCurrentBribeCost(),
			null,
			new BribeOption.NormalFunction(BribeForExtraAttempt)) };
	}
	
	/// <summary>
	/// Records the bribe and sets the replay flag. It then reactivates the object named "Play
	/// (play)" and sends it SetMenuActive, so the play button is available again.
	/// </summary>
	public override void BribeForExtraAttempt(bool wasFreeBribe)
	{
		bribes ++;
		if(wasFreeBribe)
			freeBribes ++;
		
		InGameMenuController.main.previousJumpWasBribed = true;
		didBribeForExtraAttempt = true;
		GameObject menuObj = GameObject.Find("Play (play)");
		if(menuObj != null)
		{
			menuObj.SetActiveRecursively(true);
			menuObj.SendMessage("SetMenuActive", true);
		}
		Debug.Log("Bribe button pressed");
	}

	/// <summary>
	/// Builds the same run statistics twice: a Hashtable for StatisticsManager and a string
	/// dictionary for the analytics call. It then files them as complete or failed by comparing
	/// currentScore with totalScoreGoal.
	/// </summary>
	public override void CompetitionEnded()
	{
		// Ends the timed event under the name RunCompetitionSequence started it with.
		FlurryAnalytics.endTimedEvent("Competition Begun" + gameObject.name);
		Hashtable eventValues;
		Dictionary<string, string> flurryEventValues = new Dictionary<string, string>();
		eventValues = new Hashtable();
		eventValues.Add("FailedAttempts", failedAttempts);
		eventValues.Add("NumberOfBribes", bribes);
		eventValues.Add("PlayerLevel", Score.level);
        eventValues.Add("Score", currentScore);
		eventValues.Add("FreeBiscuitButtonUsed", freeBribes);
		eventValues.Add("PurchasesMade", Score.purchasesMade);
		eventValues.Add("BiscuitsSpent", Score.biscuitsSpent);
		eventValues.Add("CakesSpent", Score.cakesSpent);
		eventValues.Add("BiscuitBalance", Score.biscuitsRaw);
		eventValues.Add("CakeBalance", Score.cakes);
        // Clamped to the platform count; for example, index 4 on 4 platforms reports 4, not 5.
        eventValues.Add("PlatformReached", Mathf.Min(currentStartIndex + 1, sequence.allPlatforms.Length));
		
		flurryEventValues.Add("FailedAttempts", failedAttempts.ToString());
		flurryEventValues.Add("NumberOfBribes", bribes.ToString());
		flurryEventValues.Add("PlayerLevel", Score.level.ToString());
		flurryEventValues.Add("Score", currentScore.ToString());
		flurryEventValues.Add("FreeBiscuitButtonUsed", freeBribes.ToString());
		flurryEventValues.Add("PurchasesMade", Score.purchasesMade.ToString());
		flurryEventValues.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
		flurryEventValues.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
		flurryEventValues.Add("CakeBalance", Score.cakes.ToString());
		if(currentScore >= totalScoreGoal){
			StatisticsManager.RegisterEvent("CompetitionComplete", "Competition", gameObject.name, eventValues);
			if(storyOrder != null && storyOrder.Length > 0)
				StatisticsManager.RegisterEvent("StoryCompetitionComplete", "Competition", storyOrder+"-"+gameObject.name, eventValues);
			FlurryAnalytics.logEventWithParameters("Competition Completed" + gameObject.name, flurryEventValues, false);
		}else{
			StatisticsManager.RegisterEvent("CompetitionFailed", "Competition", gameObject.name, eventValues);
			if(storyOrder != null && storyOrder.Length > 0)
				StatisticsManager.RegisterEvent("StoryCompetitionFailed", "Competition", storyOrder+"-"+gameObject.name, eventValues);
			FlurryAnalytics.logEventWithParameters("Competition Failed" + gameObject.name, flurryEventValues, false);
		}
	}
	
	/// <summary>
	/// Each league flag starts true and is cleared by any unfinished Cup competition of that
	/// league. An achievement is therefore logged for every league with no unfinished cup,
	/// including a league with none found; Resources.FindObjectsOfTypeAll also returns inactive
	/// instances.
	/// </summary>
	public void GrantMineCupAchievements()
	{
		if(mySequenceCollection.levelMode != ModeType.Cup)
			return;
		CumulativeScoreCompetition[] cups = (CumulativeScoreCompetition[])Resources.FindObjectsOfTypeAll(typeof(CumulativeScoreCompetition));
		bool foundOpenLeague = true;
		bool foundUnderdogLeague = true;
		bool foundSharkLeague = true;
		bool foundDiveaceLeague = true;
		bool foundSuperstarLeague = true;
		foreach(CumulativeScoreCompetition scoreCompetition in cups)
		{
			if(scoreCompetition.modeType == ModeType.Cup)
			{
				if(scoreCompetition.hasBeenCompleted == false)
				{
					if(scoreCompetition.mineCupType == MineCupType.OpenLeague)
					{
						foundOpenLeague = false;
					}
					if(scoreCompetition.mineCupType == MineCupType.UnderdogLeague)
					{
						foundUnderdogLeague = false;
					}
					if(scoreCompetition.mineCupType == MineCupType.SharksLeague)
					{
						foundSharkLeague = false;
					}
					if(scoreCompetition.mineCupType == MineCupType.DiveAceLeague)
					{
						foundDiveaceLeague = false;
					}
					if(scoreCompetition.mineCupType == MineCupType.SuperstarsLeague)
					{
						foundSuperstarLeague = false;
					}
				}
			}
		}
		if(foundOpenLeague)
		{
			AchievementManager.LogAchievement(Achievement.NoMoreRookies);
		}
		if(foundUnderdogLeague)
		{
			AchievementManager.LogAchievement(Achievement.WhosLaughingnow);
		}
		if(foundSharkLeague)
		{
			AchievementManager.LogAchievement(Achievement.DiveLikeanAce);
		}
		if(foundDiveaceLeague)
		{
			AchievementManager.LogAchievement(Achievement.TopGun);
		}
		if(foundSuperstarLeague)
		{
			AchievementManager.LogAchievement(Achievement.FiveMinutesofFame);
		}
	}
	
	/// <summary>
	/// The needle's pass mark as a fraction; for example, a goal of 100 with 150 possible points
	/// gives about 0.67.
	/// </summary>
	public override float GetNeedlePass ()
	{
		return (float)totalScoreGoal/(float)CalculateTotalPossiblePoints();
	}
	
	/// <summary>
	/// The maximum grows with the platforms reached. Point counting uses 30 per platform; the other
	/// types use an equal share of the possible total, with integer division. For example, 150 over
	/// 5 platforms at index 1 gives 30 times 2, which is 60.
	/// </summary>
	public override int GetNeedleMax ()
	{
		if(cumulativeType == CumulativeType.PointCounting)
			return (currentStartIndex + 1) * 30;
		else if(cumulativeType == CumulativeType.HeadPopoff)
			return (CalculateTotalPossiblePoints() / platformCount) * (currentStartIndex + 1);
		else if(cumulativeType == CumulativeType.ObjectSmash)
			return (CalculateTotalPossiblePoints() / platformCount) * (currentStartIndex + 1);
		else if(cumulativeType == CumulativeType.Angle)
			return (CalculateTotalPossiblePoints() / platformCount) * (currentStartIndex + 1);
		return (currentStartIndex + 1) * 30;
	}
	
	/// <summary>
	/// Adds the last jump to the total. Point counting adds its judge score, which
	/// RunCompetitionSequence zeroes once counted; the other types add rawScore only for an oil
	/// landing.
	/// </summary>
	public override int GetNeedleCurrent ()
	{
		if(cumulativeType == CumulativeType.PointCounting)
			return CompetitionSequenceBase.current.GetCurrentScore()+lastJumpScoreData.totalJudgeScore;
		else if(cumulativeType == CumulativeType.HeadPopoff)
			return CompetitionSequenceBase.current.GetCurrentScore()+(lastJumpScoreData.didLandInOil ? lastJumpScoreData.rawScore : 0);
		else if(cumulativeType == CumulativeType.ObjectSmash)
			return CompetitionSequenceBase.current.GetCurrentScore()+(lastJumpScoreData.didLandInOil ? lastJumpScoreData.rawScore : 0);
		else if(cumulativeType == CumulativeType.Angle)
			return CompetitionSequenceBase.current.GetCurrentScore()+(lastJumpScoreData.didLandInOil ? lastJumpScoreData.rawScore : 0);
		return CompetitionSequenceBase.current.GetCurrentScore()+lastJumpScoreData.totalJudgeScore;
	}
	
	/// <summary>
	/// Only object-smash competitions require an oil landing; every other type passes this check.
	/// </summary>
	public override bool MetRequiredRequirements (ScoreData revealingScore)
	{
		if(cumulativeType == CumulativeType.ObjectSmash)
			return revealingScore.didLandInOil;
		return true;
	}
	
	/// <summary>
	/// Head pop-off and object smash both need an oil landing here; other types always pass.
	/// </summary>
	public override bool MetOptionalRequirements (ScoreData revealingScore)
	{
		if(cumulativeType == CumulativeType.HeadPopoff || cumulativeType == CumulativeType.ObjectSmash)
			return revealingScore.didLandInOil;
		return true;
	}
	
	/// <summary>
	/// Only head pop-off competitions ask for the score to be reset when bribing.
	/// </summary>
	public override bool ResetScoreOnBribe ()
	{
		if(cumulativeType == CumulativeType.HeadPopoff)
			return true;
		return false;
	}
	
	/// <summary>
	/// Gets the last jump score data for display.
	/// First, it checks if the last jump met certain requirements.
	/// If the jump was met, then we check to see if these are we are looking for judge points or raw points.
	/// </summary>
	/// <returns>
	/// The an int determining judge or raw points of the jump.
	/// </returns>
	public int GetLastJumpDisplayScore(){
		if(!MetRequiredRequirements(lastJumpScoreData))
		{
			// Return 0 because they didn't meet the requirements.
			return 0;
		}
		else
		{
			if(scoreGoalIsJudgePoints)
			{
				return lastJumpScoreData.totalJudgeScore;
			}
			else
			{
				return lastJumpScoreData.rawScore;
			}
		}
	}
	
	/// <summary>
	/// Boss mode numbers by mySequenceIndex modulo 3; for example, index 4 shows "Competition 2/3".
	/// Cup mode counts this league's cups under the Cup collection, adding 1 outside the postgame
	/// to name the next competition.
	/// </summary>
	protected override string GetCompetitionHeaderText()
	{
		int addforMainMenu = 1;
		if(NewMenuController.main.isPostgame)
			addforMainMenu = 0;
		if(modeType == ModeType.Boss)
			return "Competition " + ((mySequenceIndex % 3) + 1) + "/3";
		else if(modeType == ModeType.Cup){
			int numCompleted = 0;
			int numInLeague = 0;
			CumulativeScoreCompetition[] allCups = SequenceCollection.FindByMode(ModeType.Cup).GetComponentsInChildren<CumulativeScoreCompetition>();
			foreach(CumulativeScoreCompetition scoreCompetition in allCups)
			{
				if(scoreCompetition.modeType == ModeType.Cup)
				{
					if(scoreCompetition.mineCupType == mineCupType)
						numInLeague ++;
					if(scoreCompetition.mineCupType == mineCupType && scoreCompetition.hasBeenCompleted)
						numCompleted ++;
				}
			}
			// Keeps the header from showing a competition number beyond the league's count.
			if(numCompleted + addforMainMenu > numInLeague)
				numCompleted = numInLeague - addforMainMenu;
			// For example, with 4 cups all completed, on the main menu 5 exceeds 4, so
			// numCompleted drops to 3 and the header reads "Competition 4/4".
			return "Competition " + (numCompleted+addforMainMenu) + "/" + numInLeague;
		}
		return "Competition";
	}
	/// <summary>
	/// Won once the score has reached the goal, equality included.
	/// </summary>
	public override bool HasEnoughPointsToWin()
	{
		Debug.Log("TOTALSCOREGOAL: "+totalScoreGoal);
		Debug.Log("CURRENTSCORE: "+GetCurrentScore());
		return totalScoreGoal <= GetCurrentScore();
	}
}
