/*
 * Runs the store screen as a single shared instance set in Awake. PreStoreShown broadcasts
 * UpdateStoreInfo to this object and its children, which StoreItem answers. StoreShown toggles two
 * pairs of object lists, one pair from the biscuit-baker flag in Score and one from the liked-game
 * flag in PlayerPrefs. The button coroutines grant currency or the biscuit baker. The Facebook one
 * logs analytics, opens the page and waits behind the loading block, then records the like and its
 * reward and refreshes the lists through StoreShown.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class StoreManager : MonoBehaviour 
{
	public static StoreManager main = null;
	
	// Use this for initialization
	void Awake () 
	{
		main = this;
	}
	
	public void PreStoreShown () 
	{
		// DontRequireReceiver keeps the broadcast from logging an error when no component handles
		// the message.
		BroadcastMessage("UpdateStoreInfo", SendMessageOptions.DontRequireReceiver);
	}
	
	public void StoreShown()
	{
		// Each pair of lists is opposed: the Enabled list is shown and the Disabled list hidden
		// when the flag is set, and the reverse otherwise.
		if(Score.hasBiscuitBaker)
		{
			foreach(GameObject o in biscuitBakerHideItemsEnabled)
			{
				o.active = true;
			}

			foreach(GameObject o in biscuitBakerHideItemsDisabled)
			{
				o.active = false;
			}
		}
		else
		{
			foreach(GameObject o in biscuitBakerHideItemsEnabled)
			{
				o.active = false;
			}
			
			foreach(GameObject o in biscuitBakerHideItemsDisabled)
			{
				o.active = true;
			}			
		}

		if(PlayerPrefs.GetInt ("HasPlayerLikedGame", 0) == 1)
		{
			foreach(GameObject o in likeHideItemsEnabled)
			{
				o.active = true;
			}
			
			foreach(GameObject o in likeHideItemsDisabled)
			{
				o.active = false;
			}
		}
		else
		{
			foreach(GameObject o in likeHideItemsEnabled)
			{
				o.active = false;
			}
			
			foreach(GameObject o in likeHideItemsDisabled)
			{
				o.active = true;
			}			
		}
	}
	
	public List<GameObject> biscuitBakerHideItemsEnabled = new List<GameObject>();
	public List<GameObject> biscuitBakerHideItemsDisabled = new List<GameObject>();
	
	public IEnumerator StoreButtonBuyBiscuits(string input)
	{
		// Waits one frame before granting; Int32.Parse throws on input that is not a plain
		// integer, and "250" adds 250 biscuits.
		yield return 0;

		int amount = Int32.Parse (input);
		Score.biscuitsRaw += amount;
	}

	public IEnumerator StoreButtonBuyCakes(string input)
	{
		yield return 0;

		int amount = Int32.Parse (input);
		Score.cakes += amount;
	}
		
	public IEnumerator StoreButtonBiscuitBaker()
	{
		yield return 0;

		Score.hasBiscuitBaker = true;
		// Refreshes the lists at once so the biscuit-baker items switch without reopening the
		// store.
		StoreShown();
	}
	
	public List<GameObject> likeHideItemsEnabled = new List<GameObject>();
	public List<GameObject> likeHideItemsDisabled = new List<GameObject>();
	
	private string input;
	
	public IEnumerator StoreButtonFacebook(string inp)
	{
		input = inp;

		Hashtable adjustVariables = new Hashtable();
		adjustVariables.Add("PurchasesMade", Score.purchasesMade);
		adjustVariables.Add("BiscuitsSpent", Score.biscuitsSpent);
		adjustVariables.Add("CakesSpent", Score.cakesSpent);
		adjustVariables.Add("BiscuitBalance", Score.biscuitsRaw);
		adjustVariables.Add("CakeBalance", Score.cakes);
		adjustVariables.Add("PlayerLevel", Score.level);
		StatisticsManager.RegisterEvent("FacebookLikeButtonInStore", adjustVariables);
		
		Dictionary<string, string> flurryVariables = new Dictionary<string, string>();
		flurryVariables.Add("PurchasesMade", Score.purchasesMade.ToString());
		flurryVariables.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
		flurryVariables.Add("CakesSpent", Score.cakesSpent.ToString());
		flurryVariables.Add("BiscuitBalance",Score.biscuitsRaw.ToString());
		flurryVariables.Add("CakeBalance", Score.cakes.ToString());
		flurryVariables.Add("PlayerLevel", Score.level.ToString());
		FlurryAnalytics.logEventWithParameters("Facebook Like Button in Store", flurryVariables, false);

		float startTime = Time.timeSinceLevelLoad; 
		Application.OpenURL(FuseConfig.GetString("FacebookLikeUrlApp", "fb://profile/100000000000000")); 
		if((Time.timeSinceLevelLoad - startTime) <= 1f) 
		{ 
			//Originally for the away from facebook success but now just error check that no app is present. 
			Application.OpenURL(FuseConfig.GetString("FacebookLikeUrlWebpage", "https://www.facebook.com/ExampleGamePage")); 
		}

		LoadingBlock.main.Show();
		// The loading block is moved to x 3.27 for the five-second wait and put back at the origin
		// afterwards.
		LoadingBlock.main.gameObject.transform.localPosition = new Vector2(3.27f, 0);
		yield return new WaitForSeconds(5);
		LoadingBlock.main.Hide ();
		LoadingBlock.main.gameObject.transform.localPosition = new Vector2 (0, 0);
		yield return new WaitForSeconds (0.2f);
		likeSuccess();
	}
	
	/// <summary>
	/// Stores the like flag that StoreShown reads, adds 500 biscuits and refreshes the lists so the
	/// like items switch.
	/// </summary>
	private void likeSuccess()
	{
		PlayerPrefs.SetInt("HasPlayerLikedGame", 1);
		Score.biscuitsRaw += 500;
		StoreShown();
	}
}
