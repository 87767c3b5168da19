/*
 * Turns one map button into the entry point for a game mode, backed by a SequenceCollection. Awake
 * wires the button to call Trigger, OnEnable registers the selector in a shared dictionary, and
 * Update keeps friend-mode and daily-dive text, label and lock state current each frame. Trigger
 * filters taps through the unlock check and a one-time free ticket refill, then opens a login or
 * pregame menu. The unlock-animation routines swap locked and unlocked sprites, tween icons and
 * trace a map path from the last passed progression sequence to its next mode. The static
 * playedAvailableAnimations flag decides whether they animate or jump straight to the end state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSelector : MonoBehaviour 
{	
	/// <summary>
	/// Keyed by the collection's myDictString, and shared by every selector. A selector enabled
	/// later with the same key replaces the earlier one, and nothing in this class removes entries.
	/// </summary>
	public static Dictionary<string, LevelSelector> all;
	
	public SequenceCollection myCompetitionInfo;
	public GameObject levelLockIndicator;
    public ParticleSystem shatterParticles;
    public AudioClip iconUnlockSound;
    public tk2dTextMesh labelText;
    public tk2dSprite labelBackground;
    private tk2dSprite sprite;
    public tk2dSprite unlockIcon;
	public MapInfoBox mapInfoBox;
	public GameObject mapPaths;
    public GameObject hackIcon;
    public UIButton myButton;
    public SubmenuController dailyDiveSticky;
    public tk2dSprite dailyDiveExclamationMark;
	
	public string levelRequiredForUnlock = "Mine";
	public int platformRequiredForUnlock = 8;
	
	/// <summary>
	/// Starts true, and Trigger sets it back to true. When it is false,
	/// PlayAvailableModeUnlockAnimations animates the path and plays the reveal for a recently
	/// unlocked mode. When it is true, the end state is shown without animation.
	/// </summary>
	public static bool playedAvailableAnimations = true;
	
	void OnEnable()
	{
		if(myCompetitionInfo != null)
		{
			if(all == null)
    		{
        		all = new Dictionary<string, LevelSelector>();
    		}
	
    		// Overwriting instead of calling Add again lets a re-enabled or re-created selector
    		// take over its key. Add would throw on a duplicate key.
    		if(all.ContainsKey(myCompetitionInfo.myDictString))
    		{
               all[myCompetitionInfo.myDictString] = this;
    		}
    		else
    		{
        		all.Add(myCompetitionInfo.myDictString, this);
    		}	
		}
		else
			Debug.Log("There is no CompetitionInfo set for " + gameObject.name);
		
		// Cup stages are hidden while the underage flag is 1.
		if(PlayerPrefs.GetInt("IsPlayerUnderage",0) == 1 && myCompetitionInfo != null && myCompetitionInfo.levelMode == ModeType.Cup)
		{
			// Deactivating the object here also runs OnDisable, which closes the daily-dive sticky
			// submenu.
			gameObject.SetActiveRecursively(false);
		}
	}
	
	void Awake()
	{
		sprite = GetComponent<tk2dSprite>();
		
		// When no button is assigned, a UIButton must sit on this same object. It is set to send
		// "Trigger" to this component, so a tap reaches Trigger.
		if(!myButton)
		{
			myButton = GetComponent<UIButton>();
			myButton.messageToSend = "Trigger";
			myButton.messageListener = this;
		}
	}
	
	/// <summary>
	/// This property and the two below return "no data" when no collection is assigned. Otherwise
	/// they read from the collection's current sequence.
	/// </summary>
	public string myDescription
	{
		get{
			if(myCompetitionInfo) 
			{
				return myCompetitionInfo.current.myDescription;
			}
			
			return "no data";
		}
	}
	
	public string myDescriptionReward
	{
		get{
			if(myCompetitionInfo) 
			{
				// The biscuit reward is a number, shown as its string form.
				return myCompetitionInfo.current.biscuitRewardAfterPassing.ToString();
			}
			
			return "no data";
		}
	}
	
	public string myQuote
	{
		get{
			if(myCompetitionInfo) 
			{
				return myCompetitionInfo.current.myQuote;
			}
			
			return "no data";
		}
	}

    private void Update()
    {
		// The free-event text is pushed every frame for as long as friend mode is unlocked but has
		// never been played.
		if(    myCompetitionInfo != null
		    && myCompetitionInfo.isFriendMode
		    && SequenceCollection.FindByMode(ModeType.FriendMode).isUnlocked
		    && !SequenceCollection.HasPlayedMode(ModeType.FriendMode))
		{
			mapInfoBox.ShowText("1 ticket\nFree event !!!");
		}

        if (myCompetitionInfo != null && myCompetitionInfo.isDailyDive)
        {
            // The exclamation mark is cleared each frame first, and only the expired and open
            // branches below turn it back on.
            if (dailyDiveExclamationMark)
               dailyDiveExclamationMark.gameObject.active = false;

            if (dailyDiveSticky != null)
            {
                bool unlocked = this.levelIsUnlocked;

                // The button's state is driven here only after Daily has been played at least
                // once. Before that, this block only hides the exclamation mark.
                if (SequenceCollection.HasPlayedMode(ModeType.Daily))
                {
                    // An expired dive resets the streak to the first day and still leaves the
                    // button unlocked. The comparisons below avoid rewriting the same values every
                    // frame.
                    if (myCompetitionInfo.DailyDiveExpired())
                    {
                        mapInfoBox.ShowText("You missed a day!\nBack to day 1");

                        if (myCompetitionInfo.sequenceIndex != 0)
                            myCompetitionInfo.sequenceIndex = 0;
                        if (dailyDiveExclamationMark && !dailyDiveExclamationMark.gameObject.active)
                            dailyDiveExclamationMark.gameObject.active = true;

                        if (labelText.text != myCompetitionInfo.myLevelDisplayMode)
                            labelText.text = myCompetitionInfo.myLevelDisplayMode;

                        unlocked = true;
                    }
                    else if (myCompetitionInfo.DailyDiveOpened())
                    {
                        mapInfoBox.ShowText("Open for:\n" + myCompetitionInfo.GetTimeUntilClosedString());
                        if (dailyDiveExclamationMark)
                            dailyDiveExclamationMark.gameObject.active = true;

                        labelText.text = myCompetitionInfo.myLevelDisplayMode;
                        unlocked = true;
                    }
                    else
                    {
                        dailyDiveSticky.submenuActive = false;

                        if (dailyDiveExclamationMark)
                        dailyDiveExclamationMark.gameObject.active = false;
                        labelText.text = myCompetitionInfo.GetTimeUntilString();
                        unlocked = false;
                    }


                    // The renderer stays enabled in both cases, so a locked daily dive remains
                    // visible with its countdown. An empty sprite name keeps the current button
                    // sprite.
                    if (unlocked)
                    {
                        this.myButton.enabled = true;
                        this.renderer.enabled = true;
                        if (myCompetitionInfo.current.mapButtonSpriteUnlocked != string.Empty)
                        {
                            tk2dSprite spr = this.myButton.GetComponent<tk2dSprite>();
                            spr.spriteId = spr.GetSpriteIdByName(myCompetitionInfo.current.mapButtonSpriteUnlocked);
                        }
                        if (this.labelBackground != null)
                            this.labelBackground.spriteId = this.labelBackground.GetSpriteIdByName("icon_label");
                    }
                    else
                    {
                        this.myButton.enabled = false;
                        this.renderer.enabled = true;
                        if (myCompetitionInfo.current.mapButtonSpriteLocked != string.Empty)
                        {
                            tk2dSprite spr = this.myButton.GetComponent<tk2dSprite>();
                            spr.spriteId = spr.GetSpriteIdByName(myCompetitionInfo.current.mapButtonSpriteLocked);
                        }
                        if (this.labelBackground != null)
                            this.labelBackground.spriteId = this.labelBackground.GetSpriteIdByName("icon_label_locked");
                    }
                }
            }
        }
    }

    void OnDisable()
    {
        // Closes the sticky submenu so it does not stay open while this selector is disabled.
        if (dailyDiveSticky)
        {
            dailyDiveSticky.submenuActive = false;
        }
    }

	public void Trigger () 
	{
		// Taps on locked levels do nothing.
		if(!levelIsUnlocked)
			return;
		
        // This runs only when tickets are exactly zero and no free refill has been granted yet.
        // The flag is stored before the refill page opens, so this happens once per PlayerPrefs
        // store, and the tap does not open the level.
        if (Tickets.tickets == 0 && PlayerPrefs.GetInt("FreeRefillGranted", 0) == 0)
        {
            PlayerPrefs.SetInt("FreeRefillGranted", 1);
            StartCoroutine(AgentPageController.ShowPageOfType(AgentPageType.TICKET_REFILL));
            return;
        }

		// Once the player has entered a level, later unlock routines show their end state instead
		// of replaying animations.
		playedAvailableAnimations = true;
		
		// The friend competition is recognised by its GameObject name. It opens the pregame menu
		// only with a valid session, and the login menu otherwise.
		if(this.gameObject.name.CompareTo("FriendCompetition") == 0)
		{	
			if(FacebookBinding.isSessionValid())
			{
				LoadingBlock.main.Show();
				
				Debug.Log("LOGGED IN TO FACEBOOK. LOADING PREGAME MENU");
				OpenPregameMenu();
			}
			else
			{
				Debug.Log("NOT LOGGED IN TO FACEBOOK. LOADING LOGIN MENU");
				OpenFacebookLogin();
			}
		}
		else
		{	
			OpenPregameMenu();
		}
	}
	
	public void OpenFacebookLogin()
	{
		NewMenuController.main.OpenFacebookLogin();
	}
	
	public void OpenPregameMenu()
	{
        // An unavailable daily dive opens nothing, yet Score.currentLevel below is still set.
        if (myCompetitionInfo.isDailyDive)
        {
            if (myCompetitionInfo.IsAvailable())
            {
                NewMenuController.main.OpenDailyDivePregameMenu(myCompetitionInfo);
            }
        }
        else if (myCompetitionInfo.isFriendMode)
        {
            NewMenuController.main.OpenFacebookPregame(myCompetitionInfo);
        }
        else
		{
			NewMenuController.main.OpenPregameMenu(myCompetitionInfo);
		}
		
        // This runs after every branch, so the score system records the mode of the last tapped
        // selector.
        Score.currentLevel = myCompetitionInfo.myLevelMode;
	}
	
	/// <summary>
	/// This and levelIsUnlocked read straight from myCompetitionInfo, which must be assigned.
	/// </summary>
	public bool levelWasLocked
	{
		get{
			return myCompetitionInfo.wasRecentlyUnlocked;
		}
	}
	
	public bool levelIsUnlocked
	{
		get{
			return myCompetitionInfo.isUnlocked;
		}
	}

    

    /// <summary>
    /// Sets the resting look without playing any unlock reveal. Each tracer's children are switched
    /// off while the tracer object itself stays active.
    /// </summary>
    private void InitializeUnlockAnimationStates()
    {
        if (this.mapPaths != null)
        {
            MapPathTracer[] tracers = this.mapPaths.GetComponentsInChildren<MapPathTracer>();
            foreach (MapPathTracer tracer in tracers)
            {
                tracer.gameObject.SetActiveRecursively(false);
                tracer.gameObject.active = true;
            }
        }

        // When the level was not recently unlocked and animations have already been played, the
        // path is drawn at once without animating.
        if (!this.levelWasLocked && LevelSelector.playedAvailableAnimations)
            this.StartCoroutine(this.PlayPathAnimIfPossible(false));

        if (this.mapInfoBox != null)
        {
            // The arrow plays only on the mode that is next in progression. An empty info text
            // hides the box text.
            if (!SequenceCollection.IsNextMode(this.myCompetitionInfo.levelMode))
            {
                this.mapInfoBox.HideArrow();
            }
            else
            {
                this.mapInfoBox.PlayArrow();
            }

            string displayText = this.myCompetitionInfo.currentInfoText;

            if (string.IsNullOrEmpty(displayText))
                this.mapInfoBox.HideText();
            else
                this.mapInfoBox.ShowText(displayText);
        }
        this.unlockIcon.gameObject.active = false;

        // The locked look is shown when the level is locked, or when it was recently unlocked but
        // the reveal has not played yet, so the reveal can uncover it later. The button is
        // disabled only in the truly locked case.
        if ((this.levelWasLocked && !LevelSelector.playedAvailableAnimations) || 
            !this.levelIsUnlocked)
        {
            if (!this.levelIsUnlocked)
            {
                this.myButton.enabled = false;
            }
            // Without a locked sprite, the button is hidden entirely instead of being drawn in its
            // locked form.
            if (this.myCompetitionInfo.current.mapButtonSpriteLocked != string.Empty)
            {
                this.renderer.enabled = true;
                tk2dSprite spr = this.myButton.GetComponent<tk2dSprite>();
                spr.spriteId = spr.GetSpriteIdByName(this.myCompetitionInfo.current.mapButtonSpriteLocked);
            }
            else
            {
                this.renderer.enabled = false;
            }
        }
        else
        {
            this.myButton.enabled = true;
            this.renderer.enabled = true;
            if (this.myCompetitionInfo.current.mapButtonSpriteUnlocked != string.Empty)
            {
                tk2dSprite spr = this.myButton.GetComponent<tk2dSprite>();
                spr.spriteId = spr.GetSpriteIdByName(this.myCompetitionInfo.current.mapButtonSpriteUnlocked);
            }
        }
        
        
        // The object with this exact name, if present, is switched off along with its children.
        GameObject specialLabel = GameObject.Find("Spechial Lable");
        if(specialLabel != null)
        {
            specialLabel.SetActiveRecursively(false);
        }
        
        // Calling Update directly applies the daily-dive state now rather than on the next frame.
        this.Update();
    }

    /// <summary>
    /// Timeline: after 0.3 s the hack icon bounces in from 4x scale over 1 s. At 0.6 s the
    /// particles and the AudioSource play, and at 1.3 s the icon is destroyed.
    /// </summary>
    private IEnumerator HackIconTween()
    {
        Debug.Log("UNLOCK TUT");
        yield return new WaitForSeconds(0.3f);
        iTween.ScaleFrom(this.hackIcon, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 1f, "easetype", "easeOutBounce"));
        yield return new WaitForSeconds(0.3f);
        this.shatterParticles.Play();
        this.audio.Play();
        yield return new WaitForSeconds(0.7f);
        DestroyImmediate(this.hackIcon);
    }

    private void PlayAvailableModeUnlockAnimations()
    {
        // The icon gets its tween only for a tutorial that has not been played yet. Otherwise it
        // is destroyed at once.
        if (this.myCompetitionInfo.levelMode == ModeType.Tutorial && this.hackIcon && !SequenceCollection.HasPlayedMode(ModeType.Tutorial))
        {
            this.StartCoroutine(this.HackIconTween());
        }
        else if (this.hackIcon)
        {
            DestroyImmediate(this.hackIcon);
        }

        // The path animates only while the flag is false; otherwise it is drawn statically.
        this.StartCoroutine(this.PlayPathAnimIfPossible(!LevelSelector.playedAvailableAnimations));

        if (this.mapInfoBox != null)
        {
            if (!SequenceCollection.IsNextMode(this.myCompetitionInfo.levelMode))
            {
                this.mapInfoBox.HideArrow();
            }
            else
            {
                this.mapInfoBox.PlayArrow();
            }

            string displayText = this.myCompetitionInfo.currentInfoText;

            if (string.IsNullOrEmpty(displayText))
                this.mapInfoBox.HideText();
            else
                this.mapInfoBox.ShowText(displayText);
        }
        this.unlockIcon.gameObject.active = false;
        
        // A recently unlocked mode with the flag still false logs a NewModeUnlocked event carrying
        // the mode and runs the reveal. This branch leaves the button's enabled state as it is.
        if (LevelSelector.playedAvailableAnimations == false && this.myCompetitionInfo.wasRecentlyUnlocked)
        {
            Hashtable additionalData = new Hashtable(){ {"Mode", this.myCompetitionInfo.myLevelMode}};
            StatisticsManager.RegisterEvent("NewModeUnlocked", additionalData);
            this.StartCoroutine(this._PlayAvailableModeUnlockAnimations());
        }
        else if (this.levelIsUnlocked)
        {
            this.myButton.enabled = true;
            this.renderer.enabled = true;
            if (this.labelBackground != null)
                this.labelBackground.spriteId = this.labelBackground.GetSpriteIdByName("icon_label");
            if (this.myCompetitionInfo.current.mapButtonSpriteUnlocked != string.Empty)
            {
                tk2dSprite spr = this.myButton.GetComponent<tk2dSprite>();
                spr.spriteId = spr.GetSpriteIdByName(this.myCompetitionInfo.current.mapButtonSpriteUnlocked);
            }
        }
        else
        {
            this.myButton.enabled = false;
            if (this.labelBackground != null)
                this.labelBackground.spriteId = this.labelBackground.GetSpriteIdByName("icon_label_locked");
            if (this.myCompetitionInfo.current.mapButtonSpriteLocked != string.Empty)
            {
                this.renderer.enabled = true;
                tk2dSprite spr = this.myButton.GetComponent<tk2dSprite>();
                spr.spriteId = spr.GetSpriteIdByName(this.myCompetitionInfo.current.mapButtonSpriteLocked);
            }
            else
            {
                this.renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// With an unlocked sprite, the button first shows its locked sprite. At 1.5 s the unlock icon
    /// appears, and the icon, label, background and info box shrink from 4x over 0.1 s. At 1.6 s
    /// the particles and sound play, and at 2.3 s the button switches to its unlocked sprite and
    /// the icon hides again.
    /// </summary>
    private IEnumerator _PlayAvailableModeUnlockAnimations()
    {
        if (this.myCompetitionInfo.current.mapButtonSpriteUnlocked != string.Empty)
        {
            tk2dSprite spr = this.myButton.GetComponent<tk2dSprite>();
            spr.spriteId = spr.GetSpriteIdByName(this.myCompetitionInfo.current.mapButtonSpriteLocked);
            this.unlockIcon.gameObject.active = false;
            yield return new WaitForSeconds(1.5f);
            this.unlockIcon.gameObject.active = true;
            this.unlockIcon.spriteId = this.unlockIcon.GetSpriteIdByName(this.myCompetitionInfo.current.mapButtonSpriteUnlocked);
            iTween.ScaleFrom(this.unlockIcon.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            iTween.ScaleFrom(this.labelText.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            iTween.ScaleFrom(this.labelBackground.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            iTween.ScaleFrom(this.mapInfoBox.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            yield return new WaitForSeconds(0.1f);
            this.shatterParticles.Play();
            this.audio.Play();
            yield return new WaitForSeconds(0.7f);
            spr.spriteId = spr.GetSpriteIdByName(this.myCompetitionInfo.current.mapButtonSpriteUnlocked);
            this.unlockIcon.gameObject.active = false;
        }
        else
        {
            // Without an unlocked sprite, the button is scaled to zero after 1.5 s and bounces up
            // to full size over 0.5 s, while the same 4x punch plays on the other elements.
            this.unlockIcon.gameObject.active = false;
            yield return new WaitForSeconds(1.5f);
            this.myButton.transform.localScale = new Vector3(0, 0, 0);
            iTween.ScaleTo(this.myButton.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", "easeOutBounce"));
            iTween.ScaleFrom(this.unlockIcon.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            iTween.ScaleFrom(this.labelText.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            iTween.ScaleFrom(this.labelBackground.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            iTween.ScaleFrom(this.mapInfoBox.gameObject, iTween.Hash("scale", new Vector3(4, 4, 4), "time", 0.1f, "easetype", "linear"));
            yield return new WaitForSeconds(0.1f);
            this.shatterParticles.Play();
            this.audio.Play();
        }
    }

    private IEnumerator PlayPathAnimIfPossible(bool animate)
    {
        // With no path to show, every tracer is switched off completely, including the tracer
        // object itself.
        if (this.mapPaths == null || CompetitionSequenceBase.GetLastPassedProgressionSequence() == null 
            || !CompetitionSequenceBase.GetLastPassedProgressionSequence().displayPath)
        {
            if (this.mapPaths != null)
            {
                MapPathTracer[] mapTracers = this.mapPaths.GetComponentsInChildren<MapPathTracer>();
                foreach (MapPathTracer t in mapTracers)
                {
                    t.gameObject.SetActiveRecursively(false);
                }
            }

            yield break;
        }

        MapPathTracer mapTracer = this.GetCurrentMapPath();
        if (mapTracer == null)
        {
            yield break;
        }

        // A tracer that is already playing is left alone, so repeated calls do not restart it.
        if (mapTracer != null && mapTracer.isPlaying)
        {
            yield break;
        }

        // All tracers are hidden, then only the chosen one is reactivated. When animating, that
        // happens after a 0.75 s delay.
        MapPathTracer[] tracers = this.mapPaths.GetComponentsInChildren<MapPathTracer>();
        foreach (MapPathTracer t in tracers)
        {
            t.gameObject.SetActiveRecursively(false);
        }

        if (animate)
        {
            yield return new WaitForSeconds(0.75f);
        }

        mapTracer.gameObject.SetActiveRecursively(true);
        
        if (animate)
        {
            mapTracer.Play();
        }
        else
        {
            mapTracer.DisplayWithoutAnimating();
        }
    }

    /// <summary>
    /// Picks the tracer by name from the last passed progression sequence. The source is the mode
    /// of the collection above that sequence and the destination is its nextMode. For example,
    /// Ladder to Boss gives "LadderToBoss". Cup is spelled Mine in these names, and pairs not
    /// listed leave the name null.
    /// </summary>
    private MapPathTracer GetCurrentMapPath()
    {
        if (this.mapPaths == null)
        {
            return null;
        }
        if (CompetitionSequenceBase.GetLastPassedProgressionSequence() == null)
            return null;

        // This assumes the sequence's parent transform carries a SequenceCollection.
        ModeType sourceSequenceType = CompetitionSequenceBase.GetLastPassedProgressionSequence().transform.parent.GetComponent<SequenceCollection>().levelMode;

        ModeType destinationSequenceType = CompetitionSequenceBase.GetLastPassedProgressionSequence().nextMode;

        string mapPathName = null;

        if (sourceSequenceType == ModeType.Boss)
        {
            if (destinationSequenceType == ModeType.Cup)
            {
                mapPathName = "BossToMine";
            }

            if (destinationSequenceType == ModeType.Ladder)
            {
                mapPathName = "BossToLadder";
            }
        }

        if (sourceSequenceType == ModeType.Cup)
        {
            if (destinationSequenceType == ModeType.Ladder)
            {
                mapPathName = "MineToLadder";
            }

            if (destinationSequenceType == ModeType.Boss)
            {
                mapPathName = "MineToBoss";
            }
        }

        if (sourceSequenceType == ModeType.Ladder)
        {
            if (destinationSequenceType == ModeType.Cup)
            {
                mapPathName = "LadderToMine";
            }

            if (destinationSequenceType == ModeType.Boss)
            {
                mapPathName = "LadderToBoss";
            }
        }

        if (sourceSequenceType == ModeType.Tutorial)
        {
            if (destinationSequenceType == ModeType.Cup)
            {
                mapPathName = "TutorialToMine";
            }

            if (destinationSequenceType == ModeType.Boss)
            {
                mapPathName = "TutorialToBoss";
            }
        }

        GameObject mapPath = GameObject.Find(mapPathName);

        if (mapPath != null)
        {
            return mapPath.GetComponent<MapPathTracer>();
        }
        else
        {
            return null;
        }
    }
}
