/*
 * Holds one public static identifier string per achievement, each a dotted id with the same prefix
 * as the leaderboard id in AchievementManager.ReportScore.
 */
using UnityEngine;

public class Achievement {
	
	/// <summary>
	/// These fields are not readonly, so any code can replace a value.
	/// AchievementManager.LogAchievement builds its PlayerPrefs completion key from the id it is
	/// given, so an id whose string changes starts with no completion flag and is reported again.
	/// </summary>
	public static string ZombieSniper = "com.zalrizo.zombiehighdive.zombiesniper";
	public static string SeeingStars = "com.zalrizo.zombiehighdive.seeingstars";
	public static string RockHead = "com.zalrizo.zombiehighdive.rockhead";
	public static string UseYourHead = "com.zalrizo.zombiehighdive.useyourhead";
	public static string HeadBanger = "com.zalrizo.zombiehighdive.headbanger";
	public static string WetFeet = "com.zalrizo.zombiehighdive.wetfeet";
	public static string ILovethePool = "com.zalrizo.zombiehighdive.ilovethepool";
	public static string DiveMaster = "com.zalrizo.zombiehighdive.divemaster";
	public static string WaytoGo = "com.zalrizo.zombiehighdive.waytogo";
	public static string NoMoreRookies = "com.zalrizo.zombiehighdive.nomorerookies";
	public static string WhosLaughingnow = "com.zalrizo.zombiehighdive.whoslaughingnow";
	public static string DiveLikeanAce = "com.zalrizo.zombiehighdive.divelikeanace";
	public static string TopGun = "com.zalrizo.zombiehighdive.topgun";
	public static string FiveMinutesofFame = "com.zalrizo.zombiehighdive.fiveminutesoffame";
	public static string SocialZombie = "com.zalrizo.zombiehighdive.socialzombie";
	public static string TheGreatest = "com.zalrizo.zombiehighdive.thegreatest";
	public static string SportsAgent = "com.zalrizo.zombiehighdive.sportsagent";
	public static string MouseintheHouse = "com.zalrizo.zombiehighdive.mouseinthehouse";
	public static string Eggtraordinary = "com.zalrizo.zombiehighdive.eggstaordinary";
	public static string OnTopoftheWorld = "com.zalrizo.zombiehighdive.ontopoftheworld";
	public static string NibbleThat = "com.zalrizo.zombiehighdive.nibblethat";
	public static string HighRoller = "com.zalrizo.zombiehighdive.highroller";
}
