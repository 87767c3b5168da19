// Stand-in for the Prime31 Etcetera plug-in (alerts, review request, web page, advertising id).
// Nothing is shown: each call is recorded in StandIn.Device for a test to read.
using System.Collections.Generic;
using StandIn;

public static class EtceteraBinding
{
	public static void showAlertWithTitleMessageAndButtons(string title, string message, string[] buttons)
	{
		Device.Alerts.Add((title, message, buttons));
	}

	public static void askForReview(string title, string message, string iTunesAppId) { Device.ReviewRequests.Add(iTunesAppId); }

	public static void showWebPage(string url, bool showControls) { Device.WebPages.Add(url); }

	public static string advertisingIdentifier() { return Device.AdvertisingId; }
}

namespace StandIn
{
	/// <summary>Records of the device services (Etcetera, EtceteraTwo).</summary>
	public static class Device
	{
		public static readonly List<(string title, string message, string[] buttons)> Alerts = new List<(string, string, string[])>();
		/// <summary>The app id of each review request.</summary>
		public static readonly List<string> ReviewRequests = new List<string>();
		public static readonly List<string> WebPages = new List<string>();
		/// <summary>Local notifications scheduled and not cancelled since.</summary>
		public static readonly List<(int secondsFromNow, string body, string action)> Notifications = new List<(int, string, string)>();
		public static int NotificationCancels;
		public static string AdvertisingId = LocalAdvertisingId;

		const string LocalAdvertisingId = "00000000-0000-0000-0000-000000000000";

		static Device()
		{
			Engine.Resetting += () =>
			{
				Alerts.Clear();
				ReviewRequests.Clear();
				WebPages.Clear();
				Notifications.Clear();
				NotificationCancels = 0;
				AdvertisingId = LocalAdvertisingId;
			};
		}
	}
}
