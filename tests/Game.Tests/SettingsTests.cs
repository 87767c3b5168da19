/*
 * Runs the settings page and the preference widgets through a built menu and simulated presses.
 * The first test puts link, restore, logout and close buttons under the page's contents, opens the
 * page, and checks the opened web pages, the restore alert, the Facebook sign-out and the offers
 * request made on close. The second checks that toggles and a checkbox start from their defaults
 * and store 0 or 1 under their keys when pressed. It also checks that the mute toggle keeps the
 * listener volume at zero, even after the toggle is switched off and on.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SettingsTests : SceneTest
{
	public SettingsTests()
	{
		// xUnit makes a new instance for each test, so every test starts from reset menu statics.
		ResetMenuStatics();
	}

	[Fact]
	public void TheSettingsPageOpensItsLinksSignsOutAsksTheStoreToRestoreAndCloses()
	{
		NewMenuController menu = MakeMenu();
		SettingsPage settings = menu.settingsMenu;
		settings.cyritixWebsiteUrl = "site";
		settings.eulaUrl = "eula";
		settings.tosUrl = "tos";
		settings.privacyPolicyUrl = "privacy";
		Transform list = settings.menuContents.transform;
		string[] buttons = { "GoToBrinonorWebsite", "EulaLink", "TosLink", "PrivacyPolicyLink", "RestorePurchases", "CloseSettingsPage" };
		// Buttons sit 1.5 units apart starting at x = -4 (-4, -2.5, -1, 0.5, 2, 3.5), so no two of
		// them overlap.
		for (int i = 0; i < buttons.Length; i++) MakeButton(settings, buttons[i], new Vector3(i * 1.5f - 4, 2, 0), list);
		settings.facebookLogoutButton = MakeButton(settings, "LogOutOfFacebook", new Vector3(2, -2, 0), list);
		tk2dTextMesh logout = settings.facebookLogoutButton.gameObject.AddComponent<tk2dTextMesh>();
		// The contents start inactive, so opening the page has to switch them on.
		list.gameObject.SetActiveRecursively(false);
		UIButton open = MakeButton(menu, "ActivateSettingsMenu", new Vector3(-4, 3, 0), menu.frontMenu);
		// With an open Facebook session, the logout label reads "Log out of Facebook" once the
		// page opens.
		FacebookService.SessionOpen = true;
		Engine.RunFrames(2);
		Press(open);
		Engine.RunSeconds(2.5f);
		Assert.True(settings.menuContents.submenuActive);
		Assert.Equal("Log out of Facebook", logout.text);
		// Take(5) presses the four links and Restore Purchases and leaves Close for last. No
		// product is owned, so the restore fails.
		foreach (string button in buttons.Take(5)) Press(list.Find(button + " Button"));
		Assert.Equal(new[] { "site", "eula", "tos", "privacy" }, Device.WebPages);
		Engine.RunFrames(1);
		Assert.Equal("Restore Purchases Failed", Device.Alerts.Single().title);
		// Logging out ends the session, changes the label and turns off the button's collider.
		Press(logout);
		Engine.RunFrames(1);
		Assert.False(FacebookBinding.isSessionValid());
		Assert.Equal("Logged out of Facebook", logout.text);
		Assert.False(logout.collider.enabled);
		Press(list.Find("CloseSettingsPage Button"));
		Engine.RunSeconds(2.5f);
		// Closing hides the contents, the page's collider and its background, and asks for the
		// bottom-left offers UI.
		Assert.False(settings.menuContents.submenuActive || settings.collider.enabled || settings.background.gameObject.active);
		Assert.Contains("Offers.activateOffersUI BottomLeft", Ads.Requests);
		AssertNoErrors();
	}

	[Fact]
	public void TogglesKeepTheirStateUnderTheirKeysAndWithSoundOffTheVolumeStaysAtZero()
	{
		MakeCamera();
		Make<AudioMuter>("Audio Muter");
		// Builds a toggle that stores under its key, with the given default, On and Off children,
		// and a button at x.
		System.Func<string, bool, float, ToggleButton> toggle = (key, on, x) => Build<ToggleButton>(key, t =>
		{
			t.settingsKey = key;
			t.defaultOn = on;
			t.stateOn = Make("On", Vector3.zero, t.transform);
			t.stateOff = Make("Off", Vector3.zero, t.transform);
			MakeButton(t, "Toggle", new Vector3(x, 0, 0), t.transform);
		});
		ToggleButton sound = toggle("MuteSetting", true, -2), tickets = toggle("NotificationsTicketsFull", false, 2);
		var check = Build<CheckboxButton>("Checkbox", c => c.checkIcon = Make("Tick", Vector3.zero, c.transform));
		MakeButton(check, "Toggle", new Vector3(0, 2, 0), check.transform);
		// The label reads the int preference "Biscuits". With nothing stored it shows "Error".
		var biscuits = Build<SetTextByPlayerPref>("Biscuit Count", s => { s.playerPrefName = "Biscuits"; s.myType = SetTextByPlayerPref.PlayerPrefDataType.Int; });
		biscuits.gameObject.AddComponent<tk2dTextMesh>();
		Engine.RunFrames(2);
		// Defaults are written on start: MuteSetting defaults on (1, volume 1) and the ticket
		// notice defaults off (0).
		Assert.Equal((1, 0), (PlayerPrefs.GetInt("MuteSetting"), PlayerPrefs.GetInt("NotificationsTicketsFull")));
		Assert.True(sound.stateOn.active && tickets.stateOff.active && AudioListener.volume == 1);
		Assert.False(check.checkIcon.active);
		Assert.Equal("Error", biscuits.GetComponent<tk2dTextMesh>().text);
		foreach (Component c in new Component[] { sound, tickets, check }) Press(c.GetComponentInChildren<UIButton>());
		// Set after the presses. By the next frame the label shows it with a thousands separator,
		// so 12345 becomes "12,345".
		Score.biscuits = 12345;
		Engine.RunFrames(1);
		// Each press flips its stored value. MuteSetting 1→0 turns sound off, and the ticket
		// notice goes 0→1.
		Assert.Equal((0, 1), (PlayerPrefs.GetInt("MuteSetting"), PlayerPrefs.GetInt("NotificationsTicketsFull")));
		Assert.True(sound.stateOff.active && tickets.stateOn.active && check.checkIcon.active);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("12,345", biscuits.GetComponent<tk2dTextMesh>().text);
		// After the volume is forced back to 1 and the toggle is switched off and on, the stored
		// mute is applied again within one frame.
		AudioListener.volume = 1;
		sound.gameObject.active = false;
		sound.gameObject.active = true;
		Engine.RunFrames(1);
		Assert.True(sound.stateOff.active);
		Assert.Equal(0f, AudioListener.volume);
		AssertNoErrors();
	}
}
