/*
 * Drives the in-game menu boards of a dive competition: pause, pre-jump info, the post-jump score
 * reveal, bribe accepted and denied, boost, friend leaderboard, game over and victory, plus a
 * store overlay. Each screen method switches a set of SubmenuController panels on or off, mostly
 * between a SpinnyBoard3D front-buffer render, a back-buffer render and a Spin. The coroutine
 * screens mostly end by waiting in WaitForPlayButton until PlayButton sets a shared flag.
 * Mode-specific boards come from CompetitionSequenceBase.current through lazily cached properties.
 * ScoreBoard stores the ScoreData it reveals in lastRevealedScore, which the later bribe, store,
 * game-over and friend-mode methods read, while Update moves the needles every frame toward
 * targets set during the reveal.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake publishes the instance through the static main, and several methods also reach this object
/// through main, so only one controller should be live at a time.
/// </summary>
public class InGameMenuController : MonoBehaviour
{

	// the AD NEWS
	[HideInInspector]
	public string bandageSpriteId;
	bool adsEnabled = false;
	/// <summary>
	/// This class only sets it true, in DismissInfoCard, and never reads or clears it.
	/// </summary>
	public bool dismissInfoCard;
	
	void DismissInfoCard()
	{
		dismissInfoCard = true;
	}
	
	/// <summary>
	/// Assigned in Awake; a second instance would overwrite it.
	/// </summary>
	public static InGameMenuController main;
	public SubmenuController pauseMenu;
	/// <summary>
	/// Switched together by the ingameButtonsEnabled setter; element 0 also feeds that property's
	/// getter.
	/// </summary>
	public SubmenuController[] ingameButtons;
	public SubmenuController ingameSpinMeter;
	public SubmenuController playButton;
	public SubmenuController infoButton;
	public SubmenuController tutorialOkButton;
	public SubmenuController storeRails;
	public SubmenuController biscuitsStore;
	public SubmenuController cacesStore;
	public SubmenuController boostDeniedBoard;
	/// <summary>
	/// Store panel that _OpenStore shows and _CloseStore hides. The denied branches choose it: the
	/// biscuits store from BribeMenu, the cakes store from the boost purchase. It stays null until
	/// one of them runs.
	/// </summary>
	private SubmenuController openStore;
	public GameObject closeStoreButton;
	/// <summary>
	/// Running count of biscuits committed by accepted bribes while this controller lives;
	/// BribeMenu adds the selected option's biscuitsRequired.
	/// </summary>
	public int biscuitsSpent;
	/// <summary>
	/// Incremented once per successful boost purchase in _BoostWinStreakButton.
	/// </summary>
	public int boostsUsed;
	public SubmenuController boostBoard;
	
	/// <summary>
	/// Duration in seconds of each pass/fail icon pop, passed through FlashIcon to FlashSprite.
	/// </summary>
	public float passFailMarkAnimationSpeed = 0.5f;
	/// <summary>
	/// Spacing in seconds between the three judge reveals in ScoreBoard. The wait after each reveal
	/// subtracts that judge hand's transitionDuration, so with 0.4 and a 0.25 s transition the
	/// extra pause is 0.15 s.
	/// </summary>
	public float delayBetweenJudges = 0.4f;
	
	public SubmenuController defaultScoreBoard;
	/// <summary>
	/// Lazy cache behind scoreBoard. Once filled it is returned as is, so a different competition
	/// only takes effect after something sets it back to null or the cached board is destroyed.
	/// </summary>
	public SubmenuController _cachedScoreboard;
	
	public SubmenuController defaultInfoBoard;
	public SubmenuController _cachedDefaultInfoBoard;
	public SubmenuController defaultGameOverBoard;
	public SubmenuController _cachedDefaultGameOverBoard;
	public SubmenuController defaultVictoryBoard;
	public SubmenuController _cachedDefaultVictoryBoard;
	public SubmenuController defaultBribeAcceptedBoard;
	public SubmenuController _cachedDefaultBribeAcceptedBoard;
	public SubmenuController defaultBribeDeniedBoard;
	public SubmenuController defaultBribeDeniedBoardNoAds;
	public SubmenuController _cachedDefaultBribeDeniedBoard;
	public SubmenuController pauseBoard;
	/// <summary>
	/// Searched by GetBoardByName after the standard boards, so a standard board wins when both
	/// share a name.
	/// </summary>
	public SubmenuController[] nonStandardBoards;
	public SubmenuController signBackground;
	public SubmenuController judgeGraphics;
	/// <summary>
	/// ScoreBoard indexes this 0 to 2, one hand per judge, so it must hold at least three entries;
	/// SetJudgeHands(false) hides all of them.
	/// </summary>
	public SubmenuController[] judgeHands;
	/// <summary>
	/// Filled from revealingScore.judges when scores are shown as numbers; fields beyond the judges
	/// array keep their previous text.
	/// </summary>
	public tk2dTextMesh[] fieldsJudgeRatings;
	public tk2dAnimatedSprite[] spriteJudgeHeads;
	public SubmenuController signPole;
	public SubmenuController restartGameButton;
	public SubmenuController levelSelectButton;
	public SubmenuController levelSelectButtonLeft;
	public SubmenuController bribeButton;
	public SubmenuController boostButton;
	public SubmenuController rotateHuboButton;
	public GameObject bribeButtonClock;
	
	public GameObject friendWinStreakField;
	public GameObject bribeButtonFreeBiscuits;
	public GameObject bribeButtonClockBellRight;
	public GameObject bribeButtonClockBellLeft;
	public tk2dTextMesh bribeButtonLableText;

	public UIButton rotateHuboUIButton;
	
	public tk2dTextMesh boostButtonCountdownTimer;
	
	/// <summary>
	/// Per-judge waits used by BiscuitAnimationHelper, run one after another. With {2,0,0}, judge 0
	/// starts eating after 2 s and judges 1 and 2 start right after it. The array needs at least
	/// three entries.
	/// </summary>
	public float[] delayBeforeEatBiscuitsAnimation = new float[]{2,0,0};
	
	/// <summary>
	/// Sprite ids that FlashIcon and ShowReqsInSubmenu write into check and icon fields through
	/// SetBoardSpriteIndex.
	/// </summary>
	public int successSpriteID = 27;
	public int failureSpriteID = 10;
	public int headFirstSpriteID = 13;
	public int feetFirstSpriteID = 11;
	public int forwardFlipSpriteID = 29;
	public int backwardFlipSpriteID = 0;
	public int soundOnSpriteID = 24;
	public int soundOffSpriteID = 23;
	
	// slow-motion jump computation magic
	public LaunchPath mainLaunchPath;
	public LaunchPath idealTrajectoryLaunchPath;
	[HideInInspector]
	public Vector3 previousJumpVector {
		get {
			// Stored as three separate PlayerPrefs floats so it lasts between sessions; keys that
			// were never written read as 0, so the first read gives Vector3.zero.
			return new Vector3(PlayerPrefs.GetFloat("previousJumpVector.x",0), PlayerPrefs.GetFloat("previousJumpVector.y",0), PlayerPrefs.GetFloat("previousJumpVector.z",0));
		}
		set {
			// Each axis is written on its own. PlayerPrefs.Save is not called here, so writing to
			// disk follows the library's normal save timing.
			PlayerPrefs.SetFloat("previousJumpVector.x", value.x);
			PlayerPrefs.SetFloat("previousJumpVector.y", value.y);
			PlayerPrefs.SetFloat("previousJumpVector.z", value.z);
		}
	}
	/// <summary>
	/// Set true by the screens that show a menu and cleared by ExitMenu.
	/// </summary>
	public bool isMenuShowing = false;
	/// <summary>
	/// Backing value for ingameButtonsEnabled. The setter compares against this field, not against
	/// the buttons' actual state.
	/// </summary>
	private bool _ingameButtonsEnabled;
	
	// menu specific support vars
	public bool previousJumpSucceeded = false;
	/// <summary>
	/// ScoreBoard recomputes these failure-reason flags at its start and then reads them to choose
	/// the sticky-note text and the dialog lines.
	/// </summary>
	public bool previousJumpFailedByDirection = false;
	public bool previousJumpFailedByTrick = false;
	public bool previousJumpSpinWasWrongDirection = false;
	public bool previousJumpFailedByPoints = false;
	public bool previousJumpFailedByCollision = false;
	public bool previousJumpFailedByExtraRequirements = false;
	public bool previousJumpSpunTooFar = false;
	public bool previousJumpFailedByCannonballing = false;
	public bool previousJumpWasBribed = false;
	public int previousHighScore;
	
		
	

	// Score Board Support
	public int lastJumpScore;
	/// <summary>
	/// Score on display. ScoreBoard sets it; GameOverMenu, VictoryMenu, BribeMenu,
	/// FacebookLeaderboardMenu, _CloseStore and the friend-mode field writer read it later. Those
	/// need a ScoreBoard to have run first, except GameOverMenu, which has its own fallback.
	/// </summary>
	ScoreData lastRevealedScore;
	public GameObject biscuitBakerIndicator;
	
	/// <summary>
	/// Divisor for the int overload of SetNeedleAngle; ScoreBoard sets it from the competition just
	/// before the final needle move.
	/// </summary>
	int needleMax;
	int needleValue;
	/// <summary>
	/// Needle goal in 0..1. UpdateNeedlePosition eases needleNormCurrent toward it, and
	/// GetNeedleAngle maps it to degrees.
	/// </summary>
	public float needleNormTarget;
	float needleNormCurrent;
	/// <summary>
	/// Normalized units per second, so at 1 the needle crosses its full range in one second.
	/// ShakeNeedleCoroutine also derives its wobble size from it.
	/// </summary>
	float needleNormMoveSpeed = 1f;
	/// <summary>
	/// Pass-mark position in 0..1, taken from the competition at the start of ScoreBoard.
	/// </summary>
	float needleNormPass;
	
	/// <summary>
	/// True while ShakeNeedleCoroutine owns the needle rotation; UpdateNeedlePosition skips its own
	/// write meanwhile.
	/// </summary>
	bool needlePositionCoroutineIsRunning;
	/// <summary>
	/// Motion state from the previous frame, used to decide when a shake starts and in which
	/// direction.
	/// </summary>
	bool needleWasMovingLastFrame;
	bool needleWasMovingUpwardLastFrame;
	
	public Transform scoreNeedle;
	public Transform passNeedle;
	/// <summary>
	/// Degree ranges that the 0..1 norms map onto through Lerp; both needles turn about
	/// scoreNeedleRotAxis.
	/// </summary>
	public float scoreNeedleMinimumAngle = 0.0f;
	public float scoreNeedleMaximumAngle = 180.0f;
	public float passNeedleMinimumAngle = 0.0f;
	public float passNeedleMaximumAngle = 180.0f;
	public Vector3 scoreNeedleRotAxis = Vector3.forward;
	
	/// <summary>
	/// Optional. When assigned, a new best total shows it, and SpawnStars waits for its animation
	/// before spawning particles.
	/// </summary>
	public SubmenuController spriteNewBestScore;
	public GameObject newBestScoreParticlesPrefab;
	
	// end score board support
	
    public SubmenuController tapToContinue;
	
	/// <summary>
	/// Set by FacebookLeaderboardMenu when the final platform's dive is shown. That is its only
	/// assignment, so it stays true afterwards and changes the leaderboard layout and
	/// EndCompetitionButtonInstant.
	/// </summary>
	bool lastDive;
	
	public SubmenuController defeatLable;
	
	public GameObject stickynoteBreakPrefab;
	
	//Bribe Board Support
	
	public int bribeOptionIndex;
	/// <summary>
	/// Choices cycled by the SwitchBribeButton coroutines; bribeOptionIndex must stay a valid index
	/// into this array.
	/// </summary>
	public BribeOption[] bribeOptions;
	/// <summary>
	/// Cleared at the start of InfoMenu and set by an accepted BribeMenu. It gates the bribe clock
	/// and the final-dive bribe button on the leaderboard, and chooses reset or warning in
	/// _CloseStore.
	/// </summary>
	public bool bribed;
	public GameObject biscuitAnimationParent;
	
	
	// display helpers
	bool playButtonPressed = false;
	/// <summary>
	/// Set only by PauseMenu. PlayButton uses it to restore the spin meter and in-game buttons once
	/// after a pause.
	/// </summary>
	public bool playOrPauseMenuActive;
	
	/// <summary>
	/// Snapshot of the bribe button's visibility taken when the store opens, so
	/// StoreButtonBuyBiscuits can show the button again after a purchase.
	/// </summary>
	bool bribeButtonShowing;
	/// <summary>
	/// Tracks whether the ad window is open; the window-open and window-close ad events flip it.
	/// </summary>
	public bool adShowing;
	
	//Sound:
	public AudioClip soundCheckmarkAppears;
	public AudioClip soundFailureMarkAppears;
	public AudioClip soundBribeAlarmClockTicking;
	public AudioClip soundBribeAlarmClockBell;
	
	void Awake(){
		// Unity runs a scene's Awake calls before its Start calls, so main is ready for other
		// objects' Start methods.
		main = this;
	}
	void Start(){
		// This applies only while a splash screen exists. A MuteSetting of 1, which is also the
		// result for an unset key, silences audio by zeroing the listener volume and disabling
		// AudioMuter.
		if(SplashScreen.main != null){
			if(PlayerPrefs.GetInt("MuteSetting", 1) == 1){
				AudioMuter.main.enabled = false;
				AudioListener.volume = 0;
			}
		}
		
		LoadingBlock.main.Hide();
		// The next board spin is suppressed here, and the splash is hidden one second later by
		// HideSplashScreen.
		SpinnyBoard3D.main.SuppressNextSpin();
		StartCoroutine(HideSplashScreen());
		// Highest ladder platform reached, defaulting to 0, used to choose bandageSpriteId. That
		// id stays null when no LadderBandanas instance exists.
		int highestPlatform = PlayerPrefs.GetInt("Ladder_highestPlatform", 0);

		if (LadderBandanas.main != null)
		{
			bandageSpriteId = LadderBandanas.main.GetBandageSpriteIdFromHighestPlatform(highestPlatform);
		}
		else
		{
			bandageSpriteId = null;
		}

	}
	
    void OnEnable()
	{
		// Each handler added here is removed in OnDisable, so the static ad events hold no
		// reference to this instance while it is disabled or destroyed.
		SuperSonicManager.brandConnectWindowWillOpenEvent += brandConnectWindowWillOpenEvent;
		SuperSonicManager.brandConnectWindowDidCloseEvent += brandConnectWindowDidCloseEvent;
		SuperSonicManager.brandConnectDidFinishAdEvent += brandConnectDidFinishAdEvent;
		SuperSonicManager.brandConnectNoMoreOffersEvent += brandConnectNoMoreOffersEvent;
		SuperSonicManager.brandConnectDidInitWithCampaignInfoEvent += brandConnectDidInitWithCampaignInfoEvent;
		SuperSonicManager.brandConnectDidFailInitWithErrorEvent += brandConnectDidFailInitWithErrorEvent;
	}
	
	
	void OnDisable()
	{
		// Remove all event handlers
		SuperSonicManager.brandConnectWindowWillOpenEvent -= brandConnectWindowWillOpenEvent;
		SuperSonicManager.brandConnectWindowDidCloseEvent -= brandConnectWindowDidCloseEvent;
		SuperSonicManager.brandConnectDidFinishAdEvent -= brandConnectDidFinishAdEvent;
		SuperSonicManager.brandConnectNoMoreOffersEvent -= brandConnectNoMoreOffersEvent;
		SuperSonicManager.brandConnectDidInitWithCampaignInfoEvent -= brandConnectDidInitWithCampaignInfoEvent;
		SuperSonicManager.brandConnectDidFailInitWithErrorEvent -= brandConnectDidFailInitWithErrorEvent;
	}


    IEnumerator HideSplashScreen(){
	
		// WaitForSeconds uses scaled time, so this stalls while Time.timeScale is 0.
		yield return new WaitForSeconds(1.0f);
		SplashScreen.Hide();
	}

    public SubmenuController scoreBoard{
        get{
			// Resolved once: the current competition's board for its mode when one exists,
			// otherwise the default. Unity's null check also treats a destroyed cached board as
			// missing, so the board is resolved again.
			if(_cachedScoreboard == null){
				if(CompetitionSequenceBase.current){
					_cachedScoreboard = CompetitionSequenceBase.current.scoreBoardForMode;
				} else {
					_cachedScoreboard = defaultScoreBoard;
				}
			}
			
			return _cachedScoreboard;
		}
	}
	
    public SubmenuController infoBoard{
        get{
            // Same lazy resolution as scoreBoard, applied to the info board.
            if (_cachedDefaultInfoBoard == null){
                if (CompetitionSequenceBase.current){
                    _cachedDefaultInfoBoard = CompetitionSequenceBase.current.infoBoardForMode;
                }
                else{
                    _cachedDefaultInfoBoard = defaultInfoBoard;
                }
            }

            return _cachedDefaultInfoBoard;
        }
    }
	
	public SubmenuController gameOverBoard{
		get{
			if(_cachedDefaultGameOverBoard == null){
				if(CompetitionSequenceBase.current){
					_cachedDefaultGameOverBoard = CompetitionSequenceBase.current.gameOverBoardForMode;
				} else {
					_cachedDefaultGameOverBoard = defaultGameOverBoard;
				}
			}
			return _cachedDefaultGameOverBoard;
		}
	}

	public SubmenuController victoryBoard{
		get{
			if(_cachedDefaultVictoryBoard == null){
				if(CompetitionSequenceBase.current){
					_cachedDefaultVictoryBoard = CompetitionSequenceBase.current.victoryBoardForMode;
				} else {
					_cachedDefaultVictoryBoard = defaultVictoryBoard;
				}
			}
			return _cachedDefaultVictoryBoard;
		}
	}
	
	public SubmenuController bribeAcceptedBoard{
		get{
			if(_cachedDefaultBribeAcceptedBoard == null){
				if(CompetitionSequenceBase.current){
					_cachedDefaultBribeAcceptedBoard = CompetitionSequenceBase.current.bribeAcceptedBoardForMode;
				} else {
					_cachedDefaultBribeAcceptedBoard = defaultBribeAcceptedBoard;
				}
			}
			return _cachedDefaultBribeAcceptedBoard;
		}
	}
	
	public SubmenuController bribeDeniedBoard{
		get{
			if(_cachedDefaultBribeDeniedBoard == null){
				if(CompetitionSequenceBase.current){
					_cachedDefaultBribeDeniedBoard = CompetitionSequenceBase.current.bribeDeniedBoardForMode;
				} else {
					_cachedDefaultBribeDeniedBoard = defaultBribeDeniedBoard;
				}
			}
			
			//Got the default.....but BC ads are disabled
			if(FuseConfig.GetInt("EnableFreeBiscuitsBribeButton", 1) == 0 || GameConfig.GetConfig<bool>("SupersonicAdsEnabled", true) == false){
				// Transform.Find with a plain name looks only at direct children of the board's
				// parent, matching the exact name.
				Transform trans = _cachedDefaultBribeDeniedBoard.transform.parent.Find(_cachedDefaultBribeDeniedBoard.name + " No Ads");
				if(trans != null){
					SubmenuController noAdsBoard = trans.GetComponent<SubmenuController>();
					
					if(noAdsBoard == null){
						Debug.Log("Found " + trans.name + " but it didn't have a submenu controller");
					} else {
						_cachedDefaultBribeDeniedBoard = noAdsBoard;
					}
				} else {
					Debug.Log("Could not find " + _cachedDefaultBribeDeniedBoard.name + " No Ads");
				}
			}
			
			return _cachedDefaultBribeDeniedBoard;
		}
	}
	
	public SubmenuController[] allStandardBoards{
		get{
			// Builds a new array on each call from the default fields, not from the mode-resolved
			// boards; entries may be null.
			return new SubmenuController[]{
				defaultScoreBoard,
				defaultInfoBoard,
				pauseBoard,
				defaultBribeAcceptedBoard,
				defaultBribeDeniedBoard,
				defaultGameOverBoard,
				defaultVictoryBoard};
		}
	}
	
	/// <summary>
	/// Returns the first board whose GameObject name compares equal, checking the standard boards
	/// first and then nonStandardBoards. Null entries are skipped, and null comes back when nothing
	/// matches. Callers here use the result for "Board FB Leaderboard" without a check, so that
	/// board must be in one of the lists.
	/// </summary>
	public SubmenuController GetBoardByName(string boardName)
	{
		foreach (SubmenuController board in allStandardBoards)
		{
			if (board && board.gameObject.name.CompareTo(boardName) == 0)
			{
				return board;
			}
		}
		foreach (SubmenuController board in nonStandardBoards)
		{
			if (board && board.gameObject.name.CompareTo(boardName) == 0)
			{
				return board;
			}
		}
		return null;
	}
	
	public bool ingameButtonsEnabled{
		get{
			// When buttons exist, the getter reports the first button's live state, which can
			// differ from the last value set if other code toggled that button.
			if(ingameButtons.Length > 0){
				return ingameButtons[0].submenuActive;
			} else {
				return _ingameButtonsEnabled;
			}
		}
		set{
			// Acts only when the value differs from the backing field, so setting the same value
			// twice does nothing, even if the buttons were changed elsewhere.
			if(value != _ingameButtonsEnabled){
				for(int i = 0; i < ingameButtons.Length; i++){
					//Buttons like pause, and friends jumps (ouch those are gross) are exempt from this...
					if(ingameButtons[i] == infoButton){
						// The info button follows the new value here; its whole object is set below.
						ingameButtons[i].submenuActive = value;
					}else {
						ingameButtons[i].submenuActive = value;
					}
				}
				// In Tutorial mode the info button's object stays inactive whatever value is set;
				// in other modes it follows the value. This reads CompetitionSequenceBase.current,
				// so a competition must be current whenever the value changes.
				if (CompetitionSequenceBase.current.modeType == ModeType.Tutorial)
				{
					infoButton.gameObject.SetActiveRecursively(false);
				}
				else
				{
					infoButton.gameObject.SetActiveRecursively(value);
				}
				_ingameButtonsEnabled = value;
			}
		}
	}
	
	
	/// <summary>
	/// Shows the pause board with play and restart and hides the other boards, then waits for
	/// PlayButton and closes the menu with ExitMenu. playOrPauseMenuActive is set first so that
	/// PlayButton restores the spin meter and in-game buttons.
	/// </summary>
	public IEnumerator PauseMenu() {
		playOrPauseMenuActive = true;
		
		main.ingameButtonsEnabled = false;
		ingameSpinMeter.submenuActive = false;
		pauseMenu.submenuActive = true;
		playButton.submenuActive = true;
		defeatLable.submenuActive = false;
		
		tutorialOkButton.submenuActive = false;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = false;
		boostBoard.submenuActive = false;
		pauseBoard.submenuActive = true;
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		levelSelectButtonLeft.submenuActive = false;
		restartGameButton.submenuActive = true;
		// In Friend mode, HideBribeButton also commits the win streak, so pausing commits it too.
		HideBribeButton();
		gameOverBoard.submenuActive = false;
		judgeGraphics.submenuActive = false;
		signBackground.submenuActive = true;
		rotateHuboButton.submenuActive = false;
		
		signPole.submenuActive = true;
		
		isMenuShowing = true;
		
		SlowMotion.main.EndSlowMoWithBackAnimation();
		
		yield return StartCoroutine(WaitForPlayButton());
		ExitMenu();
	}
	
	/// <summary>
	/// Reveals a jump's score in timed stages: setup and a 1 s pause, then 2 s with the judges
	/// idle, then three judge reveals spaced by delayBetweenJudges. Each reveal is followed by a
	/// mode-specific field update and its checks: angle, extra and dive-in after judge 0,
	/// somersault after judge 1, needle and overall pass after judge 2. The method then shows
	/// failure notes and the biscuit reward, offers bribe or boost, waits for play and breaks the
	/// notes.
	/// </summary>
	public IEnumerator ScoreBoard(ScoreData revealingScore) {
		if(revealingScore == null){
			Debug.LogError("no score data!");
		}
		// Stored first so the later menus read this score.
		lastRevealedScore = revealingScore;
        // The pass needle is placed at once; the score needle is reset below and moves only after
        // the third judge.
        needleNormPass = CompetitionSequenceBase.current.GetNeedlePass();
		UpdatePassNeedlePosition();
		
		// The friend-mode improvement note is hidden now and shown near the end only when the
		// score changed.
		SubmenuController facebookStickyBG = GetBoardFieldsSubmenu(scoreBoard, "New Best Jump Score Sticky");
		if(facebookStickyBG){
			facebookStickyBG.submenuActive = false;
		}

		// pre-game setup
		JudgeAnimationControl.SetJudgeAnimations("OffScreen", -1);
		ingameSpinMeter.submenuActive = false;
		defeatLable.submenuActive = false;
		pauseMenu.submenuActive = false;
		infoBoard.submenuActive = false;
		// A board named "Board FB Leaderboard" must be findable, since the result is used without
		// a null check.
		SubmenuController fbLeaderboard = GetBoardByName("Board FB Leaderboard");
		fbLeaderboard.submenuActive = false;
		scoreBoard.submenuActive = true;
		pauseBoard.submenuActive = false;
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		levelSelectButtonLeft.submenuActive = false;
		playButton.submenuActive = false;
		HideBribeButton();
		gameOverBoard.submenuActive = false;
		judgeGraphics.submenuActive = true;
		signBackground.submenuActive = true;
		rotateHuboButton.submenuActive = false;
		boostBoard.submenuActive = false;
        
		signPole.submenuActive = true;

		SlowMotion.main.EndSlowMoWithBackAnimation();
      	
		// Outside Friend mode, the judges' signs from the last jump are retired after their
		// animation.
		if(CompetitionSequenceBase.current.modeType != ModeType.Friend){
			JudgeSignControl.main.StartCoroutine(JudgeSignControl.main.DeactivateSignsAfterAnimation());
		}
		
		RotationHelper.SetRotationHelperVisible(false);

		// Every check field is cleared before the reveal, and each one is filled in later by
		// FlashIcon.
		SetBoardFieldActiveState(scoreBoard, "Checkmark Jump", false);
		SetBoardFieldActiveState(scoreBoard, "Checkmark SS", false);
		SetBoardFieldActiveState(scoreBoard, "Checkmark Angle", false);
		SetBoardFieldActiveState(scoreBoard, "Checkmark Extra", false);
		SetBoardFieldActiveState(scoreBoard, "Checkmark DiveIn", false);

		previousJumpFailedByTrick = false;
		previousJumpFailedByPoints = false;
		previousJumpFailedByDirection = false;
		previousJumpFailedByCollision = false;
		// Only the extra-requirement and overall pass results are known at this point; the other
		// failure flags start false and are set below.
		previousJumpFailedByExtraRequirements = !revealingScore.DidMeetExtraRequirements();
		previousJumpWasBribed = false;
		previousJumpSpinWasWrongDirection = false;
		previousJumpSpunTooFar = false;
		previousJumpFailedByCannonballing = false;
		previousJumpSucceeded = revealingScore.WasJumpPassed();
		
		// With boolean judging, signs replace the numbers and no rating text is written. Otherwise
		// only as many rating fields as the score has judges are filled.
		if(CompetitionSequenceBase.current.displayJudgeScoreAsBoolean){
			JudgeSignControl.main.DeactivatePreviousSigns();
		} else {
			for (int i = 0; i < fieldsJudgeRatings.Length; i++)
			{
				//for CS we don't get all the judges, leave them blank
				if (i < revealingScore.judges.Length)
				{
					fieldsJudgeRatings[i].text = revealingScore.judges[i].ToString();
				}
			}
		}

        ShowReqsInSubmenu(scoreBoard, revealingScore.myRequirements);
		

        SetBoardFieldText(scoreBoard, "Field Judge Points Required", revealingScore.myRequirements.requiredJudgePoints, true);
		SetBoardFieldText(scoreBoard, "Field Judge Points", 0, true);
		scoreBoard.SetBoardFieldText("Field Angle", string.Format("{0}*", 0));
		SetBoardFieldText(scoreBoard, "Text Jump Success", string.Empty);
		
		SetBoardFieldText(scoreBoard, "Text Needle Label", CompetitionSequenceBase.current.scoreBoardNeedleDescriptionText);
		
		// Cup, Boss and Daily modes leave the target where it was; other modes start the reveal
		// from zero.
		if (CompetitionSequenceBase.current.modeType != ModeType.Cup && CompetitionSequenceBase.current.modeType != ModeType.Boss && CompetitionSequenceBase.current.modeType != ModeType.Daily)
		{
			SetNeedleAngle(0);
		}

        // Diagnoses a failed somersault. Wrong direction takes precedence over spinning too far,
        // and cannonballing is recorded on its own. For example, a clockwise requirement with 400°
        // turned counter-clockwise and 50° clockwise counts as wrong direction, while 900°
        // clockwise against a 720° requirement counts as spun too far.
        if (!revealingScore.DidMeetSomersaultRequirements())
        {
            if ((revealingScore.myRequirements.spinIsClockwise && revealingScore.CCWAngleDegreesTurned > revealingScore.CWAngleDegreesTurned)
                || (!revealingScore.myRequirements.spinIsClockwise && revealingScore.CWAngleDegreesTurned > revealingScore.CCWAngleDegreesTurned))
			{
                previousJumpSpinWasWrongDirection = true;
            }
            else if (Mathf.Abs(revealingScore.CCWAngleDegreesTurned - revealingScore.CWAngleDegreesTurned) > revealingScore.myRequirements.spinRequired)
            {
                previousJumpSpunTooFar = true;
            }
            if (revealingScore.wasContractedAtLanding)
            {
                previousJumpFailedByCannonballing = true;
            }

            previousJumpFailedByTrick = true;
			
			// Dialog hints are skipped in the "Kiddie" level; the same guard wraps every hint
			// below.
			if(Application.loadedLevelName.CompareTo("Kiddie") != 0){
				if(previousJumpSpinWasWrongDirection){
					Dialog.AddStringsToDialogPool(new string[]{"Let's try to spin the\nright way this time."});
				} else if (previousJumpSpunTooFar){
					Dialog.AddStringsToDialogPool(new string[]{"I've gotta spin more"});
				} else {
					Dialog.AddStringsToDialogPool(new string[]{"I guess I need to \nspin more."});
				}
			}
        }
		
		// Each sticky-note panel may be missing from a board, so it is null-checked before use,
		// except the smashed note further down.
		SubmenuController bgFailureReasonSS = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Trick");
		SubmenuController bgFailureReasonAngle = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Angle");
		SubmenuController bgFailureReasonHeadOff = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Lose Head");
		SubmenuController bgSuccessReward = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Total");
		SubmenuController bgFailureReasonSmash = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Smashed");
		
		if(bgFailureReasonSS) bgFailureReasonSS.submenuActive = false;
		if(bgFailureReasonAngle) bgFailureReasonAngle.submenuActive = false;
		if(bgFailureReasonHeadOff) bgFailureReasonHeadOff.submenuActive = false;
		if(bgSuccessReward) bgSuccessReward.submenuActive = false;
		if(bgFailureReasonSmash) bgFailureReasonSmash.submenuActive = false;
		
		yield return new WaitForSeconds(1.0f);
		
		
		JudgeSignControl.main.MakeAllBribeSignsInactive();
		
		pauseMenu.submenuActive = true;
		isMenuShowing = true;

		SpotlightCircle.LockSpotlight(ZombieControl.main.transform);
		
		JudgeAnimationControl.SetJudgeAnimations("Idle", -1);
		SetBoardFieldText(scoreBoard, "Field Biscuits", Score.biscuits, true);
		SetBoardFieldText(scoreBoard, "Field Score", 0, true);

		// The third argument is the number of judges revealed so far: 0 here, then 1, 2 and 3
		// after each judge.
		CompetitionSequenceBase.current.SetCompetitionSpecificScoreFields(scoreBoard, revealingScore, 0);

		yield return new WaitForSeconds(2.0f);

		// Judge bands are: below 4 low, below 7 mid, below 10 good, and 10 or more high. For
		// example, a score of 7 plays GoodScore.
		int thisJudge = 0;
		if(!CompetitionSequenceBase.current.displayJudgeScoreAsBoolean){
			judgeHands[thisJudge].submenuActive = true;
			if(revealingScore.judges[thisJudge] < 4) {
				JudgeAnimationControl.SetJudgeAnimations("LowScore", thisJudge);
			}else if(revealingScore.judges[thisJudge] < 7) {
				JudgeAnimationControl.SetJudgeAnimations("MidScore", thisJudge);
			}else if(revealingScore.judges[thisJudge] < 10) {
				JudgeAnimationControl.SetJudgeAnimations("GoodScore", thisJudge);
			}else{
				JudgeAnimationControl.SetJudgeAnimations("HighScore", thisJudge);
			}
			// After the hand's transition, the points field shows the partial judge score for the
			// number of judges revealed so far.
			yield return new WaitForSeconds(judgeHands[thisJudge].transitionDuration);
			
			SetBoardFieldText(scoreBoard, "Field Judge Points", revealingScore.GetPartialJudgeScore(thisJudge + 1));
		}else{
			yield return new WaitForSeconds(judgeHands[thisJudge].transitionDuration);
		}
		
		CompetitionSequenceBase.current.SetCompetitionSpecificScoreFields(scoreBoard, revealingScore, thisJudge + 1);
		
		// Each check is skipped when the board lacks that field, and GetBoardField records the
		// absence in the field-error list.
		if(GetBoardField(scoreBoard, "Checkmark Angle")){
			bool isCheckmark = false;
			isCheckmark = revealingScore.DidMeetAngleRequirements();
			
			StartCoroutine(FlashIcon(scoreBoard, "Checkmark Angle", isCheckmark?successSpriteID:failureSpriteID, passFailMarkAnimationSpeed));
			if(isCheckmark){
				if(soundCheckmarkAppears){
					audio.PlayOneShot(soundCheckmarkAppears);
				}
			} else {
				if(soundFailureMarkAppears){
					audio.PlayOneShot(soundFailureMarkAppears);
				}
			}
		}
		
	
		if(GetBoardField(scoreBoard, "Checkmark Extra")){
			bool isCheckmark = false;
			isCheckmark = revealingScore.DidMeetExtraRequirements();
			
			StartCoroutine(FlashIcon(scoreBoard, "Checkmark Extra", isCheckmark?successSpriteID:failureSpriteID, passFailMarkAnimationSpeed));
			if(isCheckmark){
				if(soundCheckmarkAppears){
					audio.PlayOneShot(soundCheckmarkAppears);
				}
			} else {
				if(soundFailureMarkAppears){
					audio.PlayOneShot(soundFailureMarkAppears);
				}
			}
			
			Debug.Log("Checkmark Extra: " + isCheckmark);
		}
		
		if(GetBoardField(scoreBoard, "Checkmark DiveIn")){
			bool isDiveInCheckmark = revealingScore.didLandInOil;
			
			StartCoroutine(FlashIcon(scoreBoard, "Checkmark DiveIn", isDiveInCheckmark?successSpriteID:failureSpriteID, passFailMarkAnimationSpeed));
			if(isDiveInCheckmark){
				if(soundCheckmarkAppears){
					audio.PlayOneShot(soundCheckmarkAppears);
				}
			} else {
				if(soundFailureMarkAppears){
					audio.PlayOneShot(soundFailureMarkAppears);
				}
			}
			
			Debug.Log("Checkmark DiveIn: " + isDiveInCheckmark);
		}
		
		
		// Angles above 90 are folded back, so 120 becomes 60, and the jump is marked as failed by
		// landing orientation.
		int displayedAngle = Mathf.RoundToInt(revealingScore.angleEntered);
		
		if(displayedAngle > 90){
			Debug.Log("Angle is above 90! This should never happen! But I'll take care of it and make it look pretty anyway...sheesh....");
			displayedAngle = (180 - displayedAngle);
			previousJumpFailedByDirection = true;
			if(Application.loadedLevelName.CompareTo("Kiddie") != 0){
				Dialog.AddStringsToDialogPool(new string[] { "I should try landing \n" + (Score.main.levelReqs.isHeader ? "headfirst" : "feetfirst") + " this time." });
			}
		}
		
		// The angle is shown only for a landing in the oil; otherwise the field reads "---". A
		// rounded angle of exactly 0 in the oil logs the ZombieSniper achievement.
		if(revealingScore.didLandInOil){
			SetBoardFieldText(scoreBoard, "Field Angle", string.Format("{0}*", displayedAngle));
			
			if(displayedAngle == 0){
				AchievementManager.LogAchievement(Achievement.ZombieSniper);
			}
		} else {
			SetBoardFieldText(scoreBoard, "Field Angle", "---");
		}
		
		
		
		// Field Score changes in two steps: after the first judge it shows the angle-scaled raw
		// score, and after the second judge the full raw score.
		SetBoardFieldText(scoreBoard, "Field Score", revealingScore.rawScoreFromScalingAngle);

		if(revealingScore.didLandInOil){
			ZombieControl.main.RiseFromOil();
		}

		yield return new WaitForSeconds(delayBetweenJudges-judgeHands[0].transitionDuration);
		thisJudge = 1;

		if(!CompetitionSequenceBase.current.displayJudgeScoreAsBoolean){
			judgeHands[thisJudge].submenuActive = true;
			if(revealingScore.judges[thisJudge] < 4) {
				JudgeAnimationControl.SetJudgeAnimations("LowScore", thisJudge);
			}else if(revealingScore.judges[thisJudge] < 7) {
				JudgeAnimationControl.SetJudgeAnimations("MidScore", thisJudge);
			}else if(revealingScore.judges[thisJudge] < 10) {
				JudgeAnimationControl.SetJudgeAnimations("GoodScore", thisJudge);
			}else{
				JudgeAnimationControl.SetJudgeAnimations("HighScore", thisJudge);
			}
			yield return new WaitForSeconds(judgeHands[1].transitionDuration);
			SetBoardFieldText(scoreBoard, "Field Judge Points", revealingScore.GetPartialJudgeScore(thisJudge + 1));
		}else{
			yield return new WaitForSeconds(judgeHands[1].transitionDuration);
		}
		
		CompetitionSequenceBase.current.SetCompetitionSpecificScoreFields(scoreBoard, revealingScore, thisJudge + 1);
		
		if(GetBoardField(scoreBoard, "Checkmark SS")){
			bool isCheckmark = false;
			isCheckmark = revealingScore.DidMeetSomersaultRequirements();
			
			StartCoroutine(FlashIcon(scoreBoard, "Checkmark SS", isCheckmark?successSpriteID:failureSpriteID, passFailMarkAnimationSpeed));
			
			if(isCheckmark){
				if(soundCheckmarkAppears){
					audio.PlayOneShot(soundCheckmarkAppears);
				}
			} else {
				if(soundFailureMarkAppears){
					audio.PlayOneShot(soundFailureMarkAppears);
				}
			}
		}
		
		SetBoardFieldText(scoreBoard, "Field Score", revealingScore.rawScore);
		
		SetBoardFieldText(scoreBoard, "Field Objects Smashed", revealingScore.objectsSmashed);
		yield return new WaitForSeconds(delayBetweenJudges-judgeHands[1].transitionDuration);

		thisJudge = 2;
		if(!CompetitionSequenceBase.current.displayJudgeScoreAsBoolean){
			judgeHands[thisJudge].submenuActive = true;
			if(revealingScore.judges[thisJudge] < 4) {
				JudgeAnimationControl.SetJudgeAnimations("LowScore", thisJudge);
			}else if(revealingScore.judges[thisJudge] < 7) {
				JudgeAnimationControl.SetJudgeAnimations("MidScore", thisJudge);
			}else if(revealingScore.judges[thisJudge] < 10) {
				JudgeAnimationControl.SetJudgeAnimations("GoodScore", thisJudge);
			}else{
				JudgeAnimationControl.SetJudgeAnimations("HighScore", thisJudge);
			}
			yield return new WaitForSeconds(judgeHands[2].transitionDuration);
			SetBoardFieldText(scoreBoard, "Field Judge Points", revealingScore.GetPartialJudgeScore(thisJudge + 1));
		}else{
			yield return new WaitForSeconds(judgeHands[2].transitionDuration);
		}

		CompetitionSequenceBase.current.SetCompetitionSpecificScoreFields(scoreBoard, revealingScore, thisJudge + 1);

		// The needle range and value come from the competition after the last judge. needleMax has
		// to be set before the int overload of SetNeedleAngle divides by it.
		needleMax = CompetitionSequenceBase.current.GetNeedleMax();
		SetNeedleAngle( CompetitionSequenceBase.current.GetNeedleCurrent());
		
		if(CompetitionSequenceBase.current.displayJudgeScoreAsBoolean){
			// With boolean judging, the congratulation signs need both a successful jump and the
			// optional requirements; anything else shows failure signs.
			if(CompetitionSequenceBase.current.WasJumpSuccessful(revealingScore) && CompetitionSequenceBase.current.MetOptionalRequirements(revealingScore)){
				Debug.Log("Activating congrats");
				JudgeSignControl.main.ActivateRandomCongratsSigns();
			}else{
				Debug.Log("Activating fail signs");
				JudgeSignControl.main.ActivateRandomFailureSigns();
			}
		}
		
		StartCoroutine(FlashIcon(scoreBoard, "Checkmark Jump", previousJumpSucceeded?successSpriteID:failureSpriteID, passFailMarkAnimationSpeed));
		if(previousJumpSucceeded){
			if(soundCheckmarkAppears){
				audio.PlayOneShot(soundCheckmarkAppears);
			}
		} else {
			if(soundFailureMarkAppears){
				audio.PlayOneShot(soundFailureMarkAppears);
			}
		}
      
		if (previousJumpSucceeded) {
			ZombieControl.main.SetVictoryPose();
		} else {
			ZombieControl.main.SetFailurePose();
		}

		ZombieHeadAnimations.main.readyToShowVictoryOrFailure = true;
		
		if (CompetitionSequenceBase.current.modeType == ModeType.Friend)
		{
			// After a 0.8 s pause, a passed friend dive raises the streak, unless it was a bribed
			// retry of a dive already passed once or the streak is at its maximum. A failed dive
			// warns the streak instead. A passed dive that does not qualify leaves the streak
			// unchanged.
			yield return new WaitForSeconds(0.8f);
			
			FriendModeCompetition friendModeCompetition = CompetitionSequenceBase.current as FriendModeCompetition;
			if (friendModeCompetition.currentResult == JumpResult.JumpPassed && !(friendModeCompetition.didBribeLastJump && friendModeCompetition.jumpPassedOnce) && !FriendModeWinStreak.main.IsWinStreakMaxed())
			{
				FriendModeWinStreak.main.IncrementWinStreak();

				audio.PlayOneShot(soundCheckmarkAppears);
			}
			else if (friendModeCompetition.currentResult != JumpResult.JumpPassed)
			{
				FriendModeWinStreak.main.WarnWinStreak();

				audio.PlayOneShot(soundFailureMarkAppears);
			}
			SetRighthandBoardFieldsFriendMode(scoreBoard);
		}
		
		if(previousJumpSucceeded) {
			SetBoardFieldText(scoreBoard, "Text Jump Success", "Jump succeeded!");
		}else{
			SetBoardFieldText(scoreBoard, "Text Jump Success", "Jump failed!");
		}
		yield return new WaitForSeconds(delayBetweenJudges-judgeHands[2].transitionDuration);
		
        // The angle note text is chosen in this order: not landing in the oil first, then wrong
        // orientation, then the belly-flop requirement, which picks horizontal or vertical advice.
        if(!revealingScore.DidMeetAngleRequirements()){
			
			if(bgFailureReasonAngle){
				bgFailureReasonAngle.submenuActive = true;
			}
			
			if(!revealingScore.didLandInOil){
				SetBoardFieldText(scoreBoard, "Field Stickynote Angle", "Land in\nthe pool");
			} else if(previousJumpFailedByDirection){
	
				SetBoardFieldText(scoreBoard, "Field Stickynote Angle", "Try landing " + (
				                                                                          revealingScore.myRequirements.isHeader?"\nhead first!":"\nfeet first!"
				                                                                          ));
			}else if(revealingScore.myRequirements.bellyFlop){
				SetBoardFieldText(scoreBoard, "Field Stickynote Angle", "Get more\nhorizontal!");
			} else {
				SetBoardFieldText(scoreBoard, "Field Stickynote Angle", "Get more\nvertical!");
			}
        }
		
		// The smashed note is used without a null check, so boards that require smashing must
		// contain it.
		if(!revealingScore.DidMeetExtraRequirements() && revealingScore.myRequirements.requireSmashObjects){
			
			bgFailureReasonSmash.submenuActive = true;
			SetBoardFieldText(scoreBoard, "Field Stickynote Smashed", "Smash\nmore stuff!");
		}
		
		if(bgFailureReasonSS){
			if(previousJumpFailedByTrick){
				bgFailureReasonSS.submenuActive = true;
			}
			else{
				bgFailureReasonSS.submenuActive = false;
			}
		}
		
		// The head-off note is shown when the head stayed on, and shown with pool text when the
		// head came off outside the oil; otherwise it is hidden. The trick-note texts in the
		// following else-if chain are written only when the board has no head-off note.
		if(bgFailureReasonHeadOff){
			if(!revealingScore.headDidPopOff){
				bgFailureReasonHeadOff.submenuActive = true;
			}
			else if (!revealingScore.didLandInOil)
			{
				bgFailureReasonHeadOff.submenuActive = true;
				SetBoardFieldText(scoreBoard, "Field Stickynote Lose Head", "Land in\nthe pool!");
			} else {
				bgFailureReasonHeadOff.submenuActive = false;
			}
		} else if(previousJumpSpunTooFar){
			SetBoardFieldText(scoreBoard, "Field Stickynote Trick", "Spin\nless!");
		} else if(!previousJumpSucceeded){
			SetBoardFieldText(scoreBoard, "Field Stickynote Trick", "Spin\nmore!");
		} else {
			SetBoardFieldText(scoreBoard, "Field Stickynote Trick", "Try\nAgain!");
		}
		
		// The reward is looked up from the needle's target angle in degrees, not from the eased
		// position shown on screen.
		int biscuitReward = Score.main.GetBiscuitReward(GetNeedleAngle());
		
		if(bgSuccessReward){
			// The reward note appears only for a passed jump worth at least one biscuit, although
			// its text is written whenever the reward is positive.
			bgSuccessReward.submenuActive = previousJumpSucceeded && biscuitReward >= 1;
		}
		
		if(biscuitReward >= 1){
			SetBoardFieldText(scoreBoard, "Field Stickynote Total", "+" + biscuitReward.ToString());
		}
		
		if(biscuitReward >= 1){
			SetBoardFieldText(scoreBoard, "Field Stickynote XP", "+" + Score.CalculateXPAddedFromBiscuits(biscuitReward) + " xp");
		}
		
		if (previousJumpSucceeded){
			restartGameButton.submenuActive = false;
			// Friend dives scale the reward by the leaderboard multiplier and round it, so 5
			// biscuits at 1.2 give 6, before adding it to the competition's running total.
			int multipliedBiscuits = biscuitReward;
			
			if(CompetitionSequenceBase.current.modeType == ModeType.Friend && FacebookLeaderboard.main != null){
				multipliedBiscuits = Mathf.RoundToInt(multipliedBiscuits * FacebookLeaderboard.main.GetFriendDiveBiscuitMultiplier());
			}
			
			CompetitionSequenceBase.current.biscuitsRunningTotal += multipliedBiscuits;
			Debug.Log ("BRT: " + CompetitionSequenceBase.current.biscuitsRunningTotal);
  		} else{
			restartGameButton.submenuActive = false;
			// A failed jump also marks the level to advance on the next start.
			previousJumpFailedByPoints = true;
			if(Application.loadedLevelName.CompareTo("Kiddie") != 0){
				Dialog.AddStringsToDialogPool(new string[]{"Pretty close last time, \nI need to aim a bit better."});
			}
			Score.needsToAdvanceLevelOnStart = true;
		} 

		yield return new WaitForSeconds(0.5f);
		
		SetBoardFieldText(scoreBoard, "Field Biscuits", Score.biscuits);
		
		playButton.submenuActive = true;
		// Friend mode always offers the boost and bribe buttons here. Outside Friend mode, the
		// bribe button appears only when the score asks for it, the mode is not Tutorial, and the
		// points are not already enough to win.
		if(revealingScore.isFriendMode){
			bribeOptions = CompetitionSequenceBase.current.GetBribeOptions();

			ShowBoostButton();
			ShowBribeButton();

			// The improvement note shows the difference with its sign; a difference of zero leaves
			// the note hidden.
			if(revealingScore.scoreImprovedBy > 0){
				facebookStickyBG.submenuActive = true;
				SetBoardFieldText(scoreBoard, "Field Stickynote Jump Score", "+" + Mathf.Abs(revealingScore.scoreImprovedBy));
			} else if(revealingScore.scoreImprovedBy < 0){
				facebookStickyBG.submenuActive = true;
				SetBoardFieldText(scoreBoard, "Field Stickynote Jump Score", "-" + Mathf.Abs(revealingScore.scoreImprovedBy));
			}
		}
		Debug.Log("HAS ENOUGH POINTS TO WIN: " + CompetitionSequenceBase.current.HasEnoughPointsToWin());
        if (revealingScore.showBribeButton && CompetitionSequenceBase.current.modeType != ModeType.Tutorial && !CompetitionSequenceBase.current.HasEnoughPointsToWin())
        {
            bribeOptions = CompetitionSequenceBase.current.GetBribeOptions();

            ShowBribeButton();
        }

 		// Blocks until PlayButton is pressed; then the reward, angle and trick notes break away.
 		yield return StartCoroutine(WaitForPlayButton());
		BreakAllStickyNotes();
        
	}

	/// <summary>
	/// Maps a raw value onto 0..1 using needleMax, so 30 of 60 gives 0.5, which GetNeedleAngle
	/// turns into 90 with the default 0..180 range. needleMax must be nonzero for a finite result.
	/// </summary>
	public void SetNeedleAngle(int newValue)
	{//how much will the next judge take away?
		needleNormTarget = (float)newValue/(float)needleMax;
	}

	/// <summary>
	/// This overload stores an already normalized target as is.
	/// </summary>
	public void SetNeedleAngle(float newNormValue)
	{//how much will the next judge take away?
		needleNormTarget = newNormValue;
	}

	/// <summary>
	/// Converts the target, not the needle on screen, into degrees, so 0.25 over 0..180 gives 45.
	/// Mathf.Lerp clamps, so targets outside 0..1 give the ends of the range.
	/// </summary>
	public float GetNeedleAngle()
	{
		return Mathf.Lerp(scoreNeedleMinimumAngle, scoreNeedleMaximumAngle, needleNormTarget);
	}
	
	/// <summary>
	/// Called from ScoreBoard and every frame from Update. Number keys 1 to 6 jump the pass mark to
	/// 0, 0.2 and so on up to 1.0, and the pass needle is then rotated directly, without easing.
	/// </summary>
	public void UpdatePassNeedlePosition(){
		if (Input.GetKeyDown("1")) {
			needleNormPass = 0;
		}
		if (Input.GetKeyDown("2")) {
			needleNormPass = 0.2f;
		}
		if (Input.GetKeyDown("3")) {
			needleNormPass = 0.4f;
		}
		if (Input.GetKeyDown("4")) {
			needleNormPass = 0.6f;
		}
		if (Input.GetKeyDown("5")) {
			needleNormPass = 0.8f;
		}
		if (Input.GetKeyDown("6")) {
			needleNormPass = 1.0f;
		}

		Quaternion rot = Quaternion.AngleAxis(Mathf.Lerp(passNeedleMinimumAngle, passNeedleMaximumAngle, needleNormPass), scoreNeedleRotAxis);
		// A rotation with NaN components, which a NaN norm would produce, is skipped instead of
		// being applied to the transform.
		if (!float.IsNaN(rot.x))
			passNeedle.rotation = rot;
	}
	
	/// <summary>
	/// Runs each frame from Update. It eases needleNormCurrent toward the target at
	/// needleNormMoveSpeed per second, starts a shake on consecutive moving frames, and writes the
	/// rotation unless a shake owns it.
	/// </summary>
	public void UpdateNeedlePosition()
	{
		// debug keys
		if (Input.GetKeyDown("1")) {
			needleNormTarget = 0;
		}
		if (Input.GetKeyDown("2")) {
			needleNormTarget = 0.2f;
		}
		if (Input.GetKeyDown("3")) {
			needleNormTarget = 0.4f;
		}
		if (Input.GetKeyDown("4")) {
			needleNormTarget = 0.6f;
		}
		if (Input.GetKeyDown("5")) {
			needleNormTarget = 0.8f;
		}
		if (Input.GetKeyDown("6")) {
			needleNormTarget = 1.0f;
		}

		float oldNorm = needleNormCurrent;
		
		needleNormCurrent = Utilities.MoveTowards(needleNormCurrent, needleNormTarget, needleNormMoveSpeed * Time.deltaTime);
		
		// A shake starts whenever the needle moved on both this frame and the previous one, using
		// last frame's direction. While the needle is still short of its target, the shake exits
		// on its first pass with zero offset, so the wobble plays out only from the frame the
		// needle reaches its target.
		if(needleWasMovingLastFrame && oldNorm != needleNormCurrent){
			StartCoroutine(ShakeNeedleCoroutine(needleWasMovingUpwardLastFrame));
			
			needleWasMovingLastFrame = false;
		}
		
		// The direction and moving flags are recorded after the shake check, so on the next frame
		// they describe this one.
		needleWasMovingUpwardLastFrame = (needleNormCurrent - oldNorm) > 0;
		
		if(needleNormCurrent == oldNorm){
			needleWasMovingLastFrame = false;
		} else {
			needleWasMovingLastFrame = true;
		}
		
		if(!needlePositionCoroutineIsRunning){
			Quaternion rot = Quaternion.AngleAxis(Mathf.Lerp(scoreNeedleMinimumAngle, scoreNeedleMaximumAngle, needleNormCurrent), scoreNeedleRotAxis);
			if (!float.IsNaN(rot.x))
				scoreNeedle.rotation = rot;
		}
	}

	/// <summary>
	/// Plays a damped sine wobble around needleNormCurrent for one second. The amplitude
	/// speed·period/(2π) makes the wobble start at the needle's travel speed: with speed 1 and
	/// period 0.3 it is about 0.048, roughly 8.6° over a 180° range, shrinking linearly to zero.
	/// The sign follows the direction of approach.
	/// </summary>
	IEnumerator ShakeNeedleCoroutine(bool isGoingUpwards){
		needlePositionCoroutineIsRunning = true;
		float duration = 1.0f;
		float period = 0.3f;
		float amplitude = needleNormMoveSpeed * period / (2 * Mathf.PI);
		
		if(isGoingUpwards){
			amplitude *= 1.0f;
		} else {
			amplitude *= -1.0f;
		}
		
		for(float t = 0; t < duration; t += Time.deltaTime){
			float offset = amplitude * Mathf.Sin(t/period * Mathf.PI * 2) * ((duration - t)/duration);
			float targetAngleNorm = needleNormCurrent + offset;
			
			Quaternion rot = Quaternion.AngleAxis(Mathf.Lerp(scoreNeedleMinimumAngle, scoreNeedleMaximumAngle, targetAngleNorm), scoreNeedleRotAxis);
			
			if (!float.IsNaN(rot.x))
				scoreNeedle.rotation = rot;
			
			// If a new target arrives mid-shake, the needle keeps its shaken position as the new
			// starting point, and control returns to UpdateNeedlePosition.
			if(needleNormCurrent != needleNormTarget){
				needleNormCurrent = targetAngleNorm;
				break;
			}
			yield return 0;
		}
		needlePositionCoroutineIsRunning = false;
	}

	/// <summary>
	/// Only hiding is implemented; passing true leaves the hands as they are.
	/// </summary>
	public void SetJudgeHands(bool toBeVisible)
	{
		if(toBeVisible){//currently non-functional
		} else {
			for(int i = 0; i < judgeHands.Length ; i++){
				judgeHands[i].submenuActive = false;
			}
		}
	}

	
	/// <summary>
	/// Hides only the pause-menu panel and clears the showing flag; other boards keep their state.
	/// </summary>
	public void ExitMenu(){
		isMenuShowing = false;
		pauseMenu.submenuActive = false;
	}

	/// <summary>
	/// If the competition has an info card, this enables the spotlight fader at 0.5, shows the card
	/// and its end-game button, and waits for the competition's dismissal coroutine before removing
	/// both. Without a card it ends at once.
	/// </summary>
	public IEnumerator InfoMenuButton(){
		CompetitionSequenceBase csb = CompetitionSequenceBase.current;
		
		if(csb.infoCard != null){
			SpotlightCircle.EnableFader(0.5f);
			
			csb.infoCard.submenuActive = true;
			csb.infoCardEndGameButton = csb.infoCard.GetComponentInChildren<InfoCardEndGameButton>();
			csb.infoCardEndGameButton.Show();
			yield return StartCoroutine(csb.WaitForDismissInfoCard());
			csb.infoCard.submenuActive = false;
			SpotlightCircle.DisableFader();
		}
		
	}
	
	/// <summary>
	/// Convenience overload with no start position or requirements, so the full overload uses the
	/// current requirements and leaves the level-name field alone.
	/// </summary>
	public IEnumerator InfoMenu(bool waitForPlay = true){
		yield return StartCoroutine(InfoMenu(null, null, -1, -1, waitForPlay));
	}



    /// <summary>
    /// Friend mode only; other modes return at once without showing anything. Shows the info board
    /// with the requirements, jump height and mode-specific fields, spins the board, and by default
    /// waits for play before hiding the boost button.
    /// </summary>
    public IEnumerator InfoMenu(StartPosition thisStartPos, ScoreRequirements displayReqs, int currentAttempt = -1, int totalAttempts = -1, bool waitForPlay = true)
    {
		if (CompetitionSequenceBase.current.modeType != ModeType.Friend)
		{
			yield break;
		}
		
		// The front-buffer render comes before any panel changes, and the back-buffer render comes
		// after them, followed by Spin. The other screen methods use the same bracket.
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		
		// pre-game setup
		main.ingameButtonsEnabled = false;
		bribed = false;
		
		if (displayReqs == null)
		{
			displayReqs = CompetitionSequenceBase.current.GetCurrentRequirements();
		}
		
		// The judges are sent off screen only when no pause menu was already up.
		if (!pauseMenu.submenuActive)
		{
			JudgeAnimationControl.SetJudgeAnimations("OffScreen", -1);
		}
		
		
		SubmenuController fbLeaderboard = GetBoardByName("Board FB Leaderboard");
		fbLeaderboard.submenuActive = false;
		ingameSpinMeter.submenuActive = false;
		defeatLable.submenuActive = false;
		pauseMenu.submenuActive = true;
		playButton.submenuActive = true;
		tutorialOkButton.submenuActive = false;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = true;
		defeatLable.submenuActive = false;
		pauseBoard.submenuActive = false;
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		restartGameButton.submenuActive = false;
		HideBribeButton();
		gameOverBoard.submenuActive = false;
		judgeGraphics.submenuActive = true;
		JudgeAnimationControl.SetJudgeAnimations("Idle", -1);
		signBackground.submenuActive = true;
		signPole.submenuActive = true;
		boostBoard.submenuActive = false;
		
		SetJudgeHands(false);
		SlowMotion.main.EndSlowMoWithBackAnimation();
		JudgeSignControl.main.StartCoroutine(JudgeSignControl.main.DeactivateSignsAfterAnimation());
		
		isMenuShowing = true;
		
		ShowReqsInSubmenu(infoBoard, displayReqs);
		 
		SetBoardFieldText(infoBoard, "Field Jump Height", (int)CompetitionSequenceBase.current.currentStartPos.myHeight);
		
		if (thisStartPos != null)
		{
			SetBoardFieldText(infoBoard, "Field Level Name", Score.currentLevelDisplayedName + " - " + thisStartPos.gameObject.name);
		}

		CompetitionSequenceBase.current.SetCompetitionSpecificInfoFields(infoBoard, displayReqs);
		
		// The needles are hidden here, but Update shows them again whenever the score or game-over
		// board is active.
		scoreNeedle.gameObject.active = false;
		passNeedle.gameObject.active = false;
		
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
				
		if (waitForPlay)
		{
			yield return StartCoroutine(WaitForPlayButton());
		}

		boostButton.submenuActive = false;
	}

	/// <summary>
	/// param is the biscuit count as a decimal string, and Int32.Parse throws on anything else. The
	/// count goes into the raw biscuit total. Then the store closes, play is pressed, and the bribe
	/// button is offered again if it was showing when the store opened.
	/// </summary>
	public void StoreButtonBuyBiscuits(string param)
	{
		int numIAP = System.Int32.Parse(param);
		Score.biscuitsRaw += numIAP;
		CloseStore();
		PlayButton();
		if (bribeButtonShowing)
		{
			ShowBribeButton();
		}
    }
	
	public void BoostWinStreakButton(){
		StartCoroutine(_BoostWinStreakButton());
	}

	/// <summary>
	/// A three-step button keyed on the boost button's current sprite. boost1 opens the boost board
	/// and turns the button into boost2 with the price. boost2 buys the boost when cakes cover the
	/// price, or else shows the denied board with the cakes store lined up. Any other sprite, such
	/// as boost3 after a purchase, does nothing.
	/// </summary>
	public IEnumerator _BoostWinStreakButton()
	{
		tk2dSprite boostButtonSprite = boostButton.GetComponentInChildren<tk2dSprite>();
		int boostButtonSpriteID = boostButtonSprite.spriteId;
		if (boostButtonSpriteID == boostButtonSprite.GetSpriteIdByName("boost1_btn"))
		{
			Hashtable variables = new Hashtable();
			variables.Add("BoostButton", 1);
			StatisticsManager.RegisterEvent("BoostButtonInfoClicked", variables);
			var parameters = new System.Collections.Generic.Dictionary<string, string>();
			parameters.Add("BoostButton", "1");
			FlurryAnalytics.logEventWithParameters("Boost Button Info Clicked", parameters, false);

			boostButton.submenuActive = false;
			ShowBoostSubmenu();
			// The button stays hidden for its transition duration, then reappears with the price.
			yield return new WaitForSeconds(boostButton.transitionDuration);
			boostButton.submenuActive = true;
			ButtonCost cost = boostButton.GetComponentInChildren<ButtonCost>();
			if (cost != null)
			{
				cost.SetCost(FriendModeWinStreak.main.GetBoostStreakPrice());
			}
			boostButtonSprite.spriteId = boostButtonSprite.GetSpriteIdByName("boost2_btn");
		}
		else if (boostButtonSpriteID == boostButtonSprite.GetSpriteIdByName("boost2_btn"))
		{
			Hashtable variables = new Hashtable();
			variables.Add("BoostButton", 2);
			string flurryBoostLable = "PaidBoostButtonClicked";
			if (FriendModeWinStreak.main.IsBoostFree())
			{
				flurryBoostLable = "FreeBoostButtonClicked";
			}
			StatisticsManager.RegisterEvent(flurryBoostLable, variables);
			var parameters = new System.Collections.Generic.Dictionary<string, string>();
			parameters.Add("BoostButton", "2");
			FlurryAnalytics.logEventWithParameters(flurryBoostLable, parameters, false);

			// The price is read from the win-streak object each time it is used, so 30 cakes
			// against a price of 25 leaves 5 and adds 25 to cakesSpent.
			if (Score.cakes >= FriendModeWinStreak.main.GetBoostStreakPrice())
			{
				StatisticsManager.RegisterEvent("FriendDiveBoosted");
				FlurryAnalytics.logEvent("FriendDiveBoosted");

				Score.cakes -= FriendModeWinStreak.main.GetBoostStreakPrice();
				Score.cakesSpent += FriendModeWinStreak.main.GetBoostStreakPrice();
				boostButton.submenuActive = false;
				FriendModeWinStreak.main.BoostWinStreak();
				boostsUsed++;
				HideBoostSubmenu();
				yield return new WaitForSeconds(boostButton.transitionDuration);
				ShowBoostButton();
				boostButtonSprite.spriteId = boostButtonSprite.GetSpriteIdByName("boost3_btn");
			}
			else
			{
				// Not enough cakes: openStore points at the cakes store so the next OpenStore
				// shows it, and the right-hand fields are written into bribeDeniedBoard.
				SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
				openStore = cacesStore;
				scoreBoard.submenuActive = false;
				boostBoard.submenuActive = false;
				bribeAcceptedBoard.submenuActive = false;
				bribeDeniedBoard.submenuActive = false;
				boostDeniedBoard.submenuActive = true;
				playButton.submenuActive = true;
				tutorialOkButton.submenuActive = false;
				levelSelectButtonLeft.submenuActive = false;
				restartGameButton.submenuActive = true;
				JudgeAnimationControl.SetJudgeAnimations("Idle", -1);
				SetRighthandBoardFields(bribeDeniedBoard);
				SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
				SpinnyBoard3D.main.Spin();
			}
		}
		yield return 0;
	}
	
	/// <summary>
	/// Does nothing below the boost unlock level. Otherwise it shows boost1 when no boost is
	/// active, or boost3 with the countdown when one is, and hides the price label.
	/// </summary>
	public void ShowBoostButton(){
		if (Score.level < FriendModeWinStreak.boostModeUnlockLevel)
		{
			return;
		}
		boostButton.submenuActive = true;
		tk2dSprite boostButtonSprite = boostButton.GetComponentInChildren<tk2dSprite>();
		if (!FriendModeWinStreak.main.IsWinStreakBoosted())
		{
			boostButtonCountdownTimer.gameObject.active = false;
			boostButtonSprite.spriteId = boostButtonSprite.GetSpriteIdByName("boost1_btn");
		}
		else
		{
			boostButtonCountdownTimer.gameObject.active = true;
			boostButtonSprite.spriteId = boostButtonSprite.GetSpriteIdByName("boost3_btn");
		}
		ButtonCost cost = boostButton.GetComponentInChildren<ButtonCost>();
		if (cost != null)
		{
			cost.Hide();
		}
	}
	
	/// <summary>
	/// Switches to the boost board with the friend-mode totals. GameObject.Find returns only active
	/// objects, so the invite and free widgets are updated only when both groups are currently
	/// active.
	/// </summary>
	public void ShowBoostSubmenu()
	{
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		ingameSpinMeter.submenuActive = false;
		defeatLable.submenuActive = false;
		pauseMenu.submenuActive = true;
		SubmenuController fbLeaderboard = GetBoardByName("Board FB Leaderboard");
		fbLeaderboard.submenuActive = false;
		tutorialOkButton.submenuActive = false;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = false;
		defeatLable.submenuActive = false;
		pauseBoard.submenuActive = false;
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		levelSelectButtonLeft.submenuActive = false;
		restartGameButton.submenuActive = false;
		gameOverBoard.submenuActive = false;
		scoreNeedle.gameObject.active = false;
		passNeedle.gameObject.active = false;
		SetRighthandBoardFieldsFriendMode(boostBoard);
		boostBoard.submenuActive = true;
		GameObject boostUIInvite = GameObject.Find("BoostMenuInviteUI");
		GameObject boostUIFree = GameObject.Find("BoostMenuFreeUI");
		if (boostUIInvite && boostUIFree)
		{
			if (FriendModeWinStreak.main.IsBoostFree())
			{
				boostUIInvite.SetActiveRecursively(false);
				boostUIFree.SetActiveRecursively(true);
			}
			else
			{
				// With no friends left to the next bonus level, the maximum-bonus text replaces
				// the invite group. Otherwise the friend count and price bonus are written into
				// the board.
				int friendsToNextLevel = FriendModeWinStreak.main.GetNumFriendsToNextLevel();
				int cost = FriendModeWinStreak.main.GetNextUnlockableFriendBoostPriceBonus();
				boostUIInvite.SetActiveRecursively(true);
				boostUIFree.SetActiveRecursively(false);
				GameObject maxBonusReachedText = GameObject.Find("MaximumBonusReachedText");
				GameObject inviteText = GameObject.Find("BoostMenuInviteText");
				if (maxBonusReachedText && inviteText)
				{
					if (friendsToNextLevel == 0)
					{
						boostUIInvite.SetActiveRecursively(false);
						maxBonusReachedText.SetActiveRecursively(true);
						inviteText.SetActiveRecursively(false);
					}
					else
					{
						boostUIInvite.SetActiveRecursively(true);
						maxBonusReachedText.SetActiveRecursively(false);
						inviteText.SetActiveRecursively(true);
						boostBoard.SetBoardFieldText("BoostModeNextFriendBonusRequirement", friendsToNextLevel, true);
						boostBoard.SetBoardFieldText("BoostModeNextFriendBonus", cost, true);
					}
				}
			}
		}
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
	}
	
	/// <summary>
	/// Reverses ShowBoostSubmenu back to the score board with refreshed friend-mode totals, inside
	/// the same render-and-spin bracket.
	/// </summary>
	public void HideBoostSubmenu()
	{
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		ingameSpinMeter.submenuActive = false;
		defeatLable.submenuActive = false;
		infoBoard.submenuActive = false;
		scoreBoard.submenuActive = true;
		pauseBoard.submenuActive = false;
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		levelSelectButtonLeft.submenuActive = false;
		gameOverBoard.submenuActive = false;
		judgeGraphics.submenuActive = true;
		signBackground.submenuActive = true;
		rotateHuboButton.submenuActive = false;
		signPole.submenuActive = true;
		boostBoard.submenuActive = false;
		SetRighthandBoardFieldsFriendMode(scoreBoard);
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
	}
	
	
	/// <summary>
	/// Counts each invite click in PlayerPrefs and saves at once, then opens the Facebook
	/// app-request dialog with the configured message, title and app id.
	/// </summary>
	private void InviteFriends() {

		StatisticsManager.RegisterEvent("FacebookInviteFriendsClick");
		FlurryAnalytics.logEvent("Facebook Invite Friends Click");

		int numTimesInvitedFriends = PlayerPrefs.GetInt("NumTimesInvitedFriends", 0);
		PlayerPrefs.SetInt("NumTimesInvitedFriends", numTimesInvitedFriends + 1);
		PlayerPrefs.Save();
		
	    var parameters = new System.Collections.Generic.Dictionary<string,string>();
	    parameters["message"] = FacebookConfig.inviteFriendsMessage;
	    parameters["title"] = FacebookConfig.inviteFriendsTitle;
	    parameters["app_id"] = FacebookConfig.appId;
	    FacebookBinding.showDialog("apprequests", parameters);
	}
	
	/// <summary>
	/// Shows the friend leaderboard after a dive, with the score plus a win-streak bonus computed
	/// from lastRevealedScore. On the final dive, the level-select button replaces play, and the
	/// bribe button appears when points fall short. Otherwise the bribe clock starts if the player
	/// can afford the current option. Waits for play before returning.
	/// </summary>
	public IEnumerator FacebookLeaderboardMenu(int diveIndex, int currentScore)
	{
		Debug.Log("FACEBOOK LEADERBOARD MENU");
		// diveIndex is zero-based, so with 5 platforms index 4 is the final dive.
		if (diveIndex == CompetitionSequenceBase.current.sequence.allPlatforms.Length - 1)
		{
			lastDive = true;
		}
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		SubmenuController fbLeaderboard = GetBoardByName("Board FB Leaderboard");
		fbLeaderboard.submenuActive = true;

		int currentScoreWithBonus = currentScore + FriendModeWinStreak.CalculateScoreBonus(lastRevealedScore);

		if (lastDive)
		{
			fbLeaderboard.GetComponentInChildren<FacebookPage>().UpdatePageInGame(currentScoreWithBonus, CompetitionSequenceBase.current.sequence.allPlatforms.Length - 1, CompetitionSequenceBase.current.sequence.allPlatforms.Length, true);
		}
		else
		{
			fbLeaderboard.GetComponentInChildren<FacebookPage>().UpdatePageInGame(currentScoreWithBonus, diveIndex, CompetitionSequenceBase.current.sequence.allPlatforms.Length, false);
		}
		ingameSpinMeter.submenuActive = false;
		defeatLable.submenuActive = false;
		pauseMenu.submenuActive = true;
		if (!lastDive)
		{
			playButton.submenuActive = true;
		}
		tutorialOkButton.submenuActive = false;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = false;
		defeatLable.submenuActive = false;
		pauseBoard.submenuActive = false;
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		levelSelectButtonLeft.submenuActive = false;
		restartGameButton.submenuActive = false;
		boostBoard.submenuActive = false;
		gameOverBoard.submenuActive = false;
		judgeGraphics.submenuActive = true;
		JudgeAnimationControl.SetJudgeAnimations("Idle", -1);
		signBackground.submenuActive = true;
        signPole.submenuActive = true;
		SetJudgeHands(false);
		SlowMotion.main.EndSlowMoWithBackAnimation();
		JudgeSignControl.main.StartCoroutine(JudgeSignControl.main.DeactivateSignsAfterAnimation());
		// Started by name so that HideBribeButton's StopCoroutine(string) can stop it, since Unity
		// stops a coroutine by name only if it was started by name. This reads
		// bribeOptions[bribeOptionIndex], so an earlier screen must have loaded the options.
		if (!bribed && Score.biscuits >= bribeOptions[bribeOptionIndex].biscuitsRequired)
		{
			StartCoroutine("ShowBribeButtonClock");
		}
		if(lastDive && !bribed){
			if(!CompetitionSequenceBase.current.HasEnoughPointsToWin()){
				ShowBribeButton();
			}
			levelSelectButton.submenuActive = true;
			levelSelectButtonLeft.submenuActive = false;
			playButton.submenuActive = false;
			SetBoardFieldText(fbLeaderboard, "SubtotalText", "Results after\nfinal dive");
		}
		scoreNeedle.gameObject.active = false;
		passNeedle.gameObject.active = false;
		isMenuShowing = true;
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
		yield return StartCoroutine(WaitForPlayButton());
	}
	/// <summary>
	/// Writes requirement fields onto any board, and a null requirements object leaves the board
	/// untouched. A spin requirement of 0 blanks the direction text and hides its icon; otherwise
	/// clockwise reads as frontflips.
	/// </summary>
	public void ShowReqsInSubmenu(SubmenuController forBoard, ScoreRequirements displayReqs)
	{
        if (displayReqs == null)
        {
            return;
        }

        if (displayReqs.spinRequired == 0)
        {
            SetBoardFieldText(forBoard, "Field FW/BW", string.Empty);
            SetBoardFieldActiveState(forBoard, "Icon FW/BW", false);
        }
        else if (displayReqs.spinIsClockwise)
        {
            SetBoardFieldText(forBoard, "Field FW/BW", "Frontflips");
            SetBoardSpriteIndex(forBoard, "Icon FW/BW", forwardFlipSpriteID);
        }
        else
        {
            SetBoardFieldText(forBoard, "Field FW/BW", "Backflips");
            SetBoardSpriteIndex(forBoard, "Icon FW/BW", backwardFlipSpriteID);
        }

        SetBoardFieldText(forBoard, "Field SS Counter", Utilities.TurnCounterString(displayReqs.spinRequired));

        // Head and feet icons are updated across the whole scene by tag, not only on forBoard, and
        // only when the spin trick is worth points. SendMessage reaches any component on those
        // objects that has a SetSpriteId method.
        GameObject[] setAllHeadFirstIcons = GameObject.FindGameObjectsWithTag("HeadFirstIcon");
        if (displayReqs.spinTrickPointValue > 0)
        {
            // Display the header icon most of the time
            if (displayReqs.isHeader)
            {
                foreach (GameObject g in setAllHeadFirstIcons)
                {
                    g.SendMessage("SetSpriteId", headFirstSpriteID);
                }
            }
            else
            {
                foreach (GameObject g in setAllHeadFirstIcons)
                {
                    g.SendMessage("SetSpriteId", feetFirstSpriteID);
                }
            }
        }

        SetBoardFieldText(forBoard, "Field Judge Points", displayReqs.requiredJudgePoints);
        // The platform index is shown one-based, so start index 2 displays 3.
        SetBoardFieldText(forBoard, "Field Platform Index", (CompetitionSequenceBase.current.currentStartIndex + 1));
        SetBoardFieldText(forBoard, "Field Platform Count", CompetitionSequenceBase.current.sequence.allPlatforms.Length);
    }


    /// <summary>
    /// Game-over screen. It offers a bribe when points fall short, and shows either a new best or
    /// the best and total scores. It flashes the fail mark, resets bribeOptionIndex to 0 and
    /// displays that option, and raises want-biscuits signs after 0.5 s.
    /// </summary>
    public void GameOverMenu(int newScore)
    {
        Debug.Log ("GAME OVER");
        SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
        
        // pre-game setup
		Score.needsToAdvanceLevelOnStart = true;
		SlowMotion.main.EndSlowMoWithBackAnimation();
		ingameSpinMeter.submenuActive = false;
		pauseMenu.submenuActive = true;
		playButton.submenuActive = false;
		tutorialOkButton.submenuActive = false;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = false;
		defeatLable.submenuActive = false;
		pauseBoard.submenuActive = false;
		boostBoard.submenuActive = false;
		JudgeAnimationControl.SetJudgeAnimations("WantBiscuits", -1);
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = true;
		levelSelectButtonLeft.submenuActive = false;
		restartGameButton.submenuActive = true;
		if(!CompetitionSequenceBase.current.HasEnoughPointsToWin()){
			ShowBribeButton();
		}
		gameOverBoard.submenuActive = true;
		judgeGraphics.submenuActive = true;
		signBackground.submenuActive = true;
		signPole.submenuActive = true;
		SetJudgeHands(false);
	    SlowMotion.main.EndSlowMoWithBackAnimation();
		SetBoardFieldActiveState(gameOverBoard, "Text Best", false);
		SetBoardFieldActiveState(gameOverBoard, "Text Total Score", false);
		SetBoardFieldActiveState(gameOverBoard, "Field Best", false);
		SetBoardFieldActiveState(gameOverBoard, "Field Total Score", false);
		SetBoardFieldActiveState(gameOverBoard, "Text New Best", false);
		SetBoardFieldActiveState(gameOverBoard, "Field New Best", false);
		SetRighthandBoardFields(gameOverBoard, false);
		// Before any score board (a first dive crashed) the last dive's score stands in.
		if (lastRevealedScore == null) lastRevealedScore = CompetitionSequenceBase.current.lastJumpScoreData;
		Debug.Log("Requirements: " + lastRevealedScore.myRequirements.bellyFlop);
		CompetitionSequenceBase.current.SetCompetitionSpecificScoreFields(gameOverBoard, lastRevealedScore, 0);
		// A new best total is recorded only for competitions whose load name does not contain
		// "Mine.Cup."; otherwise the best field shows the stored high score.
		if(newScore > Score.bestTotalScore && !CompetitionSequenceBase.loadCompetitionUponLevelStarting.Contains("Mine.Cup.")){
			Score.bestTotalScore = newScore;
			SetBoardFieldActiveState(gameOverBoard, "Text New Best", true);
			SetBoardFieldText(gameOverBoard, "Field New Best", Score.currentTotalScore);
			if (spriteNewBestScore != null)
			{
				spriteNewBestScore.submenuActive = true;
				StartCoroutine(SpawnStars());
			}
		}else{
			SetBoardFieldActiveState(gameOverBoard, "Text Best", true);
			SetBoardFieldActiveState(gameOverBoard, "Text Total Score", true);
			SetBoardFieldText(gameOverBoard, "Field Best", Score.GetHighScore(Score.currentLevel, CompetitionSequenceBase.current.name), true);
			SetBoardFieldText(gameOverBoard, "Field Total Score", Score.currentTotalScore);
			if (spriteNewBestScore != null)
			{
				spriteNewBestScore.submenuActive = false;
			}
		}
		StartCoroutine(FlashIcon(gameOverBoard, "FailMark", failureSpriteID, passFailMarkAnimationSpeed));
		
		bribeOptions = CompetitionSequenceBase.current.GetBribeOptions();
		bribeOptionIndex = 0;
		
		bribeOptions[bribeOptionIndex].Display();
		
		
		// Invoke by method name runs the sign activation on JudgeSignControl after half a second.
		JudgeSignControl.main.Invoke("ActivateRandomWantBiscuitsSigns", 0.5f);

		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
		SpinnyBoard3D.main.Spin();
    }
	
	/// <summary>
	/// Writes the current bribe cost on the button and shows it. The free-biscuits tween plays only
	/// when FuseConfig allows it and ads are enabled; the ad flag defaults to disabled here. Friend
	/// and Ladder modes relabel the button "Retry Dive".
	/// </summary>
	public void ShowBribeButton()
	{
		int biscuitCost = CompetitionSequenceBase.current.CalculateCurrentBribeCost();
		SetBoardFieldText(bribeButton, "Field Biscuits Required", biscuitCost.ToString());
		bribeButton.submenuActive = true;
		if (FuseConfig.GetInt("EnableFreeBiscuitsBribeButton", 1) == 1 && GameConfig.GetConfig<bool>("SupersonicAdsEnabled", false))
		{
			StartCoroutine("ShowBribeButtonFreeBiscuits");
		}
		if (CompetitionSequenceBase.current.modeType == ModeType.Friend)
		{
			this.bribeButtonLableText.text = "Retry Dive";
		}
		if (CompetitionSequenceBase.current.modeType == ModeType.Ladder)
		{
			this.bribeButtonLableText.text = "Retry Dive";
		}
	}
	
	IEnumerator ShowBribeButtonFreeBiscuits(){
		iTweenEvent.GetEvent(bribeButtonFreeBiscuits, "GetFreeBiscuitsEvent").Play();
		yield break;
	}
    IEnumerator HideBribeButtonFreeBiscuits(){
		iTweenEvent.GetEvent(bribeButtonFreeBiscuits, "GetFreeBiscuitsEventReversed").Play();
		yield break;
    }
	
	/// <summary>
	/// Bribe countdown for Friend mode: 5 s of ticking, 2.5 s of bell, then 0.3 s, so the offer
	/// lasts 7.8 s before the button hides and the win streak is committed for the dive. Stopping
	/// it early through HideBribeButton skips this ending.
	/// </summary>
	IEnumerator ShowBribeButtonClock()
	{
		if (CompetitionSequenceBase.current.modeType != ModeType.Friend)
		{
			yield break;
		}
		iTweenEvent.GetEvent(bribeButtonClock, "AlarmClockEvent").Play();
		audio.clip = soundBribeAlarmClockTicking;
		audio.Play();
		tk2dAnimatedSprite animSprite = bribeButtonClock.GetComponentInChildren(typeof(tk2dAnimatedSprite)) as tk2dAnimatedSprite;
		animSprite.StopAndResetFrame();
		animSprite.Play();
		yield return new WaitForSeconds(5.0f);

		iTweenEvent.GetEvent(bribeButtonClockBellRight, "AlarmClockBellRight").Play();
		iTweenEvent.GetEvent(bribeButtonClockBellLeft, "AlarmClockBellLeft").Play();
		audio.clip = soundBribeAlarmClockBell;
		audio.Play();
		yield return new WaitForSeconds(2.5f);

		iTweenEvent.GetEvent(bribeButtonClockBellRight, "AlarmClockBellRight").Stop();
		iTweenEvent.GetEvent(bribeButtonClockBellLeft, "AlarmClockBellLeft").Stop();
		audio.clip = soundBribeAlarmClockBell;
		audio.Stop();
		yield return new WaitForSeconds(0.3f);

		iTweenEvent.GetEvent(bribeButtonClock, "AlarmClockEventReversed").Play();
		bribeButton.submenuActive = false;
		if (CompetitionSequenceBase.current.modeType == ModeType.Friend)
		{
			FriendModeWinStreak.main.CommitWinStreakForDive();
		}
	}

	/// <summary>
	/// Commits the Friend-mode win streak first, then stops the clock, hides the button, reverses
	/// both tweens and stops any audio. Every screen that calls this therefore commits the streak
	/// in Friend mode.
	/// </summary>
	public void HideBribeButton(){
		if (CompetitionSequenceBase.current.modeType == ModeType.Friend && FriendModeWinStreak.main != null)
		{
			FriendModeWinStreak.main.CommitWinStreakForDive();
		}
		
		StopCoroutine("ShowBribeButtonClock");
        bribeButton.submenuActive = false;
        iTweenEvent.GetEvent(bribeButtonClock, "AlarmClockEventReversed").Play();
        iTweenEvent.GetEvent(bribeButtonFreeBiscuits, "GetFreeBiscuitsEventReversed").Play();
		audio.Stop();
	}
	
	
	/// <summary>
	/// Victory screen. It enables play and shows the trophy from the competition's sprite name,
	/// also showing defeatLable, or hides the trophy when the name is blank. It shows either a new
	/// best, or the best and total scores with an "Earn more points" note, and raises
	/// congratulation signs after 0.5 s.
	/// </summary>
	public void VictoryMenu(int newScore)
	{
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		Debug.Log ("VICTORY");
		Score.needsToAdvanceLevelOnStart = true;
		SlowMotion.main.EndSlowMoWithBackAnimation();
		ingameSpinMeter.submenuActive = false;
		pauseMenu.submenuActive = true;
		playButton.submenuActive = false;
		tutorialOkButton.submenuActive = false;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = false;
		pauseBoard.submenuActive = false;
		boostBoard.submenuActive = false;
		JudgeAnimationControl.SetJudgeAnimations("WantBiscuits", -1);
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		levelSelectButtonLeft.submenuActive = false;
		restartGameButton.submenuActive = false;
		playButton.submenuActive = true;
		HideBribeButton();
		scoreNeedle.gameObject.active = false;
		passNeedle.gameObject.active = false;
		gameOverBoard.submenuActive = false;
		victoryBoard.submenuActive = true;
		judgeGraphics.submenuActive = true;
		signBackground.submenuActive = true;
		signPole.submenuActive = true;
		SetJudgeHands(false);
		SlowMotion.main.EndSlowMoWithBackAnimation();
		// Uses lastRevealedScore without GameOverMenu's fallback, so a ScoreBoard must already
		// have run.
		CompetitionSequenceBase.current.SetCompetitionSpecificScoreFields(victoryBoard, lastRevealedScore, 0);
		SetBoardFieldActiveState(victoryBoard, "Text Best", false);
		SetBoardFieldActiveState(victoryBoard, "Text Total Score", false);
		SetBoardFieldActiveState(victoryBoard, "Field Best", false);
		SetBoardFieldActiveState(victoryBoard, "Field Total Score", false);
		SetBoardFieldActiveState(victoryBoard, "Text New Best", false);
		SetBoardFieldActiveState(victoryBoard, "Field New Best", false);
		StartCoroutine(FlashIcon(victoryBoard, "FailMark", successSpriteID, passFailMarkAnimationSpeed));
		SubmenuController bgJumpStickynote = GetBoardFieldsSubmenu(victoryBoard, "BG Stickynote");
		if(bgJumpStickynote){
			bgJumpStickynote.submenuActive = false;
		}

		if (CompetitionSequenceBase.current.trophyGraphicSprite != string.Empty)
		{
			SetBoardSpriteIndex(victoryBoard, "Icon Trophy", CompetitionSequenceBase.current.trophyGraphicSprite);
			defeatLable.submenuActive = true;
		}
		else
		{
			SetBoardFieldActiveState(victoryBoard, "Icon Trophy", false);
		}

		
		if(newScore > Score.bestTotalScore && !CompetitionSequenceBase.loadCompetitionUponLevelStarting.Contains("Mine.Cup.")){
			Score.bestTotalScore = newScore;
			SetBoardFieldActiveState(victoryBoard, "Text New Best", true);
			SetBoardFieldText(victoryBoard, "Field New Best", Score.currentTotalScore);
			if (spriteNewBestScore != null)
			{
				spriteNewBestScore.submenuActive = true;
				StartCoroutine(SpawnStars());
			}
		}else{
			SetBoardFieldActiveState(victoryBoard, "Text Best", true);
			SetBoardFieldActiveState(victoryBoard, "Text Total Score", true);
			SetBoardFieldText(victoryBoard, "Field Best", Score.GetHighScore(Score.currentLevel, CompetitionSequenceBase.current.name), true);
			SetBoardFieldText(victoryBoard, "Field Total Score", Score.currentTotalScore);
			SetBoardFieldText(victoryBoard, "Field Stickynote", "Earn more\npoints!");
			if(bgJumpStickynote){
				bgJumpStickynote.submenuActive = true;
			}
			if (spriteNewBestScore != null)
			{
				spriteNewBestScore.submenuActive = false;
			}
		}

		SetRighthandBoardFields(victoryBoard, false);

		scoreNeedle.gameObject.active = false;
		passNeedle.gameObject.active = false;
		JudgeSignControl.main.Invoke("ActivateRandomCongratsSigns", 0.5f);
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
		SpinnyBoard3D.main.Spin();
	}
	
	/// <summary>
	/// Victory variant that shows the score goal and total, always shows the earn-more note, never
	/// shows the new-best sprite and leaves Score.bestTotalScore unchanged.
	/// </summary>
	public void MineCupVictoryMenu(int newScore, int scoreGoal)
	{
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		Score.needsToAdvanceLevelOnStart = true;
		SlowMotion.main.EndSlowMoWithBackAnimation();
		ingameSpinMeter.submenuActive = false;
		pauseMenu.submenuActive = true;
		playButton.submenuActive = false;
		tutorialOkButton.submenuActive = false;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = false;
		pauseBoard.submenuActive = false;
		JudgeAnimationControl.SetJudgeAnimations("WantBiscuits", -1);
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		levelSelectButton.submenuActive = false;
		levelSelectButtonLeft.submenuActive = false;
		restartGameButton.submenuActive = false;
		playButton.submenuActive = true;
		HideBribeButton();
		gameOverBoard.submenuActive = false;
		scoreNeedle.gameObject.active = false;
		passNeedle.gameObject.active = false;
		victoryBoard.submenuActive = true;
		defeatLable.submenuActive = true;
		judgeGraphics.submenuActive = true;
		signBackground.submenuActive = true;
 		signPole.submenuActive = true;
 		SetJudgeHands(false);
 		SlowMotion.main.EndSlowMoWithBackAnimation();
		SetBoardFieldActiveState(victoryBoard, "Field Score Goal", false);
		SetBoardFieldActiveState(victoryBoard, "Field Score Total", false);
		
		
		SubmenuController bgJumpStickynote = GetBoardFieldsSubmenu(victoryBoard, "BG Stickynote");
		if(bgJumpStickynote){
			bgJumpStickynote.submenuActive = false;
		}
		
		if (CompetitionSequenceBase.current.trophyGraphicSprite != string.Empty)
		{
			SetBoardSpriteIndex(victoryBoard, "Icon Trophy", CompetitionSequenceBase.current.trophyGraphicSprite);
		}
		else
		{
			SetBoardFieldActiveState(victoryBoard, "Icon Trophy", false);
		}
		
		SetBoardFieldText(victoryBoard, "Field Score Goal", scoreGoal, true);
		SetBoardFieldText(victoryBoard, "Field Score Total", newScore);
		StartCoroutine(FlashIcon(victoryBoard, "FailMark", successSpriteID, passFailMarkAnimationSpeed));
		
    	SetBoardFieldText(victoryBoard, "Field Stickynote", "Earn more\npoints!");
		if(bgJumpStickynote){
			bgJumpStickynote.submenuActive = true;
		}
		
		if (spriteNewBestScore != null)
		{
			spriteNewBestScore.submenuActive = false;
		}
		
		SetRighthandBoardFields(victoryBoard, false);

		JudgeSignControl.main.Invoke("ActivateRandomCongratsSigns", 0.5f);
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
		SpinnyBoard3D.main.Spin();
	}
	
	/// <summary>
	/// Waits until the new-best sprite stops animating, then spawns the particle prefab at its
	/// position and destroys the particles 5 s later.
	/// </summary>
	public IEnumerator SpawnStars()
	{
		while (spriteNewBestScore.isAnimating)
		{
			yield return 0;
		}
		UnityEngine.Object stars = UnityEngine.Object.Instantiate(newBestScoreParticlesPrefab, spriteNewBestScore.transform.position, Quaternion.identity);
		Destroy(stars, 5f);
	}
	public void BribeMenu() {
		BribeMenu(false);
	}
	public void FreeBribe() {
		BribeMenu(true);
	}
	/// <summary>
	/// A free bribe is always accepted; a paid one only when the biscuits cover its cost.
	/// </summary>
	public void BribeMenu(bool freeBribe) {
		// Breaks the previous sticky notes and brings up the judges. The condition below reads
		// bribeOptions[bribeOptionIndex], so the options must already be loaded even for a free
		// bribe.
		SlowMotion.main.EndSlowMoWithBackAnimation();
        
		BreakAllStickyNotes();
		
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		SubmenuController fbLeaderboard = GetBoardByName("Board FB Leaderboard");
		fbLeaderboard.submenuActive = false;
		boostBoard.submenuActive = false;
		ingameSpinMeter.submenuActive = false;
		pauseMenu.submenuActive = true;
		scoreBoard.submenuActive = false;
		infoBoard.submenuActive = false;
		pauseBoard.submenuActive = false;
		judgeGraphics.submenuActive = true;
		signBackground.submenuActive = true;
		signPole.submenuActive = true;
		SetJudgeHands(false);

		JudgeSignControl.main.StartCoroutine(JudgeSignControl.main.DeactivateSignsAfterAnimation());
		JudgeAnimationControl.SetJudgeAnimations("Idle", -1);
		gameOverBoard.submenuActive = false;
		
		if(freeBribe || Score.biscuits >= bribeOptions[bribeOptionIndex].biscuitsRequired){
			// A bribe after a failed Friend dive resets the streak instead of keeping it.
			if (CompetitionSequenceBase.current.modeType == ModeType.Friend && lastRevealedScore.WasJumpPassed() == false)
			{
				FriendModeWinStreak.main.ResetWinStreak();
			}
			HideBribeButton();
			// Lifetime bribe count kept in PlayerPrefs; the 51st bribe and every later one log
			// HighRoller.
			int totalTimesBribed = PlayerPrefs.GetInt("TotalTimesBribed", 0);
			totalTimesBribed = totalTimesBribed + 1;
			PlayerPrefs.SetInt("TotalTimesBribed", totalTimesBribed);
			AchievementManager.LogAchievement(Achievement.NibbleThat);
			if (totalTimesBribed > 50)
			{
				AchievementManager.LogAchievement(Achievement.HighRoller);
			}
			bribed = true;
			bribeAcceptedBoard.submenuActive = true;
			bribeDeniedBoard.submenuActive = false;
			boostDeniedBoard.submenuActive = false;
			playButton.submenuActive = true;
			tutorialOkButton.submenuActive = false;
			levelSelectButton.submenuActive = false;
			levelSelectButtonLeft.submenuActive = false;
			restartGameButton.submenuActive = false;
			
			StartCoroutine(BiscuitAnimationHelper());

			biscuitsSpent += bribeOptions[bribeOptionIndex].biscuitsRequired;
			bribeOptions[bribeOptionIndex].Bribe(freeBribe);
			CompetitionSequenceBase.current.timesBribedThisJump++;

			// The right-hand totals include the last jump's score unless the competition resets
			// the score on a bribe.
			SetRighthandBoardFields(bribeAcceptedBoard, !CompetitionSequenceBase.current.ResetScoreOnBribe());
			
		}else{
			// Denied: the biscuits store is lined up for OpenStore, the free-biscuits tween
			// reverses, and restart becomes available.
			openStore = biscuitsStore;
			bribeAcceptedBoard.submenuActive = false;
			bribeDeniedBoard.submenuActive = true;
			iTweenEvent.GetEvent(bribeButtonFreeBiscuits, "GetFreeBiscuitsEventReversed").Play();
			boostDeniedBoard.submenuActive = false;
			playButton.submenuActive = true;
			tutorialOkButton.submenuActive = false;
			levelSelectButtonLeft.submenuActive = false;
			restartGameButton.submenuActive = true;
			JudgeAnimationControl.SetJudgeAnimations("Idle", -1);
			SetRighthandBoardFields(bribeDeniedBoard, !CompetitionSequenceBase.current.ResetScoreOnBribe());			
		}
		scoreNeedle.gameObject.active = false;
		passNeedle.gameObject.active = false;
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
		SpinnyBoard3D.main.Spin();
	}
	
	private void SetRighthandBoardFields(SubmenuController board)
	{
		SetRighthandBoardFields(board, true);
	}
	
	/// <summary>
	/// Only CumulativeScoreCompetition boards get values; other competitions leave the fields
	/// untouched. With incrementScore the total adds the last jump, so 120 plus 35 shows 155.
	/// </summary>
	private void SetRighthandBoardFields(SubmenuController board, bool incrementScore)
	{
		if (CompetitionSequenceBase.current is CumulativeScoreCompetition)
		{
			CumulativeScoreCompetition cum = CompetitionSequenceBase.current as CumulativeScoreCompetition;
			SetBoardFieldText(board, "Field Score Goal", cum.totalScoreGoal, true);

			SetBoardFieldText(board, "Field Judge Points Required", cum.totalScoreGoal, true);
			SetBoardFieldText(board, "Field Angle Required", Convert.ToInt32(cum.platform.requirements.landingAngleTargetRange), true);
			if (incrementScore)
			{
				SetBoardFieldText(board, "Field Score Total", (cum.currentScore + cum.GetLastJumpDisplayScore()), true);
			}
			else
			{
				SetBoardFieldText(board, "Field Score Total", (cum.currentScore), true);
			}
		}
	}
	/// <summary>
	/// Expects a FriendModeCompetition and a revealed score. The total is the competition score
	/// plus the last raw score plus the streak bonus, so 400 + 90 + 20 shows 510. The bonus alone
	/// goes into the streak field, whose animation plays when that object is active.
	/// </summary>
	private void SetRighthandBoardFieldsFriendMode(SubmenuController board)
	{
		FriendModeCompetition friendModeCompetition = CompetitionSequenceBase.current as FriendModeCompetition;
		SetBoardFieldText(board, "Field Judge Points Required", friendModeCompetition.GetCurrentRequirements().requiredJudgePoints, true);
		SetBoardFieldText(board, "Field Judge Points", lastRevealedScore.totalJudgeScore, true);
		
		int scoreTotal = friendModeCompetition.GetCurrentScore() + lastRevealedScore.rawScore;
		scoreTotal += FriendModeWinStreak.CalculateScoreBonus(lastRevealedScore);
		SetBoardFieldText(board, "Field Score Total", (scoreTotal), true);
		
		SetBoardFieldText(board, "FriendWinStrakeFiels", FriendModeWinStreak.CalculateScoreBonus(lastRevealedScore), true);
		
		if(friendWinStreakField.active){
			friendWinStreakField.animation.Play();
		}
	}
	
	/// <summary>
	/// Renders the current look, waits half the spin duration, then advances the option with
	/// wrap-around (index 2 of 3 becomes 0), displays it and spins.
	/// </summary>
	public IEnumerator SwitchBribeButtonRight() {
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		yield return new WaitForSeconds(SpinnyBoard3D.main.duration * 0.5f);
		bribeOptionIndex++;
		if(bribeOptionIndex >= bribeOptions.Length){
			bribeOptionIndex = 0;
		}
		bribeOptions[bribeOptionIndex].Display();
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
	}
	
	/// <summary>
	/// Mirror of the right switch: index 0 wraps to the last option.
	/// </summary>
	public IEnumerator SwitchBribeButtonLeft() {
		SpinnyBoard3D.main.RenderToFrontBuffer(main.gameObject);
		yield return new WaitForSeconds(SpinnyBoard.GetDuration() * 0.5f);
		bribeOptionIndex--;
		if(bribeOptionIndex < 0){
			bribeOptionIndex = bribeOptions.Length - 1;
		}
		bribeOptions[bribeOptionIndex].Display();
		SpinnyBoard3D.main.RenderToBackBuffer(main.gameObject);
		SpinnyBoard3D.main.Spin();
	}
	
	/// <summary>
	/// Plays every particle system under the biscuit parent, then starts each judge's eat animation
	/// in turn after its delay.
	/// </summary>
	public IEnumerator BiscuitAnimationHelper(){
		if(biscuitAnimationParent){
			ParticleSystem[] pes = biscuitAnimationParent.GetComponentsInChildren<ParticleSystem>();
			
			foreach(ParticleSystem pe in pes){
				pe.Play();
			}
		}
		
		for(int i = 0; i < 3 ; i++){
			yield return new WaitForSeconds(delayBeforeEatBiscuitsAnimation[i]);
			JudgeAnimationControl.SetJudgeAnimations("Eat", i);
		}
	}
	
	
	/// <summary>
	/// Clears the flag before waiting so that earlier presses do not count, and again afterwards so
	/// the next waiter starts fresh. With several waiters, the first one to resume clears the flag,
	/// so one press releases only one of them.
	/// </summary>
	public IEnumerator WaitForPlayButton() {
		playButtonPressed = false;
		while (!playButtonPressed) {
			yield return 0;
		}
		playButtonPressed = false;
	}
	
	/// <summary>
	/// The reset coroutine runs on this controller, so it stops if this object is deactivated.
	/// </summary>
	public void ResetButton(){
  		StartCoroutine(CompetitionSequenceBase.current.ResetGame());
	}
	
	/// <summary>
	/// Leaving a pause restores the spin meter and in-game buttons. The competition is notified
	/// before the flag that releases WaitForPlayButton is set.
	/// </summary>
	public void PlayButton(){
		if(playOrPauseMenuActive){
			ingameSpinMeter.submenuActive = true;
			playOrPauseMenuActive = false;
			main.ingameButtonsEnabled = true;
		}
		
		SubmenuController bgJumpStickynote = GetBoardFieldsSubmenu(scoreBoard, "New Best Jump Score Sticky");
		if(bgJumpStickynote){
			bgJumpStickynote.submenuActive = false;
		}
		
		CompetitionSequenceBase.current.OnMenuPlayButton();
		playButtonPressed = true;
	}
	
	/// <summary>
	/// Ends the competition with the special-offer check and commits the friend win streak.
	/// </summary>
	public void EndCompetitionButton() {
        Debug.Log ("END COMPETITION BUTTON");
		levelSelectButton.submenuActive = false;
		HideBribeButton();
		if (CompetitionSequenceBase.current.modeType == ModeType.Friend)
		{
            FriendModeCompetition friendModeCompetition = CompetitionSequenceBase.current as FriendModeCompetition;
            FriendModeWinStreak.main.CommitWinStreakForDive();
		}
		StartCoroutine(EndCompetition(true));
	}

	/// <summary>
	/// Ends the competition without the offer. In Friend mode the streak is lost, unless this is
	/// the final dive and a jump was passed at least once.
	/// </summary>
	public void EndCompetitionButtonInstant()
	{
		Debug.Log("END COMPETITION BUTTON");
		levelSelectButton.submenuActive = false;

		HideBribeButton();
		if (CompetitionSequenceBase.current.modeType == ModeType.Friend)
		{
            FriendModeCompetition friendModeCompetition = CompetitionSequenceBase.current as FriendModeCompetition;
            if (lastDive && friendModeCompetition.jumpPassedOnce)
			{
				//no change in their wins, just leave
			}else{
				FriendModeWinStreak.main.LoseWinStreak();
			}			
		}
		StartCoroutine(EndCompetition(false));
	}
	
	/// <summary>
	/// Offers a special page unless the mode is Daily, Tutorial or Friend or the caller opted out;
	/// in those cases the page counts as skipped. When skipped, Friend dives get the multiplier
	/// bonus as a difference, so 40 biscuits at 1.5 give 20 extra, and then the postgame panel
	/// opens. When not skipped, modes other than Ladder jump to the last platform and call
	/// BribeForExtraAttempt(false), and the info menu for the current platform shows without
	/// waiting for play.
	/// </summary>
	public IEnumerator EndCompetition(bool displaySpecialOffer){
		if(displaySpecialOffer && CompetitionSequenceBase.current.modeType != ModeType.Daily && CompetitionSequenceBase.current.modeType != ModeType.Tutorial && CompetitionSequenceBase.current.modeType != ModeType.Friend){
			yield return StartCoroutine(AgentPageController.ShowAvailableAgentPageCoroutine());
		} else {
			AgentPageController.skippedAgentPage = true;
		}
		
		if(AgentPageController.skippedAgentPage){
			int bonusBiscuits = 0;
			if (CompetitionSequenceBase.current.modeType == ModeType.Friend)
			{
				bonusBiscuits = Mathf.RoundToInt(CompetitionSequenceBase.current.biscuitsRunningTotal * FacebookLeaderboard.main.GetFriendDiveBiscuitMultiplier()) - CompetitionSequenceBase.current.biscuitsRunningTotal;
			}
			
			CompetitionSequenceBase.current.CompetitionEnded();
			NewMenuController.DisplayPostgamePanelFromOtherScene(CompetitionSequenceBase.current, false, CompetitionSequenceBase.current.currentStartIndex, CompetitionSequenceBase.current.biscuitsRunningTotal, bonusBiscuits);
		} else {
			if (CompetitionSequenceBase.current.modeType != ModeType.Ladder)
			{
				CompetitionSequenceBase.current.currentStartIndex = CompetitionSequenceBase.current.sequence.allPlatforms.Length - 1;
				CompetitionSequenceBase.current.BribeForExtraAttempt(false);
			}
			CompetitionPlatform thisPlatform = CompetitionSequenceBase.current.sequence.allPlatforms[CompetitionSequenceBase.current.currentStartIndex];
			yield return StartCoroutine(main.InfoMenu(thisPlatform.jumpFrom, thisPlatform.requirements, -1, -1, false));
		}
	}
	
    /// <summary>
    /// Only the total, angle and trick notes are broken here. Each active one spawns the break
    /// prefab offset 4 units along -z, destroyed after 3 s, and hides without its normal
    /// transition.
    /// </summary>
    public void BreakAllStickyNotes()
    {
		float delayToDestroy = 3.0f;
		Vector3 offsetToDestroying = new Vector3(0, 0, -4.0f);
		SubmenuController thisFieldBG = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Total");
		if(thisFieldBG && thisFieldBG.submenuActive){
			GameObject sticknote = Instantiate(stickynoteBreakPrefab, thisFieldBG.transform.position + offsetToDestroying, Quaternion.identity) as GameObject;
			Destroy(sticknote, delayToDestroy);
			thisFieldBG.SkipNextTransition();
			thisFieldBG.submenuActive = false;
		}
		thisFieldBG = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Angle");
		if(thisFieldBG && thisFieldBG.submenuActive){
			GameObject sticknote = Instantiate(stickynoteBreakPrefab, thisFieldBG.transform.position + offsetToDestroying, Quaternion.identity) as GameObject;
			Destroy(sticknote, delayToDestroy);
			thisFieldBG.SkipNextTransition();
			thisFieldBG.submenuActive = false;
		}
		thisFieldBG = GetBoardFieldsSubmenu(scoreBoard, "BG Stickynote Trick");
		if(thisFieldBG && thisFieldBG.submenuActive){
			GameObject sticknote = Instantiate(stickynoteBreakPrefab, thisFieldBG.transform.position + offsetToDestroying, Quaternion.identity) as GameObject;
			Destroy(sticknote, delayToDestroy);
			thisFieldBG.SkipNextTransition();
			thisFieldBG.submenuActive = false;
		}
    }

	// CallBacks for public methods
    public void PlayAd()
    {
		// Opens the ad; the outcome arrives through the handlers registered in OnEnable.
		SuperSonicBinding.showBrandConnect();
    }

	//BrandConnect Callbacks
	private string DictionaryToLogText(Dictionary<string, object> dict)
	{
		// Builds "key = value - " for each entry, so {credits: 5} gives "credits = 5 - ", and an
		// empty dictionary gives an empty string.
		var entries = string.Empty;

		foreach (KeyValuePair<string, object> kvp in dict)
			entries += kvp.Key + " = " + kvp.Value + " - ";

		return entries;
	}

	private void brandConnectWindowWillOpenEvent()
	{
		Debug.Log("brandConnectWindowWillOpenEvent");
		adShowing = true;
	}

	private void brandConnectWindowDidCloseEvent()
	{
		Debug.Log("brandConnectWindowDidCloseEvent");
		adShowing = false;
	}

	private void brandConnectDidFinishAdEvent(Dictionary<string, object> dict)
	{
		Debug.Log("brandConnectDidFinishAdEvent");
		Debug.Log(DictionaryToLogText(dict));
		// Credits are added straight to the biscuit count. A missing "credits" key makes the
		// indexer throw KeyNotFoundException, and nothing is added. The free-biscuits tween is
		// then reversed.
		Score.biscuits += Convert.ToInt32(dict["credits"]);
		StartCoroutine(HideBribeButtonFreeBiscuits());
	}

	private void brandConnectNoMoreOffersEvent()
	{
		Debug.Log("brandConnectNoMoreOffersEvent");
		StartCoroutine(HideBribeButtonFreeBiscuits());
	}

	private void brandConnectDidInitWithCampaignInfoEvent(Dictionary<string, object> dict)
	{
		// Ads count as enabled only when at least one campaign and at least one credit are
		// available. The flag is shared through GameConfig and read by ShowBribeButton and
		// bribeDeniedBoard.
		if(Convert.ToInt32(dict["numberAvailableCampaigns"]) > 0 && Convert.ToInt32(dict["totalNumberCredits"]) > 0){
			GameConfig.SetConfig<bool>("SupersonicAdsEnabled", true);
		}else{
			GameConfig.SetConfig<bool>("SupersonicAdsEnabled", false);
		}

		Debug.Log("brandConnectDidInitWithCampaignInfoEvent - AdsEnabled[" + GameConfig.GetConfig<bool>("SupersonicAdsEnabled", false) + "]");
	}

	private void brandConnectDidFailInitWithErrorEvent(Dictionary<string, object> dict)
	{
		Debug.Log("brandConnectDidFailInitWithErrorEvent");
		GameConfig.SetConfig<bool>("SupersonicAdsEnabled", false);
	}


	
	// ad moar CallBacks
	public void OpenStore()
	{
		// Records whether the bribe button is visible before the store takes over.
		bribeButtonShowing = bribeButton.submenuActive;
		StartCoroutine(_OpenStore());
	}

	/// <summary>
	/// Sets the fader target to 0.8, enables the close button's collider, and swaps the pause menu
	/// for the store rails; the chosen store appears once the rails finish their transition.
	/// openStore must have been set by a denied bribe or boost.
	/// </summary>
	IEnumerator _OpenStore()
	{
		SpotlightCircle.main.isBeingUsedAsFader = true;
		SpotlightCircle.main.faderOpacityTarget = 0.8f;
		closeStoreButton.collider.enabled = true;
		pauseMenu.submenuActive = false;
		storeRails.submenuActive = true;
		yield return new WaitForSeconds(storeRails.transitionDuration);
		openStore.submenuActive = true;
	}

	public void CloseStore()
	{
		StartCoroutine(_CloseStore());
	}

	IEnumerator _CloseStore()
	{
		// Waits for the biscuits store's transition whichever store is open, then restores the
		// pause menu and score board and releases the fader.
		closeStoreButton.collider.enabled = false;
		openStore.submenuActive = false;
		yield return new WaitForSeconds(biscuitsStore.transitionDuration);
		pauseMenu.submenuActive = true;
		scoreBoard.submenuActive = true;
		storeRails.submenuActive = false;
		bribeAcceptedBoard.submenuActive = false;
		bribeDeniedBoard.submenuActive = false;
		boostDeniedBoard.submenuActive = false;
		SpotlightCircle.main.isBeingUsedAsFader = false;
		// When a win-streak object exists, the streak resets after a passed or bribed jump and is
		// warned otherwise.
		if (FriendModeWinStreak.main != null)
		{
			if (lastRevealedScore.WasJumpPassed() || bribed)
			{
				FriendModeWinStreak.main.ResetWinStreak();
			}
			else
			{
				FriendModeWinStreak.main.WarnWinStreak();
			}
		}
	}
	
	/// <summary>
	/// On game over the bribe button bounces; otherwise the play button bounces when it has a
	/// UIButton.
	/// </summary>
	public void BounceDefaultButton(){
		if (gameOverBoard.submenuActive)
		{
			if (bribeButton)
			{
				bribeButton.GetComponentInChildren<UIButton>().Bounce();
			}
		}
		else if (playButton && playButton.GetComponentInChildren<UIButton>())
		{
			playButton.GetComponentInChildren<UIButton>().Bounce();
		}

	}

	public void SuccessRagdoll(){
		ZombieControl.main.SetVictoryPose();
	}
	
	public void FailureRagdoll(){
		ZombieControl.main.SetFailurePose();
	}
	
	public void SetScoreScreenDebugString(string thisString)
	{
		SetBoardFieldText(scoreBoard, "Text debug helper", thisString);
	}
	
	/// <summary>
	/// Static, so all instances share it. It grows with every logged error and is shown only by
	/// ShowErrorsGUI.
	/// </summary>
	static List<string> fieldErrors;
	
	/// <summary>
	/// The field setters forward to the board and log a missing board instead of throwing.
	/// </summary>
	public void SetBoardFieldText(SubmenuController menuParent, string fieldName, string newText){
		if(menuParent){
			menuParent.SetBoardFieldText(fieldName, newText);
		} else {
			FieldErrorLog("Attempting to change a UI element " + fieldName + ", but the SubmenuController is null");
		}
	}
	
	public void SetBoardFieldText(SubmenuController menuParent, string fieldName, int newValue, bool instantlySetTickerValue = false){
		if(menuParent){
			menuParent.SetBoardFieldText(fieldName, newValue, instantlySetTickerValue);
		} else {
			FieldErrorLog("Attempting to change a UI element " + fieldName + ", but the SubmenuController is null");
		}
	}
	
	public void SetBoardSpriteIndex(SubmenuController menuParent, string fieldName, int newID){
		if(menuParent){
			menuParent.SetBoardSpriteIndex(fieldName, newID);
		} else {
			FieldErrorLog("Attempting to change a UI element " + fieldName + ", but the SubmenuController is null");
		}
	}
	
	public void SetBoardSpriteIndex(SubmenuController menuParent, string fieldName, string newSpriteName){
		if(menuParent){
			menuParent.SetBoardSpriteIndex(fieldName, newSpriteName);
		} else {
			FieldErrorLog("Attempting to change a UI element " + fieldName + ", but the SubmenuController is null");
		}
	}
	
	public void SetBoardFieldActiveState(SubmenuController menuParent, string fieldName, bool newState){
		if(menuParent){
			UIElementGeneric targetElement;
			if(menuParent != null && menuParent.allUIElements != null && menuParent.allUIElements.TryGetValue(fieldName, out targetElement)){
				targetElement.SetActiveState(newState);
			} else {
				FieldErrorLog("UI Element not found in menu " + menuParent.gameObject.name + ": " + fieldName);
			}
		} else {
			FieldErrorLog("Attempting to change a UI element " + fieldName + ", but the SubmenuController is null");
		}
	}
	
	/// <summary>
	/// Returns the field's GameObject from the board's allUIElements map, or null after logging a
	/// missing board or name.
	/// </summary>
	public GameObject GetBoardField(SubmenuController menuParent, string fieldName){
		if(menuParent){
			UIElementGeneric targetElement;
			if(menuParent.allUIElements.TryGetValue(fieldName, out targetElement)){
				return targetElement.gameObject;
			} else {
				FieldErrorLog("UI Element not found in menu " + menuParent.gameObject.name + ": " + fieldName);
			}
		} else {
			FieldErrorLog("Attempting to change a UI element " + fieldName + ", but the SubmenuController is null");
		}
		return null;
	}
	
	public SubmenuController GetBoardFieldsSubmenu(SubmenuController menuParent, string fieldName){
		GameObject target = GetBoardField(menuParent, fieldName);
		if(target){
			return target.GetComponent<SubmenuController>();
		}
		return null;
	}
	
	public static void FieldErrorLog(string errorString){
		if(fieldErrors == null){
			fieldErrors = new List<string>();
		}
		fieldErrors.Add(errorString);
	}
	
	/// <summary>
	/// Uses GUILayout, so it must be called from an OnGUI handler.
	/// </summary>
	public void ShowErrorsGUI(){
		if(fieldErrors != null){
			foreach(var s in fieldErrors){
				GUILayout.Label(s);
			}
		} else {
			GUILayout.Label("No errors yet");
		}
	}
	
	/// <summary>
	/// Sets the icon and starts FlashSprite as a separate coroutine, so FlashIcon itself finishes
	/// at once and yielding on it does not wait for the flash.
	/// </summary>
	public IEnumerator FlashIcon(SubmenuController menuParent, string fieldName, int newID, float flashDuration){
		GameObject target = GetBoardField(menuParent, fieldName);
		if(target){
			SetBoardSpriteIndex(menuParent, fieldName, newID);
			
			StartCoroutine(FlashSprite(target, flashDuration));
			
		} else {
			yield break;
		}
	}
	
	/// <summary>
	/// Scale follows 1.2 − f², where f = 1.5·t/d − 1. It starts at 0.2, peaks at 1.2 two thirds of
	/// the way through, reaches 0.95 at the end, then snaps to 1. With d = 0.5 the peak comes at
	/// about 0.33 s.
	/// </summary>
	public IEnumerator FlashSprite(GameObject spr, float flashDuration){
		Transform thisIconFlash = spr.transform;
		float t = 0;
		
		while(t < flashDuration){
			float fragment = 1.5f * (t/flashDuration) - 1.0f;
			thisIconFlash.localScale = Vector3.one * ((-1) * fragment * fragment + 1.2f);
			yield return 0;
			t += Time.deltaTime;
		}
		thisIconFlash.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Pumps the purchase manager once per frame, after all Update calls.
	/// </summary>
	private void LateUpdate()
	{
		PurchaseManager.PumpPurchaseManager();
	}
	
	/// <summary>
	/// Each frame this syncs the boost countdown and disables the boost button while a boost runs,
	/// handles the debug keys, and cancels board spins while the pause menu is hidden. It also
	/// drives both needles.
	/// </summary>
	void Update (){
        if (boostButton != null && FriendModeWinStreak.main != null)
        {
            boostButtonCountdownTimer.text = FriendModeWinStreak.main.GetBoostTimeRemainingString();
			UIButton uiButton = boostButton.GetComponentInChildren<UIButton>();
			if (!FriendModeWinStreak.main.IsWinStreakBoosted())
			{
				boostButtonCountdownTimer.gameObject.active = false;
				if (uiButton)
				{
					uiButton.enabled = true;
				}
			}
			else
			{
				boostButtonCountdownTimer.gameObject.active = true;
				if (uiButton)
				{
					uiButton.enabled = false;
				}
			}
        }
		
		// Debug keys: s spins, a opens a special offer and also plays the biscuit animation below,
		// h hides the splash, b sets biscuits to zero.
		if(Input.GetKeyDown("s")){
			SpinnyBoard3D.main.Spin();
		}

        if(Input.GetKeyDown("a") ){
			StartCoroutine(AgentPageController.ShowPageOfType(AgentPageType.SPECIAL_OFFER));
        }   
		
		if(Input.GetKeyDown("h")){
			SplashScreen.Hide();
		}
		
		if(!pauseMenu.submenuActive){
			SpinnyBoard3D.main.Cancel();
		}
		
		
		// After a crash with no menu up, the next spin is suppressed, and any key then hides the
		// tap-to-continue prompt.
		if(!pauseMenu.submenuActive && ZombieControl.main.isCrashed){
			SpinnyBoard3D.main.SuppressNextSpin();
		}
		
		if(Input.anyKey && ZombieControl.main.isCrashed){
			tapToContinue.submenuActive = false;
		}

        if (Input.GetKeyDown("a"))
        {
            StartCoroutine(BiscuitAnimationHelper());
        }
		if(Input.GetKeyDown("b")){
			Score.biscuits = 0;
		}
		UpdateNeedlePosition();
		UpdatePassNeedlePosition();

		// Needle visibility is decided here each frame; while the score or game-over board is
		// active this shows the needles again after the screen methods hid them.
		if (scoreBoard || victoryBoard || defaultGameOverBoard || gameOverBoard){
			if (scoreBoard.submenuActive || defaultGameOverBoard.submenuActive || gameOverBoard.submenuActive){
				scoreNeedle.gameObject.active = true;
				passNeedle.gameObject.active = true;
			} else {
				scoreNeedle.gameObject.active = false;
				passNeedle.gameObject.active = false;
			}
		}
	}
}
