/*
 * Runs a friend-mode dive over every platform of the sequence, and a bribe can repeat the same
 * platform instead of keeping the score. RunCompetitionSequence drives the jumps and waits on menu
 * coroutines. BribeForExtraAttempt sets didBribeForExtraAttempt, which the loop reads after the
 * leaderboard menu returns to decide between a retry and keeping the jump. currentScore is the sum
 * of each kept jump's raw score plus its win-streak bonus. CompetitionEnded adds any jump still on
 * the leaderboard menu before comparing with the stored friend high score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendModeCompetition : CompetitionSequenceBase
{
	/// <summary>
	/// Raw score of the attempt just finished. The next attempt, if it follows a bribe, measures
	/// its improvement against this value.
	/// </summary>
	private int previousScoreTotal;
	public int totalScoreGoal = 100;
	/// <summary>
	/// True when the attempt about to run or just run came after a bribe on the same platform;
	/// cleared on each new platform and whenever a jump is kept.
	/// </summary>
	public bool didBribeLastJump;
	/// <summary>
	/// Set once any attempt on the current platform passes; reset at the start of each platform.
	/// </summary>
	public bool jumpPassedOnce;
	public string mainMenuResultsScoreType = "Points earned:";
	public string mainMenuResultsScorePostString = "points";
	private SubmenuController tapHereAnimation;
	/// <summary>
	/// Count of all bribes in this dive, for the analytics events only; freeBribes counts the
	/// subset marked free.
	/// </summary>
	private int bribes;
	private int freeBribes;
	private int currentScore;
	/// <summary>
	/// Sums of totalPotentialPoints and recommededRawScore from the requirements of kept jumps
	/// only; bribed attempts add nothing.
	/// </summary>
	private int currentPotentialScore;
	private int currentRecommendedScore;
	/// <summary>
	/// Read by the run loop after the leaderboard menu: true means the attempt is discarded and the
	/// platform is jumped again.
	/// </summary>
	private bool didBribeForExtraAttempt;
	// The jump the leaderboard menu is showing, before the run loop has added it.
	private ScoreData pendingJumpScore;

	public override string GetCompetitionDisplayTitle()
	{
		return mySequenceCollection.myLevelDisplayMode;
	}

	public override IEnumerator RunCompetitionSequence()
	{
		GameObject tapHereAnimationObject = GameObject.Find("TutorialTapHere");
		GameObject.Find("TutorialDragHere").active = false;
		tapHereAnimation = tapHereAnimationObject.GetComponent<SubmenuController>();
		tapHereAnimation.submenuActive = false;
		Debug.Log ("Beginning Competition Sequence " + gameObject.name);

		// Local Flurry Code
		Hashtable variablesDiveBegan = new Hashtable(){
			{"PlayerLevel", Score.level},
			{"Score", currentScore},
			{"BiscuitBalance", Score.biscuitsRaw},
			{"CakeBalance", Score.cakes},
			{"NumberOfBribes", bribes},
			{"PlatformReached", currentStartIndex + 1},
			{"FreeBiscuitButtonUsed", freeBribes},
			{"PurchasesMade", Score.purchasesMade},
			{"BiscuitsSpent", Score.biscuitsSpent},
			{"CakesSpent", Score.cakesSpent},
			{"NumberOfFriends", FacebookLeaderboard.main.GetSortedLeaderboard().Count},
			{"BoostsUsed", InGameMenuController.main.boostsUsed}
		};

		// Same values as the Hashtable above, as strings, without PlatformReached and CakesSpent.
		// These are logged before the reset below, so Score and PlatformReached report what the
		// fields held when the run began.
		Dictionary<string, string> dictionaryDiveBegan = new Dictionary<string, string>();    // Dictionary for needed by FlurryAnalytics Version
		dictionaryDiveBegan.Add("NumberOfBribes", bribes.ToString());
		dictionaryDiveBegan.Add("PlayerLevel", Score.level.ToString());
		dictionaryDiveBegan.Add("Score", currentScore.ToString());
		dictionaryDiveBegan.Add("FreeBiscuitButtonUsed", freeBribes.ToString());
		dictionaryDiveBegan.Add("PurchasesMade", Score.purchasesMade.ToString());
		dictionaryDiveBegan.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
		dictionaryDiveBegan.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
		dictionaryDiveBegan.Add("CakeBalance", Score.cakes.ToString());
		dictionaryDiveBegan.Add("NumberOfFriends", FacebookLeaderboard.main.GetSortedLeaderboard().Count.ToString());
		dictionaryDiveBegan.Add("BoostsUsed", InGameMenuController.main.boostsUsed.ToString());

		// Log event
		StatisticsManager.RegisterEvent("FriendDiveStarted", variablesDiveBegan);
		FlurryAnalytics.logEventWithParameters("Friend Dive Started", dictionaryDiveBegan, false);

		// Fresh run state. platformIndex starts at -1 so the first increment makes it 0 for the
		// first platform.
		currentStartIndex = 0;
		currentScore = 0;
		int platformIndex = -1;
		isFirstJump = true;
		foreach(CompetitionPlatform thisPlatform in sequence.allPlatforms)
		{
			platformIndex++;
			// Forced true only to enter the attempt loop once. The loop clears it straight away,
			// and only a bribe sets it again.
			didBribeForExtraAttempt = true;
			AddDialogTextsFromPreviousJumpResults();
			jumpPassedOnce = false;
			didBribeLastJump = false;
			Wind.main.Set(thisPlatform.minWind, thisPlatform.maxWind);

			ScoreRequirements requirements = thisPlatform.requirements;
			current.timesBribedThisJump = 0;
			while(didBribeForExtraAttempt)
			{
				didBribeForExtraAttempt = false;
				// Uses currentStartIndex, not thisPlatform. It only advances when a jump is kept,
				// so it stays on this platform for a bribed retry.
				StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
				yield return StartCoroutine(RunStoryAction(thisPlatform.actionsBeforeJump));
				yield return StartCoroutine(InGameMenuController.main.InfoMenu(thisPlatform.jumpFrom, requirements, -1, -1, true));
				InGameMenuController.main.ExitMenu();		
				BeginJump(requirements);				
				yield return new WaitForSeconds(0.2f);
				Dialog.AddStringsToDialogPool(thisPlatform.randomDialogStrings);
				Dialog.AddStringsToDialogPool(thisPlatform.jumpFrom.dialogTexts);
				yield return StartCoroutine(Dialog.ShowRandomDialogFromPool());
				
				yield return new WaitForSeconds(0.2f);
				yield return StartCoroutine(WaitForJumpToEnd());
				EndJump();
				lastJumpScoreData.isFriendMode = true;
				// Improvement is only measured for an attempt that follows a bribe. For example, a
				// first try of 12 and a bribed retry of 18 give scoreImprovedBy 6, and a normal
				// jump gives 0.
				if (didBribeLastJump)
				{
					lastJumpScoreData.scoreImprovedBy = lastJumpScoreData.rawScore - previousScoreTotal;
				}
				else
				{
					lastJumpScoreData.scoreImprovedBy = 0;
				}
				previousScoreTotal = lastJumpScoreData.rawScore;

				yield return StartCoroutine(ShowPostJumpMenu(lastJumpScoreData, thisPlatform));
				if (lastJumpScoreData != null)
				{
					// Held here while the leaderboard menu shows currentScore plus this jump, so
					// CompetitionEnded can count it if the dive ends during that menu. It is
					// cleared once the menu returns.
					pendingJumpScore = lastJumpScoreData;
					yield return StartCoroutine(InGameMenuController.main.FacebookLeaderboardMenu(platformIndex, currentScore + lastJumpScoreData.rawScore));
					pendingJumpScore = null;
					// No bribe was taken, so the jump is kept: its raw score, streak bonus and
					// requirement sums are added. A bribe instead marks the next attempt as a
					// bribed retry and adds nothing.
					if (!didBribeForExtraAttempt)
					{
						currentScore += lastJumpScoreData.rawScore;
						currentScore += FriendModeWinStreak.CalculateScoreBonus(lastJumpScoreData);
						currentPotentialScore += lastJumpScoreData.myRequirements.totalPotentialPoints;
						currentRecommendedScore += lastJumpScoreData.myRequirements.recommededRawScore;
						didBribeLastJump = false;
					}
					else
					{
						didBribeLastJump = true;
					}
				}
				// After-passing actions run for every attempt, whether kept or bribed.
				SpotlightCircle.FreeSpotlight();                 
				yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterPassing));
				// Advancing only for a kept jump is what makes the ResetZombie call above return
				// to the same platform on a retry.
				if (!didBribeForExtraAttempt)
				{
					currentStartIndex ++;
				}
				if (lastJumpScoreData.WasJumpPassed())
				{
					jumpPassedOnce = true;
				}
			}
			// Only the first platform's attempts, retries included, run with isFirstJump true.
			isFirstJump = false;
		}
	}
	public override int GetCurrentScore()
	{
		return currentScore;
	}
	
	/// <summary>
	/// In judge-point mode every platform is worth 30. Otherwise each platform adds the smallest
	/// totalPotentialPoints among its requirement options; for example, options of 50 and 40 add
	/// 40.
	/// </summary>
	public int CalculateTotalPossiblePoints()
	{
		if (scoreGoalIsJudgePoints)
		{
			return sequence.allPlatforms.Length * 30;
		}
		int total = 0;
		for (int i = 0; i < sequence.allPlatforms.Length; i ++)
		{
			int minPossible = 999999;
			for (int j = 0; j < sequence.allPlatforms[i].allRequirements.Length; j ++)
			{
				minPossible = Mathf.Min(minPossible, sequence.allPlatforms[i].allRequirements[j].totalPotentialPoints);
			}
			total += minPossible;
		}
		return total;
	}
	
	/// <summary>
	/// Shows the landing angle with a trailing "*", 30 judge points per platform as available, and
	/// totalScoreGoal as required.
	/// </summary>
	public override void SetCompetitionSpecificInfoFields(SubmenuController forInfoBoard, ScoreRequirements forRequirements)
	{
		forInfoBoard.SetBoardFieldText("Field Angle Required", string.Format("{0}*", forRequirements.landingAngleTargetRange));
		forInfoBoard.SetBoardFieldText("Field Total Points Available", CountTotalPoints());
		forInfoBoard.SetBoardFieldText("Field Total Points Required", totalScoreGoal);
	}
	
	public void SetMainMenuFields()
	{
		base.SetMainMenuFields();
	}
	
	public override void SetPregameRightSideFields(SubmenuController rightSide)
	{
	}
	
	/// <summary>
	/// Labels the postgame score with the two inspector strings, so the wording can change without
	/// code.
	/// </summary>
	public override void SetPostgameRightSideFields(SubmenuController rightSide)
	{
		rightSide.SetBoardFieldText("Text Score Description", mainMenuResultsScoreType);
		rightSide.SetBoardFieldText("Text Score Postfix", mainMenuResultsScorePostString);
	}

	/// <summary>
	/// Analytics are logged first, then the high score is checked against the final total and the
	/// win streak is saved.
	/// </summary>
	public override void CompetitionEnded()
	{
		int numInvitesSent = PlayerPrefs.GetInt("NumTimesInvitedFriends", 0);

		FlurryAnalytics.endTimedEvent("Competition Begun Friend Dive");
		
		Hashtable variablesDiveEnded = new Hashtable(){
			{"PlayerLevel", Score.level},
			{"Score", currentScore},
			{"BiscuitBalance", Score.biscuitsRaw},
			{"CakeBalance", Score.cakes},
			{"NumberOfBribes", bribes},
			{"PlatformReached", currentStartIndex + 1},
			{"FreeBiscuitButtonUsed", freeBribes},
			{"PurchasesMade", Score.purchasesMade},
			{"BiscuitsSpent", Score.biscuitsSpent},
			{"CakesSpent", Score.cakesSpent},
			{"NumberOfFriends", FacebookLeaderboard.main.GetSortedLeaderboard().Count},
			{"BoostsUsed", InGameMenuController.main.boostsUsed},
			{"NumFriendInvitesSent", numInvitesSent}
		};
		
		Dictionary<string, string> dictionaryDiveEnded = new Dictionary<string, string>();    // Dictionary for needed by FlurryAnalytics Version
		dictionaryDiveEnded.Add("NumberOfBribes", bribes.ToString());
		dictionaryDiveEnded.Add("PlayerLevel", Score.level.ToString());
		dictionaryDiveEnded.Add("Score", currentScore.ToString());
		dictionaryDiveEnded.Add("FreeBiscuitButtonUsed", freeBribes.ToString());
		dictionaryDiveEnded.Add("PurchasesMade", Score.purchasesMade.ToString());
		dictionaryDiveEnded.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
		dictionaryDiveEnded.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
		dictionaryDiveEnded.Add("CakeBalance", Score.cakes.ToString());
		dictionaryDiveEnded.Add("NumberOfFriends", FacebookLeaderboard.main.GetSortedLeaderboard().Count.ToString());
		dictionaryDiveEnded.Add("BoostsUsed", InGameMenuController.main.boostsUsed.ToString());
		dictionaryDiveEnded.Add("NumFriendInvitesSent", numInvitesSent.ToString());
		
		// Log event
		StatisticsManager.RegisterEvent("FriendDiveEnded", variablesDiveEnded);
		FlurryAnalytics.logEventWithParameters("Friend Dive Ended", dictionaryDiveEnded, false);


		bool newFriendHighScore = false;
		int oldHighScore = 0;
		// The previous high score is copied to the leaderboard before any save, so it keeps the
		// old value even when a new record is stored below.
		FacebookLeaderboard.main.oldHighScore = FacebookLeaderboard.main.GetHighScore();
		// A jump still waiting on the leaderboard menu is added here with its streak bonus, which
		// matches the total shown there; a jump the run loop already added is not added again.
		int friendDiveNewScore = currentScore + (pendingJumpScore != null ? pendingJumpScore.rawScore + FriendModeWinStreak.CalculateScoreBonus(pendingJumpScore) : 0);
		// Only a strictly higher total is saved. For example, currentScore 40 plus a pending jump
		// of 15 with bonus 5 gives 60, which replaces a stored 55 but not a stored 60.
		if (friendDiveNewScore > FacebookLeaderboard.main.GetHighScore())
		{
			newFriendHighScore = true;
			oldHighScore = FacebookLeaderboard.main.GetHighScore();
			FacebookLeaderboard.main.SaveHighScore(friendDiveNewScore);
		}
		// lastScore is set for every ended dive, record or not.
		FacebookLeaderboard.main.lastScore = friendDiveNewScore;
		FriendModeWinStreak.main.SaveWinStreak();
	}
	
	/// <summary>
	/// 30 per platform, the same maximum as GetNeedleMax.
	/// </summary>
	public int CountTotalPoints()
	{
		return sequence.allPlatforms.Length * 30;
	}

	public override void SetCompetitionSpecificScoreFields(SubmenuController forScoreBoard, ScoreData revealingScore, int judgeIndex)
	{
		forScoreBoard.SetBoardFieldText("Field Angle Required", string.Format("{0}*", revealingScore.myRequirements.landingAngleTargetRange));
		forScoreBoard.SetBoardFieldText("Field Objects Smashed", 0);
		// The running total only appears from judge index 3 on, and it includes the jump being
		// revealed.
		if (judgeIndex >= 3)
		{
			forScoreBoard.SetBoardFieldText("Field Score Total", currentScore + revealingScore.rawScore);
		}
		forScoreBoard.SetBoardFieldText("Field Score Goal", totalScoreGoal);
		float totalRecommended = (float)currentRecommendedScore + 
			(scoreGoalIsJudgePoints? revealingScore.myRequirements.recommendedJudgePoints :
				revealingScore.myRequirements.recommededRawScore);
	}
	
	/// <summary>
	/// The goal is spread evenly over the platforms and truncated. For example, 100 over 3
	/// platforms gives 33.33, cast to 33, so a score of 33 succeeds. Judge points or raw score are
	/// compared depending on the mode.
	/// </summary>
	public bool WasJumpSuccessful(ScoreData scoreData)
	{
		float scoreGoalPerJumpAverage = (float)totalScoreGoal / (float)sequence.allPlatforms.Length;

		if(scoreGoalIsJudgePoints)
		{
			return scoreData.totalJudgeScore >= (int)scoreGoalPerJumpAverage;
		}
		return scoreData.rawScore >= (int)scoreGoalPerJumpAverage;
	}
	
	public override void SetCompetitionSpecificVictoryFields(SubmenuController forVictoryBoard)
	{
		forVictoryBoard.SetBoardFieldText("Field Score", currentScore);
		forVictoryBoard.SetBoardFieldText("Field Score Goal", CalculateTotalPossiblePoints());
	}
	
	/// <summary>
	/// One option only: an extra attempt at the current bribe cost, with BribeForExtraAttempt as
	/// the callback.
	/// </summary>
	public override BribeOption[] GetBribeOptions()
	{
		return new BribeOption[] {new BribeOption("Judges, let's make a deal!\nChew those biscuits while I\njump one more time.",
		                                          "Alright, but no more \nwithout more biscuits!\n\n- The Judges", 
		                                          current.CalculateCurrentBribeCost(), null, BribeForExtraAttempt)};
	}
	

	/// <summary>
	/// Only sets state for the run loop and counts the bribe; the loop does the retry once the
	/// leaderboard menu returns. The play button is then reactivated by name.
	/// </summary>
	public override void BribeForExtraAttempt(bool freeBribe)
	{
		bribes ++;

		if (freeBribe)
		{
			freeBribes++;
		}

		InGameMenuController.main.previousJumpWasBribed = true;
		didBribeForExtraAttempt = true;
		GameObject playButton = GameObject.Find("Play (play)");
		playButton.SetActiveRecursively(true);
		
		playButton.SendMessage("SetMenuActive",true);
		Debug.Log("Bribe button pressed");

	}
	
	/// <summary>
	/// Stored in PlayerPrefs, so the level persists between sessions and defaults to 0.
	/// </summary>
	public static int multiplierLevel
	{
		get
		{
			return PlayerPrefs.GetInt("FriendDiveMultiplierLevel", 0);
		}
		set
		{
			PlayerPrefs.SetInt("FriendDiveMultiplierLevel", value);
		}
	}

////// Jump Score Zone Overrides

	public override float GetNeedlePass()
	{
		// Pass mark as a fraction of the 30-point needle: for example, 18 required judge points
		// give 0.6.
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
		// Reads the last finished jump, so it is only meaningful after EndJump has filled
		// lastJumpScoreData.
		return lastJumpScoreData.totalJudgeScore;
	}
}
