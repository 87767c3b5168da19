/*
 * Tests the store through a built menu, items set up from remote-config keys, and a store that
 * records requested products and approves or refuses purchases. Item puts a StoreItem under
 * StoreManager.main, so every test builds the menu before adding items. The tests cover item text,
 * failed and approved purchases, grants by item type, restoring pro mode, the like and baker
 * buttons, and the interstitial rules. They check the results in Score, PlayerPrefs, the recorded
 * alerts and the ad requests.
 */
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

public class StoreTests : SceneTest
{
	public StoreTests()
	{
		ResetMenuStatics();
		FuseConfig.fuseAvailable = true;
		// Resets the ad state for each test: RemoveIf's flag and list, and the private static
		// lastAdShownAt. That field is set to 0 through reflection so the ad timing starts fresh.
		RemoveIf.destroyed = false;
		RemoveIf.removeables.Clear();
		typeof(NewMenuController).GetField("lastAdShownAt", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0L);
	}

	/// <summary>A store item under the store, sold as the product id given in the remote config.</summary>
	static StoreItem Item(string key, StoreItem.PurchaseType type, string productId = null, string amount = null)
	{
		// The remote-config keys are the item key plus ".purchaseKey" or ".purchaseAmount".
		// Passing null leaves that key unset.
		if (productId != null) Fuse.Config[key + ".purchaseKey"] = productId;
		if (amount != null) Fuse.Config[key + ".purchaseAmount"] = amount;
		return Wired<StoreItem>("Item " + key, i => { i.priceKey = key; i.purchaseType = type; i.transform.parent = StoreManager.main.transform; });
	}

	[Fact]
	public void StoreItemsShowTitleAmountAndPriceOrThatPurchasingIsUnavailable()
	{
		Fuse.Config["cakes.title"] = "Stack of Cakes";
		// "{0}" in priceText is replaced by the product's registered price.
		Fuse.Config["cakes.priceText"] = "Only {0}";
		Store.RegisterProduct("test.cakes", "$1.99");
		MakeMenu();
		StoreItem cakes = Item("cakes", StoreItem.PurchaseType.Cake, "test.cakes", "40");
		// An item with no product id shows "Unavailable, No Internet" and an empty price. Pressing
		// Purchase only raises an alert and sends nothing to the store.
		StoreItem unset = Item("unset", StoreItem.PurchaseType.Biscuit);
		Engine.RunFrames(3);
		NewMenuController.main.GoToStore();
		Engine.RunFrames(1);
		Assert.Equal("Stack of Cakes", cakes.titleText.text);
		Assert.Equal("Only $1.99", cakes.priceText.text);
		Assert.Equal("$1.99", cakes.priceTextSingle.text);
		Assert.Equal(40, cakes.purchaseAmount);
		Assert.Equal("Unavailable, No Internet", unset.titleText.text);
		Assert.Equal("", unset.priceText.text);
		Press(MakeButton(unset, "Purchase", Vector3.zero));
		Assert.Equal("Purchasing Unavailable", Device.Alerts.Single().title);
		Assert.Empty(Store.Requested);
		AssertNoErrors();
	}

	[Fact]
	public void UnpaidPurchaseShowsPurchaseFailedAndGrantsNothing()
	{
		MakeMenu();
		StoreItem item = Item("biscuits", StoreItem.PurchaseType.Biscuit, "test.biscuits", "500");
		GameObject banner = Make("Ad banner");
		banner.AddComponent<RemoveIf>();
		Engine.RunFrames(2);
		Press(MakeButton(item, "Purchase", Vector3.zero));
		// The loading block is shown while the request is pending and hidden after the refusal.
		Assert.True(LoadingBlock.main.gameObject.active);
		Assert.Equal(new[] { "test.biscuits" }, Store.Requested);
		Engine.RunFrames(2);
		Assert.False(LoadingBlock.main.gameObject.active);
		Assert.Equal("Purchase Failed", Device.Alerts.Single().title);
		// A failed purchase grants nothing, counts nothing and leaves the removable banner in
		// place.
		Assert.Equal(0, Score.biscuits);
		Assert.Equal(0, Score.purchasesMade);
		Assert.True(banner);
		AssertNoErrors();
	}

	[Fact]
	public void ApprovedPurchaseGrantsTheItemCountsItAndRemovesTheAds()
	{
		// Ads are turned on remotely, so the later check shows that a purchase stops even the ad
		// availability query.
		Fuse.Config["InterstitialAdsDisabled"] = "0";
		MakeMenu();
		StoreItem item = Item("biscuits", StoreItem.PurchaseType.Biscuit, "test.biscuits", "500");
		GameObject banner = Make("Ad banner");
		banner.AddComponent<RemoveIf>();
		Engine.RunFrames(2);
		Store.ApproveNextPurchase();
		Press(MakeButton(item, "Purchase", Vector3.zero));
		Engine.RunFrames(2);
		Assert.False(LoadingBlock.main.gameObject.active);
		Assert.Equal(500, Score.biscuits);
		Assert.Equal(1, Score.purchasesMade);
		// Any approved purchase removes ads. This banner is destroyed, the banner made on reload
		// is removed too, and no ad check is sent.
		Assert.False(banner);
		Engine.RegisterLevel(1, "Main Menu", () => { MakeMenu(); Make("Ad banner").AddComponent<RemoveIf>(); });
		NewMenuController.displayPanelOnLaunch = "Store";
		Application.LoadLevel("Main Menu");
		Engine.RunFrames(3);
		Assert.True(NewMenuController.main);
		Assert.Null(GameObject.Find("Ad banner"));
		Assert.DoesNotContain("Fuse.CheckAdAvailable", Ads.Requests);
		AssertNoErrors();
	}

	[Fact]
	public void PurchaseGrantsDependOnTheItemType()
	{
		MakeMenu();
		StoreItem biscuits = Item("b", StoreItem.PurchaseType.Biscuit, "test.b", "300");
		StoreItem cakes = Item("c", StoreItem.PurchaseType.Cake, "test.c", "7");
		StoreItem pro = Item("pro", StoreItem.PurchaseType.RemoveAds, "test.pro");
		Fuse.Config["proMode.cakesAdded"] = "20";
		Engine.RunFrames(2);
		// Grants add up. The biscuits item gives 300 and the cakes item 7. The pro item adds 2000
		// biscuits and the 20 configured cakes (7 + 20 = 27).
		foreach (var (item, biscuitsAfter, cakesAfter) in new[] { (biscuits, 300, 0), (cakes, 300, 7), (pro, 2300, 27) })
		{
			Store.ApproveNextPurchase();
			item.Purchase();
			Engine.RunFrames(2);
			Assert.Equal(biscuitsAfter, Score.biscuits);
			Assert.Equal(cakesAfter, Score.cakes);
		}
		Assert.Equal(3, Score.purchasesMade);
		// Only the pro item swaps its title and price for the purchased text.
		Assert.True(pro.purchasedText.gameObject.active && !pro.titleText.gameObject.active && !pro.priceText.gameObject.active);
		Assert.False(biscuits.purchasedText.gameObject.active);
		AssertNoErrors();
	}

	[Fact]
	public void RestoreTurnsProModeAdsOffOrSaysItFailed()
	{
		MakeMenu();
		UIButton restore = MakeButton(Make<SettingsPage>("Settings"), "RestorePurchases", Vector3.zero);
		// With nothing owned, restore fails. Once the pro product is owned, restore sets
		// RemoveAdsPurchased to 1 without counting a purchase.
		Press(restore);
		Engine.RunFrames(2);
		Assert.Equal("Restore Purchases Failed", Device.Alerts.Single().title);
		Fuse.Config["proMode.purchaseKey"] = "test.pro";
		Store.RegisterOwned("test.pro");
		Press(restore);
		Engine.RunFrames(2);
		Assert.Equal("Restored Pro Mode", Device.Alerts.Last().title);
		Assert.Equal(1, PlayerPrefs.GetInt("RemoveAdsPurchased"));
		Assert.Equal(0, Score.purchasesMade);
		AssertNoErrors();
	}

	[Fact]
	public void StorePageButtonsPayTheLikeRewardAfterItsWaitAndShowTheBakerList()
	{
		MakeMenu();
		StoreManager store = StoreManager.main;
		GameObject liked = Make("Liked"), likeOffer = Make("Like offer"), baker = Make("Baker owned"), bakerOffer = Make("Baker offer");
		store.likeHideItemsEnabled.Add(liked);
		store.likeHideItemsDisabled.Add(likeOffer);
		store.biscuitBakerHideItemsEnabled.Add(baker);
		store.biscuitBakerHideItemsDisabled.Add(bakerOffer);
		NewMenuController.main.GoToStore();
		Engine.RunSeconds(1.5f);
		// On entering the store, neither reward is owned, so the "Enabled" lists are hidden and
		// the "Disabled" lists are shown.
		Assert.False(liked.active || baker.active);
		Assert.True(likeOffer.active && bakerOffer.active);
		// The like button opens a URL and shows the loading block. Its 500 biscuits arrive between
		// 4.5 s and 5.5 s later, and then the like lists swap.
		Press(MakeButton(store, "StoreButtonFacebook", Vector3.zero, parameter: "like"));
		Assert.True(LoadingBlock.main.gameObject.active);
		Assert.NotEmpty(Engine.OpenedUrls);
		Engine.RunSeconds(4.5f);
		Assert.Equal(0, Score.biscuits);
		Engine.RunSeconds(1f);
		Assert.Equal(500, Score.biscuits);
		Assert.False(LoadingBlock.main.gameObject.active);
		Assert.True(liked.active);
		Assert.False(likeOffer.active);
		// The baker button swaps the baker lists.
		Press(MakeButton(store, "StoreButtonBiscuitBaker", new Vector3(2, 0, 0)));
		Engine.RunFrames(2);
		Assert.True(baker.active);
		Assert.False(bakerOffer.active);
		AssertNoErrors();
	}

	[Fact]
	public void InterstitialIsAskedForOnReturnAndNoAdIsShown()
	{
		Fuse.Config["InterstitialAdsDisabled"] = "0";
		NewMenuController.displayPanelOnLaunch = "Store";
		MakeMenu();
		Engine.RunFrames(3);
		// With ads on and the store panel shown at launch, the only Fuse request is the
		// availability check, and no ad is shown.
		Assert.Equal(new[] { "Fuse.CheckAdAvailable" }, Ads.Requests.Where(r => r.StartsWith("Fuse")));
		Assert.False(NewMenuController.main.adShowing);
		AssertNoErrors();
	}

	[Fact]
	public void FreeBiscuitsOfferFindsNoAdHidesItsButtonAndPaysNothing()
	{
		MakeCamera();
		Make<SpinnyBoard3D>("Spinny Board");
		Make<LoadingBlock>("Loading Block");
		Make<ZombieControl>("Zombie");
		var menu = Wired<InGameMenuController>("In-game menu");
		// The reversed tween scales the free-biscuits button to zero over 0.3 s. The test expects
		// it to play when the offer finds no ad.
		var hide = menu.bribeButtonFreeBiscuits.AddComponent<iTweenEvent>();
		hide.tweenName = "GetFreeBiscuitsEventReversed";
		hide.values = iTween.Hash("scale", Vector3.zero, "time", 0.3f);
		Press(MakeButton(menu, "PlayAd", Vector3.zero));
		Engine.RunSeconds(0.5f);
		Assert.Contains("SuperSonic.showBrandConnect", Ads.Requests);
		Assert.Equal(Vector3.zero, menu.bribeButtonFreeBiscuits.transform.localScale);
		// No ad was watched, so no biscuits are paid.
		Assert.Equal(0, Score.biscuits);
		AssertNoErrors();
	}

	[Fact]
	public void InterstitialTimingRules()
	{
		MakeMenu();
		// CanShowAd is private, so it is called through reflection.
		MethodInfo canShowAd = typeof(NewMenuController).GetMethod("CanShowAd", BindingFlags.NonPublic | BindingFlags.Instance);
		bool Allowed() { return (bool)canShowAd.Invoke(NewMenuController.main, null); }
		Assert.False(Allowed()); // off unless the remote config turns ads on
		Fuse.Config["InterstitialAdsDisabled"] = "0";
		// A bought remove-ads blocks ads even when they are turned on remotely.
		PlayerPrefs.SetInt("RemoveAdsPurchased", 1);
		Assert.False(Allowed());
		PlayerPrefs.SetInt("RemoveAdsPurchased", 0);
		// Times are in seconds: 2 before the first ad ever, 3 before the first ad of a session,
		// and 600 between ads. At 2.1 s only the first wait has passed. At 3.1 s both have.
		Fuse.Config["elapsedTimeBeforeFirstAd"] = "2";
		Fuse.Config["elapsedTimeBeforeFirstAdOfSession"] = "3";
		Fuse.Config["elapsedTimeBetweenAds"] = "600";
		Assert.False(Allowed()); // the first ad ever waits for its time
		Engine.RunSeconds(2.1f);
		Assert.False(Allowed()); // the first ad of a session waits for its own time
		Engine.RunSeconds(1f);
		Assert.True(Allowed());
		// An allowed ad records that the player has seen one and starts the 600 s gap, so an
		// immediate second check is refused.
		Assert.Equal(1, PlayerPrefs.GetInt("PlayerHasSeenAd"));
		Assert.False(Allowed()); // then the time between ads
	}
}
