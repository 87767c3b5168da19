/*
 * Runs the tutorial as a competition coroutine that walks sequence.allPlatforms in order,
 * repeating each jump until it passes. Each attempt resets the zombie, runs the platform's story
 * actions and dialog, and optionally shows an ideal trajectory and a drag tracer. It then launches
 * and waits out the flight while StartPauseSequence freezes Time.timeScale to play instruction
 * actions. currentStartIndex is shared: the main loop keeps it equal to the platform index, and
 * the skip bribe moves it ahead. When diveNotInIdealTrajectory is raised, the attempt is cut short
 * and the next pass runs correction actions instead of the setup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : CompetitionSequenceBase
{
	private SubmenuController tapHereAnimation;
	private TutorialPathTracer pathTracer;
	/// <summary>
	/// Gates Update's tracer handling; it is set during setup of the first three platforms and
	/// cleared when each jump ends.
	/// </summary>
	private bool pathTracerAvailable;
	private LaunchPath idealTrajectory;
	
	// Variables for keeping track of the story
	private int maxAttempts;
	public int maxAttemptsDefault = 3;

	public override string GetCompetitionDisplayTitle ()
	{
		return "Tutorial";
	}
	
	public override IEnumerator RunCompetitionSequence()
	{
		currentStartIndex = 0;
		// Scene objects are found by exact name, so the scene must keep these names.
		LaunchPath launchPath = GameObject.Find("Launch Path").GetComponent<LaunchPath>();
		launchPath.hideWindIndicator = true;
		
		idealTrajectory = GameObject.Find("Launch Path Ideal Trajectory").GetComponent<LaunchPath>();
		idealTrajectory.hideWindIndicator = true;
		LaunchPath launchPathPreviousTrajectory = GameObject.Find("Launch Path - previous trajectory").GetComponent<LaunchPath>();

		GameObject tutorialDragger = GameObject.Find ("TutorialDragHere");
		pathTracer = tutorialDragger.GetComponent<TutorialPathTracer>();
		// The drag hint stays hidden until an attempt's dialog has finished.
		tutorialDragger.active = false;
		pathTracer.enabled = false;

		GameObject tapHereAnimationObject = GameObject.Find("TutorialTapHere");
		if (tapHereAnimationObject != null)
		{
			tapHereAnimation = tapHereAnimationObject.GetComponent<SubmenuController>();
		}
		
		tapHereAnimation.submenuActive = false;
		
		StatisticsManager.RegisterEvent("TutorialStarted");
		
		Hashtable emptyVariables = new Hashtable();

		if (storyOrder != null && storyOrder.Length > 0)
		{
			StatisticsManager.RegisterEvent("StoryCompetitionBegan", "Competition", storyOrder + "-" + gameObject.name, emptyVariables);
		}

		// Timed Flurry event, closed by endTimedEvent when the tutorial completes.
		FlurryAnalytics.logEvent("Tutorial Started", true);
		
		
		
		// Other
		LiveSpinMeter.main.mySubmenuController.submenuActive = false;

		for (int p = 0; p < sequence.allPlatforms.Length; p++)
		{
			// With the default config value of 1, index 2 is skipped. currentStartIndex still
			// advances, so it keeps matching p for the next platform.
			if (p == 2 && FuseConfig.GetInt("disableThirdTutorialDive", 1) == 1) // skip dive III
			{
				currentStartIndex += 1;
				continue;
			}


			CompetitionPlatform thisPlatform = sequence.allPlatforms[p];
			bool retryingJump = true;
			int attempts = 0;
			int timesMissedPool = 0;
			int timesMissedTrick = 0;
			// The bribe count restarts for each platform.
			current.timesBribedThisJump = 0;
			while (retryingJump)
			{
				// BribeToSkipLevel moves currentStartIndex past p while a menu waits; the for loop
				// then takes up that platform.
				if (currentStartIndex != p)
				{
					p = currentStartIndex - 1;
					break;
				}
				// Counts every pass, including passes that only rerun the ideal-trajectory
				// correction.
				attempts += 1;

				// A normal attempt runs the full setup. After an aborted dive the zombie is left
				// where it is and only the correction actions run.
				if (diveNotInIdealTrajectory == false)
				{
					StartPositions.main.ResetZombie(thisPlatform.jumpFrom);
					tutorialDragger.transform.position = ZombieControl.main.body.transform.position;
					InGameMenuController.main.ExitMenu();
					yield return StartCoroutine(RunStoryAction(thisPlatform.actionsBeforeJump));
					
					// Only platforms 0 to 2 get the path tracer and the drag hint.
					if (currentStartIndex < 3)
					{
						pathTracerAvailable = true;
					}

					InGameMenuController.main.mainLaunchPath.markGoodAndBadAims = thisPlatform.markGoodAndBadAims;
					 
					pathTracer.tutorialLaunchPath.markGoodAndBadAims = thisPlatform.markGoodAndBadAims;
					pathTracer.tutorialLaunchPathTargetVelocity = thisPlatform.idealTrajectory;
					if (thisPlatform.requireIdealTrajectory)
					{
						ShowIdealTrajectory(thisPlatform.idealTrajectory);
					}

					// The first platform keeps wind hidden; from the second on it is shown.
					if (p > 0)
					{
						launchPath.hideWindIndicator = false; // let jumper see the wind until they become good at detecting it
					}
					Wind.main.Set(thisPlatform.minWind, thisPlatform.maxWind);
					yield return new WaitForSeconds(0.2f);
					Dialog.AddStringsToDialogPool(thisPlatform.randomDialogStrings);
					Dialog.AddStringsToDialogPool(thisPlatform.jumpFrom.dialogTexts);			
					yield return StartCoroutine(Dialog.ShowRandomDialogFromPool());
					yield return new WaitForSeconds(0.2f);
					if (currentStartIndex < 3)
					{
						tutorialDragger.active = true;
					}
				}
				else
				{
					yield return StartCoroutine(RunStoryAction(thisPlatform.actionsIfNotInIdealTrajectory));
					diveNotInIdealTrajectory = false;
				}
				
				// BeginJump comes before the waits below. HideIdealTrajectoryAfterLaunching is
				// started but not awaited, so it hides the path alongside them once the zombie is
				// in flight.
				BeginJump(thisPlatform.requirements);
				SendMessage("ShowDialog", p);
				StartCoroutine(HideIdealTrajectoryAfterLaunching());
				yield return StartCoroutine(TutorialWaitForJumpToEnd(thisPlatform.pauseAfterSeconds1, thisPlatform.pauseAfterSeconds2, thisPlatform.actionsAfterFirstPause, thisPlatform.actionsAfterSecondPause, thisPlatform.actionsAfterThirdPause, thisPlatform.actionsAfterSwipingAttempted));
				// An aborted dive skips EndJump and scoring; the loop's next pass takes the
				// correction branch and clears the flag.
				if (diveNotInIdealTrajectory == true)
				{
					continue;
				}
		
				EndJump();
				
				pathTracerAvailable = false;
				// Platforms before the last are judged by landing in oil and by currentResult; the
				// last goes through the score board.
				if (p < sequence.allPlatforms.Length - 1)
				{
					if (lastJumpScoreData.didLandInOil == true)
					{
						// The zombie surfaces one second later whatever the result.
						ZombieControl.main.Invoke("RiseFromOil", 1);
						
						if (currentResult == JumpResult.JumpPassed)
						{
							retryingJump = false;
						}
						else
						{
							timesMissedTrick += 1;
							if (currentResult == JumpResult.JumpFailedByTrick)
							{
								if (cannonballing)
								{
									yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByCannonballing));
								}
								else
								{
									yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByTrick));
								}	
							}
							else if (currentResult == JumpResult.JumpFailedByCollision)
							{
								yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByCollision));
							}
							
							retryingJump = true;
						}
					}
					else
					{
						// Missing the pool leaves retryingJump true, so the same platform is tried
						// again.
						timesMissedPool += 1;
						yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByCollision));
					}
				}
				else
				{
					// On the last platform the score board is shown both for a pass and for a
					// trick failure.
					if (currentResult == JumpResult.JumpPassed)
					{
						yield return StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData));
	
						retryingJump = false;
					}
					else
					{
						if (currentResult == JumpResult.JumpFailedByTrick)
						{
							yield return StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData));
						}
						else if (currentResult == JumpResult.JumpFailedByCollision)
						{
							yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByCollision));
						}
						
						retryingJump = true;
					}
				}
				
				// Here currentStartIndex still equals p, so the zombie returns to the same
				// platform.
				if (retryingJump)
				{										
					StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
					tutorialDragger.transform.position = ZombieControl.main.dragStartsFrom.transform.position;
				}
				
				SpotlightCircle.FreeSpotlight();

				// wait one frame and jump to start
				yield return 0;
			}
			// A skipped platform is not passed, so it logs no completion.
			if (retryingJump)
			{
				continue;
			}
			
			// Per-platform analytics: pool misses, trick misses and attempts.
			Hashtable variables = new Hashtable();
			
			variables.Add("MissedPool", timesMissedPool);
			variables.Add("MissedTrick", timesMissedTrick);
			
			Dictionary<string, string> flurryVariables = new Dictionary<string, string>();
			flurryVariables.Add("MissedPool", timesMissedPool.ToString());
			flurryVariables.Add("MissedTrick", timesMissedTrick.ToString());
			flurryVariables.Add("Attempts", attempts.ToString());
			
			string evtName = "TutorialPlatform" + (currentStartIndex + 1) + "Completed"; // currentStartIndex has not been incremented yet
			
			StatisticsManager.RegisterEvent(evtName, "Attempts", attempts.ToString(), variables);
			FlurryAnalytics.logEventWithParameters(evtName, flurryVariables, false);

			// The index advances before actionsAfterPassing, so those actions already see the next
			// platform's index.
			InGameMenuController.main.ExitMenu();
			InGameMenuController.main.idealTrajectoryLaunchPath.showVelocity = Vector3.zero;
			currentStartIndex += 1; 
			yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterPassing));
		}
		
		
		// Records the last platform index as the highest reached.
		Score.highestPlatformInt =  sequence.allPlatforms.Length - 1;
		if (hasBeenCompleted == false)
		{
			hasBeenCompleted = true;
		}

		// CHECK IF THIS IS THE PLAYER'S FIRST TIME WINNING
		int firstPlayXP = 0;
		// The PlayerPrefs flag grants the 6 first-win XP only while it is still unset.
		if (PlayerPrefs.GetInt("HasWonTutorial", 0) == 0)
		{
			Debug.Log ("FIRST TIME WINNING");
			firstPlayXP = 6;
			PlayerPrefs.SetInt("HasWonTutorial", 1);
		}
		StatisticsManager.RegisterEvent("TutorialCompleted");
	
		if (storyOrder != null && storyOrder.Length > 0)
		{
			StatisticsManager.RegisterEvent("StoryCompetitionComplete", "Competition", storyOrder + "-" + gameObject.name, emptyVariables);
		}
		
		FlurryAnalytics.endTimedEvent("Tutorial Started");
		FlurryAnalytics.logEvent("Tutorial Completed", false);
		NewMenuController.DisplayPostgamePanelFromOtherScene(this, true, 4, biscuitsRunningTotal, biscuitRewardAfterPassing, firstPlayXP);			
	}
	
	protected override void Update()
	{
		base.Update();
		// Outside the tracer phase, the tracer is left in whatever state it had.
		if (pathTracerAvailable == false)
		{
			return;
		}

		if (ZombieControl.main.isDragging)
		{
			// only displays tracer when zombie is not being dragged
			pathTracer.enabled = false;
		}
		else
		{
			// While the zombie is neither dragged nor launchable, such as in flight, the tracer
			// keeps its last state.
			if (ZombieControl.main.canBeLaunched)
			{
				pathTracer.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Started by name so that StopCoroutine with the same string can cut it off; it keeps the tap
	/// prompt up every frame of the flight.
	/// </summary>
	private IEnumerator ShowTapAnimationAfterLaunching()
	{
		tapHereAnimation.animation.Play();
		while (ZombieControl.main.isInFlight)
		{
			tapHereAnimation.submenuActive = true;
			yield return null;
		}
		
		tapHereAnimation.submenuActive = false;
	}
	
	public override int GetCurrentScore()
	{
		return 0;
	}
	
	public override BribeOption[] GetBribeOptions()
	{
		// The skip option is offered only before the last platform. Its cost grows by 150 per
		// platform, for example 350 at index 1.
		if (current.currentStartIndex < sequence.allPlatforms.Length - 1) // next platform
		{
			BribeOption bribeAnother = new BribeOption("Judges, let's make a deal!\n" +
				"Chew those biscuits while I\njump one more time.", "Alright, you can try \none more time.\n\n- The Judges", 
				current.CalculateCurrentBribeCost(), null, BribeForExtraAttempt);
			BribeOption skipLevelBribe = new BribeOption("Judges, I have an offer!\n" +
				"Here's a proper brain snack\nif I can skip this platform.", "Alright, you can skip \nthis platform.\n\n- The Judges", 
				(200 + current.currentStartIndex * 150), null, BribeToSkipLevel);
			
			return new BribeOption[2]{bribeAnother, skipLevelBribe};
		}
		else
		{
			BribeOption bribeAnother = new BribeOption("Judges, let's make a deal!\n" +
				"Chew those biscuits while I\njump one more time.", "Alright, you can try \none more time.\n\n- The Judges", 
				current.CalculateCurrentBribeCost(), null, BribeForExtraAttempt);
			return new BribeOption[1]{bribeAnother};
		}
	}
	
	public override void SetCompetitionSpecificInfoFields (SubmenuController forInfoBoard, ScoreRequirements forRequirements) 
	{}

	public override void SetCompetitionSpecificScoreFields (SubmenuController forScoreBoard, ScoreData revealingScore, int judgeIndex) 
	{}

	public override void SetCompetitionSpecificVictoryFields (SubmenuController forVictoryBoard) 
	{}
	
	public override void SetPostgameRightSideFields (SubmenuController rightSide) 
	{}

	public override void SetPregameRightSideFields (SubmenuController rightSide) 
	{}

	
	public void BribeToSkipLevel(bool freeBribe)
	{
		// Moving currentStartIndex ahead is how RunCompetitionSequence learns of the skip: its
		// retry loop sees the index differ from p and restarts at the new platform.
		currentStartIndex += 1;
		// GetBribeOptions offers this only before the last platform, so the incremented index
		// stays within allPlatforms.
		StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
		
		InGameMenuController.main.previousJumpWasBribed = true;
		
		Dialog.AddStringsToDialogPool(new String[1] { "Was Bribed to skip: On to the next platform!" });
		
		// Reactivates the play button, found by scene name, so the player can resume.
		GameObject playButton = GameObject.Find("Play (play)");
		playButton.SetActiveRecursively(true);
		playButton.SendMessage("SetMenuActive", true);
		
		Debug.Log("Bribe button pressed");
	}

	
	public override void BribeForExtraAttempt(bool freeBribe)
	{
		maxAttempts += 1;
		
		InGameMenuController.main.previousJumpWasBribed = true;
		
		GameObject playButton = GameObject.Find("Play (play)");
		playButton.SetActiveRecursively(true);
		playButton.SendMessage("SetMenuActive", true);
		
		Debug.Log("Bribe button pressed");
	}
	
	public override void CompetitionEnded ()
	{
	}
	
	/// <summary>
	/// 0.8 is the needle's pass mark and 30 its maximum; the current value is the last jump's total
	/// judge score.
	/// </summary>
	public override float GetNeedlePass()
	{
		return 0.8f;
	}

	public override int GetNeedleMax()
	{
		return 30;
	}
	
	public override int GetNeedleCurrent()
	{
		return lastJumpScoreData.totalJudgeScore;
	}
	
	/// <summary>
	/// The preview starts at the zombie's angle reference point, and disallowBadJumps is turned on
	/// while it shows.
	/// </summary>
	private void ShowIdealTrajectory(Vector3 idealTrajectoryVector)
	{
		if (ZombieControl.main)
		{
			idealTrajectory.startFromPosition = ZombieControl.main.centerPointForAngleCalculation.position;
			ZombieControl.main.disallowBadJumps = true;
		}
		// The same vector also goes to the main launch path as its ideal velocity.
		idealTrajectory.showVelocity = idealTrajectoryVector;
		idealTrajectory.showingPath = true;	
	    InGameMenuController.main.mainLaunchPath.idealVelocity = idealTrajectoryVector;
	}
	
	private IEnumerator HideIdealTrajectoryAfterLaunching()
	{
		// Polls each frame until launch, then hides the preview.
		while (ZombieControl.main.isInFlight == false)
		{
			yield return null;
		}
			
		idealTrajectory.showingPath = false;

	}
	
	/// <summary>
	/// Waits out the aim phase and then the flight. A raised diveNotInIdealTrajectory ends it at
	/// once, which skips both the paused reset and GrantJumpAchievements.
	/// </summary>
	private IEnumerator TutorialWaitForJumpToEnd(float pauseAfterSeconds1, float pauseAfterSeconds2, StoryAction[] pause1Actions, StoryAction[] pause2Actions, StoryAction[] pause3Actions, StoryAction[] actionsAfterSwipingAttempted)
	{
		while (ZombieControl.main.canBeLaunched)
		{
			if (diveNotInIdealTrajectory == true)
			{
				yield break;
			}
			
			yield return 0;
		}
		
		// A crash ends the wait even if the zombie is still flagged as in flight.
		while (ZombieControl.main.isInFlight && ZombieControl.main.isCrashed == false)
		{
			if (diveNotInIdealTrajectory == true)
			{
				yield break;
			}
			
            // StartPauseSequence runs to the end of the flight, so this branch normally starts it
            // once per jump; with no timed freezes it ends at once, so a frame is let pass after it.
            if (paused == false)
            {
                yield return StartCoroutine(StartPauseSequence(pauseAfterSeconds1, pauseAfterSeconds2, pause1Actions, pause2Actions, pause3Actions, actionsAfterSwipingAttempted));
                yield return 0;
            }
            else
            {
				yield return 0;
			}
		}
		
		// Cleared so the next jump's flight starts a new pause sequence.
		paused = false;
		GrantJumpAchievements();
	}

    private IEnumerator StartPauseSequence(float pauseAfterSeconds1, float pauseAfterSeconds2, StoryAction[] pause1Actions, StoryAction[] pause2Actions, StoryAction[] pause3Actions, StoryAction[] actionsAfterSwipingAttempted)
    {
    	// With both pauses at 0 the sequence does nothing and leaves paused false.
    	if (pauseAfterSeconds1 == 0 && pauseAfterSeconds2 == 0)
    	{
    		yield break;
    	}

        // Spin input stays locked until the first pause's actions finish.
        ZombieControl.main.isSpinLocked = true;
        paused = true;
        // WaitForSeconds uses scaled time, so this wait counts game time before the first freeze.
        yield return new WaitForSeconds(pauseAfterSeconds1);
		Time.timeScale = 0;
        yield return StartCoroutine(RunStoryAction(pause1Actions));
		
		// The tap prompt is shown only on platforms 1 and 2.
		if (currentStartIndex == 1 || currentStartIndex == 2)
		{
			StartCoroutine("ShowTapAnimationAfterLaunching");
		}
        
        ZombieControl.main.isSpinLocked = false;
		Time.timeScale = 1;
        
        if (pauseAfterSeconds2 > 0)
        {
	        // The second window is timed with realtimeSinceStartup because swipe actions can set
	        // timeScale to 0 inside it.
	        float lastFrame = Time.realtimeSinceStartup;
	        float start = Time.realtimeSinceStartup;
	        float mouseUpTime = 0;
	        while ((Time.realtimeSinceStartup - start) < pauseAfterSeconds2)
	        {
		        // A swipe freezes time while its actions run, then resumes.
		        if (AttemptedSwipe())
		        {
		        	Debug.Log("ATTEMPTED SWIPE");
		        	Time.timeScale = 0; 
					yield return StartCoroutine(RunStoryAction(actionsAfterSwipingAttempted));
					Time.timeScale = 1;
		        }
		        
	        	if (Input.GetMouseButton(0) == false)
	        	{
	        		// Adds the real time since the last frame whenever mouse button 0 is up.
	        		// Example: with 0.1 s frames, the third frame without input brings the total
	        		// to 0.3 and ends the window.
	        		mouseUpTime += Time.realtimeSinceStartup - lastFrame;
	        	}
	        	lastFrame = Time.realtimeSinceStartup;
	        	
	        	// About a quarter second with no touch in total ends the window early and skips
	        	// the second pause; the taps for the rest of the flight still run.
	        	if (mouseUpTime > 0.25f)
	        	{
					Time.timeScale = 1;
		        	break; // most swipes don't happen all at once. They're usually part of a bigger gesture, so we shouldn't stop for them
	        	}
	        	
		        yield return null;
			}
			// Input held through the whole window leads to a freeze and the second pause's
			// actions.
			if (mouseUpTime <= 0.25f)
			{
				Time.timeScale = 0;
			
			
				if (currentStartIndex == 2)
				{
					StopCoroutine("ShowTapAnimationAfterLaunching");
					int ctr = 0;
					while (ctr < 2)
					{
						tapHereAnimation.submenuActive = false;
						yield return null; // need to go two frames:
						ctr += 1; // one for submenu to update, another for animation to update
					}
				} 
	        	yield return StartCoroutine(RunStoryAction(pause2Actions));
			}
        }
        Time.timeScale = 1;
        
        // For the rest of the flight, each swipe or tap start freezes time and runs its actions,
        // then resumes.
        while (ZombieControl.main.isInFlight)
        {
	        if (AttemptedSwipe())
	        {
	        	Debug.Log("ATTEMPTED SWIPE");
	        	Time.timeScale = 0; 
				yield return StartCoroutine(RunStoryAction(actionsAfterSwipingAttempted));
				Time.timeScale = 1;
	        }
	        if (Utilities.DidTapOrClickStart())
	        {
				Time.timeScale = 0;
				if (currentStartIndex == 2)
				{
					StopCoroutine("ShowTapAnimationAfterLaunching");
					int ctr = 0;
					while (ctr < 2)
					{
						tapHereAnimation.submenuActive = false;
						yield return null; // need to go two frames:
						ctr += 1; // one for submenu to update, another for animation to update
					}
				}
	            yield return StartCoroutine(RunStoryAction(pause3Actions));
				Time.timeScale = 1;
	        }


	       yield return null;
        }
        // Leaves time running normally, whichever path ended the sequence.
        Time.timeScale = 1;
    }

	/// <summary>
	/// Only the first touch counts, and a move of more than 50 pixels within one frame is a swipe.
	/// Example: a delta of (30, 40) has magnitude 50, which is not above the threshold, so it is
	/// not a swipe. Mouse input is never checked.
	/// </summary>
	private bool AttemptedSwipe()
	{
		float touchAxis = 0;
		if (Input.touchCount > 0)
		{
			touchAxis = Input.touches[0].deltaPosition.magnitude;
		}
		touchAxis = Mathf.Abs(touchAxis);
		Debug.Log("touchAxis: "+touchAxis);
		float threshold = 50;
		if (touchAxis > threshold)
		{
			return true;
		}
		
		return false;
	}
}
