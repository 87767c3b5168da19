// Stand-in for the Supersonic BrandConnect plug-in (rewarded ads): there are never campaigns or
// offers, so no credits arrive. Calls are recorded in StandIn.Ads.
using System;
using System.Collections.Generic;
using StandIn;

public static class SuperSonicBinding
{
	/// <summary>Initialised with no campaigns to offer.</summary>
	public static void initBrandConnect(string applicationKey, string applicationUserId, Dictionary<string, object> parameters)
	{
		Ads.Requests.Add("SuperSonic.initBrandConnect");
		Engine.Later(() => SuperSonicManager.CampaignInfo(new Dictionary<string, object> { { "numberAvailableCampaigns", 0 }, { "totalNumberCredits", 0 } }));
	}

	public static void showBrandConnect()
	{
		Ads.Requests.Add("SuperSonic.showBrandConnect");
		Engine.Later(SuperSonicManager.NoMoreOffers);
	}

	public static int getNextCampaignCredits() { return 0; }
}

public static class SuperSonicManager
{
	public static event Action brandConnectNoMoreOffersEvent;
	public static event Action<Dictionary<string, object>> brandConnectDidInitWithCampaignInfoEvent;
#pragma warning disable 67, 414 // no window opens, no ad finishes and init does not fail here
	public static event Action brandConnectWindowWillOpenEvent;
	public static event Action brandConnectWindowDidCloseEvent;
	public static event Action<Dictionary<string, object>> brandConnectDidFinishAdEvent;
	public static event Action<Dictionary<string, object>> brandConnectDidFailInitWithErrorEvent;
#pragma warning restore 67, 414

	/// <summary>The listeners belong to the scene: a reset scene leaves none.</summary>
	static SuperSonicManager()
	{
		Engine.Resetting += () =>
		{
			brandConnectNoMoreOffersEvent = brandConnectWindowWillOpenEvent = brandConnectWindowDidCloseEvent = null;
			brandConnectDidInitWithCampaignInfoEvent = brandConnectDidFinishAdEvent = brandConnectDidFailInitWithErrorEvent = null;
		};
	}

	internal static void NoMoreOffers() { brandConnectNoMoreOffersEvent?.Invoke(); }
	internal static void CampaignInfo(Dictionary<string, object> info) { brandConnectDidInitWithCampaignInfoEvent?.Invoke(info); }
}
