// Stand-in for the offer-wall SDK: there are no offers to show; calls are recorded in StandIn.Ads,
// which also records the other ad services' requests.
using System.Collections.Generic;
using StandIn;

public static class Offers
{
	[System.Flags]
	public enum OffersInterfaceOrientationMask { LandscapeRight = 1 << 3, LandscapeLeft = 1 << 4 }

	public enum OffersAndroidStoreType { Amazon }

	public enum OffersCornerToDisplayFrom { BottomLeft, BottomRight }

	public static void initialiseOffersSession(string appId, OffersInterfaceOrientationMask orientations, OffersAndroidStoreType storeType)
	{
		Ads.Requests.Add("Offers.initialiseOffersSession");
	}

	public static void activateOffersUI(OffersCornerToDisplayFrom corner) { Ads.Requests.Add("Offers.activateOffersUI " + corner); }

	public static void deactivateOffersUI() { Ads.Requests.Add("Offers.deactivateOffersUI"); }
}

namespace StandIn
{
	/// <summary>Requests made to the ad and offer services (Fuse ads, Supersonic, Offers), as "Service.call".</summary>
	public static class Ads
	{
		public static readonly List<string> Requests = new List<string>();

		static Ads() { Engine.Resetting += Requests.Clear; }
	}
}
