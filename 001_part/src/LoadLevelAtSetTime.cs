/*
 * Runs the startup sequence: it starts the offers and terms sessions, holds the splash object for
 * zalrizoDelay seconds, then waits delay seconds more while Update fills the progress bar with a
 * timed fake share, and then starts a Fuse session. Success and failure both unsubscribe both
 * handlers and begin loading levelToLoad asynchronously; success first starts Supersonic
 * BrandConnect, whose callbacks later overwrite the SupersonicAdsEnabled setting. Update reads the
 * state the coroutine and callbacks leave behind (the splash reference, timeStart and aso) to
 * choose how the bar is drawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadLevelAtSetTime : MonoBehaviour {

    public float zalrizoDelay = 3.0f;
    public float delay = 3.0f;
    public string levelToLoad = "Main Menu";
    public float fakeLoadingPercentage = 0.5f;
    public tk2dProgressBar progressBar;
    public tk2dSprite progressBarBackground;
    public GameObject zalrizoSplashScreen;

    private float timeStart;
    private AsyncOperation aso;

    // Use this for initialization
    IEnumerator Start () {
        Offers.initialiseOffersSession("universal",
		                               ((Offers.OffersInterfaceOrientationMask)((1 << 3) | (1 << 4))),
		                               Offers.OffersAndroidStoreType.Amazon);

        Terms.initialiseTermsSession (false, false, Terms.ComplianceLevel.HIGH);

        Application.targetFrameRate = 60;

        yield return new WaitForSeconds(zalrizoDelay);

        // Nulling the field as well ends the early return in Update, so the progress bar starts
        // drawing from here on.
        Destroy (zalrizoSplashScreen);
        zalrizoSplashScreen = null;

        // The fake progress in Update is measured from this moment, after the splash time, not
        // from the start of the scene.
        timeStart = Time.time;
        yield return new WaitForSeconds(delay);

        // Each handler removes both subscriptions, so only the first outcome of the session start
        // acts.
        FuseAPI.SessionStartReceived += FuseSessionStarted;
		FuseAPI.SessionLoginError += FuseSessionError;
		FuseAPI.StartSession("YOUR_FUSE_APP_ID");
	}
	
    private void FuseSessionStarted()
    {
        Debug.Log ("FuseSessionStarted!");
        FuseConfig.fuseAvailable = true;
        FuseAPI.SessionStartReceived -= FuseSessionStarted;
		FuseAPI.SessionLoginError -= FuseSessionError;

        SuperSonicManager.brandConnectDidInitWithCampaignInfoEvent += brandConnectDidInitWithCampaignInfoEvent;
        SuperSonicManager.brandConnectDidFailInitWithErrorEvent += brandConnectDidFailInitWithErrorEvent;

        Dictionary<string,object> dict = new Dictionary<string,object>();
        string supersonicAppKey = FuseConfig.GetString("SupersonicAppKey", "YOUR_SUPERSONIC_APP_KEY");

        string advertisingId = EtceteraBinding.advertisingIdentifier();
        Debug.Log ("SUPERSONIC USER ID: " + advertisingId);
        SuperSonicBinding.initBrandConnect(supersonicAppKey, advertisingId, dict);

        // Ads are marked enabled before BrandConnect answers; either BrandConnect callback then
        // sets the value from the actual result.
        GameConfig.SetConfig ("SupersonicAdsEnabled", true);

        // The level load begins right after the BrandConnect init call, without waiting for its
        // callbacks.
        aso = Application.LoadLevelAsync (levelToLoad);
    }

    private void brandConnectDidInitWithCampaignInfoEvent(Dictionary<string, object> dict)
    {
        Debug.Log (DictionaryToLogText(dict));


        // Ads stay enabled only when both counts are above zero, for example 3 campaigns with 0
        // credits disables them; Convert.ToInt32 throws if a key is absent or its value cannot
        // convert.
        if (System.Convert.ToInt32(dict["numberAvailableCampaigns"]) > 0 && System.Convert.ToInt32(dict["totalNumberCredits"]) > 0)
        {
            GameConfig.SetConfig ("SupersonicAdsEnabled", true);
        } else {
            GameConfig.SetConfig ("SupersonicAdsEnabled", false);
        }

        Debug.Log ("brandConnectDidInitWithCampaignInfoEvent - AdsEnabled[" + GameConfig.GetConfig<bool>("SupersonicAdsEnabled", false) + "]");

    }

    private void brandConnectDidFailInitWithErrorEvent(Dictionary<string, object> dict)
    {
        Debug.Log("brandConnectDidFailInitWithErrorEvent");
        Debug.Log (DictionaryToLogText(dict));
        GameConfig.SetConfig ("SupersonicAdsEnabled", false);
    }

	/// <summary>
	/// Builds "key = value - " pairs for logging only.
	/// </summary>
	private string DictionaryToLogText(Dictionary<string, object> dict)
	{
	    var entries = dict.GetEnumerator();
	    string toReturn = string.Empty;
	    while (entries.MoveNext())
	    {
	        string key = entries.Current.Key;
	        // Entries come in the dictionary's enumeration order and each ends with the separator,
	        // so {a:1, b:2} gives "a = 1 - b = 2 - "; an empty dictionary gives an empty string.
	        toReturn += entries.Current.Key + " = " + dict[key] + " - ";
	    }

	    return toReturn;
	}

    private void FuseSessionError(int err)
    {
        Debug.Log ("FuseSessionError!");
        FuseConfig.fuseAvailable = false;
        FuseAPI.SessionStartReceived -= FuseSessionStarted;
		FuseAPI.SessionLoginError -= FuseSessionError;
        // A failed session still loads the level, just without the BrandConnect setup, so startup
        // never waits on Fuse.
        aso = Application.LoadLevelAsync(levelToLoad);
    }

	// Update is called once per frame
	void Update ()
    {
        if (zalrizoSplashScreen != null)
        {
            return;
        }

        if (aso != null)
        {
            progressBarBackground.gameObject.active = true;
            progressBar.gameObject.active = true;
            // Once loading has begun, the real load progress fills the part of the bar above the
            // fake share; with a share of 0.5 and aso.progress 0.4 the bar reads 0.5 + 0.4 × 0.5 =
            // 0.7.
            progressBar.progress = fakeLoadingPercentage + (aso.progress * (1f - fakeLoadingPercentage));
        }
        else if (fakeLoadingPercentage > 0)
        {
            progressBarBackground.gameObject.active = true;
            progressBar.gameObject.active = true;
            // Before the load exists, the bar grows with elapsed time, for example 1.5 s of a 3 s
            // delay with a share of 0.5 gives 0.25.
            progressBar.progress = ((Time.time - timeStart) / delay) * fakeLoadingPercentage;
        }
        else
        {
            // With no fake share and no load under way, the bar is hidden and reset while only its
            // background shows.
            progressBar.progress = 0;
            progressBar.gameObject.active = false;
            progressBarBackground.gameObject.active = true;
        }
	}
}
