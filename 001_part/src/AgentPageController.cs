/*
 * AgentPage runs one full-screen interstitial page, and AgentPageController chooses which page to
 * show and hands it over. When shown, a page mutes playing audio, fades in behind SplashScreen,
 * wires its two child buttons and plays a scripted dialog in its speech bubble. Button taps step
 * that dialog, accept the page (store purchase, cake reward, review prompt or ticket refill) or
 * skip it, and then the page fades out and restores audio. The controller is reached through the
 * static main; it collects pages at Awake and picks one from static flags or a stored defeat
 * count. Waiting coroutines poll the static actionedAgentPage flag, which a page sets once the
 * player finishes with it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The type picks the button sprites, the analytics events and what accepting does; STORY pages go
/// in none of the controller's lists and arrive only as a sequence's postWinAgentPage.
/// </summary>
public enum AgentPageType {
	DAILY,
	STORY,
	SPECIAL_OFFER,
	FRIEND_REWARD,
	TICKET_REFILL,
	RATE_REMINDER
}

public class AgentPage : MonoBehaviour {	
	public AgentPageType type = AgentPageType.STORY;
	/// <summary>
	/// These references are not set in the inspector: Initialize finds them in the child hierarchy
	/// each time it runs.
	/// </summary>
	private SpeachBubble speachBubble;
	private UIButton leftButton;
	private UIButton rightButton;
	private SubmenuController leftButtonSubmenu;
	private SubmenuController rightButtonSubmenu;
	private tk2dTextMesh buttonPriceText;
	private tk2dTextMesh rewardText;
	
	/// <summary>
	/// This shelf is optional; it stays hidden until the last line of an offer dialog and hides
	/// again on accept.
	/// </summary>
	private SubmenuController shelf;
		
	public StoreItem storeItem;
	public string purchasePrice = "$2.99";
	/// <summary>
	/// This value is granted per new friend for FRIEND_REWARD, so a reward of 100 with 3 new
	/// friends gives 300 cakes.
	/// </summary>
	public int reward = 100;
	
	public AudioClip openSound;
	public AudioClip closeSound;
	public AudioClip music;
	
	/// <summary>
	/// This flag is set when the last statement of an EVENT dialog appears; from then on a right
	/// tap means accept or close rather than next line.
	/// </summary>
	private bool conversationOver					= false;
	/// <summary>
	/// This flag is set after an accept, or after skipping the yes/no screen; once the following
	/// dialog ends, the next right tap closes the page.
	/// </summary>
	private bool afterAccept						= false;
	/// <summary>
	/// RightButton sets this flag and PopupTextCloud clears it after each statement, so one tap
	/// advances exactly one line.
	/// </summary>
	private bool proceedToNextDialogItem			= false;
	
	public Transform speechBubblePositionHubo;
	public Transform speechBubblePositionAgent;
	
	private List<AudioSource> pausedAudioSources	= new List<AudioSource>();
	
	/// <summary>
	/// This flag is true only while a RATE_REMINDER's yes/no question is up; _Show sets it.
	/// </summary>
	private bool preAgentPageSetup 					= false;
	public PregameDialog preAgentPageDialog			= new PregameDialog();
	public PregameDialog preAgentPageSkipDialog		= new PregameDialog();
	
	private bool skippedFromPreAgentScreen			= false;
	
	public PregameDialog dialogBeforeAction 		= new PregameDialog();
	public PregameDialog dialogAfterAccept 			= new PregameDialog();
	
	bool agentPageLeftButtonVisible = true;
	
	private GameObject background;
	
	void Start () {
		Initialize();
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means a finished store purchase runs
	/// CompleteAcceptButton only while this page is active.
	/// </summary>
	void OnEnable() {
		if (storeItem != null) {
			storeItem.onPurchaseSucceeded += CompleteAcceptButton;
		}
	}
	
	void OnDisable() {
		if (storeItem != null) {
			storeItem.onPurchaseSucceeded -= CompleteAcceptButton;
		}
	}
	
	/// <summary>
	/// This runs from Start and again in _Show after the hierarchy is reactivated, because
	/// GetComponentsInChildren skips inactive children by default. Each button sends its
	/// messageToSend name to this component, which routes taps to RightButton or LeftButton.
	/// </summary>
	void Initialize() {
		UIButton[] allButtons 	= 	gameObject.GetComponentsInChildren<UIButton>();
		
		foreach (UIButton button in allButtons) {
			button.messageListener = this;
			foreach(Camera cam in Camera.allCameras) {
				// The camera must render the GUI layer alone, since the mask is compared for
				// equality; a camera drawing GUI plus other layers is passed over.
				if(cam.cullingMask == 1 << LayerMask.NameToLayer("GUI")) {
					button.useCamera = cam;
					break;
				}
			}
			
			// A button's role comes from its grandparent's name; a button under any other name
			// gets no role.
			if (button.transform.parent.transform.parent.name == "ButtonRight") {
				rightButton = button;				
				tk2dSprite sprite = button.GetComponentInChildren<tk2dSprite>();
				rightButtonSubmenu = button.transform.parent.GetComponentInChildren<SubmenuController>();
				sprite.spriteId = sprite.GetSpriteIdByName("Conversation_button");
				
				button.messageToSend = "RightButton";
				
				buttonPriceText = button.GetComponentInChildren<tk2dTextMesh>();
				// The price stays hidden until PopupTextCloud reaches the last line of an offer
				// that has not been accepted yet.
				if (buttonPriceText != null)
					buttonPriceText.renderer.enabled = false;
			}
			if (button.transform.parent.transform.parent.name == "ButtonLeft") {
				leftButton = button;
				tk2dSprite sprite = button.GetComponentInChildren<tk2dSprite>();
				leftButtonSubmenu = button.transform.parent.GetComponentInChildren<SubmenuController>();
				
				if (type == AgentPageType.RATE_REMINDER) {
					sprite.spriteId = sprite.GetSpriteIdByName("Button_Later");
				} else {
					sprite.spriteId = sprite.GetSpriteIdByName("Skip_btn");
				}
				
				button.messageToSend = "LeftButton";
			}
		}
		
		// Iterating a Transform visits only direct children, so these named objects must sit
		// directly under the page.
		foreach (Transform trans in this.transform) {
			if (trans.name.Equals("Background")) {
				background = trans.gameObject;
			}
			if (trans.name.Equals("OfferText")) {
				rewardText = trans.GetComponent<tk2dTextMesh>();
			}
			if (trans.name.Equals("Shelf")) {
				shelf = trans.GetComponent<SubmenuController>();
				// The shelf starts hidden without animation; PopupTextCloud activates it when the
				// offer is reached.
				if (shelf != null) {
					shelf.SkipNextTransition();
					shelf.submenuActive = false;
				}
			}
		}
		
		speachBubble = GetComponentInChildren<SpeachBubble>();
	}
	
	void HideLeftButton() {
		if (agentPageLeftButtonVisible) {
			leftButtonSubmenu.submenuActive = false;
		}
	}
	
	/// <summary>
	/// The branches are tested in order: close, then accept, then yes on the yes/no screen, then
	/// next line. The accept branch needs !preAgentPageSetup because the yes/no dialog's last line
	/// also sets conversationOver, and without that test Yes would go straight to the purchase.
	/// </summary>
	void RightButton() {
		if ((conversationOver && type == AgentPageType.STORY) || (conversationOver && afterAccept)) {
			AgentPageController.actionedAgentPage = true;
			AgentPageController.skippedAgentPage = false;
			// A DAILY page does not hide itself here; only the flags are set.
			if (type != AgentPageType.DAILY) {
				this.Hide();
			}
		} else if (conversationOver && !preAgentPageSetup) {			
			// PerformPurchase returns true for rewards granted at once; for a store purchase it
			// returns false, and CompleteAcceptButton arrives later through onPurchaseSucceeded.
			if (PerformPurchase()) {
				CompleteAcceptButton();
			}
		} else if (preAgentPageSetup) {
			preAgentPageSetup = false;
			// This reset makes right taps step through dialogBeforeAction instead of being read as
			// accept.
			conversationOver = false;
			StartCoroutine(PopupTextCloud(dialogBeforeAction, true));
			tk2dSprite sprite = leftButton.GetComponentInChildren<tk2dSprite>();
			sprite.spriteId = sprite.GetSpriteIdByName("Button_Later");
		} else {
			proceedToNextDialogItem = true;
		}
	}
	
	/// <summary>
	/// This runs after an accept, either directly or from the store event. conversationOver is
	/// cleared so taps step through dialogAfterAccept; when its last line shows, conversationOver
	/// together with afterAccept makes the next tap close the page.
	/// </summary>
	void CompleteAcceptButton() {
		if (shelf != null) {
			shelf.submenuActive = false;
		}
		
		HideLeftButton();
		
		conversationOver = false;
		afterAccept = true;
		if (buttonPriceText != null) 
			buttonPriceText.renderer.enabled = false;
		tk2dSprite sprite = rightButton.GetComponentInChildren<tk2dSprite>();
		sprite.spriteId = sprite.GetSpriteIdByName("next_btn");
		
		StartCoroutine(PopupTextCloud(dialogAfterAccept, false));
	}
	
	/// <summary>
	/// SPECIAL_OFFER and DAILY log their acceptance and then fall through to the final else, so
	/// both buy through storeItem and return false. FRIEND_REWARD, RATE_REMINDER and TICKET_REFILL
	/// act at once and return true.
	/// </summary>
	bool PerformPurchase() {
		if (type == AgentPageType.SPECIAL_OFFER) {
			Hashtable parameters = new Hashtable();
			parameters.Add("PurchasesMade", Score.purchasesMade);
			parameters.Add("BiscuitsSpent", Score.biscuitsSpent);
			parameters.Add("CakesSpent", Score.cakesSpent);
			parameters.Add("BiscuitBalance", Score.biscuitsRaw);
			parameters.Add("CakeBalance", Score.cakes);
			parameters.Add("PlayerLevel", Score.level);
			StatisticsManager.RegisterEvent("SpecialOffer", "accepted", "1", parameters);
			
			Dictionary<string, string> analyticsParameters = new Dictionary<string, string>();
			analyticsParameters.Add("PurchasesMade", Score.purchasesMade.ToString());
			analyticsParameters.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
			analyticsParameters.Add("CakesSpent", Score.cakesSpent.ToString());
			analyticsParameters.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
			analyticsParameters.Add("CakeBalance", Score.cakes.ToString());
			analyticsParameters.Add("PlayerLevel", Score.level.ToString());
			FlurryAnalytics.logEventWithParameters("Special offer Shown", analyticsParameters, false);
		}
		
		if (type == AgentPageType.DAILY) {
			Hashtable parameters = new Hashtable();
			parameters.Add("PurchasesMade", Score.purchasesMade);
			parameters.Add("BiscuitsSpent", Score.biscuitsSpent);
			parameters.Add("CakesSpent", Score.cakesSpent);
			parameters.Add("BiscuitBalance", Score.biscuitsRaw);
			parameters.Add("CakeBalance", Score.cakes);
			parameters.Add("PlayerLevel", Score.level);
			StatisticsManager.RegisterEvent("DailyDiveOffer", "accepted", "1", parameters);
			
			Dictionary<string, string> analyticsParameters = new Dictionary<string, string>();
			analyticsParameters.Add("PurchasesMade", Score.purchasesMade.ToString());
			analyticsParameters.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
			analyticsParameters.Add("CakesSpent", Score.cakesSpent.ToString());
			analyticsParameters.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
			analyticsParameters.Add("CakeBalance", Score.cakes.ToString());
			analyticsParameters.Add("PlayerLevel", Score.level.ToString());
			FlurryAnalytics.logEventWithParameters("Daily Dive Offer Shown", analyticsParameters, false);
		}
		
		if (type == AgentPageType.FRIEND_REWARD) {		
			Debug.Log("REWARDED " + (reward*AgentPageController.numNewFriends) + " BRAIN CAKES");
			// With 2 new friends and a reward of 100, this adds 200 cakes.
			Score.cakes += reward*AgentPageController.numNewFriends;
		}  else if (type == AgentPageType.RATE_REMINDER) {
			// The reviewed flag is set before the prompt, so
			// HasEnoughTimePassedSinceLastRatingReminder returns false from now on, whatever the
			// player answers.
			PlayerPrefs.SetInt("PlayerHasReviewedGame", 1);
			Debug.Log("REVIEWING GAME: " + AgentPageController.main.itunesAppId);
			EtceteraBinding.askForReview("Review Game", "Would you like to go to the app store to review this game?", AgentPageController.main.itunesAppId);
		} else if (type == AgentPageType.TICKET_REFILL) {
			// The coroutine runs on NewMenuController.main rather than on this page, so
			// TransitionOut's StopAllCoroutines and the page's deactivation do not cut it off.
			NewMenuController.main.StartCoroutine(RefillTickets());
		} else {			
			if (storeItem != null) {
				storeItem.Purchase();
			}
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// This waits until the page is actioned (closed or skipped), records the free refill, waits
	/// 4.5 s and then starts the refill on the menu controller.
	/// </summary>
	IEnumerator RefillTickets() {
		while (!AgentPageController.actionedAgentPage) {
			yield return 0;
		}
		
		PlayerPrefs.SetInt("FreeRefillGranted", 1);
		
		yield return new WaitForSeconds(4.5f);
		
		NewMenuController.main.StartCoroutine(Tickets.RefillTickets());
	}
	
	/// <summary>
	/// For EVENT dialogs, each statement moves the bubble to its speaker's anchor and waits frame
	/// by frame for a tap. Other dialog types show one random statement and leave the buttons and
	/// conversationOver unchanged.
	/// </summary>
	IEnumerator PopupTextCloud(PregameDialog dialog, bool startDelay = true) {
		if (startDelay) {
			yield return new WaitForSeconds(0.3f);
		}
		
		if (dialog.type == DialogType.EVENT) {		
			foreach (DialogStatement statement in dialog.statements) {
				if (statement.player == Player.HUBO) {
					speachBubble.transform.position = speechBubblePositionHubo.position;
				} else {
					speachBubble.transform.position = speechBubblePositionAgent.position;
				}
				
				speachBubble.Popup(statement.statementText, statement.player);
				
				while (!proceedToNextDialogItem) {
					// The last statement does not wait: it sets conversationOver and the right
					// button's sprite, then breaks, and the coroutine ends with that line still on
					// screen.
					if (statement == dialog.statements[dialog.statements.Count - 1]) {
						tk2dSprite sprite = rightButton.GetComponentInChildren<tk2dSprite>();
						conversationOver = true;
						if (type == AgentPageType.STORY) {
							sprite.spriteId = sprite.GetSpriteIdByName("next_btn");
						} else if (type == AgentPageType.FRIEND_REWARD || type == AgentPageType.TICKET_REFILL) {
							if (!afterAccept) {
								sprite.spriteId = sprite.GetSpriteIdByName("Collect_btn");
							} else {
								sprite.spriteId = sprite.GetSpriteIdByName("next_btn");
							}
						} else if (type == AgentPageType.RATE_REMINDER) {
							if (!afterAccept) {
								if (preAgentPageSetup) {
									sprite.spriteId = sprite.GetSpriteIdByName("Yes_Btn");
								} else {
									sprite.spriteId = sprite.GetSpriteIdByName("Button_Rate");	
								}
							} else {
								sprite.spriteId = sprite.GetSpriteIdByName("next_btn");
							}
						} else {
							// The remaining types, SPECIAL_OFFER and DAILY, show the price and
							// shelf before accept; after accept, DAILY offers the play button.
							if (!afterAccept && buttonPriceText != null) 
								buttonPriceText.renderer.enabled = true;
							if (!afterAccept) {
								if (shelf != null) {
									shelf.submenuActive = true;
								}
								sprite.spriteId = sprite.GetSpriteIdByName("Buy_btn");
							} else if (type == AgentPageType.DAILY) {
								sprite.spriteId = sprite.GetSpriteIdByName("Btn_Play_main");
							} else {
								sprite.spriteId = sprite.GetSpriteIdByName("next_btn");
							}
						}
						break;
					}
					yield return 0;
				}
				
				proceedToNextDialogItem = false;
			}
		} else {
			DialogStatement randomStatement = dialog.GetRandomStatement();
			speachBubble.Popup(randomStatement.statementText, randomStatement.player);
		}
	}
	
	/// <summary>
	/// Skip, No or Later. Analytics are logged first, then the type-specific action runs, then the
	/// page either closes or, from the yes/no screen, plays the skip dialog.
	/// </summary>
	void LeftButton() {
		if (type == AgentPageType.SPECIAL_OFFER) {
			Hashtable parameters = new Hashtable();
			parameters.Add("PurchasesMade", Score.purchasesMade);
			parameters.Add("BiscuitsSpent", Score.biscuitsSpent);
			parameters.Add("CakesSpent", Score.cakesSpent);
			parameters.Add("BiscuitBalance", Score.biscuitsRaw);
			parameters.Add("CakeBalance", Score.cakes);
			parameters.Add("PlayerLevel", Score.level);
			StatisticsManager.RegisterEvent("SpecialOffer", "declined", "1", parameters);
		}
		Dictionary<string, string> analyticsParameters = new Dictionary<string, string>();
		analyticsParameters.Add("PurchasesMade", Score.purchasesMade.ToString());
		analyticsParameters.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
		analyticsParameters.Add("CakesSpent", Score.cakesSpent.ToString());
		analyticsParameters.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
		analyticsParameters.Add("CakeBalance", Score.cakes.ToString());
		analyticsParameters.Add("PlayerLevel", Score.level.ToString());
		FlurryAnalytics.logEventWithParameters("Special Offer Skipped", analyticsParameters, false);
		
		if (type == AgentPageType.DAILY) {
			Hashtable parameters = new Hashtable();
			parameters.Add("PurchasesMade", Score.purchasesMade);
			parameters.Add("BiscuitsSpent", Score.biscuitsSpent);
			parameters.Add("CakesSpent", Score.cakesSpent);
			parameters.Add("BiscuitBalance", Score.biscuitsRaw);
			parameters.Add("CakeBalance", Score.cakes);
			parameters.Add("PlayerLevel", Score.level);
			StatisticsManager.RegisterEvent("DailyDiveOffer", "declined", "1", parameters);
			FlurryAnalytics.logEventWithParameters("Daily Dive Offer Skipped", analyticsParameters, false);
		}
		
		if (type == AgentPageType.FRIEND_REWARD || type == AgentPageType.TICKET_REFILL) {		
			// Skipping a friend reward or a ticket refill still grants it.
			PerformPurchase();
		}
		
		if (type == AgentPageType.RATE_REMINDER) {
			int numTimesSkipped = PlayerPrefs.GetInt("TimesSkippedRatingRequest", 0);
			numTimesSkipped++;
			PlayerPrefs.SetInt("TimesSkippedRatingRequest", numTimesSkipped);
			// Ten skips in total end the reminders; for example, 9 earlier skips plus this one
			// reaches 10 and marks the game as reviewed.
			if (numTimesSkipped >= 10) {
				PlayerPrefs.SetInt("PlayerHasReviewedGame", 1);
			}
		}
		// Skipping from the yes/no screen plays the skip dialogue instead of closing. Right taps
		// step that dialogue; afterAccept is set so the next right tap after it closes the page.
		if (preAgentPageSetup) {
			preAgentPageSetup = false;
			conversationOver = false;
			afterAccept = true;
			HideLeftButton();
			
			skippedFromPreAgentScreen = true;
			StartCoroutine(PopupTextCloud(preAgentPageSkipDialog, true));
		} else {
			// Both flags are set so that waiting coroutines finish and can tell this was a skip.
			AgentPageController.actionedAgentPage = true;
			AgentPageController.skippedAgentPage = true;
			this.Hide();		
		}				
	}
	
	public void Show(float speed = 1.0f) {
		// The object is activated first because a coroutine cannot start on an inactive
		// GameObject.
		gameObject.active = true;
		StartCoroutine(_Show());
	}
	
	public void Hide(float speed = 1.0f) {
		StartCoroutine(TransitionOut());
	}
	
	/// <summary>
	/// The steps run in this order: cover with the splash, wait 0.75 s, play the open sound, wait
	/// 1.25 s, activate and wire the children, reveal, then after 1 s slide the buttons in and
	/// start the dialog.
	/// </summary>
	IEnumerator _Show() {
		if (AgentPageController.main.inputBlock) {
				AgentPageController.main.inputBlock.enabled = true;
			}
		
		AgentPageController.isShowing = true;

		// Every source playing at this moment is muted; TransitionOut unmutes whatever is playing
		// then, so sources started in between are never muted.
		AudioSource[] allAudioSources = (AudioSource[]) Resources.FindObjectsOfTypeAll(typeof(AudioSource));
		foreach(AudioSource audioSource in allAudioSources) {
			if (audioSource.isPlaying) {
				audioSource.mute = true;
			}
		}
		
		SplashScreen.Show(false, false);
		yield return new WaitForSeconds(0.75f);		
		
		if (openSound != null) {
			// The page's own AudioSource is added on demand and unmuted explicitly, since the loop
			// above may have muted it.
			if (audio == null) {
		        this.gameObject.AddComponent("AudioSource");
		    }
			audio.volume = 1.0f;
			audio.clip = openSound;
			audio.loop = false;
			audio.mute = false;
			audio.Play();
		}
		
		yield return new WaitForSeconds(1.25f);
		
		// Awake deactivated the whole hierarchy recursively, and activating the root in Show does
		// not reactivate its children.
		gameObject.SetActiveRecursively(true);
		
		Initialize();
		
		// Both submenus are reset to hidden without a transition so that they can slide in after
		// the splash lifts.
		rightButtonSubmenu.SkipNextTransition();
		rightButtonSubmenu.submenuActive = false;
		if (agentPageLeftButtonVisible) {
			leftButtonSubmenu.SkipNextTransition();
			leftButtonSubmenu.submenuActive = false;
		}
		
		if (music != null) {
			if (audio == null) {
				this.gameObject.AddComponent("AudioSource");
			    }
			audio.volume = 1.0f;
			audio.clip = music;
			audio.loop = true;
			audio.mute = false;
			audio.Play();
			}
		if (background.collider != null) {
			background.collider.enabled = true;
		}
		leftButton.collider.enabled = true;
		rightButton.collider.enabled = true;
		
		if (type == AgentPageType.FRIEND_REWARD) {
			// This shows, for example, "+300" for a reward of 100 and 3 new friends.
			rewardText.text = "+" + (reward*AgentPageController.numNewFriends).ToString();
		}
		
		SplashScreen.Hide(false, false);
		
		yield return new WaitForSeconds(1.0f);
		
		rightButtonSubmenu.submenuActive = true;
		if (agentPageLeftButtonVisible) {
			leftButtonSubmenu.submenuActive = true;
		}
		
		// A rating reminder always opens with the yes/no question.
		if (type == AgentPageType.RATE_REMINDER) {
			preAgentPageSetup = true;
		}
		
		if (preAgentPageSetup) {
			StartCoroutine(DoPreAgentPageSetup());
		} else {
			StartCoroutine(PopupTextCloud(dialogBeforeAction, true));
		}
	}
	
	/// <summary>
	/// This shows the yes/no question with No and Yes sprites; RightButton and LeftButton then
	/// leave this stage by clearing preAgentPageSetup.
	/// </summary>
	IEnumerator DoPreAgentPageSetup() {
		StartCoroutine(PopupTextCloud(preAgentPageDialog, true));			
		tk2dSprite leftButtonSprite = leftButton.GetComponentInChildren<tk2dSprite>();
		tk2dSprite rightButtonSprite = rightButton.GetComponentInChildren<tk2dSprite>();
		leftButtonSprite.spriteId = leftButtonSprite.GetSpriteIdByName("No_Btn");
		rightButtonSprite.spriteId = rightButtonSprite.GetSpriteIdByName("Yes_Btn");
		
		rightButtonSubmenu.submenuActive = true;
		leftButtonSubmenu.submenuActive = true;
		yield return null;
	}
	
	IEnumerator TransitionOut() {
		// Colliders are disabled first so that no tap lands during the fade.
		if (background.collider != null) {
			background.collider.enabled = false;
		}
		leftButton.collider.enabled = false;
		rightButton.collider.enabled = false;
		
		AgentPageController.numNewFriends = 0;
		
		rightButtonSubmenu.submenuActive = false;
		if (agentPageLeftButtonVisible) {
			leftButtonSubmenu.submenuActive = false;
		}
	
		// The volume falls linearly over about 1.1 s: after 0.55 s it is 0.55/1.1 = 0.5 of full.
		float musicVolume = 1.1f;
		while(musicVolume > 0) {
			if (audio != null) {
				audio.volume = 1.0f*(musicVolume/1.1f);
			}
			yield return 0;
			musicVolume -= Time.deltaTime;
		}
		
		if (closeSound != null) {
			if (audio == null) {
		        this.gameObject.AddComponent("AudioSource");
		    }
			audio.volume = 1.0f;
			audio.clip = closeSound;
			audio.loop = false;
			audio.mute = false;
			audio.Play();
		}
		
		SplashScreen.Show(false, false);
			
		// A skipped special offer passes over the 2.5 s wait, the deactivation and the splash
		// hide; every other case waits, deactivates the page and hides the splash.
		if (type != AgentPageType.SPECIAL_OFFER || AgentPageController.skippedAgentPage == false) {
			yield return new WaitForSeconds(0.5f);
			yield return new WaitForSeconds(2.0f);
			
			gameObject.SetActiveRecursively(false);
			SplashScreen.Hide(false, true);
		}
		
		AgentPageController.isShowing = false;
		
		if (music != null && audio != null) {
			audio.Stop();
		}
		
		// This undoes the muting from _Show for sources that are still playing.
		AudioSource[] allAudioSources = (AudioSource[]) Resources.FindObjectsOfTypeAll(typeof(AudioSource));
		foreach(AudioSource audioSource in allAudioSources) {
			if (audioSource.isPlaying) {
				audioSource.mute = false;
			}
		}
		
		if (AgentPageController.main.inputBlock) {
			AgentPageController.main.inputBlock.enabled = false;
		}
		
		// This ends any dialog coroutine still running on this page; the ticket refill lives on
		// the menu controller and is not stopped.
		StopAllCoroutines();
	}
}

/// <summary>
/// This controller acts as a singleton through main. Other code sets the static show flags, and the
/// coroutines wait on the flags each page sets.
/// </summary>
public class AgentPageController : MonoBehaviour {
	public static bool isShowing;
	public static bool disableAgentPages = false;
	
	public static bool skippedAgentPage = false;
	public static bool actionedAgentPage = false;
	
	public static bool showStoryPage = false;
	public static bool showDailyPage = false;
	public static bool showFriendRewardPage = false;
	public static bool showRatingReminder = false;
	public static bool showTicketRefillPage = false;
	
	public Collider inputBlock;
	public static int numNewFriends = 0;
	/// <summary>
	/// GetCurrentAgentPage compares the stored defeats with this value minus one, so with 10 the
	/// offer appears once 9 failures are stored.
	/// </summary>
	public int numDefeatsBeforeShowingSpecialOffer = 10;
	/// <summary>
	/// 18000 s is five hours; the recurring default, 432000 s, is five days.
	/// </summary>
	public int showFirstRatingReminderAfterSeconds = 18000;
	public int showRecurringRatingReminderAfterSeconds = 432000;
	/// <summary>
	/// Awake replaces this with the FuseConfig value, passing the current one as the default.
	/// </summary>
	public string itunesAppId = "YOUR_ITUNES_APP_ID";
	
	private List<AgentPage> specialOfferPages 	= new List<AgentPage>();
	private List<AgentPage> dailyPages 			= new List<AgentPage>();
	private List<AgentPage> friendRewardPages 	= new List<AgentPage>();
	private List<AgentPage> ticketRefillPages	= new List<AgentPage>();
	private List<AgentPage> rateReminderPages	= new List<AgentPage>();
	
	public static AgentPageController main = null;
	/// <summary>
	/// Each page is grouped by type and then deactivated with all its children; STORY pages are
	/// deactivated but go into no list.
	/// </summary>
	void Awake() {
		main = this;
		
		itunesAppId = FuseConfig.GetString("ItunesAppID", itunesAppId);
		numDefeatsBeforeShowingSpecialOffer = FuseConfig.GetInt("NumDefeatsBeforeShowingSpecialOffer", numDefeatsBeforeShowingSpecialOffer);
		showFirstRatingReminderAfterSeconds = FuseConfig.GetInt("FirstRatingReminderAfterSeconds", showFirstRatingReminderAfterSeconds);
		showRecurringRatingReminderAfterSeconds = FuseConfig.GetInt("RecurringRatingReminderAfterSeconds", showRecurringRatingReminderAfterSeconds);
		
		// Passing true includes pages that are already inactive.
		AgentPage[] allPages = GetComponentsInChildren<AgentPage>(true);
		foreach (AgentPage page in allPages) {
			if (page.type == AgentPageType.SPECIAL_OFFER) {
				specialOfferPages.Add(page);
			} else if (page.type == AgentPageType.DAILY) {
				dailyPages.Add(page);
			} else if (page.type == AgentPageType.FRIEND_REWARD) {
				friendRewardPages.Add(page);
			} else if (page.type == AgentPageType.TICKET_REFILL) {
				ticketRefillPages.Add(page);
			} else if (page.type == AgentPageType.RATE_REMINDER) {
				rateReminderPages.Add(page);
			}
			
			page.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// This ends at once with skippedAgentPage set when there is nothing to show; otherwise it
	/// waits until the page is actioned and then 3 s more.
	/// </summary>
	public static IEnumerator ShowAvailableAgentPageCoroutine() {
		if (!ShowAvailableAgentPage()) {
			skippedAgentPage = true;
			yield break;
		}
		while (!actionedAgentPage) {
			yield return 0;
		}
		
		yield return new WaitForSeconds(3.0f);
		
		Debug.Log("ACTIONED PAGE");
	}
	
	public static IEnumerator ShowPageOfType(AgentPageType type) {
		if (!ShowPage(GetPageOfType(type))) {
			skippedAgentPage = true;
			yield break;
		}
		while (!actionedAgentPage) {
			yield return 0;
		}
		
		Debug.Log("ACTIONED PAGE");
	}
	
	public static IEnumerator ShowPageCoroutine(AgentPage displayedAgentPage) {
		if (!ShowPage(displayedAgentPage)) {
			skippedAgentPage = true;
			yield break;
		}
		while (!actionedAgentPage) {
			yield return 0;
		}
		
		Debug.Log("ACTIONED PAGE");
	}
	
	public static bool ShowAvailableAgentPage() {
		return ShowPage(GetCurrentAgentPage());
	}
	
	/// <summary>
	/// Both flags are reset before showing so that waiting coroutines wait for this page. When
	/// there is no page, actionedAgentPage is set so no one waits; when pages are disabled, the
	/// flags are left as they were.
	/// </summary>
	public static bool ShowPage(AgentPage displayedAgentPage) {
		if (disableAgentPages) {
			return false;
		}
		
		AgentPageController.skippedAgentPage = false;
		AgentPageController.actionedAgentPage = false;
		
		if (displayedAgentPage == null) {
			AgentPageController.actionedAgentPage = true;
			return false;
		}
		
		Debug.Log("AGENT PAGE: " + displayedAgentPage.name);
		displayedAgentPage.Show(0.0001f);
		return true;
	}
	
	public static AgentPage GetPageOfType(AgentPageType type) {
		if (type == AgentPageType.DAILY) {
			// Random.Range with ints excludes the maximum, so any page in the list can be picked;
			// each requested type needs at least one page under the controller.
			return main.dailyPages[UnityEngine.Random.Range(0, main.dailyPages.Count)];
		} else if (type == AgentPageType.FRIEND_REWARD) {
			return main.friendRewardPages[UnityEngine.Random.Range(0, main.friendRewardPages.Count)];
		} else if (type == AgentPageType.SPECIAL_OFFER) {
			return main.specialOfferPages[UnityEngine.Random.Range(0, main.specialOfferPages.Count)];
		} else if (type == AgentPageType.TICKET_REFILL) {
			return main.ticketRefillPages[UnityEngine.Random.Range(0, main.ticketRefillPages.Count)];
		} else if (type == AgentPageType.RATE_REMINDER) {
			return main.rateReminderPages[UnityEngine.Random.Range(0, main.rateReminderPages.Count)];
		}
		
		Debug.Log("Couldn't display page of type " + type);
		
		return null;
	}
	
	/// <summary>
	/// On "Main Menu" the priority is daily, story, friend reward, ticket refill and then rating,
	/// and each flag is cleared when used, so one call returns at most one page. Other scenes can
	/// only get a special offer.
	/// </summary>
	public static AgentPage GetCurrentAgentPage() {
		if (Application.loadedLevelName.Equals("Main Menu")) {
			if (CompetitionSequenceBase.GetLastPassedProgressionSequence() == null) {
				return null;
			}
			
			if (showDailyPage) {
				showDailyPage = false;
				return GetPageOfType(AgentPageType.DAILY);
			} else if (showStoryPage && CompetitionSequenceBase.GetLastPassedProgressionSequence().postWinAgentPage) {
				showStoryPage = false;
		
				AgentPage postWinPage = CompetitionSequenceBase.GetLastPassedProgressionSequence().postWinAgentPage;
				// The flag is already cleared here, so this story page is dropped for underage
				// players rather than postponed.
				if (postWinPage.name == "FacebookAgentPageStory" && 
					PlayerPrefs.GetInt("IsPlayerUnderage") == 1)
					return null;
				
				return postWinPage;
			} else if (showFriendRewardPage) {
				showFriendRewardPage = false;
				return GetPageOfType(AgentPageType.FRIEND_REWARD);
			} else if (showTicketRefillPage) {
				showTicketRefillPage = false;
				return GetPageOfType(AgentPageType.TICKET_REFILL);
			} else if (showRatingReminder) {
				showRatingReminder = false;
				return GetPageOfType(AgentPageType.RATE_REMINDER);
			}
			return null;
		} else {
			if (failedCompetitions >= (main.numDefeatsBeforeShowingSpecialOffer - 1)) {
				failedCompetitions = 0;
				return GetPageOfType(AgentPageType.SPECIAL_OFFER);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The value is kept in PlayerPrefs so it survives restarts; an unset key reads as 0.
	/// </summary>
	public static int failedCompetitions {
		get {
			return PlayerPrefs.GetInt("failedCompetitions");
		} set {
			PlayerPrefs.SetInt("failedCompetitions", value);
		}
	}
	
	/// <summary>
	/// The first call stores the current time and returns false, because zero seconds have passed.
	/// Until a reminder has been seen, the first-interval rule applies; for example, a start time T
	/// and a check at T+20000 exceeds 18000 and returns true.
	/// </summary>
	public bool HasEnoughTimePassedSinceLastRatingReminder() {
		if (PlayerPrefs.GetInt("PlayerHasReviewedGame", 0) == 1) {
			return false;
		}
		
		// Dividing ticks by TicksPerSecond gives whole UTC seconds, which are stored as a string
		// because PlayerPrefs has no long type.
		long seconds = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
		long lastRatingReminder = Convert.ToInt64(PlayerPrefs.GetString("LastRatingReminder", "0"));
		
		if (lastRatingReminder == 0) {
			lastRatingReminder = seconds;
			PlayerPrefs.SetString("LastRatingReminder", lastRatingReminder.ToString());
		}
		
		long secondsSinceLastRatingReminder = seconds - lastRatingReminder;
		
		bool hasSeenRatingReminder = false;
		if (PlayerPrefs.GetInt("HasSeenRatingReminder", 0) == 1) {
			hasSeenRatingReminder = true;
		}
		
		if (!hasSeenRatingReminder && secondsSinceLastRatingReminder > showFirstRatingReminderAfterSeconds) {
			return true;
		} else if (hasSeenRatingReminder && secondsSinceLastRatingReminder > showRecurringRatingReminderAfterSeconds) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// This restarts the clock and switches the check over to the recurring interval.
	/// </summary>
	public void SawRatingReminder() {
		long seconds = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
		PlayerPrefs.SetString("LastRatingReminder", seconds.ToString());
		PlayerPrefs.SetInt("HasSeenRatingReminder", 1);
	}
	
	public bool IsAgentPageShowing() {
		return isShowing;
	}
}
