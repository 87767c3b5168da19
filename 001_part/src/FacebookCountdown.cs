using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The weekly tournament clock. A week starts at the reset, Monday 00:00 UTC, and is named by its
/// Monday's date ("yyyyMMdd"), which keys that week's saved high score.
/// </summary>
public class FacebookCountdown : MonoBehaviour
{
	static readonly DateTime firstReset = new DateTime(1970, 1, 5, 0, 0, 0, DateTimeKind.Utc);
	static readonly TimeSpan week = TimeSpan.FromDays(7);
	static FacebookCountdown instance;

	/// <summary>The scene's clock; one is made on first use where the scene has none (the leaderboard is a plain class).</summary>
	public static FacebookCountdown main
	{
		get
		{
			if (!instance)
				instance = new GameObject("FacebookCountdown").AddComponent<FacebookCountdown>();
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	public string GetWeekIdentifier()
	{
		return WeekIdentifierAt(DateTime.UtcNow);
	}

	public static TimeSpan CalculateTimeUntilReset()
	{
		return TimeUntilResetAt(DateTime.UtcNow);
	}

	public static string WeekIdentifierAt(DateTime utc)
	{
		return WeekStart(utc).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
	}

	public static TimeSpan TimeUntilResetAt(DateTime utc)
	{
		return WeekStart(utc) + week - utc;
	}

	static DateTime WeekStart(DateTime utc)
	{
		return firstReset + TimeSpan.FromTicks((utc - firstReset).Ticks / week.Ticks * week.Ticks);
	}
}
