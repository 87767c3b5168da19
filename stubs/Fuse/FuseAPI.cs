// Stand-in for the Fuse SDK (session, remote config, analytics, interstitial ads, account). The
// session starts on a later frame, the config is StandIn.Fuse.Config, no ad is ever available and
// everything sent is recorded in StandIn.Analytics.Fuse.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

public static class FuseAPI
{
	public class Mail { }

	public class Friend { }

	public enum AccountType { NONE }

	public static event Action SessionStartReceived;
	public static event Action<int> SessionLoginError;
	public static event Action<int, int> AdAvailabilityResponse;
	public static event Action AdWillClose;
#pragma warning disable 67 // nothing here verifies purchases, sends mail, friends or account logins
	public static event Action<bool, string, string> PurchaseVerification;
	public static event Action<List<Mail>, string> MailListReceived;
	public static event Action<AccountType, string> AccountLoginComplete;
	public static event Action<List<Friend>> FriendsListUpdated;
#pragma warning restore 67

	public static void StartSession(string gameId)
	{
		int? error = Fuse.sessionError;
		Fuse.sessionError = null;
		Engine.Later(() =>
		{
			if (error.HasValue) SessionLoginError?.Invoke(error.Value);
			else SessionStartReceived?.Invoke();
		});
	}

	public static string GetGameConfigurationValue(string key)
	{
		return Fuse.Config.TryGetValue(key, out string value) ? value : null;
	}

	public static void RegisterEvent(string message) { Send("RegisterEvent", message, null); }

	public static void RegisterEvent(string message, Hashtable values) { Send("RegisterEvent", message, values); }

	public static int RegisterEvent(string name, string paramName, string paramValue, Hashtable variables)
	{
		Hashtable values = new Hashtable(variables) { [paramName] = paramValue };
		Send("RegisterEvent", name, values);
		return 0;
	}

	public static int RegisterEvent(string name, string paramName, string paramValue, string variableName, double variableValue)
	{
		Send("RegisterEvent", name, new Hashtable { { paramName, paramValue }, { variableName, variableValue } });
		return 0;
	}

	public static void RegisterCurrency(int type, int balance) { Send("RegisterCurrency", type.ToString(), new Hashtable { { "balance", balance } }); }

	public static void RegisterLevel(int level) { Send("RegisterLevel", level.ToString(), null); }

	public static void FacebookLogin(string facebookId, string name, string accessToken) { Send("FacebookLogin", facebookId, new Hashtable { { "name", name } }); }

	public static void DeviceLogin(string alias) { Send("DeviceLogin", alias, null); }

	public static void DisplayNotifications() { Send("DisplayNotifications", null, null); }

	public static void FuseAPI_RegisterForPushNotifications() { Send("RegisterForPushNotifications", null, null); }

	public static void CheckAdAvailable()
	{
		Ads.Requests.Add("Fuse.CheckAdAvailable");
		Engine.Later(() => AdAvailabilityResponse?.Invoke(0, 0));
	}

	/// <summary>With no ad to show, the ad closes at once.</summary>
	public static void ShowAd()
	{
		Ads.Requests.Add("Fuse.ShowAd");
		Engine.Later(() => AdWillClose?.Invoke());
	}

	static void Send(string call, string name, IDictionary values) { Analytics.Fuse.Add((call, name, values)); }
}

namespace StandIn
{
	/// <summary>Controls of the Fuse server side: remote config values and a refused session.</summary>
	public static class Fuse
	{
		/// <summary>Remote config: key → value; empty unless a test sets values.</summary>
		public static readonly Dictionary<string, string> Config = new Dictionary<string, string>();
		internal static int? sessionError;

		static Fuse() { Engine.Resetting += () => { Config.Clear(); sessionError = null; }; }

		/// <summary>The next StartSession answers SessionLoginError with this code.</summary>
		public static void FailNextSession(int error = 1) { sessionError = error; }
	}
}
