// Stand-in for the terms / age-gate SDK. Nothing is shown: the player's answer comes from
// StandIn.AgeGate.Answer, sent by SendMessage to the object and method the game registered.
using System.Collections.Generic;
using StandIn;

public static class Terms
{
	public enum ComplianceLevel { HIGH }

	public enum AgeVerificationCallbackIdentifier { CriteriaMet, CriteriaNotMet }

	public static void initialiseTermsSession(bool testMode, bool debugLogging, ComplianceLevel level) { AgeGate.Initialised = true; }

	public static void showTermsUI() { AgeGate.Shown = true; }

	public static void registerForTermsNotification(AgeVerificationCallbackIdentifier id, string gameObjectName, string methodName)
	{
		AgeGate.receivers[id] = (gameObjectName, methodName);
	}
}

namespace StandIn
{
	/// <summary>The age gate: whether it was set up and shown, and the player's answer.</summary>
	public static class AgeGate
	{
		public static bool Initialised;
		/// <summary>True from showTermsUI until the player answers.</summary>
		public static bool Shown;
		internal static readonly Dictionary<Terms.AgeVerificationCallbackIdentifier, (string gameObject, string method)> receivers =
			new Dictionary<Terms.AgeVerificationCallbackIdentifier, (string, string)>();

		static AgeGate() { Engine.Resetting += () => { Initialised = Shown = false; receivers.Clear(); }; }

		/// <summary>The player's answer, sent to the receiver registered for CriteriaMet or CriteriaNotMet.</summary>
		public static void Answer(bool criteriaMet)
		{
			Shown = false;
			var id = criteriaMet ? Terms.AgeVerificationCallbackIdentifier.CriteriaMet : Terms.AgeVerificationCallbackIdentifier.CriteriaNotMet;
			if (!receivers.TryGetValue(id, out var to)) return;
			UnityEngine.GameObject target = UnityEngine.GameObject.Find(to.gameObject);
			if (target != null) target.SendMessage(to.method);
			else UnityEngine.Debug.LogError("SendMessage: object " + to.gameObject + " not found!");
		}
	}
}
