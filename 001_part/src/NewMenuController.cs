/*
 * Runs the main menu scene as one MonoBehaviour that other objects reach through the static main
 * field. It slides its own transform between the front menu, level map and store, and it switches
 * many SubmenuController boards on the level map for pregame, postgame, level-up, ticket, daily
 * dive and Facebook share panels. A finished run reaches it through static fields: the game scene
 * calls DisplayPostgamePanelFromOtherScene, which applies rewards and progress and reloads "Main
 * Menu". Start then reads those fields to credit XP and biscuits and to open the right board. Many
 * board changes follow one order: RenderToFrontBuffer on the level map, set the submenuActive
 * flags, RenderToBackBuffer, then Spin only while isShowingBoard is set. It also hooks up age
 * checks, analytics, offers and ads, and CanShowAd gates interstitials while SuperSonic events
 * decide whether ad credits are offered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewMenuController : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the live menu controller. OpenStore checks it to choose between opening the
	/// store at once and loading the menu scene first, and FacebookShareMenu finishes its run
	/// through it.
	/// </summary>
	public static NewMenuController main;
	
	public bool enableAds = false;
    /// <summary>
    /// True from the moment FuseAdAvailabilityResponse asks Fuse to show an ad until
    /// FuseAdWillClose clears it.
    /// </summary>
    public bool adShowing = false;

    /// <summary>
    /// Start destroys this button's object when the tutorial has not been played or
    /// SupersonicAdsEnabled is off, so later code must expect the object to be gone.
    /// </summary>
    public Transform adsButton;
    
    //SHARING VARIABLES
    public static bool comingFromGame = false;
    /// <summary>
    /// These statics carry a finished run's results across the scene load.
    /// DisplayPostgamePanelFromOtherScene writes them in the game scene, and Start,
    /// SetRightSideMenuAndFields and SetDailyDiveFields read them once the menu is back.
    /// displaySequenceIndex indexes the sequences of the collection named by
    /// displaySequenceDictString.
    /// </summary>
    public static int displaySequenceIndex = 0;
    /// <summary>
    /// Set by a finished run and cleared by DisplayMapNoPanel. SetDailyDiveFields uses it together
    /// with displayVictory to play the cake-subtraction animation only right after a lost daily
    /// dive.
    /// </summary>
    public static bool displayPostgameBoardOnLaunch = false;
    public static bool displayVictory = false;
    public static int displayLastPlatformReached = 0;
    public static int displayBiscuitsCollected = 0;
    public static int displayBonusBiscuits = 0;
    private static bool biscuitsCredited = false;
    /// <summary>
    /// True when the run's XP reaches the next-level requirement. Start then shows the level-up
    /// board first, and LevelupNextButton grants its cake, clears the flag and moves on to the
    /// postgame board.
    /// </summary>
    public static bool displayLevelUp = false;
    public static int displayLastScoreTotal = 0;
    /// <summary>
    /// Only written after cumulative score competitions, so after any other run it still holds the
    /// goal from an earlier cumulative run.
    /// </summary>
    public static int displayLastScoreGoal = 0;
    /// <summary>
    /// Either the caller's XP override or XP derived from the biscuits collected in the run.
    /// </summary>
    public static int displayXPAdded = 0;
    /// <summary>
    /// Names the panel Start opens after a scene load, "Map" or "Store". Empty means the front
    /// menu. Start empties it after use.
    /// </summary>
    public static string displayPanelOnLaunch = string.Empty;
    /// <summary>
    /// Key for SequenceCollection.FindByDictString. Start and LevelupNextButton empty it after
    /// opening the postgame board, so a later load shows no stale board.
    /// </summary>
    public static string displaySequenceDictString = string.Empty;
    /// <summary>
    /// Handshake for WaitForShareContinue. The share loop sets it false and polls each frame until
    /// something outside this class sets it true, then sets it false again.
    /// </summary>
    public static bool shareContinue = true;

	/// <summary>
	/// Set by ConversationNextButton and consumed by PopupTextCloud, which clears it after each
	/// statement.
	/// </summary>
	public bool proceedToNextDialogItem = false;
	/// <summary>
	/// True while the level map is the current menu, set by TransitionToMenu and GoToBoardInstant.
	/// Panel methods call Spin only when it is true, and StartOffersAfterDelay shows no offers
	/// while it is true.
	/// </summary>
	public bool isShowingBoard = false;
	public tk2dSprite moonShine;
	public Renderer screenDimmer;
	/// <summary>
	/// Last target of TransitionToMenu. _BackButton compares it with storeMenu to leave the store
	/// back to the board.
	/// </summary>
	private Transform currentMenu;
	public AgentPage gameStartAgentPage;
	public SpeachBubble speachBubble;
	public ButtonCost playButtonCost;
	public GameObject friendModeIcon;
	/// <summary>
	/// Static, so the Fuse setup in PreStart runs once per process even though the menu scene and
	/// this component are recreated on each load.
	/// </summary>
	private static bool fuseInitialized = false;
	/// <summary>
	/// Whole seconds (DateTime ticks divided by TicksPerSecond) at which CanShowAd last granted an
	/// ad. Zero means none yet in this process, which CanShowAd treats as the first ad of the
	/// session.
	/// </summary>
	private static long lastAdShownAt = 0;
	public SubmenuController settingsButton;
	public SubmenuController acievementsButton;
	public SubmenuController facebookHighScoreStamp;
	public SubmenuController backButton;
	public SettingsPage settingsMenu;
	public SubmenuController upperBoard;
	public SubmenuController backGround;
	public SubmenuController storeItemsMenu;
	public SubmenuController storeItemsMenu1;
	public SubmenuController storeItemsMenu2;
	public SubmenuController storeRailing;
	public SubmenuController backGroundTree;
	public Transform frontMenu;
	public Transform levelMap;
	public SubmenuController levelMapSubmenu;
	public SubmenuController specialDiveSubmenu;
	public SubmenuController levelPregameSubmenu;
	public SubmenuController levelUpSubmenu;
	public SubmenuController buyTicketsSubmenu;
	public SubmenuController buyTicketsFullSubmenu;
	public SubmenuController buyBrainCakesSubmenu;
	public SubmenuController buyBrainCakesShelfSubmenu;
	public SubmenuController facebookLoginSubmenu;
	public Transform storeMenu;
	public SubmenuController facebookPregameSubmenu;
	public SubmenuController facebookPostGameSubmenu;
	public SubmenuController facebookBeatFriendSubmenu;
	public SubmenuController facebookHighScoreSubmenu;
	public SubmenuController facebookTopScoreSubmenu;
	public SubmenuController rightSidePregameSubmenu;
	public SubmenuController rightSidePregameLadderSubmenu;
	public SubmenuController rightSidePostgameSubmenu;
	public SubmenuController rightSidePostgameLadderSubmenu;
	public SubmenuController rightSidePostgameCumulativeSubmenu;
	public SubmenuController rightSideNotHighEnoughLevelSubmenu;
	/// <summary>
	/// Makes activeRightSideSubmenu pick the postgame variants. Postgame boards set it true;
	/// pregame and ticket boards set it false.
	/// </summary>
	public bool isPostgame = false;
	/// <summary>
	/// Set when the below-max ticket page opens, so _BackButton can log that the player closed it.
	/// Every back clears it.
	/// </summary>
	public bool buyTicketsPageOpen = false;
	public SubmenuController dailyDiveBoardUnavailable;
	public SubmenuController dailyDiveBoardAvailable;
	/// <summary>
	/// Day-slot boards, one per day of a daily dive floor. SetDailyDiveFields indexes slot 4
	/// directly, so each array needs at least five entries.
	/// </summary>
	public SubmenuController[] dailyDivesWhenUnavailable;
	public SubmenuController[] dailyDivesWhenAvailable;
	public tk2dSprite buttonSound;
	public tk2dTextMesh biscuitBakerDescriptionText;
	public tk2dTextMesh biscuitBakerPriceText;
	public tk2dTextMesh biscuitBakerPurchasedText;
	public BuyBiscuitsButton buttonBuyBiscuits;
	public tk2dSprite biscuitBakerCheckmark;
	public GameObject hiddenCredits;
	public string facebookShareType;
	public string facebookShareTitle;
	public string facebookShareCaption;
	public string facebookShareDescription;
	/// <summary>
	/// The collection and sequence whose board is on screen. Every pregame, postgame and daily dive
	/// opener sets them, and the right-side board, play button and next button read them.
	/// </summary>
	private SequenceCollection displayingSequenceCollection;
	private CompetitionSequenceBase displayingSequence;
	private bool clickedBuyButton = false;
	
	/// <summary>
	/// Unity calls this with false when the app resumes, so a new Flurry session starts each time
	/// the app returns to the foreground.
	/// </summary>
	void OnApplicationPause(bool pause){
        if (!pause) {
            FlurryAnalytics.startSession(flurryKey);
        }
	}
	
	string flurryKey = "YOUR_FLURRY_API_KEY";
	
	//Intialize Flurry session when the game launches
	void Awake(){
		
		// Assigned first so that other objects and the static entry points can reach this instance
		// through main.
		main = this;
		
		FlurryAnalytics.startSession(flurryKey);

        // The callbacks are registered by this GameObject's name and by method names, so renaming
        // the object or these methods stops the age answers from arriving. Either answer stores
        // IsPlayerUnderage and then runs PreStart.
        Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.CriteriaMet,
                                           this.name, "OnAgeVerificationCriteriaMet");
        Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.CriteriaNotMet,
                                           this.name, "OnAgeVerificationCriteriaNotMet");
	}

    void OnDestroy()
    {
        // The Fuse events are static and outlive the scene. Removing the handlers added in Start
        // stops them from calling into a destroyed component after the menu scene unloads.
        FuseAPI.AdAvailabilityResponse -= FuseAdAvailabilityResponse;
        FuseAPI.AdWillClose -= FuseAdWillClose;

        FuseAPI.MailListReceived -= FuseMailReceived;
        FuseAPI.AccountLoginComplete -= FuseAccountLoggedIn;
        FuseAPI.FriendsListUpdated -= FuseFriendsListUpdated;
    }

    void FuseMailReceived(List<FuseAPI.Mail> mail, string str)
    {

    }

    void FuseFriendsListUpdated(List<FuseAPI.Friend> friends)
    {

    }

    void FuseAccountLoggedIn(FuseAPI.AccountType type, string str)
    {

    }

    /// <summary>
    /// Answer to the CheckAdAvailable call made in Start. Only a value of exactly 1 shows the ad;
    /// hasError is only logged.
    /// </summary>
    void FuseAdAvailabilityResponse(int isAdAvailable, int hasError)
    {
        Debug.Log("Fuse ad Availability Response: num ads [" + isAdAvailable + "] hasError [" + hasError + "]");
        if(isAdAvailable == 1)
        {
            adShowing = true;
            FuseAPI.ShowAd();
        }
    }

    void FuseAdWillClose()
    {
        adShowing = false;
    }

	void OnAgeVerificationCriteriaMet(){
        // Stores 0 or 1 under IsPlayerUnderage. ShowCoppaScreen reads the key with a default of -1
        // to tell a player who was never asked apart from either answer.
        PlayerPrefs.SetInt("IsPlayerUnderage", 0);
		PreStart();
	}
	void OnAgeVerificationCriteriaNotMet(){
        PlayerPrefs.SetInt("IsPlayerUnderage", 1);
		PreStart();
	}

    /// <summary>
    /// Called from the game scene when a run ends. It applies rewards and progress at once and
    /// stores everything the menu needs in the static display fields. It then reloads the menu
    /// scene through a coroutine hosted by SplashScreen.main, because a static method cannot start
    /// one itself. When SplashScreen.main is null the fields are set but no scene load starts here.
    /// </summary>
    public static void DisplayPostgamePanelFromOtherScene(CompetitionSequenceBase lastSequence, bool wasVictorious, int platformsReached, int biscuitsCollected, int bonusBiscuits = 0, int xpOverride = 0) {
		SequenceCollection.SetModePlayed(lastSequence.modeType);

        // Losses count toward failedCompetitions only in progression modes; daily, friend and
        // tutorial losses are left out.
        if (!wasVictorious && lastSequence.modeType != ModeType.Daily && lastSequence.modeType != ModeType.Friend && lastSequence.modeType != ModeType.Tutorial) {
			AgentPageController.failedCompetitions++;
		}
		
        // Non-daily wins pay the sequence's cake reward directly. Daily wins pay only on the fifth
        // dive of a floor (index 4, 9, 14 ...). The amount then comes from GetRewardForDailyDive,
        // which docks one per-dive share for every lost day of that floor.
        if (wasVictorious && lastSequence.modeType != ModeType.Daily) {
            Score.cakes += lastSequence.braincakesRewardAfterPassing;
        } else if (wasVictorious && IsDailyDiveSequenceEnd(lastSequence.mySequenceIndex)) {
            AchievementManager.LogAchievement(Achievement.WaytoGo);

            Score.cakes += GetRewardForDailyDive(lastSequence.mySequenceIndex, lastSequence.mySequenceCollection);
        }

        comingFromGame = true;
        displayPanelOnLaunch = "Map";
        displaySequenceDictString = lastSequence.mySequenceCollection.myDictString;
        displaySequenceIndex = lastSequence.mySequenceIndex;
        displayPostgameBoardOnLaunch = true;
        displayVictory = wasVictorious;
        displayLastPlatformReached = platformsReached;
        displayBiscuitsCollected = biscuitsCollected;
        displayBonusBiscuits = bonusBiscuits;
        biscuitsCredited = false;
        Debug.Log("BISCUIT REWARD: " + displayBiscuitsCollected);

        // With xpOverride 0 the biscuit formula is used, while xpOverride 40 adds exactly 40. The
        // XP is not added here; Start adds it after the scene loads.
        displayXPAdded = xpOverride > 0 ? xpOverride : Score.CalculateXPAddedFromBiscuits(displayBiscuitsCollected);

        // Stored per dive index. GetRewardForDailyDive and SetDailyDiveFields read these flags for
        // the days of a floor, and a dive with no saved result reads as lost.
        if (lastSequence.modeType == ModeType.Daily) {
            SaveDailyDiveStatus(displaySequenceIndex, wasVictorious);
        }

        // Compared against the current requirement before the XP is added. With xp 80, 30 added
        // and a requirement of 100, the sum of 110 reaches it and the level-up board is queued.
        if (Score.xp + displayXPAdded >= Score.GetXPRequirementForNextLevel()) {
            displayLevelUp = true;
        }
        else {
            displayLevelUp = false;
        }
		

        // The as cast gives null for other sequence types, so the goal only changes after
        // cumulative competitions.
        CumulativeScoreCompetition sc = lastSequence as CumulativeScoreCompetition;
        if (sc) {
            displayLastScoreGoal = sc.totalScoreGoal;
        }
        displayLastScoreTotal = lastSequence.GetCurrentScore();

        // Daily dives advance on a loss too, so each day moves on whatever the result. Other
        // collections advance only on a win, so a lost sequence is offered again.
        // DailyDiveAgentScreen steps this back when the player replays a lost day.
        if (wasVictorious || lastSequence.mySequenceCollection.isDailyDive) {
            lastSequence.mySequenceCollection.sequenceIndex++;            
        }
        
        // A lost daily dive queues the daily agent page, which PostgameNextButton reads. Otherwise
        // a win can queue the rating reminder, and SawRatingReminder is called now, so the
        // reminder interval restarts before the page is even shown.
        if (lastSequence.modeType == ModeType.Daily && !wasVictorious) {
            AgentPageController.showDailyPage = true;
    	}
        else if (wasVictorious && AgentPageController.main.HasEnoughTimePassedSinceLastRatingReminder()) {
			AgentPageController.showRatingReminder = true;
			AgentPageController.main.SawRatingReminder();		
		}
        if (SplashScreen.main != null) {
            SplashScreen.main.StartCoroutine(DisplayMainMenu());
        }
    }

    /// <summary>
    /// Daily dives come in floors of five, and the last dive of each floor pays the cakes. Index 4
    /// gives 5 % 5 == 0, so true; index 7 gives 8 % 5 == 3, so false.
    /// </summary>
    public static bool IsDailyDiveSequenceEnd(int ind) {
        return ((ind + 1) % 5) == 0;
    }

    public static void SaveDailyDiveStatus(int diveIndex, bool wasVictorious) {
        // Keyed by dive index, so index 7 writes DailyDiveStatus_7. A replayed day overwrites its
        // earlier result.
        PlayerPrefs.SetInt("DailyDiveStatus_" + diveIndex, wasVictorious ? 1 : 0);
    }

    public static bool WasDailyDiveIndexVictorious(int diveIndex) {
        // Defaults to 0, so a day with no saved result counts as lost.
        return PlayerPrefs.GetInt("DailyDiveStatus_" + diveIndex, 0) == 1;
    }

    /// <summary>
    /// Shows the splash screen and waits one second before loading the menu scene, so the splash is
    /// up during the load.
    /// </summary>
    static IEnumerator DisplayMainMenu() {
        SplashScreen.Show();
        yield return new WaitForSeconds(1f);
        Application.LoadLevel("Main Menu");
    }

    /// <summary>
    /// Start still opens the map instantly because the panel name is set. The postgame board only
    /// appears if displaySequenceDictString is still set, and Start clears that string after each
    /// use.
    /// </summary>
    public static void DisplayMapNoPanel() {
        displayPanelOnLaunch = "Map";
        displayPostgameBoardOnLaunch = false;
        
        Application.LoadLevel("Main Menu");
    }
	
	/// <summary>
	/// Opens the SuperSonic offer window. A finished offer comes back through
	/// brandConnectDidFinishAdEvent, which adds its credits to the biscuits.
	/// </summary>
	public void FreeBiscuits() {
		SuperSonicBinding.showBrandConnect();
	}
    
    /// <summary>
    /// These subscriptions pair with the removals in OnDisable, so the static SuperSonic events
    /// reach this component only while it is enabled.
    /// </summary>
    void OnEnable() {
        SuperSonicManager.brandConnectWindowWillOpenEvent += brandConnectWindowWillOpenEvent;
        SuperSonicManager.brandConnectWindowDidCloseEvent += brandConnectWindowDidCloseEvent;
        SuperSonicManager.brandConnectDidFinishAdEvent += brandConnectDidFinishAdEvent;
        SuperSonicManager.brandConnectNoMoreOffersEvent += brandConnectNoMoreOffersEvent;
        SuperSonicManager.brandConnectDidInitWithCampaignInfoEvent += brandConnectDidInitWithCampaignInfoEvent;
        SuperSonicManager.brandConnectDidFailInitWithErrorEvent += brandConnectDidFailInitWithErrorEvent;
    }
    void OnDisable() {
        SuperSonicManager.brandConnectWindowWillOpenEvent -= brandConnectWindowWillOpenEvent;
        SuperSonicManager.brandConnectWindowDidCloseEvent -= brandConnectWindowDidCloseEvent;
        SuperSonicManager.brandConnectDidFinishAdEvent -= brandConnectDidFinishAdEvent;
        SuperSonicManager.brandConnectNoMoreOffersEvent -= brandConnectNoMoreOffersEvent;
        SuperSonicManager.brandConnectDidInitWithCampaignInfoEvent -= brandConnectDidInitWithCampaignInfoEvent;
        SuperSonicManager.brandConnectDidFailInitWithErrorEvent -= brandConnectDidFailInitWithErrorEvent;
    }
    void brandConnectWindowWillOpenEvent() {
        Debug.Log("brandConnectWindowWillOpenEvent");
    }
    void brandConnectWindowDidCloseEvent() {
        Debug.Log("brandConnectWindowDidCloseEvent");
    }
    void brandConnectDidFinishAdEvent(Dictionary<string, object> dict) {
        Debug.Log("brandConnectDidFinishAdEvent");
        // The payload must hold a credits entry. Convert.ToInt32 accepts it whether it arrives as
        // a number or as a numeric string.
        Score.biscuits += System.Convert.ToInt32(dict["credits"]);
    }
    void brandConnectNoMoreOffersEvent() {
        Debug.Log("brandConnectNoMoreOffersEvent");
    }
    void brandConnectDidInitWithCampaignInfoEvent(Dictionary<string, object> dict) {
        // Offers count as enabled only with at least one campaign and at least one credit. The
        // flag is stored in GameConfig, and Start reads it on the next menu load to keep or
        // destroy the ads button.
        if (System.Convert.ToInt32(dict["numberAvailableCampaigns"]) > 0 && System.Convert.ToInt32(dict["totalNumberCredits"]) > 0) {
            GameConfig.SetConfig("SupersonicAdsEnabled", true);
        }else {
            GameConfig.SetConfig("SupersonicAdsEnabled", false);
        }
        Debug.Log("brandConnectDidInitWithCampaignInfoEvent - AdsEnabled[" + GameConfig.GetConfig<bool>("SupersonicAdsEnabled", false) + "]");
    }
    void brandConnectDidFailInitWithErrorEvent(Dictionary<string, object> dict) {
        Debug.Log("brandConnectDidFailInitWithErrorEvent");
        // A failed init turns the flag off, so the ads button is removed on the next menu load.
        GameConfig.SetConfig("SupersonicAdsEnabled", false);
    }
	
	/// <summary>
	/// Runs once the age answer is known, either from ShowCoppaScreen or from the Terms callbacks.
	/// It reads IsPlayerUnderage, so it must run after that key is written, because push
	/// registration and the friend mode icon both depend on it.
	/// </summary>
	void PreStart(){
		StartCoroutine(StartOffersAfterDelay());
		
		//Fuse
		if(!fuseInitialized)
		{
			// The flag is set before the calls, so a second PreStart in the same process skips the
			// Fuse setup.
			fuseInitialized = true;
            FuseAPI.DisplayNotifications();
            if (PlayerPrefs.GetInt("IsPlayerUnderage", 0) == 0) {
                FuseAPI.FuseAPI_RegisterForPushNotifications();
            }
			FuseAPI.DeviceLogin("ZombieHighDive");
        }

        //disable friend mode if user is underage
        if (PlayerPrefs.GetInt("IsPlayerUnderage", 0) == 1) {
            friendModeIcon.SetActiveRecursively(false);
        }

		// Game Center starts 1.5 s later and only asks for sign-in when it is available and the
		// player is not yet signed in.
		StartCoroutine(InitGameCenterAfterDelay());
	}
	
	/// <summary>
	/// After half a second, offers appear only on the front menu: not when the board is already
	/// showing, and not right after a game.
	/// </summary>
	IEnumerator StartOffersAfterDelay(){
		yield return new WaitForSeconds(0.5f);
		if(isShowingBoard){
			yield break;
		}
		
		if(!comingFromGame){
			Offers.activateOffersUI(Offers.OffersCornerToDisplayFrom.BottomRight);
		}
	}
	
	IEnumerator InitGameCenterAfterDelay(){
		yield return new WaitForSeconds(1.5f);
		if(GameCenterBinding.isGameCenterAvailable () && !GameCenterBinding.isPlayerAuthenticated()) {
			Social.localUser.Authenticate(Score.LoggedInToGameCenter);
		}
	}
	
	/// <summary>
	/// Decides whether an interstitial may be requested; all intervals are seconds from FuseConfig.
	/// A purchased ad removal refuses, and so does InterstitialAdsDisabled, which is taken as 1
	/// when the config has no value. Otherwise three timers must pass. The first ad ever waits
	/// elapsedTimeBeforeFirstAd since startup. The first ad of a session waits
	/// elapsedTimeBeforeFirstAdOfSession. Later ads wait elapsedTimeBetweenAds since the last
	/// grant.
	/// </summary>
	private bool CanShowAd()
	{
		if(PlayerPrefs.GetInt("RemoveAdsPurchased", 0) == 1)
		{
			return false;
		}
		
		if(FuseConfig.GetInt("InterstitialAdsDisabled", 1) == 1)
		{
			return false;
		}
		
		// Whole seconds since DateTime's epoch. Only the difference from lastAdShownAt is used.
		long currentTime = System.Convert.ToInt64(System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond);
		// On the first check lastAdShownAt is 0, so this difference is huge and the between-ads
		// gap always passes.
		long timeSinceLastAdShown = currentTime - lastAdShownAt;
		
		int timeBeforeFirstAd = FuseConfig.GetInt("elapsedTimeBeforeFirstAd", 0);
		int timeBeforeFirstAdOfSession = FuseConfig.GetInt("elapsedTimeBeforeFirstAdOfSession", 0);
		int timeBetweenAds = FuseConfig.GetInt("elapsedTimeBetweenAds", 0);
		
		int hasSeenAd = PlayerPrefs.GetInt("PlayerHasSeenAd", 0);
		bool playerHasSeenAd = hasSeenAd == 1 ? true : false;
		
		//do not count the elapsedTimeBeforeFirstAdOfSession if the player has never seen an ad , use the first ad delay setting instead
		if(!playerHasSeenAd && Time.realtimeSinceStartup < timeBeforeFirstAd)
		{
			return false;
		}
		
		//if is the first ad of the session, use the elapsedTimeBeforeFirstAdOfSession setting
		if(lastAdShownAt == 0 && Time.realtimeSinceStartup < timeBeforeFirstAdOfSession)
		{
			return false;
		}
		
		// With elapsedTimeBetweenAds at 120 and the last grant 90 s ago, 90 < 120, so no ad is
		// requested.
		if(timeSinceLastAdShown < timeBetweenAds)
		{
			return false;
		}
		
		// PlayerHasSeenAd and lastAdShownAt are recorded when permission is granted, before Fuse
		// says whether an ad is available. An unavailable ad therefore still starts the
		// between-ads gap.
		PlayerPrefs.SetInt("PlayerHasSeenAd", 1);
        PlayerPrefs.Save();
		
		//Player can see add, save the current time
		lastAdShownAt = currentTime;
		
		return true;
	}

	/// <summary>
	/// Runs when the menu scene loads. It wires up the Fuse handlers and applies what the last run
	/// left in the static display fields: the XP, the biscuits through SetBiscuits, and the board
	/// to open. It then clears those fields so the next load starts plain.
	/// </summary>
	void Start () {

        //Fuse
        FuseAPI.AdAvailabilityResponse += FuseAdAvailabilityResponse;
        FuseAPI.AdWillClose += FuseAdWillClose;

        FuseAPI.MailListReceived += FuseMailReceived;
        FuseAPI.AccountLoginComplete += FuseAccountLoggedIn;
        FuseAPI.FriendsListUpdated += FuseFriendsListUpdated;

        //SuperSonic
		Debug.Log("NEXT CAMPAIGN CREDITS: " + SuperSonicBinding.getNextCampaignCredits().ToString());
        Debug.Log("HAS PLAYED TUT: " + SequenceCollection.HasPlayedMode(ModeType.Tutorial));

        // The ads button is kept only after the tutorial has been played and the SuperSonic init
        // has enabled offers.
        if (SequenceCollection.HasPlayedMode(ModeType.Tutorial) == false || GameConfig.GetConfig<bool>("SupersonicAdsEnabled", false) == false) {
            Destroy(adsButton.gameObject);
        }

		
		FacebookLeaderboard.Load();
		
		PurchaseManager.Initialize();

		SplashScreen.Hide ();
		
	    StartCoroutine(ShowCoppaScreen());

		StartCoroutine(SetBiscuits());
		
		// Draws the bar at the pre-run XP so that UpdateXPBar can animate from there once the
		// run's XP is added below.
		xpBar.progress = (float)Score.xp / (float)Score.GetXPRequirementForNextLevel();
		xpBar.ForceBuild();
		
		upperBoard.SetBoardFieldText("Field Level", Score.level, false);
		xpAdded.gameObject.active = false;
        // The XP from the last run is added here once: displayXPAdded is cleared so a later menu
        // load without a new game adds nothing, and the +N label reads xpAddedShown.
        Score.xp += displayXPAdded;
        xpAddedShown = displayXPAdded;
        displayXPAdded = 0;

        // A non-empty panel name means the load came from a run or a store request. The map is
        // shown instantly, an interstitial may be requested, and the board's next spin is
        // suppressed.
        if (displayPanelOnLaunch != string.Empty) {
            if (CanShowAd()) {
                // Try to load an ad
                FuseAPI.CheckAdAvailable();
            }

            SpinnyBoard3D.main.SuppressNextSpin();
			
			// The XP bar animation is started through Update, which runs UpdateXPBar on the next
			// frame.
			if(xpAddedShown > 0 || displayLevelUp){
				updateXpBar = true;
			}
            GoToBoardInstant();
            // Level-up comes before the postgame board. LevelupNextButton opens the postgame board
            // afterwards from the same dict string and index, which is why the string is cleared
            // only in the other branch here.
            if (displayLevelUp) {
                GoToLevelUp();
            }
            else if (displayPanelOnLaunch == "Map" && displaySequenceDictString != string.Empty) {
                displayingSequenceCollection = SequenceCollection.FindByDictString(displaySequenceDictString);
                // Indexes the sequence stored at the end of the run, not the collection's current
                // one, which a win has already advanced.
                displayingSequence = displayingSequenceCollection.sequences[displaySequenceIndex];
                Debug.Log(string.Format("Here: {0}[{1}]", displaySequenceDictString, displaySequenceIndex));

                // Friend mode goes to the Facebook share sequence, with the right-side board
                // filled first in its postgame form.
                if (displayingSequenceCollection.isFriendMode) {
                    SetRightSideMenuAndFields(false);
                    OpenFacebookShare();
                }
                else {
                    OpenPostgameMenu(displayingSequence);
                }

                displaySequenceDictString = string.Empty;
            }
			// A store request is handled after the map is set up, so the store slides in from the
			// map.
			if(displayPanelOnLaunch == "Store"){
				GoToStore();
			}
            displayPanelOnLaunch = string.Empty;
        }
        else {
			// Placing this transform at the negative of a child's local position brings that child
			// to the world origin on x and z, while y stays as it is. TransitionToMenu and
			// GoToBoardInstant place menus the same way.
			Vector3 newPos = -frontMenu.localPosition;
            newPos.y = transform.position.y;
            transform.position = newPos;
        }
		
	}
	
	/// <summary>
	/// Waits a second, then asks for the age only if no answer was ever stored (the default of -1).
	/// When an answer is already saved, PreStart runs at once; when the terms screen is shown,
	/// PreStart runs later from the age callbacks.
	/// </summary>
	IEnumerator ShowCoppaScreen() {
        yield return new WaitForSeconds(1f);
        if(PlayerPrefs.GetInt("IsPlayerUnderage", -1) == -1) {
	        Terms.showTermsUI();
        } else {
            PreStart();
        }
	}
	
	IEnumerator SetBiscuits(){
		// The biscuits are credited two seconds in, after the board has had time to appear, and
		// only once a run: the counts stay for the boards, so biscuitsCredited marks them paid.
		// Nothing is waited for when none were earned.
		if(!biscuitsCredited && displayBiscuitsCollected + displayBonusBiscuits > 0){
            yield return new WaitForSeconds(2f);
			Score.biscuits += displayBiscuitsCollected + displayBonusBiscuits;
			biscuitsCredited = true;
		}
	}

    /// <summary>
    /// Picks the right-side board for displayingSequence, and the first match wins. A level too
    /// high, unless unlocked early, gives the not-high-enough board. Postgame prefers the
    /// cumulative board, then the ladder board, then the plain one. Pregame is ladder or plain. The
    /// result is null when no sequence is displayed.
    /// </summary>
    public SubmenuController activeRightSideSubmenu
    {
        get {
            if (!displayingSequence) {
                return null;
            }
            else {
                if (displayingSequence.unlocksAtPlayerLevel > Score.level && !displayingSequence.earlyUnlocked) {
                    return rightSideNotHighEnoughLevelSubmenu;
                }
                else if (isPostgame) {
                    if (displayingSequence.showCumulativeScoreBoard) {
                        return rightSidePostgameCumulativeSubmenu;
                    }
                    else if (displayingSequence.modeType == ModeType.Ladder) {
                        return rightSidePostgameLadderSubmenu;
                    }
                    else {
                        return rightSidePostgameSubmenu;
                    }
                }
                else {
                    if (displayingSequence.modeType == ModeType.Ladder) {
                        return rightSidePregameLadderSubmenu;
                    }
                    else {
                        return rightSidePregameSubmenu;
                    }
                }
            }
        }
    }
	
    /// <summary>
    /// The first call ever shows the game start story page and then the board. The flag is written
    /// first, so the story is shown once even if it is left early.
    /// </summary>
    public void GoToBoard() {
        if (PlayerPrefs.GetInt("SeenGameStartPage", 0) == 0) {
            PlayerPrefs.SetInt("SeenGameStartPage", 1);
            StartCoroutine(ShowFirstStory());
        }
        else {
            GoToBoard(true);
		}
	}
	
	public IEnumerator ShowFirstStory() {	
        yield return StartCoroutine(AgentPageController.ShowPageCoroutine(gameStartAgentPage));
        GoToBoard(true);	
    }

	/// <summary>
	/// Switches the submenus to the level map set and slides there over transitionDuration.
	/// ClosePregameMenu closes the board panels and spins the board only when spinBoard is true.
	/// </summary>
	public void GoToBoard(bool spinBoard) {
        Debug.Log("GoToBoard()");
		backButton.submenuActive = true;
		settingsButton.submenuActive = false;
		acievementsButton.submenuActive = false;
		backGround.submenuActive = false;
        storeItemsMenu.submenuActive = false;
		backGroundTree.submenuActive = false;
		levelMapSubmenu.submenuActive = true;
		levelUpSubmenu.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
        facebookPregameSubmenu.submenuActive = false;
		facebookPostGameSubmenu.submenuActive = false;
		facebookBeatFriendSubmenu.submenuActive = false;
		facebookHighScoreSubmenu.submenuActive = false;
		facebookHighScoreStamp.submenuActive = false;
		facebookTopScoreSubmenu.submenuActive = false;
		rightSidePregameSubmenu.submenuActive = false;
		
		ClosePregameMenu(spinBoard);
		StartCoroutine(TransitionToMenu(levelMap));
	}
	
	/// <summary>
	/// Reaches the same state as GoToBoard with no slide: the background submenus skip their
	/// transition and the transform jumps straight to the level map. It sets isShowingBoard itself
	/// because TransitionToMenu, which normally sets it, does not run, so currentMenu is left
	/// unchanged.
	/// </summary>
	public void GoToBoardInstant() {
		Offers.deactivateOffersUI();
		
		
		StartCoroutine(Utilities.FadeTo(moonShine, 0f, 0.1f));
		
		backButton.submenuActive = true;
		settingsButton.submenuActive = false;
		acievementsButton.submenuActive = false;
		backGround.SkipNextTransition();
		backGround.submenuActive = false;
        storeItemsMenu.submenuActive = false;
		backGroundTree.SkipNextTransition();
		backGroundTree.submenuActive = false;
		levelMapSubmenu.submenuActive = true;
		levelUpSubmenu.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
        facebookPregameSubmenu.submenuActive = false;
		facebookPostGameSubmenu.submenuActive = false;
		facebookBeatFriendSubmenu.submenuActive = false;
		facebookHighScoreSubmenu.submenuActive = false;
		facebookHighScoreStamp.submenuActive = false;
		facebookTopScoreSubmenu.submenuActive = false;
		Vector3 newPos = -levelMap.localPosition;
        newPos.y = transform.position.y;
        transform.position = newPos;
		
		isShowingBoard = true;
	}
	
	/// <summary>
	/// Shows the login board. Once the login reward has been granted, the bonus badge is hidden by
	/// path, so it must stay named login_bonus under the login submenu.
	/// </summary>
	public void OpenFacebookLogin(){
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		backButton.submenuActive = false;
		settingsButton.submenuActive = false;
		acievementsButton.submenuActive = false;
		backGround.submenuActive = false;
        storeItemsMenu.submenuActive = false;
		backGroundTree.submenuActive = false;
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		facebookLoginSubmenu.submenuActive = true;
        facebookPregameSubmenu.submenuActive = false;
		
		if(PlayerPrefs.GetInt("FacebookLoginRewardGranted", 0) == 1){
			GameObject bonus = GameObject.Find(facebookLoginSubmenu.name + "/login_bonus");
			if(bonus != null){
				bonus.SetActiveRecursively(false);
			}
		}
		
		SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
		if(isShowingBoard){
			SpinnyBoard3D.main.Spin();
		}
	}
	
	public void OpenFacebookShare(){
		StartCoroutine(FacebookShareMenu());
	}
	
	/// <summary>
	/// Steps through up to three share boards in a fixed order: beaten friend, new high score, top
	/// score. Each appears only when its leaderboard flag is set, and each holds until
	/// shareContinue turns true. The facebookShare fields hold the text for the board on screen. At
	/// the end the flags are cleared so the boards are not shown again, and the Facebook postgame
	/// board opens.
	/// </summary>
	IEnumerator FacebookShareMenu(){
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		Debug.Log("BEST FRIEND DIVE SCORE: " + Score.bestTotalScore);
		Debug.Log("IS NEW HIGHEST SCORE: " + FacebookLeaderboard.main.isHighScore);
		Debug.Log("BEAT FRIENDS SCORE: " + (FacebookLeaderboard.main.beatenFriend != null));
		// TheGreatest needs a new high score with at least five Facebook friends loaded.
		if(FacebookLeaderboard.main.isHighScore && FacebookLeaderboard.main.facebookFriends.Count >= 5){
			AchievementManager.LogAchievement(Achievement.TheGreatest);
		}
		
		HideRightSideMenu();
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
		facebookPostGameSubmenu.submenuActive = false;
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		backButton.submenuActive = false;
		dailyDiveBoardAvailable.submenuActive = false;
		dailyDiveBoardUnavailable.submenuActive = false;
		
		if(FacebookLeaderboard.main.beatenFriend != null){
			facebookShareType = "BeatenFriend";
			// The placeholders are filled from the leaderboard. The score uses #,##0, so 12345
			// reads 12,345.
			facebookShareTitle = FacebookConfig.beatFriendsScoreMessage
				.Replace("[friend]", FacebookLeaderboard.main.beatenFriend.firstName)
				.Replace ("[score]", FacebookLeaderboard.main.GetHighScore().ToString("#,##0"))
				.Replace ("[me]", FacebookLeaderboard.main.GetMe().firstName);
			facebookShareCaption = "Beat " + FacebookLeaderboard.main.beatenFriend.firstName;
			facebookShareDescription = FacebookLeaderboard.main.GetMe().firstName + "'s high score is now: " + FacebookLeaderboard.main.GetHighScore().ToString("#,##0");
			facebookBeatFriendSubmenu.submenuActive = true;
			facebookBeatFriendSubmenu.SetBoardFieldText("FB SubText", "You passed " + FacebookLeaderboard.main.beatenFriend.friendName + "'s score!\nTell your friends now!");
			// Avatars are found by renderer name among all children, inactive ones included, and
			// each image loads in its own coroutine.
			Renderer[] renderers = facebookBeatFriendSubmenu.GetComponentsInChildren<MeshRenderer>(true);
			
			foreach(Renderer r in renderers){
				if(r.name.Equals("MyAvatarImage")){
					StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.GetMe().avatarUrl, r));
				}
				if(r.name.Equals("OpponentAvatarImage")){
					StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.beatenFriend.avatarUrl, r));
				}
			}
			
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			if(isShowingBoard){
				SpinnyBoard3D.main.Spin();
			}
			
			yield return StartCoroutine(WaitForShareContinue());
			
		}
		
		if(FacebookLeaderboard.main.isHighScore){
			SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
			
			facebookShareType = "HighScore";
			facebookShareTitle = FacebookConfig.shareHighScoreMessage.Replace ("[score]", FacebookLeaderboard.main.GetHighScore().ToString("#,##0")).Replace ("[me]", FacebookLeaderboard.main.GetMe().firstName);
			facebookShareCaption = "Beat " + FacebookLeaderboard.main.GetMe().firstName;
			facebookShareDescription = FacebookLeaderboard.main.GetMe().firstName + "'s high score is now: " + FacebookLeaderboard.main.GetHighScore().ToString("#,##0");
			facebookBeatFriendSubmenu.submenuActive = false;
			facebookHighScoreSubmenu.submenuActive = true;
			facebookHighScoreStamp.submenuActive = true;
			facebookHighScoreSubmenu.SetBoardFieldText("FB SubText", "You achieved a new highscore: " + FacebookLeaderboard.main.GetHighScore().ToString("#,##0") + "!\nBrag to friends now!");
			
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			if(isShowingBoard){
				SpinnyBoard3D.main.Spin();
			}
			
			yield return StartCoroutine(WaitForShareContinue());
			
		}
		
		if(FacebookLeaderboard.main.isTopScore){
			SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
			
			facebookShareType = "TopScore";
			facebookShareTitle = FacebookConfig.topScoreMessage.Replace ("[score]", FacebookLeaderboard.main.GetHighScore().ToString("#,##0")).Replace ("[me]", FacebookLeaderboard.main.GetMe().firstName);
			facebookShareCaption = "Top Score!";
			facebookShareDescription = FacebookLeaderboard.main.GetMe().firstName + "'s high score is now: " + FacebookLeaderboard.main.GetHighScore().ToString("#,##0");
			facebookHighScoreSubmenu.submenuActive = false;
			facebookHighScoreStamp.submenuActive = false;
			facebookTopScoreSubmenu.submenuActive = true;
			Renderer[] renderers = facebookTopScoreSubmenu.GetComponentsInChildren<MeshRenderer>(true);
			
			foreach(Renderer r in renderers){
				if(r.name.Equals("MyAvatarImage")){
					StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.GetMe().avatarUrl, r));
				}
			}
			
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			if(isShowingBoard){
				SpinnyBoard3D.main.Spin();
			}
			
			yield return StartCoroutine(WaitForShareContinue());
			
		}
		
		FacebookLeaderboard.main.beatenFriend = null;
		FacebookLeaderboard.main.isTopScore = false;
		FacebookLeaderboard.main.isHighScore = false;
		
		main.OpenFacebookPostGame();
	}
	
	/// <summary>
	/// Clearing the flag first throws away any true left over from before, so each board waits for
	/// a new press.
	/// </summary>
	IEnumerator WaitForShareContinue(){
		shareContinue = false;
		while(!shareContinue){
			yield return null;
		}
		shareContinue = false;
	}
	
	/// <summary>
	/// Needs displayingSequenceCollection set. Friend mode lists the earned and bonus biscuits
	/// apart, while other modes show their sum, so 12 and 3 give +15.
	/// </summary>
	public void OpenFacebookPostGame(){
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
		facebookPostGameSubmenu.submenuActive = true;
        FacebookPostgameBoard fpb = facebookPostGameSubmenu.GetComponentInChildren<FacebookPostgameBoard>();
        fpb.UpdateBoard();
		facebookBeatFriendSubmenu.submenuActive = false;
		facebookHighScoreSubmenu.submenuActive = false;
		facebookHighScoreStamp.submenuActive = false;
		facebookTopScoreSubmenu.submenuActive = false;
		
		HideRightSideMenu();
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		backButton.submenuActive = false;
        dailyDiveBoardAvailable.submenuActive = false;
		dailyDiveBoardUnavailable.submenuActive = false;
		levelPregameSubmenu.submenuActive = false;
		isPostgame = true;
		
		if(displayingSequenceCollection.isFriendMode){
            facebookPostGameSubmenu.SetBoardFieldText("Field Biscuit Reward", "+" + displayBiscuitsCollected);
            facebookPostGameSubmenu.SetBoardFieldText("Field Biscuit Bonus", "+" + displayBonusBiscuits);
        }else {
            facebookPostGameSubmenu.SetBoardFieldText("Field Biscuit Reward", "+" + (displayBiscuitsCollected + displayBonusBiscuits));
        }

        SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
        if(isShowingBoard){
			SpinnyBoard3D.main.Spin();
		}
	}
	
	/// <summary>
	/// Can be called from any scene. With the menu live it opens the store now; otherwise it loads
	/// the menu scene with Store queued for Start.
	/// </summary>
	public static void OpenStore(){
		if(main){
			main.GoToStore();
		}else{
			displayPanelOnLaunch = "Store";
			Application.LoadLevel("Main Menu");
		}
	}
	
	public void GoToStore(){
		StartCoroutine(_GoToStore());
	}
	
	/// <summary>
	/// The store items and the back button turn on before the slide so they travel in with it. The
	/// other boards turn off only after the slide ends, and StoreShown and the analytics events
	/// follow.
	/// </summary>
	IEnumerator _GoToStore(){
		
		
		buyBrainCakesShelfSubmenu.submenuActive = false;

		backButton.submenuActive = true;
        storeItemsMenu.submenuActive = true;
        StoreManager.main.PreStoreShown();
		yield return StartCoroutine(TransitionToMenu(storeMenu));
		
		settingsButton.submenuActive = false;
		acievementsButton.submenuActive = false;
		backGround.submenuActive = false;
		backGroundTree.submenuActive = false;
		buyTicketsFullSubmenu.submenuActive = false;
		buyTicketsSubmenu.submenuActive = false;
		buyBrainCakesSubmenu.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;

        StoreManager.main.StoreShown();
        
        // The same player figures go to both analytics services. The Flurry copy needs string
        // values and leaves out PlayerLevel.
        Hashtable parameters = new Hashtable {
            {"PurchasesMade", Score.purchasesMade},
            {"BiscuitsSpent", Score.biscuitsSpent},
            {"CakesSpent", Score.cakesSpent},
            {"BiscuitBalance", Score.biscuitsRaw},
            {"CakeBalance", Score.cakes},
            {"PlayerLevel", Score.level}
        };
			
        StatisticsManager.RegisterEvent("StorePageOpened", parameters);
			
        Dictionary<string, string> dic = new Dictionary<string,string>();
			
        dic.Add("PurchasesMade", Score.purchasesMade.ToString());
        dic.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
        dic.Add("CakesSpent", Score.cakesSpent.ToString());
        dic.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
        dic.Add("CakeBalance", Score.cakes.ToString());
			
        FlurryAnalytics.logEventWithParameters("Store Page Opened", dic, false);
	}
	
	/// <summary>
	/// Closes the pregame panel without its own spin. It shows the purchase page when tickets are
	/// below maxTickets and the full-tickets page otherwise. The render and spin calls run only
	/// when spinBoard is true, so callers that pass false do the render and spin themselves.
	/// </summary>
	public void GoToBuyTickets(bool spinBoard){
		if(spinBoard){
			SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		}
		ClosePregameMenu(false);
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		backButton.submenuActive = false;
		dailyDiveBoardAvailable.submenuActive = false;
		dailyDiveBoardUnavailable.submenuActive = false;
		isPostgame = false;
		buyBrainCakesShelfSubmenu.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
		if(Tickets.tickets < Tickets.maxTickets){
			buyTicketsSubmenu.submenuActive = true;
            buyTicketsPageOpen = true;


            Hashtable parameters = new Hashtable {
                                                {"PurchasesMade", Score.purchasesMade},
                                                {"BiscuitsSpent", Score.biscuitsSpent},
                                                {"CakesSpent", Score.cakesSpent},
                                                {"BiscuitBalance", Score.biscuitsRaw},
                                                {"CakeBalance", Score.cakes},
                                                {"PlayerLevel", Score.level}
                                          };
			StatisticsManager.RegisterEvent("OutOfTickets", "View", "1", parameters);

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("PurchasesMade", Score.purchasesMade.ToString());
            dic.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
            dic.Add("CakesSpent", Score.cakesSpent.ToString());
            dic.Add("CakeBalance", Score.cakes.ToString());
            dic.Add("PlayerLevel", Score.level.ToString());
            FlurryAnalytics.logEventWithParameters("Out Of Tickets Page View", dic, false);
		}else {
			buyTicketsFullSubmenu.submenuActive = true;
		}
		if(spinBoard){
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			if(isShowingBoard){
				SpinnyBoard3D.main.Spin();
			}
		}
	}
	
        public void RequestTickets() {

            SendMessagePopup.main.OpenRequestTickets();
        }
	
	/// <summary>
	/// With enough cakes and room for tickets, it charges ticketCostToBuy, refills the tickets and
	/// backs out automatically, so no close event is logged. With enough cakes but full tickets, no
	/// board changes. Short of cakes, it swaps to the brain cake pages. The board spins in every
	/// case.
	/// </summary>
	public void BuyTicketsButton(){
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		Debug.Log(Score.cakes);
		if(Score.cakes >= Tickets.ticketCostToBuy){
			if(Tickets.tickets < Tickets.maxTickets){
				Score.cakes -= Tickets.ticketCostToBuy;
				Score.cakesSpent += Tickets.ticketCostToBuy;
				StartCoroutine(Tickets.RefillTickets ());
				BackButton(true);
				buyTicketsFullSubmenu.submenuActive = false;
				buyTicketsSubmenu.submenuActive = false;
				buyBrainCakesSubmenu.submenuActive = false;
			}
		}else {
			buyTicketsFullSubmenu.submenuActive = false;
			buyTicketsSubmenu.submenuActive = false;
			buyBrainCakesSubmenu.submenuActive = true;


            Hashtable parameters = new Hashtable {
                                        {"PurchasesMade", Score.purchasesMade},
                                        {"BiscuitsSpent", Score.biscuitsSpent},
                                        {"CakesSpent", Score.cakesSpent},
                                        {"BiscuitBalance", Score.biscuitsRaw},
                                        {"CakeBalance", Score.cakes},
                                        {"PlayerLevel", Score.level}
            };


            StatisticsManager.RegisterEvent("Buy Brain Cakes Page", parameters);

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("PurchasesMade", Score.purchasesMade.ToString());
            dic.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
            dic.Add("CakesSpent", Score.cakesSpent.ToString());
            dic.Add("CakeBalance", Score.cakes.ToString());
            dic.Add("PlayerLevel", Score.level.ToString());
            FlurryAnalytics.logEventWithParameters("Buy Brain Cakes Page", dic, false);

            buyBrainCakesShelfSubmenu.submenuActive = true;
		}
		SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
		SpinnyBoard3D.main.Spin();
		StartCoroutine(_ShowBuyShelfMini());
	}
	
	IEnumerator _ShowBuyShelfMini(){
		yield return new WaitForSeconds(0.75f);
	}
	
	public void BackButton(){
		BackButton(false);
	}
	
	public void BackButton(bool triggeredAutomatically){
		StartCoroutine(_BackButton(triggeredAutomatically));
	}
	
	/// <summary>
	/// Goes back one level from wherever the menu is: from the store to the board, from any board
	/// panel to the plain level map, and otherwise to the front menu. If the cake shelf is up, it
	/// closes first and 0.75 s pass before the rest runs.
	/// </summary>
	public IEnumerator _BackButton(bool triggeredAutomatically){

        // Only a back pressed by the player on the buy tickets page counts as closing it.
        // Automatic backs after a purchase are not logged.
        if (buyTicketsPageOpen && !triggeredAutomatically) {

            Hashtable parameters = new Hashtable {
                {"PurchasesMade", Score.purchasesMade},
                {"BiscuitsSpent", Score.biscuitsSpent},
                {"CakesSpent", Score.cakesSpent},
                {"BiscuitBalance", Score.biscuitsRaw},
                {"CakeBalance", Score.cakes},
                {"PlayerLevel", Score.level}
            };

            StatisticsManager.RegisterEvent("OutOfTickets", "Closed", "0", parameters);

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("PurchasesMade", Score.purchasesMade.ToString());
            dic.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
            dic.Add("CakesSpent", Score.cakesSpent.ToString());
            dic.Add("CakeBalance", Score.cakes.ToString());
            dic.Add("PlayerLevel", Score.level.ToString());
            FlurryAnalytics.logEventWithParameters("Out of dicets page closed", dic, false);
        }
			buyTicketsPageOpen = false;

			if(buyBrainCakesShelfSubmenu.submenuActive){
			buyBrainCakesShelfSubmenu.submenuActive = false;
			yield return new WaitForSeconds(0.75f);
		}
		if(currentMenu == storeMenu){
			GoToBoard();
		}else{
			if(facebookPregameSubmenu.submenuActive
				|| facebookLoginSubmenu.submenuActive
				|| levelPregameSubmenu.submenuActive
				|| buyTicketsSubmenu.submenuActive 
				|| buyTicketsFullSubmenu.submenuActive 
				|| buyBrainCakesSubmenu.submenuActive 
				|| dailyDiveBoardAvailable.submenuActive
				|| dailyDiveBoardUnavailable.submenuActive
				|| facebookPostGameSubmenu.submenuActive){
				ClosePregameMenu(true);	
			}else{
				StartCoroutine(TransitionToMenu(frontMenu));
				backGround.submenuActive = true;
				backGroundTree.submenuActive = true;
				backButton.submenuActive = false;
				settingsButton.submenuActive = true;
				acievementsButton.submenuActive = true;
				settingsMenu.Hide();
			}
			rightSidePregameSubmenu.submenuActive = false;
		}
	}
	
	/// <summary>
	/// The settings object is activated before Show is called on it.
	/// </summary>
	public void ActivateSettingsMenu(){
		settingsMenu.gameObject.active = true;
		settingsMenu.Show();
	}
	
	public void ActivateAchievementsMenu(){
		GameCenterBinding.showAchievements();	
	}
	
	/// <summary>
	/// Swaps between the two store pages and tells StoreManager that a page was shown.
	/// </summary>
	public void StoreMenu1Right(){
		storeItemsMenu1.submenuActive = false;
		storeItemsMenu2.submenuActive = true;

        StoreManager.main.StoreShown();
	}
	
	public void StoreMenu1Left(){
		storeItemsMenu1.submenuActive = true;
		storeItemsMenu2.submenuActive = false;

        StoreManager.main.StoreShown();
    }
	
	
	public void ResetAllSettings(){}
	
	/// <summary>
	/// Hides the offers and opens the friend-mode pregame board once the leaderboard has loaded.
	/// </summary>
	public void OpenFacebookPregame(SequenceCollection myCollectionInfo) {
		Offers.deactivateOffersUI();
        StartCoroutine(_OpenFacebookPregame(myCollectionInfo));

    }

    public IEnumerator _OpenFacebookPregame(SequenceCollection myCollectionInfo) {
        // A load starts only if none is running, and the wait below covers both cases. The loading
        // block is shown only when this call started the load, but it is hidden either way.
        if(!FacebookLeaderboard.isLoading){
    		FacebookLeaderboard.Load();
			LoadingBlock.main.Show();	
		}
		while(FacebookLeaderboard.isLoading){
			yield return null;
		}
		LoadingBlock.main.Hide();	
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);

        HideRightSideMenu();
		buyTicketsFullSubmenu.submenuActive = false;
		buyTicketsSubmenu.submenuActive = false;
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		backButton.submenuActive = false;
		dailyDiveBoardAvailable.submenuActive = false;
		dailyDiveBoardUnavailable.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
        isPostgame = false;
        // With enough tickets, the friend board shows and every cost label gets the collection's
        // ticket cost. Otherwise the buy tickets page shows instead.
        if (Tickets.tickets >= myCollectionInfo.ticketCost) {
            facebookPregameSubmenu.submenuActive = true;
            FacebookPage fbPage = facebookPregameSubmenu.GetComponentInChildren<FacebookPage>();
            fbPage.UpdatePage();

            displayingSequenceCollection = myCollectionInfo;
            displayingSequence = myCollectionInfo.current;

            ButtonCost[] costs = facebookPregameSubmenu.GetComponentsInChildren<ButtonCost>(true);

            foreach (ButtonCost cost in costs) {
                cost.SetCost(displayingSequence.mySequenceCollection.ticketCost);
            }
        }
        else {
            buyTicketsSubmenu.submenuActive = true;
        }

        SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
        if (isShowingBoard) {
            SpinnyBoard3D.main.Spin();
        }
    }
	
	/// <summary>
	/// The first time the player opens a board with zero tickets, a free ticket refill page is
	/// shown instead. FreeRefillGranted limits that to once ever.
	/// </summary>
	public void OpenPregameMenu(SequenceCollection myCollectionInfo){
		Offers.deactivateOffersUI();
		
		if(Tickets.tickets == 0 && PlayerPrefs.GetInt("FreeRefillGranted", 0) == 0){
			PlayerPrefs.SetInt("FreeRefillGranted", 1);
			StartCoroutine(AgentPageController.ShowPageOfType(AgentPageType.TICKET_REFILL));
		}else{
			StartCoroutine(_GoToPregameMenuMain(myCollectionInfo));
		}
	}
	
	/// <summary>
	/// Clears every board panel, then sends friend-mode collections to the Facebook pregame. Other
	/// collections go to the pregame board, or to the buy tickets page when tickets fall short of
	/// ticketCost.
	/// </summary>
	IEnumerator _GoToPregameMenuMain(SequenceCollection myCollectionInfo) {
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		HideRightSideMenu();
		rightSidePregameSubmenu.submenuActive = false;
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		levelPregameSubmenu.submenuActive = false;
		backButton.submenuActive = false;
		buyTicketsFullSubmenu.submenuActive = false;
		buyTicketsSubmenu.submenuActive = false;
		buyBrainCakesSubmenu.submenuActive = false;
		dailyDiveBoardAvailable.submenuActive = false;
		dailyDiveBoardUnavailable.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
        facebookPostGameSubmenu.submenuActive = false;
		isPostgame = false;

        // OpenFacebookPregame hides the offers and starts its own coroutine, so this coroutine
        // ends here.
        if(myCollectionInfo.levelMode == ModeType.Friend) {
            OpenFacebookPregame(myCollectionInfo);
            yield break;
        }
		
		Debug.Log("OPEN PREGAME MENU");
		if(Tickets.tickets >= myCollectionInfo.ticketCost) {
			levelPregameSubmenu.submenuActive = true;
			displayingSequenceCollection = myCollectionInfo;
			displayingSequence = myCollectionInfo.current;
			SetRightSideMenuAndFields(true);
			if(myCollectionInfo){
				myCollectionInfo.current.SetMainMenuFields();
				
				// An earlier dialog run is stopped by name here; stopped from inside, the new run
				// would end at its first wait.
				StopCoroutine("PopupTextCloud");
				StartCoroutine("PopupTextCloud", displayingSequence.dialogBeforeGame);
			}
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			if(isShowingBoard){
				SpinnyBoard3D.main.Spin();
			}
		}else{
			GoToBuyTickets(false);
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			if(isShowingBoard){
				SpinnyBoard3D.main.Spin();
			}
		}
	}
	
	/// <summary>
	/// Shows the pregame or postgame speech. A conversation waits for ConversationNextButton
	/// between statements, and a single line is picked at random otherwise. Callers stop an earlier
	/// run by name first, so two dialogs never run at once.
	/// </summary>
	IEnumerator PopupTextCloud(PregameDialog dialog){
        RightBoard rightBoard = activeRightSideSubmenu.GetComponent<RightBoard>();

        // The conversation button group is shown only when the board has both buttons; single-line
        // dialogs hide it.
        if (dialog.type == DialogType.Conversation && rightBoard != null && rightBoard.nextButton != null && rightBoard.nextConversationButton != null) {
            rightBoard.nextConversationButton.transform.parent.gameObject.SetActiveRecursively(true);
        }
        else if (rightBoard != null && rightBoard.nextConversationButton != null) {
            rightBoard.nextConversationButton.transform.parent.gameObject.SetActiveRecursively (false);
        }
        
        yield return new WaitForSeconds(0.5f);

        if (dialog.type == DialogType.Conversation) {
            foreach (DialogStatement statement in dialog.statements) {
                speachBubble.Popup(statement.statementText, statement.player);
                // The last statement never waits, so the loop ends right after it is shown. If the
                // flag is already true, the next statement shows at once.
                while (!proceedToNextDialogItem) {
                    if (statement == dialog.statements[dialog.statements.Count - 1]) {
                        break;
                    }
                    yield return 0;
                }
                proceedToNextDialogItem = false;
            }
        }
        else {
            DialogStatement ds = dialog.GetRandomStatement();
            speachBubble.Popup(ds.statementText, ds.player);
        }
        // After a conversation, the cost labels are refreshed and the dialog button, found by
        // object name in the whole scene, is greyed, stopped and made unclickable.
        if (dialog.type == DialogType.Conversation && rightBoard != null && rightBoard.nextButton != null && rightBoard.nextConversationButton != null) {
            ButtonCost[] costs = activeRightSideSubmenu.GetComponentsInChildren<ButtonCost>();
            foreach (ButtonCost cost in costs) {
                cost.SetCost(displayingSequence.mySequenceCollection.ticketCost);
            }
            GameObject dialogButton = GameObject.Find("Next Dialog Button");
            tk2dSprite dialogButtonSprite = dialogButton.GetComponent<tk2dSprite>();
            dialogButtonSprite.spriteId = dialogButtonSprite.GetSpriteIdByName("Conversation_button_Gray");
            dialogButton.animation.Stop();
            dialogButton.collider.enabled = false;
        }
    }

    public void ConversationNextButton() {
        proceedToNextDialogItem = true;
    }
	
	/// <summary>
	/// Shows the postgame form of the pregame board for the sequence just played and picks its
	/// closing speech.
	/// </summary>
	public void OpenPostgameMenu(CompetitionSequenceBase sequence){
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		backButton.submenuActive = false;
		dailyDiveBoardAvailable.submenuActive = false;
		dailyDiveBoardUnavailable.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
		levelPregameSubmenu.submenuActive = true;
		isPostgame = true;
		displayingSequenceCollection = sequence.mySequenceCollection;
		displayingSequence = sequence;
		SetRightSideMenuAndFields(false);
		if(displayingSequence){
			displayingSequence.SetMainMenuFields();
			
			PregameDialog _cloudTextOutput = null;

            // The dialog is chosen so that the last rule wins. A defeat quote set for this level
            // replaces the defeat dialog, and on a ladder a bandage unlock text then replaces
            // whatever was picked. The single-line dialogs are written into statements[0] of a new
            // PregameDialog.
            if (!displayVictory && CompetitionSequenceBase.quoteAfterDefeatAtThisLevel != string.Empty) {
                _cloudTextOutput = new PregameDialog();
                _cloudTextOutput.statements[0].player = DialogPlayer.Opponent;
                _cloudTextOutput.statements[0].statementText = CompetitionSequenceBase.quoteAfterDefeatAtThisLevel;
            }
            else {
                _cloudTextOutput = displayVictory ? displayingSequence.dialogAfterVictory : displayingSequence.dialogAfterDefeat;
            }
			
			//CHANGE CLOUD PGP IF WE HAVE A NEW VICTORY CLOUD TO DISPLAY----
			if(CompetitionSequenceBase.current.modeType == ModeType.Ladder){
				LadderCompetition _ladderCompetition = (LadderCompetition)CompetitionSequenceBase.current;
				string _bandageUnlockText = _ladderCompetition.GetBandageUnlockText();
				if(_bandageUnlockText != null){
                    _cloudTextOutput = new PregameDialog();
                    _cloudTextOutput.statements[0].player = DialogPlayer.Opponent;
                    _cloudTextOutput.statements[0].statementText = _bandageUnlockText;
				}
			}
			
			StopCoroutine("PopupTextCloud");
			StartCoroutine("PopupTextCloud", _cloudTextOutput);
		}
		SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
		if(isShowingBoard){
			SpinnyBoard3D.main.Spin();
		}
	}
	
    /// <summary>
    /// Hides the opponent pictures, names, quote, pointer and stripe on the pregame board, and the
    /// speech bubble, before the daily dive board is shown.
    /// </summary>
    public void ClearSequenceInfoBoardFields() {
        levelPregameSubmenu.SetBoardFieldActive("Sprite Picture 1", false);
        levelPregameSubmenu.SetBoardFieldActive("Sprite Picture 2", false);
        levelPregameSubmenu.SetBoardFieldActive("VS Text", false);
        speachBubble.gameObject.SetActiveRecursively(false);
        levelPregameSubmenu.SetBoardFieldActive("Field Opponent Name", false);
        levelPregameSubmenu.SetBoardFieldActive("Field Quote", false);
        levelPregameSubmenu.SetBoardFieldActive("Hubo name text", false);
        levelPregameSubmenu.SetBoardFieldActive("pointer", false);
        levelPregameSubmenu.SetBoardFieldActive("Signboard Stripe", false);
        levelPregameSubmenu.SetBoardFieldActive("Field Quote", false);
    }
	
	/// <summary>
	/// Shows the available daily dive board with its day slots for sc's current floor and makes
	/// sc's current sequence the displayed one.
	/// </summary>
	public void OpenDailyDivePregameMenu(SequenceCollection sc){
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		dailyDiveBoardAvailable.submenuActive = true;
		buyBrainCakesSubmenu.submenuActive = false;
		buyTicketsFullSubmenu.submenuActive = false;
		buyTicketsSubmenu.submenuActive = false;
		levelMapSubmenu.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
        displayingSequenceCollection = sc;
        displayingSequence = sc.current;
        rightSidePregameSubmenu.submenuActive = false;
		rightSidePostgameSubmenu.submenuActive = false;
		rightSidePostgameCumulativeSubmenu.submenuActive = false;
		rightSideNotHighEnoughLevelSubmenu.submenuActive = false;
		SetDailyDiveFields(sc, dailyDivesWhenAvailable);
		SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
		if(isShowingBoard){
			SpinnyBoard3D.main.Spin();
		}
	}

	
	/// <summary>
	/// Turns off all six right-side variants so that SetRightSideMenuAndFields can then turn on
	/// just the one activeRightSideSubmenu picks.
	/// </summary>
	public void HideRightSideMenu(){
		rightSidePregameSubmenu.submenuActive = false;
		rightSidePregameLadderSubmenu.submenuActive = false;
		rightSidePostgameSubmenu.submenuActive = false;
		rightSidePostgameLadderSubmenu.submenuActive = false;
		rightSidePostgameCumulativeSubmenu.submenuActive = false;
		rightSideNotHighEnoughLevelSubmenu.submenuActive = false;
	}
	
	/// <summary>
	/// Fills the right-side board for displayingSequence. The pregame argument chooses the reward
	/// text and which sequence hook runs, SetPregameRightSideFields or SetPostgameRightSideFields.
	/// It does not choose the board; activeRightSideSubmenu does that from isPostgame.
	/// </summary>
	public void SetRightSideMenuAndFields(bool pregame = true){
		HideRightSideMenu();
		if(pregame && displayingSequence is CumulativeScoreCompetition){
			CumulativeScoreCompetition _cumulativeScoreCompetition = (CumulativeScoreCompetition)displayingSequence;
                // Cup and boss cumulative competitions show a sticky note naming the special dive.
                // CumulativeType.None hides the note, and the angle type reads belly-flop or
                // precision depending on isBellyFlop.
                if (_cumulativeScoreCompetition.modeType == ModeType.Cup || _cumulativeScoreCompetition.modeType == ModeType.Boss) {
				string _specialDiveName = string.Empty;
				bool _showDiveType = true;
				if(_cumulativeScoreCompetition.cumulativeType == CumulativeType.None){
					_showDiveType = false;
				}else if(_cumulativeScoreCompetition.cumulativeType == CumulativeType.HeadPopoff){
					_specialDiveName = "Head\nPop-Off!";
				}else if(_cumulativeScoreCompetition.cumulativeType == CumulativeType.ObjectSmash){
					_specialDiveName = "Smash\ndives!";
				}else if(_cumulativeScoreCompetition.cumulativeType == CumulativeType.Angle){
					if(_cumulativeScoreCompetition.isBellyFlop){
						_specialDiveName = "Belly-Flop\ndives!";
					}else{
						_specialDiveName = "Precision\ndives!";
					}
				}
				
				if(_showDiveType){
					specialDiveSubmenu.submenuActive = true;
					specialDiveSubmenu.SetBoardFieldText("Sticky Text", _specialDiveName);
				}else{
					specialDiveSubmenu.submenuActive = false;
				}
			}
		}else{
			if(specialDiveSubmenu){
				specialDiveSubmenu.submenuActive = false;
			}
		}
		buyBrainCakesSubmenu.submenuActive = false;
		buyTicketsFullSubmenu.submenuActive = false;
		buyTicketsSubmenu.submenuActive = false;
		levelMapSubmenu.submenuActive = false;
		activeRightSideSubmenu.submenuActive = true;
		activeRightSideSubmenu.SetBoardFieldText("Field Competition Name", displayingSequenceCollection.myLevelDisplayMode);
		activeRightSideSubmenu.SetBoardFieldText("Text Competition Requirements", displayingSequence.myDescription);
        if (pregame) {
            activeRightSideSubmenu.SetBoardFieldText("Field Competition Reward", displayingSequence.biscuitRewardAfterPassing.ToString());
        }else {
            // Postgame shows what the run earned, so 12 collected plus 3 bonus reads +15.
            activeRightSideSubmenu.SetBoardFieldText("Field Competition Reward", "+" + (displayBiscuitsCollected + displayBonusBiscuits));
        }
			
		// Inside this branch the mode is Daily, so cakes show only after a won fifth dive of a
		// floor, with the floor amount from GetRewardForDailyDive.
		if(displayingSequence.modeType == ModeType.Daily){
			if(displayVictory && displayingSequence.braincakesRewardAfterPassing > 0 && (displayingSequence.modeType != ModeType.Daily || IsDailyDiveSequenceEnd(displayingSequence.mySequenceIndex))){
                activeRightSideSubmenu.SetBoardFieldText("Field Competition Cake Reward", "+" + GetRewardForDailyDive(displayingSequence.mySequenceIndex, displayingSequence.mySequenceCollection).ToString());
                activeRightSideSubmenu.SetBoardFieldActive("Icon Cake Reward", true);
			}else{
				activeRightSideSubmenu.SetBoardFieldText("Field Competition Cake Reward", string.Empty);
				activeRightSideSubmenu.SetBoardFieldActive("Icon Cake Reward", false);
			}
		}else{
			// Other modes show the full cake reward on a win and +0 on a loss. Tutorial runs,
			// checked on the competition last loaded, blank the cake field.
			if(displayVictory){
                activeRightSideSubmenu.SetBoardFieldText("Field Competition Cake Reward", "+" + displayingSequence.braincakesRewardAfterPassing.ToString());
            }else{
                activeRightSideSubmenu.SetBoardFieldText("Field Competition Cake Reward", "+0");
            }
			
			if(CompetitionSequenceBase.current.modeType == ModeType.Tutorial) {
				activeRightSideSubmenu.SetBoardFieldText("Field Competition Cake Reward", string.Empty);
				activeRightSideSubmenu.SetBoardFieldActive("Icon Cake Reward", false);
			}
		}
		activeRightSideSubmenu.SetBoardSpriteIndex("Icon Trophy", displayingSequence.trophyGraphicSprite);
        activeRightSideSubmenu.SetBoardSpriteIndex("Icon Pass/Fail", displayVictory ? buttonSuccessName : buttonFailName);
		// With 7 platforms reached of 10, the board reads "You passed" on one line and "7 of 10
		// platforms" on the next.
		activeRightSideSubmenu.SetBoardFieldText("Text Competition Result", "You passed\n" + displayLastPlatformReached + " of " + displayingSequence.sequence.allPlatforms.Length + " platforms");
		activeRightSideSubmenu.SetBoardFieldText("Field Level Required", displayingSequence.unlocksAtPlayerLevel, false);
		activeRightSideSubmenu.SetBoardFieldText("Field Bribe Cakes", displayingSequence.unlockEarlyBribeCost, false);
		// The reward icon and amount show for sequences with a cake reward, but for daily dives
		// only on the fifth dive of a floor.
		if(displayingSequence.braincakesRewardAfterPassing > 0 && (displayingSequence.modeType != ModeType.Daily || IsDailyDiveSequenceEnd(displayingSequence.mySequenceIndex))){
            activeRightSideSubmenu.SetBoardFieldActive("Icon Braincakes", true);
            if (displayingSequence.modeType == ModeType.Daily) {
                activeRightSideSubmenu.SetBoardFieldText("Field Competition Brain Cakes Reward", GetRewardForDailyDive(displayingSequence.mySequenceIndex, displayingSequence.mySequenceCollection), false);
            }else {
                activeRightSideSubmenu.SetBoardFieldText("Field Competition Brain Cakes Reward", displayingSequence.braincakesRewardAfterPassing, false);
            }
		}else{
			activeRightSideSubmenu.SetBoardFieldActive("Icon Braincakes", false);
			activeRightSideSubmenu.SetBoardFieldText("Field Competition Brain Cakes Reward", string.Empty);
		}
		
		activeRightSideSubmenu.SetBoardFieldText("Field Score", displayLastScoreTotal, false);		
		activeRightSideSubmenu.SetBoardFieldText("Field Score Goal", displayLastScoreGoal, false);	
		
		if(pregame){
			displayingSequence.SetPregameRightSideFields(activeRightSideSubmenu);
		}else{
			displayingSequence.SetPostgameRightSideFields(activeRightSideSubmenu);
		}
		
		// Buttons are looked up by path under the active board's name, so they must be direct
		// children with these exact names. The rate and restart buttons are used whenever a next
		// button is found.
		GameObject nextButton = GameObject.Find(activeRightSideSubmenu.name + "/Next Button");
		Debug.Log(activeRightSideSubmenu.name + "/Next Button");
		GameObject rateButton = GameObject.Find(activeRightSideSubmenu.name + "/Rate Button");
		GameObject restartButton = GameObject.Find(activeRightSideSubmenu.name + "/Restart Button");
		if(nextButton != null){
			tk2dSprite nextButtonImage = nextButton.GetComponent<tk2dSprite>();
			
			// A failed run in a retry-if-fail collection swaps the next button for restart and
			// hides the rate button.
			if(displayingSequenceCollection.retryIfFail && !displayVictory && !pregame){
				nextButtonImage.gameObject.SetActiveRecursively(false);
				restartButton.SetActiveRecursively(true);
				rateButton.active = false;
			}else{
				// Otherwise rate is hidden, then shown again once realtimeSinceStartup passes
				// timeBeforeShowingRateButton seconds and the player has not reviewed. With 300
				// configured, it stays hidden for the first five minutes of the session.
				int _timeToWaitBeforeShowingRateButton = FuseConfig.GetInt("timeBeforeShowingRateButton", 0);
	            
	            //If rate button is active set to false first
	            if(rateButton.active)
	            {
	                rateButton.active = false;
	            }
				
	            //If rate button is not already active and the elapsed time if greater then value in setting,
	            //active the Rate button
				
	            if(!rateButton.active && Time.realtimeSinceStartup > _timeToWaitBeforeShowingRateButton && PlayerPrefs.GetInt("PlayerHasReviewedGame") != 1)
	            {
	                rateButton.active = true;
	            }
				
				nextButtonImage.spriteId = nextButtonImage.GetSpriteIdByName("next_btn");
				restartButton.SetActiveRecursively(false);
            }
        }
		
		ButtonCost[] costs = activeRightSideSubmenu.GetComponentsInChildren<ButtonCost>();
		foreach (ButtonCost cost in costs) {
			cost.SetCost(displayingSequence.mySequenceCollection.ticketCost);
		}
	}
	
	/// <summary>
	/// Logs the click to both analytics services and marks PlayerHasReviewedGame so that
	/// SetRightSideMenuAndFields stops showing the button. It then opens the review prompt with the
	/// agent page controller's app id.
	/// </summary>
	public void RateButton() {

        Hashtable parameters = new Hashtable {
            {"PurchasesMade", Score.purchasesMade},
            {"BiscuitsSpent", Score.biscuitsSpent},
            {"CakesSpent", Score.cakesSpent},
            {"BiscuitBalance", Score.biscuitsRaw},
            {"CakeBalance", Score.cakes},
            {"PlayerLevel", Score.level}
        };


        StatisticsManager.RegisterEvent("Ingame Rate Button Clicked", parameters);

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("PurchasesMade", Score.purchasesMade.ToString());
        dic.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
        dic.Add("CakesSpent", Score.cakesSpent.ToString());
        dic.Add("CakeBalance", Score.cakes.ToString());
        dic.Add("PlayerLevel", Score.level.ToString());
		dic.Add("Key Test 1", "test 1");
		dic.Add("Key Test 2", "test 2");

        FlurryAnalytics.logEventWithParameters("Ingame Rate Button Clicked + Parameters", dic, false);
		
		
        PlayerPrefs.SetInt("PlayerHasReviewedGame", 1);
        EtceteraBinding.askForReview("Review Game", "Would you like to go to the app store to review this game?", AgentPageController.main.itunesAppId);
    }

	/// <summary>
	/// Shows the locked daily dive board with its day slots. activeRightSideSubmenu goes by
	/// displayingSequence, and only the collection is set here, so that board is whichever one fits
	/// the sequence shown last.
	/// </summary>
	public void OpenDailyDiveUnavailableMenu(SequenceCollection sc){
		Debug.Log("OpenDailyDiveUnavailableMenu(" + sc.name + ")");
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		displayingSequenceCollection = sc;
		dailyDiveBoardUnavailable.submenuActive = true;
		dailyDiveBoardAvailable.submenuActive = false;
		buyBrainCakesSubmenu.submenuActive = false;
		buyTicketsFullSubmenu.submenuActive = false;
		buyTicketsSubmenu.submenuActive = false;
		levelMapSubmenu.submenuActive = false;
		levelUpSubmenu.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
		ClearSequenceInfoBoardFields();
		SetDailyDiveFields(sc, dailyDivesWhenUnavailable);
		rightSidePregameSubmenu.submenuActive = false;
		rightSidePostgameSubmenu.submenuActive = false;
		rightSidePostgameCumulativeSubmenu.submenuActive = false;
		rightSideNotHighEnoughLevelSubmenu.submenuActive = false;
        if (activeRightSideSubmenu) {
            activeRightSideSubmenu.submenuActive = false;
        }
        ClearSequenceInfoBoardFields();
        SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
		if(isShowingBoard){
			SpinnyBoard3D.main.Spin();
		}
	}

	
	/// <summary>
	/// Moves from the daily dive board into the regular pregame path for the same collection,
	/// ticket checks included.
	/// </summary>
	public void DailyDiveNextButton(){
		OpenPregameMenu(displayingSequenceCollection);
	}
	
	/// <summary>
	/// Cakes for a floor of five daily dives: five times the fifth dive's dailyDiveCakesPerDive,
	/// minus one share for each of the first four days not saved as won. Index 9 is floor 1, dives
	/// 5 to 9; with 2 cakes per dive and days 6 and 8 lost, the result is 10 - 2 - 2 = 6. The fifth
	/// dive's own result is not checked here; callers pay only after winning it.
	/// </summary>
	public static int GetRewardForDailyDive(int diveIndex, SequenceCollection sc){
		
		// A dive that is not the fifth of its floor pays nothing.
		if((diveIndex + 1) % 5 != 0){
			return 0;
		}
		
		int _diveOffset = Mathf.FloorToInt(diveIndex / 5f);
		
		CompetitionSequenceBase _competition = sc.sequences[_diveOffset * 5 + 4];
		int _totalRewardForFloor = _competition.dailyDiveCakesPerDive * 5;
		
		int _startIndex = _diveOffset * 5;
		for(int i = _startIndex; i < _startIndex + 4; i++){
			bool _victory = WasDailyDiveIndexVictorious(i);
			if(!_victory){
				_totalRewardForFloor -= _competition.dailyDiveCakesPerDive;
			}
		}
		return _totalRewardForFloor;
	}

    /// <summary>
    /// Set only while a day slot is counting down to open, so that Update can rewrite its "Opens
    /// in" text every frame. SetDailyDiveFields clears both fields first, so only the latest
    /// board's slot keeps ticking.
    /// </summary>
    SequenceCollection seqcol;
    SubmenuController updateDiveField;

	/// <summary>
	/// Fills the day slots for the floor that holds sc.sequenceIndex. Slot i stands for dive i +
	/// floor * 5. It shows locked ahead of the current dive, open or counting down at it, and
	/// dimmed behind it. Each day behind it that was not won takes one share off the floor's cake
	/// total shown in slot 4.
	/// </summary>
	public void SetDailyDiveFields(SequenceCollection sc, SubmenuController[] dailyDives){
        seqcol = null;
        updateDiveField = null;

		int _diveOffset = 0;
		// The floor is the index divided by 5, rounded down: index 7 gives floor 1, dives 5 to 9.
		// Indexes 0 to 4 stay on floor 0.
		if(sc.sequenceIndex > 4){
			_diveOffset = Mathf.FloorToInt(sc.sequenceIndex / 5f);
			Debug.Log("sequenceIndex " + sc.sequenceIndex + " Offset " + _diveOffset);
		}
		int _nextBigDiveIndex = _diveOffset * 5 + 4;
		// Past the last full floor, for example index 10 with 10 sequences, floor 2 would need
		// index 14. The board steps back to floor 1 and shows it all done.
		if(_nextBigDiveIndex >= sc.sequences.Length){
			_diveOffset--;
			_nextBigDiveIndex = _diveOffset * 5 + 4;
		}
		CompetitionSequenceBase _competition = sc.sequences[_nextBigDiveIndex];
		int _totalRewardForFloor = _competition.dailyDiveCakesPerDive * 5;
		for(int i = 0; i < dailyDives.Length; i++){
			
			// Slots past the end of the sequences are turned off.
			if(i + _diveOffset * 5 < sc.sequences.Length){
			
				CompetitionSequenceBase _dive = sc.sequences[i + _diveOffset * 5];
				dailyDives[i].submenuActive = true;
				dailyDives[i].SetBoardSpriteIndex("Sprite Opponent", _dive.quotePortraitSprite);
				if(_dive.biscuitRewardAfterPassing > 0){
					dailyDives[i].SetBoardFieldText("Field Biscuit Reward", _dive.biscuitRewardAfterPassing, false);
					dailyDives[i].SetBoardSpriteIndex("Icon Biscuit", "Biscuit");
				}else{
					dailyDives[i].SetBoardFieldText("Field Biscuit Reward", string.Empty);
					dailyDives[i].SetBoardSpriteIndex("Icon Biscuit", -1);
				}
				
				dailyDives[i].SetBoardFieldActive("MysteryGuest", true);	
				
				if(sc.sequenceIndex < i + _diveOffset * 5){
					dailyDives[i].SetBoardFieldActive("Icon Arrow", false);
					dailyDives[i].SetBoardFieldActive("Sticky", false);
					dailyDives[i].SetBoardFieldText("Text Below", "Day " + (i + 1));
					dailyDives[i].SetBoardFieldActive("Sprite Dimmer", false);
					dailyDives[i].SetBoardFieldActive("Lock", true);
				}else if(sc.sequenceIndex == i + _diveOffset * 5){
					dailyDives[i].SetBoardFieldActive("MysteryGuest", false);
					dailyDives[i].SetBoardFieldActive("Lock", false);
					
					// The current slot reads accessible, or counts down and stays locked when not
					// yet open, or otherwise shows its day number.
					if(sc.IsAvailable()){
						dailyDives[i].SetBoardFieldText("Text Below", "Event\nAccessible");
					}else if(!sc.DailyDiveOpened()){
						dailyDives[i].SetBoardFieldText("Text Below", "Opens in:\n" + sc.GetTimeUntilString());
                        seqcol = sc;//hack to get around iTween deactivating this path
                        updateDiveField = dailyDives[i];
						dailyDives[i].SetBoardFieldActive("Lock", true);
					}else{
                        dailyDives[i].SetBoardFieldText("Text Below", "Day " + (i + 1));
                    }
						
					dailyDives[i].SetBoardFieldActive("Icon Arrow", true);
					dailyDives[i].SetBoardFieldActive("Sticky", true);
					dailyDives[i].SetBoardFieldActive("Sprite Dimmer", false);
				}else{
					bool _victory = WasDailyDiveIndexVictorious(_dive.mySequenceIndex);
					if(!_victory){
						_totalRewardForFloor -= _competition.dailyDiveCakesPerDive;
					}
					dailyDives[i].SetBoardFieldText("Text Below", "Day " + (i + 1));
					dailyDives[i].SetBoardFieldActive("Icon Arrow", false);
					dailyDives[i].SetBoardFieldActive("Sticky", false);
					dailyDives[i].SetBoardFieldActive("Sprite Dimmer", true);
					dailyDives[i].SetBoardFieldActive("Lock", false);
				}
			
			}else {
				dailyDives[i].submenuActive = false;
			}
			
		}
		
		
		dailyDives[4].SetBoardSpriteIndex("Icon Braincake", "cake_piece");
		// Right after a lost daily dive, the total is first shown one share higher and then
		// counted down by SubtractFromDailyTotal. Otherwise the subtract label is hidden and the
		// final total is shown. The lost day is already in the total, since the run saved it and
		// moved sequenceIndex past it.
		if(displayPostgameBoardOnLaunch && !displayVictory){
			dailyDives[4].SetBoardFieldText("Field Braincake Reward", _totalRewardForFloor + _competition.dailyDiveCakesPerDive, false);
			StartCoroutine(SubtractFromDailyTotal(dailyDives[4], _totalRewardForFloor, _competition.dailyDiveCakesPerDive));
		}else{
			GameObject subtractObj = GameObject.Find("Field Braincake Reward Subtract");
			if(subtractObj != null){
				subtractObj.renderer.enabled = false;
			}
			dailyDives[4].SetBoardFieldText("Field Braincake Reward", _totalRewardForFloor, false);
		}
	}
	
	/// <summary>
	/// Color.Lerp clamps its t to 0..1, so the -N label fades in over the first second of its
	/// three-second loop and fades out over the first second of its two-second loop. The board
	/// field drops to rewardRemaining after the two-second wait, as the label's iTweenEvent starts.
	/// </summary>
	public IEnumerator SubtractFromDailyTotal(SubmenuController smc, int rewardRemaining, int rewardPerDive){
		GameObject go = GameObject.Find("Field Braincake Reward Subtract");
		go.renderer.enabled = true;
		tk2dTextMesh subtractText = go.GetComponent<tk2dTextMesh>();
        subtractText.text = "-" + rewardPerDive;
		Color c = subtractText.color;
		c.a = 0f;
		subtractText.color = c;
        yield return new WaitForSeconds(2f);
        smc.SetBoardFieldText("Field Braincake Reward", rewardRemaining, false);
		
		iTweenEvent ite = go.GetComponent<iTweenEvent>();
        ite.Play();
        Color cShow = c;
        cShow.a = 1f;
		for(float t = 0f; t < 3f; t += Time.deltaTime){
            subtractText.color = Color.Lerp(c, cShow, t);
			yield return null;
		}
        subtractText.color = cShow;
        yield return new WaitForSeconds(1f);
        for (float t = 0f; t < 2f; t += Time.deltaTime) {
            subtractText.color = Color.Lerp(cShow, c, t);
            yield return null;
        }
        subtractText.color = c;
	}
	
	/// <summary>
	/// Returns the board to the bare level map, resets the speech bubble and starts the unlock
	/// story effects. Spin gets false here, unlike the other panel changes.
	/// </summary>
	public void ClosePregameMenu(bool spinBoard){
		if(spinBoard){
			SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		}
		HideRightSideMenu();
		if(specialDiveSubmenu != null){
			specialDiveSubmenu.submenuActive = false;
		}
		levelMapSubmenu.submenuActive = true;
		levelPregameSubmenu.submenuActive = false;
		backButton.submenuActive = true;
		buyTicketsFullSubmenu.submenuActive = false;
		buyTicketsSubmenu.submenuActive = false;
		buyBrainCakesSubmenu.submenuActive = false;
		dailyDiveBoardAvailable.submenuActive = false;
		dailyDiveBoardUnavailable.submenuActive = false;
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
		facebookPostGameSubmenu.submenuActive = false;
		speachBubble.Reset();
		StartCoroutine(PostGameStoryEffects());
		if(spinBoard){
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			if(isShowingBoard){
				SpinnyBoard3D.main.Spin(false);
			}
		}
	}
	
	/// <summary>
	/// The children first prepare their unlock animation states, then any pending agent page is
	/// shown and awaited, then the unlock animations play. The broadcasts reach this object and its
	/// children and do not fail when nothing listens.
	/// </summary>
	IEnumerator PostGameStoryEffects() {
        BroadcastMessage("InitializeUnlockAnimationStates", SendMessageOptions.DontRequireReceiver);
		yield return StartCoroutine(AgentPageController.ShowAvailableAgentPageCoroutine());
        BroadcastMessage("PlayAvailableModeUnlockAnimations", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Spends the collection's tickets through Tickets.Buy. On success it tells the next scene
	/// which competition to load and starts loading the level. Without tickets, the first refusal
	/// ever grants the free refill page and later refusals open the buy tickets page. The flag is
	/// checked before it is set, so one press does only one of the two.
	/// </summary>
	public void PregamePlayButton(){
		Debug.Log("PREGAME PLAY BUTTON");
        Debug.Log("PAST CLICKED BUY BUTTON");
		if(Tickets.Buy(displayingSequenceCollection.ticketCost, playButton)){
            Debug.Log("BUY");
			CompetitionSequenceBase.loadCompetitionUponLevelStarting = displayingSequenceCollection.current.GetUniqueIdentifier();
            Debug.Log("SET MODE PLAYED: " + displayingSequenceCollection.levelMode);
            SequenceCollection.SetModePlayed(displayingSequenceCollection.levelMode);
			myLoader.LoadLevelAfterDelay(displayingSequenceCollection.myLevelName);
		}else {
            Debug.Log("NO TICKETS");
			if(PlayerPrefs.GetInt("FreeRefillGranted") == 1) {
				GoToBuyTickets(true);
			}
			if(PlayerPrefs.GetInt("FreeRefillGranted") != 1){
				PlayerPrefs.SetInt("FreeRefillGranted", 1);
				StartCoroutine(AgentPageController.ShowPageOfType(AgentPageType.TICKET_REFILL));
			}

		}
	}
	
	public void GoToBuyTicketsButton(){
		GoToBuyTickets(true);
	}
	
	/// <summary>
	/// Chooses where the postgame next button leads, and the first match wins. A pending daily
	/// agent page comes first for daily dives. Manual-progress collections move to the next
	/// sequence if the current one is complete, then retry on a loss or go to the map or ticket
	/// page. An unfinished, available, unlocked sequence, a loss, or a repeat collection reopens
	/// the pregame. Anything else returns to the map, or to the ticket page when out of tickets.
	/// </summary>
	public void PostgameNextButton(){
		bool playerOutOfTickets = false;
		
		// Running out of tickets only counts once the free refill has been used. Before that, the
		// pregame path offers the refill page instead.
		if(Tickets.tickets == 0 && PlayerPrefs.GetInt("FreeRefillGranted", 0) != 0){
			playerOutOfTickets = true;
		}

        BroadcastMessage("InitializeUnlockAnimationStates", SendMessageOptions.DontRequireReceiver);
		
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		Debug.Log("PostgameNextButton()");
		rightSidePregameSubmenu.submenuActive = false;
		
		CompetitionSequenceBase _lastPassed = CompetitionSequenceBase.GetLastPassedProgressionSequence();
        if (displayingSequenceCollection && displayingSequenceCollection.isDailyDive && AgentPageController.showDailyPage) {
			StartCoroutine(DailyDiveAgentScreen());
        }
        else if (displayingSequenceCollection && displayingSequenceCollection.chooserMethod == SequenceCollectionChooserMethod.ProgressManually && displayingSequenceCollection.isUnlocked) {
            if (displayingSequenceCollection.current.hasBeenCompleted) {
					displayingSequenceCollection.current = displayingSequence.nextSequence;
			}
            displayingSequence = displayingSequenceCollection.current;
            
            if(!displayVictory) {
                OpenPregameMenu(displayingSequenceCollection);
            }else if(playerOutOfTickets) {
                GoToBuyTickets(false);
                SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
		        SpinnyBoard3D.main.Spin();
            }else{
                GoToBoard(false);
                SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
                SpinnyBoard3D.main.Spin();
            }
        }
        else if (displayingSequenceCollection && displayingSequenceCollection.current && displayingSequenceCollection.current.hasBeenCompleted == false && displayingSequenceCollection.IsAvailable() && displayingSequenceCollection.isUnlocked) {
			OpenPregameMenu(displayingSequence.mySequenceCollection);
        }else if (displayingSequenceCollection && displayingSequenceCollection.current && !displayVictory) {
            OpenPregameMenu(displayingSequence.mySequenceCollection);
        }else if (displayingSequenceCollection && displayingSequenceCollection.current && displayingSequenceCollection.chooserMethod == SequenceCollectionChooserMethod.Repeat) {
            OpenPregameMenu(displayingSequence.mySequenceCollection);
		}else{
			if(playerOutOfTickets){
				GoToBuyTickets(false);
			}else{
				GoToBoard(false);
			}
			SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
			SpinnyBoard3D.main.Spin();
        }

    }
	
	public void DebugMessage(){
		Debug.Log("DEBUG MESSAGE");
	}

	/// <summary>
	/// Skipping the agent page shows the locked daily board. Otherwise sequenceIndex steps back by
	/// one, undoing the advance made when the lost run ended, and the same day loads again.
	/// </summary>
	public IEnumerator DailyDiveAgentScreen(){
		yield return StartCoroutine(AgentPageController.ShowAvailableAgentPageCoroutine());
		if(AgentPageController.skippedAgentPage){
			OpenDailyDiveUnavailableMenu(displayingSequenceCollection);
		}else{
			displayingSequenceCollection.current.mySequenceCollection.sequenceIndex--;
			CompetitionSequenceBase.loadCompetitionUponLevelStarting = displayingSequenceCollection.current.GetUniqueIdentifier();
			myLoader.LoadLevelAfterDelay(displayingSequenceCollection.myLevelName);
		}
	}
	
	/// <summary>
	/// Pays the one cake shown on the level-up board, once, then opens the postgame or share board
	/// that Start held back, using the same stored dict string and index.
	/// </summary>
	public void LevelupNextButton(){
        if (displayLevelUp) {
			Score.cakes += 1;
			displayLevelUp = false;
		}
		Debug.Log("LEVEL UP NEXT");
		Debug.Log(displaySequenceDictString);

        displayingSequenceCollection = SequenceCollection.FindByDictString(displaySequenceDictString);
        displayingSequence = displayingSequenceCollection.sequences[displaySequenceIndex];

        if (displayingSequenceCollection.isFriendMode) {
            SetRightSideMenuAndFields(false);
            OpenFacebookShare();
        }
        else {
            OpenPostgameMenu(displayingSequence);
        }
        
        displaySequenceDictString = string.Empty;
    }
	
	/// <summary>
	/// Shows the level-up board with the current level and +1 cake. The friend-dive bonus lines are
	/// hidden for underage players, matching the friend mode icon that PreStart hides for them.
	/// </summary>
	public void GoToLevelUp(){
		SpinnyBoard3D.main.RenderToFrontBuffer(levelMap.gameObject);
		HideRightSideMenu();
		StartCoroutine(TransitionToMenu(levelMap));
		levelUpSubmenu.submenuActive = true;
		levelMapSubmenu.submenuActive = false;
		levelPregameSubmenu.submenuActive = false;
		backButton.submenuActive = false;
		
		levelUpSubmenu.SetBoardFieldText("Field Level", Score.level, false);
		levelUpSubmenu.SetBoardFieldText("Field Cakes Earned", "+" + 1);
		
		if(PlayerPrefs.GetInt("IsPlayerUnderage", 0) == 0 ){
		
			//FRIEND BONUS POINTS-------
			levelUpSubmenu.SetBoardFieldText("Text New Score Bonus Title", GetLevelUpBonusTitleText(Score.level));
			levelUpSubmenu.SetBoardFieldText("Text New Score Bonus", GetLevelUpBonusText(Score.level));
			if(FriendModeWinStreak.IsBoostModeUnlockLevel(Score.level)){
				levelUpSubmenu.SetBoardFieldActive("Boos unlocked Title", true);
				levelUpSubmenu.SetBoardFieldActive("boost unlocked point", true);
			}else{
				levelUpSubmenu.SetBoardFieldActive("Boos unlocked Title", false);
				levelUpSubmenu.SetBoardFieldActive("boost unlocked point", false);
			}
			
			levelUpSubmenu.SetBoardFieldText("Score bonus field", GetScoreBonusField(Score.level));
			//FRIEND BONUS POINTS^^^
		
		} else {
        
			//FRIEND BONUS POINTS-------
			levelUpSubmenu.SetBoardFieldActive("Text New Score Bonus Title", false);
			levelUpSubmenu.SetBoardFieldActive("Text New Score Bonus", false);
			levelUpSubmenu.SetBoardFieldActive("Boos unlocked Title", false);
			levelUpSubmenu.SetBoardFieldActive("boost unlocked point", false);		
			levelUpSubmenu.SetBoardFieldActive("Score bonus field", false);
			//FRIEND BONUS POINTS^^^
			
		}
		
		
		facebookLoginSubmenu.submenuActive = false;
		facebookPregameSubmenu.submenuActive = false;
		facebookBeatFriendSubmenu.submenuActive = false;
		facebookHighScoreSubmenu.submenuActive = false;
		facebookHighScoreStamp.submenuActive = false;
		facebookTopScoreSubmenu.submenuActive = false;
		facebookPostGameSubmenu.submenuActive = false;

        LevelUpPage lup = levelUpSubmenu.GetComponent<LevelUpPage>();
        if (lup != null) {
            lup.PlayLevelUpEffect();
        }
		
		SpinnyBoard3D.main.RenderToBackBuffer(levelMap.gameObject);
		if(isShowingBoard){
			SpinnyBoard3D.main.Spin();
		}
	}

	/// <summary>
	/// On a win-streak level the text announces the bonus; on other levels it points to the next
	/// one.
	/// </summary>
	private string GetLevelUpBonusTitleText(int level){
		if(FriendModeWinStreak.IsWinStreakLevel(level)){
			return "'Friend Dive' win streak bonus unlocked!";
		}
		return "Next 'Friend Dive' win streak bonus!";
	}

	private string GetLevelUpBonusText(int level){
		if(FriendModeWinStreak.IsWinStreakLevel(level)){
			return "New score bonus:";
		}
		return "Unlocks at level:";
	}

	/// <summary>
	/// On a win-streak level the bonus shows as a percent, so 10 reads 10%; otherwise the field
	/// shows the number of the next win-streak level.
	/// </summary>
	private string GetScoreBonusField(int level){
		if(FriendModeWinStreak.IsWinStreakLevel(level)){
			return FriendModeWinStreak.GetWinStreakBonus(level).ToString() + "%";
		}
		return FriendModeWinStreak.GetNextWinStreakLevel(level).ToString();
	}
	
	/// <summary>
	/// Sets currentMenu and isShowingBoard at once. It fades the dimmer up only for the store, and
	/// the moonshine up only for the front menu, where the offers are shown. It then slides this
	/// transform over transitionDuration seconds using transitionLerpType. The loop feeds elapsed /
	/// duration from 0 toward 1 and then snaps to the target, so a zero duration jumps straight
	/// there.
	/// </summary>
	public IEnumerator TransitionToMenu(Transform transitioningTo){
        currentMenu = transitioningTo;
		
		if(transitioningTo == storeMenu){
			storeRailing.submenuActive = true;
			StartCoroutine(Utilities.FadeTo(screenDimmer, 0.7f, 1));
		}else{
			storeRailing.submenuActive = false;
			StartCoroutine(Utilities.FadeTo(screenDimmer, 0.0f, 1));	
		}
		if(transitioningTo == frontMenu){
			StartCoroutine(Utilities.FadeTo(moonShine, 1f, 1));
			Offers.activateOffersUI(Offers.OffersCornerToDisplayFrom.BottomRight);
			Debug.Log("DISPLAY OFFERS");
		}else{
			Offers.deactivateOffersUI();
			StartCoroutine(Utilities.FadeTo(moonShine, 0.0f, 1));

		}
		if(transitioningTo == levelMap){
			isShowingBoard = true;
		}else{
			isShowingBoard = false;
		}
		if(transitioningTo != null){
		
			Vector3 oldPos = transform.position;
			Vector3 newPos = -transitioningTo.localPosition;
            newPos.y = oldPos.y;
			float timeElapsed = 0;
			while(timeElapsed < transitionDuration){
				transform.position = Utilities.LerpWithType(transitionLerpType, oldPos, newPos, timeElapsed / transitionDuration);
				yield return 0;
				timeElapsed += Time.deltaTime;
			}
			transform.position = newPos;
			transitioningTo = null;
		}
	}

    /// <summary>
    /// Purchase work is pumped once a frame, after all Update calls.
    /// </summary>
    void LateUpdate() {
		PurchaseManager.PumpPurchaseManager();
	}

    /// <summary>
    /// Each frame, ticket regeneration is checked, the daily dive countdown text refreshes while a
    /// slot is waiting, and a pending XP bar animation starts. The S and H keys show and hide the
    /// splash, A opens the special offer page, 5 adds 50 XP, and 9 replays the unlock animations.
    /// </summary>
    void Update() {
        Tickets.RegenerateTicketsIfNecessary();
        if (Input.GetKeyDown("s")) {
            SplashScreen.Show();
        }
        if (Input.GetKeyDown("h")) {
            SplashScreen.Hide();
        }

        if(Input.GetKeyDown(KeyCode.A)) {
            StartCoroutine(AgentPageController.ShowPageOfType(AgentPageType.SPECIAL_OFFER));
        }
		
		if(Input.GetKeyDown("5")){
			Score.xp += 50;
			updateXpBar = true;
		}
		if(Input.GetKeyDown("9")){
            BroadcastMessage("PlayAvailableModeUnlockAnimations", SendMessageOptions.DontRequireReceiver);
        }
        if (updateDiveField && seqcol) {
            updateDiveField.SetBoardFieldText("Text Below", "Opens in:\n" + seqcol.GetTimeUntilString());
        }
		// The flag is cleared before the coroutine starts, so setting it starts exactly one
		// animation.
		if(updateXpBar){
			updateXpBar = false;
			StartCoroutine(UpdateXPBar());
		}
	}
	
	/// <summary>
	/// Curve and length in seconds of every TransitionToMenu slide.
	/// </summary>
	public LerpType transitionLerpType = LerpType.Sinerp;
	public float transitionDuration = 1f;
	
	/// <summary>
	/// Animates the bar from its drawn value to the XP now stored, with a +N label riding its end.
	/// If the new fraction is not above the bar, the XP has wrapped into a new level, so the bar
	/// fills to 1 instead: drawn at 0.8 with 0.3 now, it runs to 1. Progress grows by the remaining
	/// span each second, so a fill takes about one second whatever its size. After a pause the
	/// label fades out over a second.
	/// </summary>
	IEnumerator UpdateXPBar(){
		Transform xpTransform = xpAdded.transform;
		Vector3 xpAddedPos = xpTransform.position;
		xpAddedPos.x = GetProgressBarXPosition();
		xpTransform.position = xpAddedPos;
		yield return new WaitForSeconds(0.5f);
		
		float playerLevelProgress = (float)Score.xp / (float)Score.GetXPRequirementForNextLevel();
		float targetProgress = playerLevelProgress > xpBar.progress ? playerLevelProgress : 1f;
        float remainingProgress = targetProgress - xpBar.progress;
        xpAdded.gameObject.active = true;
        xpAdded.text = "+" + xpAddedShown;
        while (xpBar.progress < targetProgress - 0.0001f) {
            xpAddedPos = xpTransform.position;
            xpAddedPos.x = GetProgressBarXPosition();
            xpTransform.position = xpAddedPos;
            xpBar.progress += remainingProgress * Time.deltaTime;
            yield return 0;
        }
		
		yield return new WaitForSeconds(0.5f);
        Color c = xpAdded.color;
        Color cHidden = c;
        cHidden.a = 0f;
        for (float t = 0f; t < 1f; t += Time.deltaTime) {
            xpAdded.color = Color.Lerp(c, cHidden, t);
            yield return null;
        }
        xpAdded.color = cHidden;
		
		// While the level-up board is up, the bar stays full. Otherwise it is rebuilt at the
		// current level's fraction.
		if(!levelUpSubmenu.submenuActive){
			xpBar.ForceBuild();
			upperBoard.SetBoardFieldText("Field Level", Score.level, false);
			xpBar.progress = (float)Score.xp / (float)Score.GetXPRequirementForNextLevel();
		}
		
		yield break;
	}
	
	/// <summary>
	/// Right edge of the bar mesh in world x: the largest vertex x plus the bar's world x. The
	/// bar's scale and rotation are not applied, so the label placement assumes the bar has
	/// neither.
	/// </summary>
	float GetProgressBarXPosition(){
		
		Mesh xpBarProgressMesh = xpBar.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = xpBarProgressMesh.vertices;
		
		float _maximumX = -10000f;
		foreach(Vector3 v in vertices){
			if(v.x > _maximumX){
				_maximumX = v.x;
			}
		}
		
		return xpBar.transform.position.x + _maximumX;
	}
	
	/// <summary>
	/// Set by Start after a run and by the 5 key. Update turns each setting into one UpdateXPBar
	/// run.
	/// </summary>
	public bool updateXpBar = false;
	/// <summary>
	/// The amount printed as +N on the bar, kept after Start clears displayXPAdded.
	/// </summary>
	private int xpAddedShown = 0;
	
	public GameObject levelStar;
	
	/// <summary>
	/// Redraws the level and the bar for the current XP and punches the level star's scale by 0.2
	/// over one second.
	/// </summary>
	public IEnumerator IncrementLevel(){
		xpBar.ForceBuild();
		upperBoard.SetBoardFieldText("Field Level", Score.level, false);
		xpBar.progress = (float)Score.xp / (float)Score.GetXPRequirementForNextLevel();
		iTween.PunchScale(levelStar,new Vector3(0.2f,0.2f,0.2f),1f);
		yield return 0;
	}
	
	/// <summary>
	/// Cubic ease-out from b to b + c over d. At t = 0.5 with d = 1, b = 0 and c = 1, t becomes
	/// -0.5 and the result is 1 - 0.125 = 0.875.
	/// </summary>
	float EaseXPBar(float t, float b, float c, float d){
		t/=d;
		t--;
		return c*(t*t*t+1) + b;
	}




	/// <summary>
	/// PregamePlayButton passes this to Tickets.Buy, and myLoader loads the chosen level after its
	/// delay.
	/// </summary>
	public Transform playButton;
	public LevelLoader myLoader;
	//RIGHTBOARD BUTTON SETTINGS
	public string buttonSuccessName = "Button_success";
	/// <summary>
	/// Sprite names set on the Icon Pass/Fail field of the right-side board for a passed or a
	/// failed run.
	/// </summary>
	public string buttonFailName = "Button_fail";
	public tk2dProgressBar xpBar;
	public tk2dTextMesh xpAdded;
	public int soundOnSpriteID = 24;
	public int soundOffSpriteID = 23;
}
