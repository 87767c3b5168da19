// Stand-in for the Prime31 Facebook plug-in: a local player signs in without credentials, and the
// graph is a local store of friends and scores (StandIn.FacebookService) answered on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using StandIn;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }

	public static class Utils
	{
		public static void logObject(object obj) { UnityEngine.Debug.Log(Format(obj)); }

		static string Format(object obj)
		{
			if (obj is IDictionary d) return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Format(d[k]))) + "}";
			if (obj is IList l) return "[" + string.Join(", ", l.Cast<object>().Select(Format)) + "]";
			return obj == null ? "null" : obj.ToString();
		}
	}
}

public enum FacebookSessionDefaultAudience { Friends }

public class P31Error
{
	public string message;

	public override string ToString() { return message; }
}

public class FacebookMeResult
{
	public string id;
	public string name;
}

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;

	static FacebookManager() { Engine.Resetting += () => { sessionOpenedEvent = reauthorizationSucceededEvent = null; loginFailedEvent = reauthorizationFailedEvent = null; }; }

	internal static void SessionOpened() { sessionOpenedEvent?.Invoke(); }
	internal static void Reauthorized() { reauthorizationSucceededEvent?.Invoke(); }
	internal static void LoginFailed(string message) { loginFailedEvent?.Invoke(new P31Error { message = message }); }
	internal static void ReauthorizationFailed(string message) { reauthorizationFailedEvent?.Invoke(new P31Error { message = message }); }
}

public static class FacebookBinding
{
	/// <summary>
	/// This does nothing in this stub; the real plug-in's init sets up the native Facebook SDK.
	/// </summary>
	public static void init() { }

	public static void login()
	{
		bool refuse = FacebookService.refuseNext;
		FacebookService.refuseNext = false;
		Engine.Later(() =>
		{
			if (refuse)
			{
				FacebookManager.LoginFailed("The user refused the login");
				return;
			}
			FacebookService.SessionOpen = true;
			if (!FacebookService.Permissions.Contains("basic_info")) FacebookService.Permissions.Add("basic_info");
			FacebookManager.SessionOpened();
		});
	}

	public static void logout()
	{
		FacebookService.SessionOpen = false;
		FacebookService.Permissions.Clear();
	}

	public static bool isSessionValid() { return FacebookService.SessionOpen; }

	public static string getAccessToken() { return FacebookService.SessionOpen ? FacebookService.AccessToken : ""; }

	public static object getSessionPermissions() { return FacebookService.Permissions.Cast<object>().ToList(); }

	/// <summary>
	/// Here every requested permission is granted without the player being asked, provided a
	/// session is open; the real plug-in shows Facebook's permission prompt.
	/// </summary>
	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		Engine.Later(() =>
		{
			if (!FacebookService.SessionOpen)
			{
				FacebookManager.ReauthorizationFailed("No open session");
				return;
			}
			FacebookService.Permissions.AddRange(permissions.Except(FacebookService.Permissions));
			FacebookManager.Reauthorized();
		});
	}

	/// <summary>
	/// Both dialog calls only record their arguments here; the real plug-in opens Facebook's dialog
	/// on the device.
	/// </summary>
	public static void showDialog(string dialogType, Dictionary<string, string> options) { FacebookService.Dialogs.Add((dialogType, options)); }

	public static void showFacebookShareDialog(Dictionary<string, object> parameters) { FacebookService.ShareDialogs.Add(parameters); }
}

public class Facebook
{
	static readonly Facebook shared = new Facebook();

	public static Facebook instance { get { return shared; } }

	/// <summary>Answers the "fql" friends-and-scores query and a posted "&lt;id&gt;/scores" from the local store.</summary>
	public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		// Only the fql query and a posted score with a "score" parameter are answered here, and
		// every other request fails with an error; the real plug-in sends each request to the
		// Graph API.
		string error = null;
		object result = null;
		if (!FacebookService.SessionOpen) error = "An active access token must be used to query information about the current user.";
		else if (httpMethod == HTTPVerb.GET && graphPath == "fql") result = FacebookService.FqlResult();
		else if (httpMethod == HTTPVerb.POST && graphPath.EndsWith("/scores") && parameters.ContainsKey("score"))
		{
			FacebookService.Scores[graphPath.Substring(0, graphPath.Length - "/scores".Length)] = Convert.ToInt32(parameters["score"]);
			result = true;
		}
		else error = "Unsupported request: " + httpMethod + " " + graphPath;
		Engine.Later(() => completionHandler(error, result));
	}

	public void getMe(Action<string, FacebookMeResult> completionHandler)
	{
		FacebookMeResult me = FacebookService.SessionOpen ? new FacebookMeResult { id = FacebookService.PlayerId, name = FacebookService.PlayerName } : null;
		Engine.Later(() => completionHandler(me == null ? "No open session" : null, me));
	}
}

namespace StandIn
{
	/// <summary>The Facebook session, the local graph of friends and scores, and the dialogs shown.</summary>
	public static class FacebookService
	{
		public const string AccessToken = "local-access-token";
		public static string PlayerId = LocalId;
		public static string PlayerName = LocalName;
		public static bool SessionOpen;
		public static readonly List<string> Permissions = new List<string>();
		/// <summary>User id → the value stored for its score (score × 1000 + level, as the game posts it).</summary>
		public static readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
		public static readonly List<(string dialog, Dictionary<string, string> options)> Dialogs = new List<(string, Dictionary<string, string>)>();
		public static readonly List<Dictionary<string, object>> ShareDialogs = new List<Dictionary<string, object>>();

		const string LocalId = "100000000000001", LocalName = "Local Player";
		static readonly List<(string id, string name, bool isAppUser)> friends = new List<(string, string, bool)>();
		internal static bool refuseNext;

		static FacebookService()
		{
			Engine.Resetting += () =>
			{
				PlayerId = LocalId;
				PlayerName = LocalName;
				SessionOpen = refuseNext = false;
				Permissions.Clear();
				Scores.Clear();
				Dialogs.Clear();
				ShareDialogs.Clear();
				friends.Clear();
			};
		}

		/// <summary>The next login is refused by the player: loginFailedEvent instead of a session.</summary>
		public static void RefuseNextLogin() { refuseNext = true; }

		public static void AddFriend(string id, string name, bool isAppUser = true) { friends.Add((id, name, isAppUser)); }

		/// <summary>The multi-query's answer: the player's and friends' rows, then the scores stored for them.</summary>
		internal static Dictionary<string, object> FqlResult()
		{
			var people = new[] { (id: PlayerId, name: PlayerName, isAppUser: true) }.Concat(friends).ToList();
			List<object> rows = people.Select(p => (object)new Dictionary<string, object>
			{
				{ "uid", p.id }, { "name", p.name }, { "first_name", p.name.Split(' ')[0] }, { "is_app_user", p.isAppUser }, { "me", PlayerId }
			}).ToList();
			List<object> scores = people.Where(p => Scores.ContainsKey(p.id))
				.Select(p => (object)new Dictionary<string, object> { { "user_id", p.id }, { "value", Scores[p.id] } }).ToList();
			return new Dictionary<string, object>
			{
				{ "data", new List<object>
					{
						new Dictionary<string, object> { { "name", "friends" }, { "fql_result_set", rows } },
						new Dictionary<string, object> { { "name", "scores" }, { "fql_result_set", scores } }
					}
				}
			};
		}
	}
}
