/*
 * Drives one in-app purchase tile. UpdateStoreInfo runs from Start, from OnEnable and from
 * StoreManager's broadcast. It reads the config entries under priceKey, preloads the store price
 * and picks one of three displays: ad removal owned, for sale, or store unavailable. Purchase
 * starts a store purchase with the key that refresh found, and the success callback counts the
 * purchase, logs it to two analytics services and grants the reward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreItem : MonoBehaviour
{

	private const string unavailableText = "Unavailable, No Internet";
	
	public tk2dTextMesh titleText;
	public tk2dTextMesh priceText;
	public tk2dTextMesh priceTextSingle;
	public tk2dTextMesh purchasedText;
	public tk2dSprite purchasedSprite;

	/// <summary>
	/// Prefix for every config lookup of this item: with priceKey "cakes1" the keys read are
	/// "cakes1.purchaseKey", "cakes1.title", "cakes1.priceText" and "cakes1.purchaseAmount".
	/// </summary>
	public string priceKey = string.Empty;


	public enum PurchaseType
	{
		Biscuit,
		Cake,
		RemoveAds
	}

	public PurchaseType purchaseType;


	/// <summary>
	/// Amount granted for Biscuit or Cake purchases; each refresh while the store is available
	/// replaces it with the config value, keeping the current value as the fallback.
	/// </summary>
	public int purchaseAmount = 100;
	/// <summary>
	/// Starts as an empty delegate so PurchaseSucceeded can invoke it without a null check.
	/// </summary>
	public OnPurchaseSucceeded onPurchaseSucceeded = delegate() { };
	public List<GameObject> hideOnPurchased = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
		UpdateStoreInfo();
	}

	void OnEnable()
	{
		UpdateStoreInfo();
	}
	
	public void UpdateStoreInfo()
	{
		if(PurchaseManager.IsAvailable())
		{
			// Reads the same PlayerPrefs flag PurchaseSucceeded writes; this branch shows the
			// purchased marks and hides title, prices and hideOnPurchased, and the else branch
			// restores the for-sale look.
			if(purchaseType == PurchaseType.RemoveAds && PlayerPrefs.GetInt ("RemoveAdsPurchased", 0) == 1)
			{
				if(purchasedText)
				{
					purchasedText.gameObject.active = true;
				}

				if(purchasedSprite)
				{
					purchasedSprite.gameObject.active = true;
				}

				if(titleText)
				{
					titleText.gameObject.active = false;
				}

				if(priceText)
				{
					priceText.gameObject.active = false;
				}

				if(priceTextSingle)
				{
					priceTextSingle.gameObject.active = false;
				}

				foreach(GameObject g in hideOnPurchased)
					g.active = false;
			}
			else
			{
				if(purchasedText)
				{
					purchasedText.gameObject.active = false;
				}

				if(purchasedSprite)
				{
					purchasedSprite.gameObject.active = false;
				}

				if(titleText)
				{
					titleText.gameObject.active = true;
				}
				
				if(priceText)
				{
					priceText.gameObject.active = true;
				}
				
				if(priceTextSingle)
				{
					priceTextSingle.gameObject.active = true;
				}

				foreach(GameObject g in hideOnPurchased)
					g.active = true;
			}

				//Localization Strings
			appleStoreKey = FuseConfig.GetString(priceKey + ".purchaseKey", null);

				//Loads the price information for this item
			PurchaseManager.PreloadPurchaseData(appleStoreKey);
			Debug.Log(priceKey + ".purchaseKey");
			Debug.Log (appleStoreKey);

			if(titleText != null)
			{
				titleText.text = FuseConfig.GetString(priceKey + ".title", unavailableText);
			}

				//Get Price
			string priceForKey = PurchaseManager.GetPriceForKey(appleStoreKey);
			// The config text is a format string taking the price as {0}: "{0} for 100" with a
			// price of "$0.99" gives "$0.99 for 100", and the empty fallback gives empty text.
			string storePriceTextFormat = FuseConfig.GetString(priceKey + ".priceText", string.Empty);
			if(priceText != null)
			{
				priceText.text = string.Format(storePriceTextFormat, priceForKey);
			}
			// With no purchase key the price line is blanked, overriding the formatted text set
			// just above.
			if(appleStoreKey == null && priceText != null)
			{
				priceText.text = "";
			}
			if(priceTextSingle != null)
			{
				priceTextSingle.text = priceForKey;
			}

				//Gets the amount they get for buying this item
			purchaseAmount = FuseConfig.GetInt(priceKey + ".purchaseAmount", purchaseAmount);
		}
		else
		{
			// Store unavailable: only texts change, while the active flags and appleStoreKey keep
			// whatever the last refresh left.
			if(titleText)
			{
				titleText.text = unavailableText;
			}

			if(priceText)
			{
				priceText.text = string.Empty;
			}

			if(priceTextSingle)
			{
				priceTextSingle.text = "---";
			}
		}
	}
	
	public void Purchase()
	{
		// A null key means the last refresh with the store available got null from the purchaseKey
		// lookup, so purchasing is refused with an alert.
		if(!PurchaseManager.IsAvailable() || appleStoreKey == null)
		{
			string[] cancelButton = {"Ok"};
			EtceteraBinding.showAlertWithTitleMessageAndButtons("Purchasing Unavailable", "In-app purchasing is currently unavailable. Please try again later", cancelButton);
		}
		else
		{
			// The loading block shown here is hidden again by PurchaseSucceeded, PurchaseFailed
			// and PurchaseCancelled.
			LoadingBlock.main.Show();
			PurchaseManager.BeginPurchase(appleStoreKey, this);
		}
	}

	/// <summary>
	/// Used as-is until a refresh runs with the store available, which replaces it with the
	/// configured key or null.
	/// </summary>
	private string appleStoreKey = "com.sample.purchase.id";
	
	public void PurchaseSucceeded()
	{
		Debug.Log ("PURCHASE SUCCEEDED");
		LoadingBlock.main.Hide();
		onPurchaseSucceeded();
		
		Score.purchasesMade++;

		Hashtable adjustVariables = new Hashtable();
		adjustVariables.Add("PurchasesMade", Score.purchasesMade);
		adjustVariables.Add("BiscuitsSpent", Score.biscuitsSpent);
		adjustVariables.Add("CakesSpent", Score.cakesSpent);
		adjustVariables.Add("BiscuitBalance", Score.biscuitsRaw);
		adjustVariables.Add("CakeBalance", Score.cakes);
		adjustVariables.Add("PlayerLevel", Score.level);
		StatisticsManager.RegisterEvent("PurchasedItem", "ItemID", appleStoreKey, adjustVariables);

		Dictionary<string, string> flurryVariables = new Dictionary<string, string>();
		flurryVariables.Add("PurchasesMade", Score.purchasesMade.ToString());
		flurryVariables.Add("BiscuitsSpent", Score.biscuitsSpent.ToString());
		flurryVariables.Add("CakesSpent", Score.cakesSpent.ToString());
		flurryVariables.Add("BiscuitBalance", Score.biscuitsRaw.ToString());
		flurryVariables.Add("CakeBalance", Score.cakes.ToString());
		flurryVariables.Add("PlayerLevel", Score.level.ToString());
		FlurryAnalytics.logEventWithParameters("PurchasedItem" + appleStoreKey, flurryVariables, false);
		
			//Save the state of RemoveAds in PlayerPrefs
		PlayerPrefs.SetInt("RemoveAdsPurchased", 1);
		RemoveIf.RemoveAll();
		
		if(purchaseType == PurchaseType.Biscuit)
		{
			Score.biscuitsRaw += purchaseAmount;
		}		
		else if(purchaseType == PurchaseType.Cake)
		{
			Score.cakes += purchaseAmount;
		}
		else
		{
			// Ad removal grants a bundle from config, 2000 biscuits and 15 cakes by default, then
			// switches the tile to its purchased display just as UpdateStoreInfo does.
			int amount = FuseConfig.GetInt("proMode.biscuitsAdded", 2000);
			int cakeAmount = FuseConfig.GetInt("proMode.cakesAdded", 15);
			Score.biscuitsRaw += amount;
			Score.cakes += cakeAmount;

			if(purchasedText)
			{
				purchasedText.gameObject.active = true;
			}
			
			if(purchasedSprite)
			{
				purchasedSprite.gameObject.active = true;
			}
			
			if(titleText)
			{
				titleText.gameObject.active = false;
			}
			
			if(priceText)
			{
				priceText.gameObject.active = false;
			}
			
			if(priceTextSingle)
			{
				priceTextSingle.gameObject.active = false;
			}
			
			foreach(GameObject g in hideOnPurchased)
				g.active = false;

		
		}
	}
	
	public void PurchaseFailed(string reason)
	{
		LoadingBlock.main.Hide();
		
		string[] cancelButton = {"Ok"};
		EtceteraBinding.showAlertWithTitleMessageAndButtons("Purchase Failed", reason, cancelButton);
	}

	public void PurchaseCancelled(string reason)
	{
		// A cancel only releases the loading block; no alert is shown.
		LoadingBlock.main.Hide();
	}
	
	public delegate void OnPurchaseSucceeded();
}
