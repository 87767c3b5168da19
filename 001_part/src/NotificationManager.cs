using System;
using UnityEngine;

public class NotificationManager : MonoBehaviour {
	
	string ticketsRefilledText = "All of your tickets are now restored.";
	string ticketsRefilledBeatFriendsMessage = "You're only {points} points behind {name}. Go catch them!";
	string weeklyCompetitionAlmostOverText = "The weekly competition is almost over!";
	string weeklyCompetitionOverText = "New weekly competition has started!";
	string dailyDiveOpenedText = "The daily dive event is now open!";

	int shortHaventPlayedSeconds = 259200; //3 days
	int mediumHaventPlayedSeconds = 432000; //5 days
	int longHaventPlayedSeconds = 604800; //7 days
	int fourtheenlongHaventPlayedSeconds = 1209600; //14 days
	int thirthylongHaventPlayedSeconds = 2592000; //30 days
	int warningDurationBeforeWeeklyCompetitionEnds = 86400; //1 day

	string shortHaventPlayedText = "Hey, you haven't played in a while. How about a dive?"; //3 days
	string mediumHaventPlayedText = "It has been quite some time since you've had a dive. Why not go for one now?"; //5 days
	string longHaventPlayedText = "We haven't seen you here in ages. How about you come on back and go for a dive?"; //7 days

	string buttonText = "Play";

	/// <summary>
	/// Clears any notifications left from an earlier session, so none fire while the game is
	/// running.
	/// </summary>
	void Awake () {
		EtceteraTwoBinding.cancelAllLocalNotifications ();
	
		DontDestroyOnLoad (gameObject);
	}

	void Update() {
		// Pressing N schedules the full set at once, without a pause.
		if (Input.GetKeyDown (KeyCode.N)) {
			ScheduleNotifications ();
		}
	}

	/// <summary>
	/// Notifications exist only while the app is in the background: pausing schedules them and
	/// resuming cancels them all.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (pause) {
			//This is when you schedule the notifications (On application pause)
			Debug.Log ("Pausing application. Scheduling notifications.");
			ScheduleNotifications ();

		} else {
			//when the game comes in to focus again, we have to clear all the notifications
			Debug.Log ("Resuming application. Clearing notifications.");
	        EtceteraTwoBinding.cancelAllLocalNotifications();
		}
	}

	void ScheduleNotifications() {
		// Remote config replaces the three-day delay and text on every scheduling pass; the
		// defaults match the field initializers.
		shortHaventPlayedSeconds = FuseConfig.GetInt ("Havent_Played_Notification_Seconds", 259200); //3 days
		shortHaventPlayedText = FuseConfig.GetString ("Havent_Played_Notification_Text", "Hey, you haven't played in a while. How about a dive?"); //3 days

		if (PlayerPrefs.GetInt("NotificationsTicketsFull", 1) == 1) {
			TimeSpan timeUntil = Tickets.GetTimeUntilTicketsFullyRefilled ();
			
			string ticketMessage = AddBeatFriendMessageToText (ticketsRefilledText);
			
			// Only future times are scheduled. Convert.ToInt32 rounds to the nearest second and
			// throws above int.MaxValue seconds.
			if (timeUntil.TotalSeconds > 0) {
				EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(timeUntil.TotalSeconds), ticketMessage, buttonText);
			}
		}
		
		if (PlayerPrefs.GetInt("NotificationsTournaments", 1) == 1) {

			TimeSpan timeUntil = FacebookCountdown.CalculateTimeUntilReset();

			if (timeUntil.TotalSeconds > 0) {
				
				//This is to schedule the moment the tournament ends
				EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(timeUntil.TotalSeconds), weeklyCompetitionOverText, buttonText);
				
				//We also remove 24 hours to notify 24 hours BEFORE the time
				TimeSpan moveTime =  new TimeSpan(timeUntil.Ticks); //Copy value, not reference
				// Example: a reset in 30 hours (108000 s) minus 86400 s puts the warning at 21600
				// s, six hours from now.
				moveTime -= new TimeSpan(0,0,0, warningDurationBeforeWeeklyCompetitionEnds);
				
				//The competition might end sooner than that, and since we can't provide negative amount, we need to check for that
				if (moveTime.TotalSeconds > 0) {
					EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(moveTime.TotalSeconds), weeklyCompetitionAlmostOverText, buttonText);
				}
			}

			SequenceCollection dailyDiveCollection = SequenceCollection.FindByMode(ModeType.Daily);
			
			if (dailyDiveCollection != null) 
			{	
				if (dailyDiveCollection.DailyDiveOpened() == false) 
				{
					//the daily dive has not opened and the play has played this game mode (i.e. has unlocked it)
					
					if (SequenceCollection.HasPlayedMode(ModeType.Daily)) 
					{
						TimeSpan timeUnitlDailyDiveOpens = dailyDiveCollection.GetTimeUntilOpened();

						Debug.Log("NOTIFYING THAT DAILY DIVE IS OPEN IN: " + timeUnitlDailyDiveOpens);

						if (timeUnitlDailyDiveOpens.TotalSeconds > 0) 
						{
							EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(timeUnitlDailyDiveOpens.TotalSeconds), dailyDiveOpenedText, buttonText);
						}
					}
				}
			}
		}

		// Havent played in a while
		if(PlayerPrefs.GetInt("NotificationTimeRemaining", 1) == 1)
		{
			// All five are counted from the moment of pausing. The 14 and 30 day reminders reuse
			// the seven-day text.
			EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(shortHaventPlayedSeconds), shortHaventPlayedText, buttonText);	
			EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(mediumHaventPlayedSeconds), mediumHaventPlayedText, buttonText);
			EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(longHaventPlayedSeconds), longHaventPlayedText, buttonText);
			EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(fourtheenlongHaventPlayedSeconds), longHaventPlayedText, buttonText);
			EtceteraTwoBinding.scheduleLocalNotification(Convert.ToInt32(thirthylongHaventPlayedSeconds), longHaventPlayedText, buttonText);
		}

	}
	
	private string AddBeatFriendMessageToText(string text) {
		
		if (FacebookLeaderboard.main != null && FacebookLeaderboard.main.GetMe() != null) {
			FacebookFriend friend = FacebookLeaderboard.main.GetNextFriendInList();
			
			if (friend != null) {
				int friendScore = friend.score;
				int playerScore = FacebookLeaderboard.main.GetMe().score;
				
				// If the friend's score is not above the player's, this is zero or negative and
				// goes into the text unchanged.
				int difference = friendScore - playerScore;
				
				return text + " " + ticketsRefilledBeatFriendsMessage.Replace("{points}", difference.ToString()).Replace("{name}", friend.firstName);
			}
		}
		
		return text;
	}
}
