/*
 * Drives one diving competition in a Unity scene. A static registry keyed by level, mode and index
 * picks the active competition. ResetGame resets the platform, shows a first-time info card when
 * configured, then starts the subclass's RunCompetitionSequence coroutine by name. Each jump
 * passes through BeginJump, the landing or crash callbacks that record a JumpResult,
 * ShowPostJumpMenu and RunStoryAction. Progress lives in PlayerPrefs under keys prefixed by
 * GetUniqueIdentifier: the saved platform index, completion and early-unlock flags, and a
 * pipe-separated list of passed competitions. Subclasses supply scoring, bribes, board text and
 * the competition flow through the abstract members.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class CompetitionSequenceBase : MonoBehaviour
{
	public bool paused;
	public AgentPage postWinAgentPage;
	public SubmenuController infoCard;
	public InfoCardEndGameButton infoCardEndGameButton;
	public bool showInfoCardBeforeDive;
	
	/// <summary>
	/// Static, so these flags are shared by every competition instance rather than set per
	/// sequence.
	/// </summary>
	public static bool autoWinCompetition = false;
	public static bool autoLoseCompetition = false;
	
	public static bool autoPassJump = false;
	public static bool autoFailJump = false;
	/// <summary>
	/// Set through DiveNotInIdealTrajectory; nothing in this class clears it again.
	/// </summary>
	protected bool diveNotInIdealTrajectory = false;
	
	public bool hasCompetitionStarted = false;
	public bool matchOver = false;
	
	public bool cannonballing = false;
	
	public GameObject zombiePrefab;
	public GameObject physicalObjectsPrefab;
	
	public string infoBoardName;
	public string scoreBoardName;
	public string gameOverBoardName;
	public string victoryBoardName;
	public string bribeAcceptedBoardName;
	public string bribeDeniedBoardName;
	
	public bool showCumulativeScoreBoard;
	public CompetitionSequence sequence;
	/// <summary>
	/// Each bribe on the current jump raises the next price; see CalculateCurrentBribeCost.
	/// </summary>
	public int timesBribedThisJump = 0;
	public bool showScoreMenuAfterCrashing = false;
	public int biscuitsRunningTotal = 0;
	
	/// <summary>
	/// Registry key of the competition that current returns. Null means "pick a default on first
	/// access"; an empty string makes current return null.
	/// </summary>
	public static string loadCompetitionUponLevelStarting = null;
	/// <summary>
	/// Registry of every competition by GetUniqueIdentifier, filled by Awake and rebuilt by current
	/// when empty.
	/// </summary>
	private static Dictionary<string, CompetitionSequenceBase> all;

	/// <summary>
	/// Static override for quoteAfterDefeat; InitializeGame clears it at the start of each game.
	/// </summary>
	public static string quoteAfterDefeatAtThisLevel = string.Empty;
	
	public Vector3 lastJumpTrajectory;
	
	public bool displayJudgeScoreAsBoolean = false;
	public ScoreData lastJumpScoreData;
	public JumpResult currentResult;
	
	/// <summary>
	/// Set by BeginJump and read by DiveSupportsLiveSpinMeter, GetCurrentRequirements and
	/// HideIngameButtonsAfterJumpStarts.
	/// </summary>
	protected ScoreRequirements cachedJumpRequirements;
	
    public int braincakesRewardAfterPassing = 0;
    public bool dailyDiveRewardBraincakes = false;
	
	public string debugString;

	public void DiveNotInIdealTrajectory()
	{
		diveNotInIdealTrajectory = true;
	}
	
	/// <summary>
	/// Builds the prefix used for all of this competition's PlayerPrefs keys and for the registry.
	/// For example, level "Mine", mode "Cup" and index 0 give "Mine.Cup.0.", the same form as the
	/// default key in current.
	/// </summary>
	public string GetUniqueIdentifier()
	{
        // Without a collection every such instance shares this one identifier, so their saved keys
        // and registry entries collide.
        if (mySequenceCollection == null)
        {
            return "err: no collection";
        }

        return string.Format("{0}.{1}.{2}.", mySequenceCollection.myLevelName, mySequenceCollection.myLevelMode, mySequenceIndex);
	}
	
	/// <summary>
	/// Cached by mySequenceCollection and nextSequence after the first successful lookup.
	/// </summary>
	private SequenceCollection m_sequenceCollection;
	private CompetitionSequenceBase m_nextSequence;
	
	public int unlocksAtPlayerLevel;
    public int unlockEarlyBribeCost;
	
	/////////////////////////
	/// NEW MENU FIELDS /////
	/////////////////////////
	private bool advanceActionOnTap = false;
	private bool advanceActionOnTapButton = false;
	/// <summary>
	/// Polled by RunStoryAction; set by a tap in Update, the menu play button, the auto-advance
	/// timer or TriggerNextAction.
	/// </summary>
	private bool lastActionDialogCompleted = false;
	private StoryAction currentStoryAction;
	
	//////////////////////////
	///// Editable at Start /////
	//////////////////////////
	public bool displayPath = true;
	public bool unlockFriendDive = false;
	public bool unlockTutorial = false;
	public bool unlockBossDive = false;
	public bool unlockDailyDive = false;
	public bool unlockLadder = false;
	public bool unlockMineCup = false;
	
	public int numLadderPlatformsToClimb;
	
	/// <summary>
	/// Each of the six board properties below locates InGameMenuController.main on demand if it is
	/// unset. Each returns null when no controller exists in the scene. It looks up the board by
	/// its configured name and falls back to the controller's matching default board when no board
	/// has that name.
	/// </summary>
	public SubmenuController infoBoardForMode
	{
		get
		{
			if(!InGameMenuController.main)
			{
				InGameMenuController.main = FindObjectOfType(typeof(InGameMenuController)) as InGameMenuController;
			}
			
			if(!InGameMenuController.main)
			{
				return null;
			}
			
			SubmenuController found = InGameMenuController.main.GetBoardByName(infoBoardName);
			if(found == null)
			{
				return InGameMenuController.main.defaultInfoBoard;
			}
			else
			{
				return found;
			}
		}
	}
	public SubmenuController scoreBoardForMode
	{
		get
		{
			if(!InGameMenuController.main)
			{
				InGameMenuController.main = FindObjectOfType(typeof(InGameMenuController)) as InGameMenuController;
			}
			
			if(!InGameMenuController.main)
			{
				return null;
			}
			
			SubmenuController found = InGameMenuController.main.GetBoardByName(scoreBoardName);
			if(found == null){
				return InGameMenuController.main.defaultScoreBoard;
			}else{
				return found;
			}
		}
	}
	public SubmenuController gameOverBoardForMode
	{
		get
		{
			if(!InGameMenuController.main)
			{
				InGameMenuController.main = FindObjectOfType(typeof(InGameMenuController)) as InGameMenuController;
			}
			
			if(!InGameMenuController.main)
			{
				return null;
			}
			
			SubmenuController found = InGameMenuController.main.GetBoardByName(gameOverBoardName);
			if(!found){
				return InGameMenuController.main.defaultGameOverBoard;
			}else{
				return found;
			}
		}
	}
	public SubmenuController victoryBoardForMode
	{
		get
		{
			if(!InGameMenuController.main)
			{
				InGameMenuController.main = FindObjectOfType(typeof(InGameMenuController)) as InGameMenuController;
			}
			
			if(!InGameMenuController.main)
			{
				return null;
			}
			
			SubmenuController found = InGameMenuController.main.GetBoardByName(victoryBoardName);
			if(found == null){
				return InGameMenuController.main.defaultVictoryBoard;
			}else{
				return found;
			}
		}
	}
	public SubmenuController bribeAcceptedBoardForMode
	{
		get
		{
			if(!InGameMenuController.main)
			{
				InGameMenuController.main = FindObjectOfType(typeof(InGameMenuController)) as InGameMenuController;
			}
			
			if(!InGameMenuController.main)
			{
				return null;
			}
			
			SubmenuController found = InGameMenuController.main.GetBoardByName(bribeAcceptedBoardName);
			if(found == null){
				return InGameMenuController.main.defaultBribeAcceptedBoard;
			}else{
				return found;
			}
		}
	}
	public SubmenuController bribeDeniedBoardForMode
	{
		get
		{
			if(!InGameMenuController.main)
			{
				InGameMenuController.main = FindObjectOfType(typeof(InGameMenuController)) as InGameMenuController;
			}
			
			if(!InGameMenuController.main)
			{
				return null;
			}
			
			SubmenuController found = InGameMenuController.main.GetBoardByName(bribeDeniedBoardName);
			if(found == null){
				return InGameMenuController.main.defaultBribeDeniedBoard;
			}else{
				return found;
			}
		}
	}
	
	/// <summary>
	/// The four virtual hooks below default to passing every requirement, never resetting score on
	/// a bribe and never reporting an early win; subclasses override them.
	/// </summary>
	public virtual bool MetRequiredRequirements(ScoreData revealingScore)
	{
		return true;
	}
	
	public virtual bool MetOptionalRequirements(ScoreData revealingScore)
	{
		return true;
	}
	
	public virtual bool ResetScoreOnBribe()
	{
		return false;
	}
	
	public virtual bool HasEnoughPointsToWin()
	{
		return false;
	}
	
	public StartPosition currentStartPos
	{
		get
		{
			return currentCompetitionPlatform.jumpFrom;
		}
	}
	
	/// <summary>
	/// Resolves the platform at currentStartIndex. Returns null, with a warning, when there is no
	/// sequence or it has no platforms.
	/// </summary>
	public CompetitionPlatform currentCompetitionPlatform
	{
		get
		{
			CompetitionSequence s = sequence;
			
			if(s == null)
			{
				Debug.LogWarning("Sequence not found");
				return null;
			}
			else
			{
				if(s.allPlatforms != null && s.allPlatforms.Length > 0)
				{
					if(s.allPlatforms.Length > currentStartIndex)
					{
						return s.allPlatforms[currentStartIndex];
					}
					else
					{
						// On the fallback path the saved index is written back as 0, so the next
						// session starts from the first platform.
						Debug.LogWarning("currentStartIndex (" + currentStartIndex + ") is out of range (" + s.allPlatforms.Length + "); return the first platform in the sequence, instead");
						PlayerPrefs.SetInt(GetUniqueIdentifier() + "startIndex", 0);
						return s.allPlatforms[0];
					}
				}
				else
				{
					Debug.LogWarning("No competitions have been set up on " + gameObject.name);
					return null;
				}
			}
		}
	}
	
	/// <summary>
	/// Compounds the platform's base bribe once per bribe already taken this jump, rounding at each
	/// step. For example, a cost of 100 with multiplier 1.5 after two bribes gives 100, then 150,
	/// then 225.
	/// </summary>
	public int CalculateCurrentBribeCost()
	{
		CompetitionPlatform currentPlatform = sequence.allPlatforms[currentStartIndex];
		int bribe = currentPlatform.bribeCost;
		for(int i = 0; i < timesBribedThisJump; i++)
		{
			bribe = Mathf.RoundToInt(bribe * currentPlatform.bribeMultiplier);
		}
		return bribe;
	}
	
	/// <summary>
	/// -1 means "not yet loaded from PlayerPrefs"; the getter loads it on first access.
	/// </summary>
	private int _currentStartIndex = -1;
	public int currentStartIndex
	{
		// The cached value stays as loaded, but the returned value is clamped to the platform
		// range. For example, a saved 7 with 5 platforms returns 4.
		get
		{
			if(_currentStartIndex < 0)
			{
				_currentStartIndex = PlayerPrefs.GetInt(GetUniqueIdentifier() + "startIndex", 0);
			}
			
			if(_currentStartIndex >= sequence.allPlatforms.Length)
			{
				return sequence.allPlatforms.Length - 1;
			}
			else if(_currentStartIndex < 0)
			{
				return 0;
			}
			else
			{
				return _currentStartIndex;
			}
			
		}
		set
		{
			// Compares against the clamped getter value, so assigning the index already in effect
			// does nothing, not even a reinitialize.
			int oldValue = currentStartIndex;
			if(value == oldValue) {	return;	}
              if(value > oldValue)
              {
                  // Moving forward records the new value as the highest platform reached, before
                  // clamping.
                  Score.highestPlatformInt = value;
              }
			
			if(value >= StartPositions.main.platformCount)
			{
				value = StartPositions.main.platformCount-1;
			}
			
			if(value < 0)
			{
				value = 0;
			}
			// The old start position is deinitialized before the index changes, because
			// currentStartPos resolves through the index. The new position is initialized after
			// the save.
			currentStartPos.DeInitialize();
			PlayerPrefs.SetInt(GetUniqueIdentifier() + "startIndex", value);
			_currentStartIndex = value;
			currentStartPos.Initialize();
			ResetPlatform();
		}
	}
	
	/// <summary>
	/// Stored as 0/1 in PlayerPrefs under this competition's identifier.
	/// </summary>
	public bool hasBeenCompleted
	{
		get
		{
			return PlayerPrefs.GetInt(GetUniqueIdentifier() + "hasBeenCompleted", 0) == 1;
		}
		set
		{
			// Whichever value is written, the progression bookkeeping below also runs.
			PlayerPrefs.SetInt(GetUniqueIdentifier() + "hasBeenCompleted", value ? 1 : 0);
			// This counts as new progression when nothing has been recorded yet, or when this
			// competition's mode is the one the last recorded competition unlocks. It then replays
			// map animations, shows the story page, and shifts the previous record into the "old"
			// slot.
			CompetitionSequenceBase oldMax = GetLastPassedProgressionSequence();
			if(oldMax == null || modeType == oldMax.nextMode)
			{
				LevelSelector.playedAvailableAnimations = false;
				AgentPageController.showStoryPage = true;
				if(oldMax != null)
				{
					PlayerPrefs.SetString("oldPreviousProgressionSequence", oldMax.GetUniqueIdentifier());
				}
				PlayerPrefs.SetString("previousProgressionSequence", GetUniqueIdentifier());
				
			}
			// Also appends the identifier to the passed list, which ignores duplicates.
			AddToGameProgress(GetUniqueIdentifier());
		}
	}
	
	/// <summary>
	/// With no cached requirements the meter is allowed. Smash-object, belly-flop and head-popoff
	/// dives never show it.
	/// </summary>
	public bool DiveSupportsLiveSpinMeter()
	{
		if(cachedJumpRequirements == null)
		{
			return true;
		}
		if( cachedJumpRequirements.requireSmashObjects ||
			cachedJumpRequirements.bellyFlop ||
			cachedJumpRequirements.requireHeadPopoff
		)
		{
			return false;
		}
		
		return true;
	}
	
    /// <summary>
    /// Exact string match of an identifier against each entry of the pipe-separated progress list.
    /// </summary>
    public static bool HasAlreadyBeenPassed(string identifier)
    {
        string[] completedGames = GetGameProgress();
        if (completedGames.Length > 0)
        {
            foreach (string previousGame in completedGames)
            {
                if (previousGame.Equals(identifier))
                {
                    return true;
                }
            }
        }
        
        return false;
    }
	
	/// <summary>
	/// Returns the progression record from before the most recent one, or null if it is unset or
	/// not in the registry.
	/// </summary>
	public static CompetitionSequenceBase GetOldLastPassedProgressionSequence()
	{
	    string oldLast = PlayerPrefs.GetString("oldPreviousProgressionSequence", null);
	    if (!string.IsNullOrEmpty(oldLast) && all.ContainsKey(oldLast))
        {
            return all[oldLast];
        }
            
        return null;
	}
	
    public static CompetitionSequenceBase GetLastPassedProgressionSequence()
    {
        string last = PlayerPrefs.GetString("previousProgressionSequence", null);
        if (!string.IsNullOrEmpty(last) && all.ContainsKey(last))
        {
            return all[last];
        }
            
        return null;
    }

    /// <summary>
    /// Returns the registered competition for the last entry in the progress list, the one most
    /// recently added by AddToGameProgress.
    /// </summary>
    public static CompetitionSequenceBase GetLastPassedGameSequences()
    {
		string[] completedGames = GetGameProgress();
        if (completedGames.Length > 0)
        {
            string last = completedGames[completedGames.Length - 1];
            if (all.ContainsKey(last))
            {
                return all[last];
            }
        }
        
        return null;
    }

    /// <summary>
    /// Splitting an empty saved string yields a single empty entry, so the result always has at
    /// least one element.
    /// </summary>
    public static string[] GetGameProgress()
    {
        string gamesCompleted = PlayerPrefs.GetString("game_progress", string.Empty);
        return gamesCompleted.Split('|');
    }

    /// <summary>
    /// Appends an identifier to the pipe-separated list unless it is already present. Trimming
    /// removes the leading separator when the list was empty: "" becomes "|Mine.Cup.0." and then
    /// "Mine.Cup.0.".
    /// </summary>
    public static void AddToGameProgress(string identifier)
    {
		string[] completedGames = GetGameProgress();
        foreach (string previousGame in completedGames)
        {
            if (previousGame.Equals(identifier))
            {
                return;
            }
        }

        string gamesCompleted = PlayerPrefs.GetString("game_progress", string.Empty);
        gamesCompleted = gamesCompleted + "|" + identifier;
        PlayerPrefs.SetString("game_progress", gamesCompleted.Trim(new char[] {' ', '|'}));
    }

	/// <summary>
	/// Per-game reset called by ResetGame. It stamps the collection's last-played time and clears
	/// the started flag, the biscuit total and the static defeat quote.
	/// </summary>
	public void InitializeGame()
	{
		mySequenceCollection.SetLastPlayedToNow();
		hasCompetitionStarted = false;
		biscuitsRunningTotal = 0;
		quoteAfterDefeatAtThisLevel = string.Empty;
	}
	
	/// <summary>
	/// Resolves the active competition. Without a key it takes GameModeTester's test mode if a
	/// tester exists, else "Mine.Cup.0.". If the registry is empty it rebuilds it from every
	/// CompetitionSequenceBase in the scene, logging an error for duplicate identifiers and keeping
	/// the first one. It returns null when the key is empty or not registered.
	/// </summary>
	public static CompetitionSequenceBase current
	{
		get
		{
			if(loadCompetitionUponLevelStarting == null)
			{
				if(GameModeTester.main)
				{
					loadCompetitionUponLevelStarting = GameModeTester.main.testGameMode;
				}
				else
				{
					loadCompetitionUponLevelStarting = "Mine.Cup.0.";
				}
			}
			
			if(loadCompetitionUponLevelStarting == string.Empty)
			{
				return null;
			}
			
			if(all == null || all.Count == 0)
			{
				all = new Dictionary<string, CompetitionSequenceBase>();
				
				UnityEngine.Object[] foundSequences = FindObjectsOfType(typeof(CompetitionSequenceBase));
				foreach(UnityEngine.Object o in foundSequences)
				{
					string id = (o as CompetitionSequenceBase).GetUniqueIdentifier();
					if(all.ContainsKey(id))
					{
						Debug.LogError("Multiple competitions exist with the name " + id);
					}
					else
					{
						all.Add(id, o as CompetitionSequenceBase);
					}
				}
			}
			
			if(all == null || all.Count == 0)
			{
				return null;
			}
			
			if(all.ContainsKey(loadCompetitionUponLevelStarting))
			{
				return all[loadCompetitionUponLevelStarting];
			}
			else
			{
				return null;
			}
		}
	}
	
	/// <summary>
	/// Registers this instance by identifier; a later instance with the same identifier overwrites
	/// an earlier one here.
	/// </summary>
	void Awake()
	{
		if(all == null)
		{
			all = new Dictionary<string, CompetitionSequenceBase>();
		}
		
		all[GetUniqueIdentifier()] = this;
	}
	
	/// <summary>
	/// Waits one frame so the other competitions' Awake calls have registered them before current
	/// is consulted. The game then starts itself only when there is no NewMenuController.main and
	/// this is the current competition.
	/// </summary>
	IEnumerator Start()
	{
		yield return 0;
		if(NewMenuController.main == null && current == this)
		{
			StartCoroutine(ResetGame());
		}
	}
	
	public string storyOrder = string.Empty;
	public bool isFirstJump = true;
	public int platformCount
	{
		get
		{
			return sequence.allPlatforms.Length;
		}
	}
	
	/// <summary>
	/// In judge-points mode each platform is worth a flat 30, so 4 platforms give 120. Otherwise
	/// each platform adds its cheapest requirement's totalPotentialPoints: requirements worth 50
	/// and 80 add 50. A platform with no requirements adds 999999.
	/// </summary>
	public int CalculateTotalPossiblePoints()
	{
		if(scoreGoalIsJudgePoints)
		{
			return sequence.allPlatforms.Length * 30;
		}
		
		
		int total = 0;
		for(int i=0; i < sequence.allPlatforms.Length; i++)
		{
			int points = 999999;
			for(int j=0; j < sequence.allPlatforms[i].allRequirements.Length; j++)
			{
				points = Mathf.Min(points, sequence.allPlatforms[i].allRequirements[j].totalPotentialPoints);
			}
			total += points;
		}
		return total;
	}

	public IEnumerator ResetGame()
	{
		base.StopCoroutine("RunCompetitionSequence");
		InitializeGame();
        ResetPlatform();

        // The info card appears only when a card is assigned, the flag is on, and this mode has
        // never been played. The end-game button is hidden while the game waits for it to be
        // dismissed.
        if (infoCard != null && showInfoCardBeforeDive && !SequenceCollection.HasPlayedMode(this.modeType))
        {
            SpotlightCircle.EnableFader(0.5f);
            infoCard.submenuActive = true;
            this.infoCardEndGameButton = infoCard.GetComponentInChildren<InfoCardEndGameButton>();
            this.infoCardEndGameButton.Hide();
            yield return this.StartCoroutine(this.WaitForDismissInfoCard());
            infoCard.submenuActive = false;
            SpotlightCircle.DisableFader();
        }

        base.StartCoroutine("RunCompetitionSequence");
    }

    /// <summary>
    /// Polls the controller's dismiss flag each frame, then clears it so the next card waits for
    /// its own dismissal.
    /// </summary>
    public IEnumerator WaitForDismissInfoCard()
    {
        while (!InGameMenuController.main.dismissInfoCard)
        {
            yield return null;
        }
        InGameMenuController.main.dismissInfoCard = false;
    }

    /// <summary>
    /// Clears the raw jump score even if the sequence is missing. Otherwise it initializes the
    /// current start position, zeroes the ideal-trajectory display and puts the zombie back on the
    /// current platform's jump point.
    /// </summary>
    public void ResetPlatform()
    {
        Score.main.thisJumpRawScore = 0;
        if(sequence == null)
        {
            Debug.LogWarning("ResetPlatform(): currentSequence is null!");
            return;
        }
        if(sequence.allPlatforms == null || sequence.allPlatforms.Length == 0)
        {
        	Debug.LogWarning("ResetPlatform(): currentSequence.allPlatforms is null/empty!");
        	return;
        }
        
		currentStartPos.Initialize();
        if(InGameMenuController.main.idealTrajectoryLaunchPath)
        {
            InGameMenuController.main.idealTrajectoryLaunchPath.showVelocity = Vector3.zero;
        }
        StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
        return;
    }
    
    /// <summary>
    /// Holds the oil-container indicator back until the camera's slow pan to the zombie has
    /// finished.
    /// </summary>
    IEnumerator ShowLaunchPath()
    {
    	while(CameraFollower.main.isSlowTracking)
    	{
    		yield return null;
    	}
    	
		InGameMenuController.main.mainLaunchPath.showOilContainerIndicator = true;
	}
    
    /// <summary>
    /// Arms a jump: it enables the buttons and launching, pans the camera to the zombie over 3
    /// seconds and caches the requirements. With requirements, only the required spin direction is
    /// allowed. With null requirements, the rotation permissions keep their previous values.
    /// </summary>
    public void BeginJump(ScoreRequirements jumpReqs)
    {
        hasCompetitionStarted = true;
        cannonballing = false;
        InGameMenuController.main.ingameButtonsEnabled = true;
        ZombieControl.main.canBeLaunched = true;
        CameraFollower.main.SlowTrack(ZombieControl.main.transform, 3f);
        cachedJumpRequirements = jumpReqs;
        StartCoroutine(ShowLaunchPath());
        
        if(jumpReqs == null)
        {
            Debug.LogWarning("Null jump requirements were sent!");
        }
        else
        {
            GoalsSubmenu.main.SetRequirements(jumpReqs);
            if(jumpReqs.requireSpinTrick)
            {
                LiveSpinMeter.main.displayingRequirements = jumpReqs;
            }
            ZombieControl.main.allowClockwiseRotation = jumpReqs.spinIsClockwise;
            ZombieControl.main.allowCounterclockwiseRotation = !jumpReqs.spinIsClockwise;
        }
        
        StartCoroutine(HideIngameButtonsAfterJumpStarts());
    }

    /// <summary>
    /// Waits until the zombie has been launched, then turns off the pre-launch controls and
    /// indicator. The spin meter is shown only for spin-trick dives the current competition
    /// supports.
    /// </summary>
    public IEnumerator HideIngameButtonsAfterJumpStarts()
    {
        while (ZombieControl.main.canBeLaunched)
        {
            yield return 0;
        }
        // This dive's own requirements: the meter's are left over from the last spin dive.
        ScoreRequirements jumpReqs = cachedJumpRequirements;
        if (hasCompetitionStarted && jumpReqs != null && jumpReqs.requireSpinTrick && current.DiveSupportsLiveSpinMeter())
        {
            LiveSpinMeter.main.mySubmenuController.submenuActive = true;
        }
        else
        {
            LiveSpinMeter.main.mySubmenuController.submenuActive = false;
        }
        InGameMenuController.main.ingameButtonsEnabled = false;
        InGameMenuController.main.mainLaunchPath.showOilContainerIndicator = false;
    }

    /// <summary>
    /// After a jump, the ideal trajectory is drawn with the last recorded launch velocity and the
    /// spin meter is hidden.
    /// </summary>
    public void EndJump()
    {
        if(InGameMenuController.main.idealTrajectoryLaunchPath)
        {
            InGameMenuController.main.idealTrajectoryLaunchPath.showVelocity = lastJumpTrajectory;
        }
        LiveSpinMeter.main.mySubmenuController.submenuActive = false;
    }

    /// <summary>
    /// A passed jump shows the scoreboard only after an oil landing or when crash scores are
    /// enabled. A failed jump shows lastJumpScoreData rather than the passed-in data, then runs the
    /// platform's trick-failure or collision-failure story actions depending on whether it landed
    /// in oil.
    /// </summary>
    public IEnumerator ShowPostJumpMenu(ScoreData showingScoreData, CompetitionPlatform thisPlatform)
    {
        if (showingScoreData.WasJumpPassed())
        {
            if (showingScoreData.didLandInOil || showScoreMenuAfterCrashing)
            {
                yield return StartCoroutine(InGameMenuController.main.ScoreBoard(showingScoreData));
            }
        }
        else
        {
            if (showingScoreData.didLandInOil)
            {
                yield return StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData));
                yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByTrick));
            }
            else
            {
                yield return StartCoroutine(Dialog.main.CrashDialog());
                
                if(showScoreMenuAfterCrashing)
                {
                	yield return StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData));
                }
                
                yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByCollision));
            }
        }
    }

    /// <summary>
    /// Records the landing score and result for the post-jump flow. A null score counts as a pass,
    /// and landing contracted marks the dive as a cannonball.
    /// </summary>
    public void ZombieLandedInOil(ScoreData scoreData = null)
    {
        if (scoreData == null)
        {
            Debug.LogWarning("scoreData was null");
        }
        this.lastJumpScoreData = scoreData;
        
        if (scoreData != null)
        {
            this.currentResult = scoreData.WasJumpPassed() ? JumpResult.JumpPassed : JumpResult.JumpFailed;
            if(scoreData.wasContractedAtLanding)
            {
                this.cannonballing = true;
            }
        }
        else
        {
            this.currentResult = JumpResult.JumpPassed;
        }
    }

    /// <summary>
    /// Same as an oil landing, except a failed score becomes CrashedInWater and cannonballing is
    /// left unchanged.
    /// </summary>
    public void ZombieCrashed(ScoreData scoreData = null)
    {
    	Debug.Log("Zombie Crashed");
        if (scoreData == null)
        {
            Debug.LogWarning("scoreData was null");
        }
        this.lastJumpScoreData = scoreData;
        if (scoreData != null)
        {
            this.currentResult = scoreData.WasJumpPassed() ? JumpResult.JumpPassed : JumpResult.CrashedInWater;
        }
        else
        {
            this.currentResult = JumpResult.JumpPassed;
        }
    }

    /// <summary>
    /// Strictly greater: a judge total of 20 against a requirement of 20 fails.
    /// </summary>
    public bool WasJumpSuccessful(ScoreData scoreData)
    {
        return (scoreData.totalJudgeScore > scoreData.myRequirements.requiredJudgePoints);
    }

    public ScoreRequirements GetCurrentRequirements()
    {
        return cachedJumpRequirements;
    }

    /// <summary>
    /// Returns once the zombie is no longer in flight or has crashed; it returns at once if the
    /// zombie is not flying.
    /// </summary>
    public IEnumerator WaitForJumpToStart()
    {
    	while(ZombieControl.main.isInFlight && !ZombieControl.main.isCrashed)
    	{
    		 yield return 0;
    	}
    }

    /// <summary>
    /// Increments the persisted dive count. Every dive at or past a threshold logs that achievement
    /// again: the 150th dive logs both the 10 and 100 achievements.
    /// </summary>
    protected void GrantJumpAchievements()
    {
        int totalDivesComplete = PlayerPrefs.GetInt("TotalNumDivesComplete", 0);
        totalDivesComplete++;
        PlayerPrefs.SetInt("TotalNumDivesComplete", totalDivesComplete);
        
        if (totalDivesComplete >= 10)
        {
            AchievementManager.LogAchievement(Achievement.WetFeet);
        }
        
        if (totalDivesComplete >= 100)
        {
            AchievementManager.LogAchievement(Achievement.ILovethePool);
        }
        
        if (totalDivesComplete >= 300)
        {
            AchievementManager.LogAchievement(Achievement.DiveMaster);
        }
    }

    /// <summary>
    /// Waits in two phases, first for the launch and then for the flight to end or crash, and
    /// counts the dive only after both.
    /// </summary>
    public IEnumerator WaitForJumpToEnd()
    {
        while (ZombieControl.main.canBeLaunched)
        {
            yield return 0;
        }
        while (ZombieControl.main.isInFlight && !ZombieControl.main.isCrashed)
        {
            yield return 0;
        }
        
        this.GrantJumpAchievements();
    }
    

    /// <summary>
    /// Trophy counts are limited to 0–5 in the Inspector only; code can assign any value.
    /// </summary>
    [Range(0, 5)]
    public int finalLevelWinTrophies = 5;
    [Range(0, 5)]
    public int finalLevelLossTrophies;
    public bool scoreGoalIsJudgePoints = true;
    public bool addPointsForFailedDive = true;
    public int biscuitRewardAfterPassing = 123;
    public int dailyDiveCakesPerDive = 2;
    public string scoreBoardNeedleDescriptionText = "Competition\nProgress";

    /// <summary>
    /// Releases a story action waiting in RunStoryAction.
    /// </summary>
    public void OnMenuPlayButton()
    {
        this.lastActionDialogCompleted = true;
    }
    public void SetDebugStatus(string newString)
    {
    }

    /// <summary>
    /// Walks up from this object, itself included, and caches the first SequenceCollection found.
    /// When none exists, it searches again on every access.
    /// </summary>
    public SequenceCollection mySequenceCollection
    {
        get
        {
            for (var t = transform;
                 m_sequenceCollection == null && t != null;
                 t = t.parent)
            {
                m_sequenceCollection = t.GetComponent<SequenceCollection>();
            }
            return m_sequenceCollection;
        }
    }
    
    int m_sequenceIndex = -1;
    /// <summary>
    /// Caches this competition's position in its collection's sequences array. It returns -1,
    /// uncached, when there is no collection or this instance is not listed.
    /// </summary>
    public int mySequenceIndex
    {
        get
        {
            if (mySequenceCollection)
            {
                if (m_sequenceIndex >= 0)
                {
                    return m_sequenceIndex;
                }
                
                var cList = mySequenceCollection.sequences;
                for (int i = 0; i < cList.Length; i++)
                {
                    if (cList[i] == this)
                    {
                        m_sequenceIndex = i;
                        return m_sequenceIndex;
                    }
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// The sequence after this one in the collection, cached once found. It stays null for the last
    /// sequence and is re-searched on each access.
    /// </summary>
    public CompetitionSequenceBase nextSequence
    {
        get
        {
            if (m_nextSequence)
                return m_nextSequence;

            if (mySequenceCollection &&
                mySequenceIndex >= 0 &&
                mySequenceIndex + 1 < mySequenceCollection.sequences.Length)
            {
                m_nextSequence = mySequenceCollection.sequences[mySequenceIndex + 1];
            }

            return m_nextSequence;
        }
    }
	
	//////////////////////////
	///// Main Menu Fields ///
	//////////////////////////
	public string[] myDescriptions = new string[]{"Write some descriptions here"};
	/// <summary>
	/// Picks a fresh random entry on every access, so two reads can differ; the quote properties
	/// below behave the same way.
	/// </summary>
	public string myDescription
	{
		get
		{
			return Utilities.ChooseRandom(myDescriptions);
		}
	}
	
	public string[] myQuotes = new string[]{"Write some dialog"};
	public string myQuote
	{
		get
		{
			return Utilities.ChooseRandom(myQuotes);
		}
	}
	
	public PregameDialog dialogBeforeGame = new PregameDialog();
	public PregameDialog dialogAfterVictory  = new PregameDialog();
	public PregameDialog dialogAfterDefeat  = new PregameDialog();
	
	public string[] quotesAfterVictory = new string[]{"Well, you win."};
	public string quoteAfterVictory
	{
		get
		{
			return Utilities.ChooseRandom(quotesAfterVictory);
		}
	}
	public string[] quotesAfterDefeat = new string[]{"Too bad, you lost."};
	public string quoteAfterDefeat
	{
		get
		{
			// The static per-level quote wins unless it is empty or the literal text "null".
			if(quoteAfterDefeatAtThisLevel != string.Empty && quoteAfterDefeatAtThisLevel != "null")
			{
				return quoteAfterDefeatAtThisLevel;
			}
			return Utilities.ChooseRandom(quotesAfterDefeat);
		}
	}
	
	public string quotePortraitSprite = "picture_master";
	public string opponentName = "Zomboss";
	
	public string trophyGraphicSprite = "trophy";
	public string mapButtonSpriteUnlocked = string.Empty;
	public string mapButtonSpriteLocked = string.Empty;

	public ModeType nextMode = ModeType.Tutorial;
	
	public string infoTextFriendDive = string.Empty;
	public string infoTextTutorial = string.Empty;
	public string infoTextBossDive = string.Empty;
	public string infoTextDailyDive = string.Empty;
	public string infoTextLadder = string.Empty;
	public string infoTextMineCup = string.Empty;
	
	/// <summary>
	/// Saved immediately with PlayerPrefs.Save, unlike the other flags here.
	/// </summary>
	public bool earlyUnlocked
	{
		get
		{
			return PlayerPrefs.GetInt(GetUniqueIdentifier()+".earlyUnlocked", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(GetUniqueIdentifier()+".earlyUnlocked", (value) ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Fills the main-menu boards from this competition. The count line is blanked for Daily mode
	/// or a collection with a single sequence.
	/// </summary>
	public void SetMainMenuFields()
	{
		NewMenuController.main.activeRightSideSubmenu.SetBoardFieldText("Field Competition Name", GetCompetitionDisplayTitle());
		NewMenuController.main.activeRightSideSubmenu.SetBoardFieldText("Text Competition Requirements", myDescription);
		NewMenuController.main.levelPregameSubmenu.SetBoardSpriteIndex("Sprite Picture 2", quotePortraitSprite);
		NewMenuController.main.levelPregameSubmenu.SetBoardFieldText("Field Opponent Name", opponentName);
		if(mySequenceCollection.sequences.Length <= 1 || this.modeType == ModeType.Daily)
		{
			NewMenuController.main.activeRightSideSubmenu.SetBoardFieldText("Field Competition Count", string.Empty);
		}
		else
		{
			NewMenuController.main.activeRightSideSubmenu.SetBoardFieldText("Field Competition Count", GetCompetitionHeaderText());
		}
	}
	
	/// <summary>
	/// One-based position, e.g. index 1 of 5 sequences gives "Competition 2/5".
	/// </summary>
	protected virtual string GetCompetitionHeaderText()
	{
		return "Competition " + (mySequenceIndex+1) + "/" + mySequenceCollection.sequences.Length;
	}
	
	public void CompleteLastActionDialog()
	{
		Debug.Log("CompleteLastActionDialog");
		lastActionDialogCompleted = true;
	}
	
	/// <summary>
	/// A click or tap completes the current story action only in tap mode and only when the action
	/// does not instead require a tap button.
	/// </summary>
	protected virtual void Update()
	{
		if(advanceActionOnTap && advanceActionOnTapButton == false)
		{
			if(Input.GetMouseButtonDown(0))
			{
				Debug.Log("ACTION COMPLETED");
				lastActionDialogCompleted = true;
				advanceActionOnTap = false;
			}
		}
	}
	
	/// <summary>
	/// Completes the current action and clears both tap modes, unlike Update, which clears only the
	/// plain tap mode.
	/// </summary>
	private void TriggerNextAction()
	{
		Debug.Log("TRIGGER NEXT ACTION");
		lastActionDialogCompleted = true;
		advanceActionOnTap = false;
		advanceActionOnTapButton = false;
	}

	/// <summary>
	/// Runs story actions one at a time: Begin, wait for completion, dismiss the dialog, then End.
	/// Null or empty input waits only one frame. The 0.1 s pauses use realtimeSinceStartup, so they
	/// still elapse when Time.timeScale is 0.
	/// </summary>
	public IEnumerator RunStoryAction(StoryAction[] currentlyRunningStoryActionSeries)
	{
		yield return 0;
		
		//Perform action
		if(currentlyRunningStoryActionSeries != null && currentlyRunningStoryActionSeries.Length > 0)
		{
			int actionIndex = 0;
			
			//Advance to next story action
			while(currentlyRunningStoryActionSeries != null && actionIndex < currentlyRunningStoryActionSeries.Length)
			{
				currentStoryAction = currentlyRunningStoryActionSeries[actionIndex];
				currentStoryAction.Begin();
				
				float start = Time.realtimeSinceStartup;
				while(Time.realtimeSinceStartup < start + 0.1f) { yield return null; }
				
				//Wait for completion of this action
				lastActionDialogCompleted = false;
				
				if(currentStoryAction.autoAdvanceAfterTime > 0.0f)
				{
					// Cancelled once the action completes, so an early tap leaves no timer for the next.
					this.Invoke("CompleteLastActionDialog", currentStoryAction.autoAdvanceAfterTime);
				}
				if(currentStoryAction.advanceOnTap)
				{
					advanceActionOnTap = true;
				}
				if(currentStoryAction.advanceOnTapButton)
				{
					advanceActionOnTapButton = true;
				}
				
				// Actions with no timer and no tap mode wait here until CompleteLastActionDialog,
				// OnMenuPlayButton or TriggerNextAction is called.
				while(lastActionDialogCompleted == false)
				{
					yield return 0;
				}
				
				//Clean up action
				CancelInvoke("CompleteLastActionDialog");
				Dialog.main.DismissActiveDialog();
				currentStoryAction.End();
				
				//Delay between actions
				start = Time.realtimeSinceStartup;
				while(Time.realtimeSinceStartup < start + 0.1f) { yield return null; }
				
				actionIndex++;
			}
			
			currentlyRunningStoryActionSeries = null;
			lastActionDialogCompleted = false;
		}
		
	}
	
	public string[] textsIfPreviousJumpSucceeded;
	public string[] textsIfPreviousJumpFailedByDirection;
	public string[] textsIfPreviousJumpFailedByTrick;
	public string[] textsIfPreviousJumpSpinWasWrongDirection;
	public string[] textsIfPreviousJumpFailedByPoints;
	public string[] textsIfPreviousJumpFailedByCollision;
	public string[] textsIfPreviousJumpFailedByExtraRequirements;
	public string[] textsIfPreviousJumpSpunTooFar;
	public string[] textsIfPreviousJumpFailedByCannonballing;
	public string[] textsIfPreviousJumpWasBribed;
	/// <summary>
	/// Each true result flag on the menu controller adds its own text pool, so several pools can be
	/// added after one jump.
	/// </summary>
	public void AddDialogTextsFromPreviousJumpResults()
	{
		if(InGameMenuController.main.previousJumpSucceeded)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpSucceeded);
		}
		if(InGameMenuController.main.previousJumpFailedByDirection)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpFailedByDirection);
		}
		if(InGameMenuController.main.previousJumpFailedByTrick)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpFailedByTrick);
		}
		
		if(InGameMenuController.main.previousJumpSpinWasWrongDirection)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpSpinWasWrongDirection);
		}
		if(InGameMenuController.main.previousJumpFailedByPoints)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpFailedByPoints);
		}
		if(InGameMenuController.main.previousJumpFailedByCollision)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpFailedByCollision);
		}
		if(InGameMenuController.main.previousJumpFailedByExtraRequirements)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpFailedByExtraRequirements);
		}
		if(InGameMenuController.main.previousJumpSpunTooFar)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpSpunTooFar);
		}
		if(InGameMenuController.main.previousJumpFailedByCannonballing)
		{
			Dialog.AddStringsToDialogPool(textsIfPreviousJumpFailedByCannonballing);
		}
		if (InGameMenuController.main.previousJumpWasBribed)
		{
			Dialog.AddStringsToDialogPool(this.textsIfPreviousJumpWasBribed);
		}
	}

	/// <summary>
	/// Read from the collection's levelMode.
	/// </summary>
	public ModeType modeType
	{
		get
		{
		return mySequenceCollection.levelMode;
		}
	}
	
    /// <summary>
    /// Default bribe handling does nothing; the abstract members below supply the title, board
    /// fields, competition flow, needle values, bribe options and score for each competition type.
    /// </summary>
    public virtual void BribeForExtraAttempt(bool freeBribe) { }
	public abstract string GetCompetitionDisplayTitle();
	public abstract void SetPregameRightSideFields(SubmenuController rightSide);
	public abstract void SetPostgameRightSideFields(SubmenuController rightSide);
	public abstract IEnumerator RunCompetitionSequence();
	public abstract void SetCompetitionSpecificInfoFields(SubmenuController forInfoBoard, ScoreRequirements forRequirements);
	public abstract void SetCompetitionSpecificScoreFields(SubmenuController forScoreBoard, ScoreData revealingScore, int judgeRevealIndex);
	public abstract void SetCompetitionSpecificVictoryFields(SubmenuController forVictoryBoard);
	public abstract void CompetitionEnded();
    public abstract float GetNeedlePass();
    public abstract int GetNeedleMax();
    public abstract int GetNeedleCurrent();
    public abstract BribeOption[] GetBribeOptions();
    public abstract int GetCurrentScore();
}
