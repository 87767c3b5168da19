/*
 * Keeps one shared leaderboard of the player's Facebook friends and their weekly scores. Load
 * sends one FQL multi-query for friends and scores. OnGetFriendsComplete then fills
 * facebookFriends, marks the row whose uid matches the query's me() column as the player, and
 * decodes each posted score. GetSortedLeaderboard ranks only app users, GetSortedLeaderboardInGame
 * builds a three-row strip around the live score, and SaveHighScore compares a finished run
 * against friends before posting it. Scores go to Facebook as score*1000 plus the player level,
 * and a weekly PlayerPrefs key holds a score until its post succeeds.
 */
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Prime31;

public class FacebookLeaderboard
{
    public static int NUM_FAKE_FRIENDS = 5;
    /// <summary>
    /// Created by the first Load that passes its checks and stays null until then, which
    /// FacebookPage.UpdatePageInGame checks for.
    /// </summary>
    public static FacebookLeaderboard main;
    /// <summary>
    /// Set while a friends request is out so Load does not send a second one; OnGetFriendsComplete
    /// clears it at its end, after parse errors too.
    /// </summary>
    public static bool isLoading;
    public List<FacebookFriend> facebookFriends = new List<FacebookFriend> ();
    /// <summary>
    /// Set by SaveHighScore to the highest-ranked friend the new score overtook, or null when none
    /// was overtaken.
    /// </summary>
    public FacebookFriend beatenFriend;
    public bool           isHighScore;
    public bool           isTopScore;
    /// <summary>
    /// The player's stored score as read at the start of the latest SaveHighScore call.
    /// </summary>
    public int            oldHighScore;
    public int            lastScore;
    CompleteCallback      loadCompletionDelegate;

    public static void Load ()
    {
        // Without a valid session nothing is requested and main is not created.
        if (!FacebookBinding.isSessionValid ()) return;
        if (isLoading) return;

        if (main == null)
        {
            main = new FacebookLeaderboard ();
        }

        isLoading = true;
        Dictionary<string, object> args = new Dictionary<string, object> ();
        args.Add ("access_token", FacebookBinding.getAccessToken ());
        // Two named FQL queries in one request: friend rows, each carrying the caller's own id in
        // the me column, and the friends' scores; the response lists both under data by name.
        args.Add ("q", "{'friends':'SELECT name,uid,is_app_user,first_name,me() FROM user WHERE uid IN (SELECT uid1,uid2 FROM friend WHERE uid1 = me())','scores':'SELECT user_id,value FROM score WHERE user_id IN (SELECT uid1,uid2 FROM friend WHERE uid1 = me())'}");

        // The callback is bound to main, so results land in the shared instance.
        Facebook.instance.graphRequest ("fql", Prime31.HTTPVerb.GET, args, main.OnGetFriendsComplete);
    }

    int GetScoreFromRawScore (int rawScore)
    {
        // Float division then floor strips the level part: 42007 / 1000 gives 42.
        return UnityEngine.Mathf.FloorToInt (rawScore / 1000.0f);
    }


    int GetLevelFromRawScore (int rawScore)
    {
        // The remainder after removing the score part: 42007 - 42*1000 gives level 7. The level
        // only survives the round trip when it is under 1000.
        return rawScore - GetScoreFromRawScore (rawScore) * 1000;
    }

    int EncodeLevelInHighScore (int score)
    {
        // Packs the current Score.level into the low three digits: score 42 at level 7 becomes
        // 42007.
        return score * 1000 + Score.level;
    }

    /// <summary>
    /// Parses the multi-query response into facebookFriends, then runs the new-friend reward check
    /// and the five-friend achievement whether or not parsing worked.
    /// </summary>
    void OnGetFriendsComplete (string error, object result)
    {
        if (error == null)
        {
            try
            {
                // The list is rebuilt on each load, so FacebookFriend objects from an earlier load
                // are dropped.
                facebookFriends.Clear ();
                Dictionary<string, object> dict = result as Dictionary<string, object> ;
                Prime31.Utils.logObject (result);
                List<object> list        = dict ["data"] as List<object>;
                List<object> friendResult = null;
                List<object> scoreResult  = null;

                // Result sets are found by their query name, not by position.
                for (int i = 0; i < list.Count; i++)
                {
                    Dictionary<string, object> entry = list [i] as Dictionary<string, object> ;
                    string type = Convert.ToString (entry ["name"]);

                    if (type.Equals ("friends"))
                    {
                        friendResult = entry ["fql_result_set"] as List<object>;
                    }

                    if (type.Equals ("scores"))
                    {
                        scoreResult = entry ["fql_result_set"] as List<object>;
                    }
                }
                Hashtable leaderboardResultParameters = new Hashtable (){
					{"NumberOfFriends", friendResult.Count}
				};
                StatisticsManager.RegisterEvent ("FacebookLoginSucceeded", leaderboardResultParameters);
                Prime31.Utils.logObject (friendResult);
                Prime31.Utils.logObject (scoreResult);
                for (int i = 0; i < friendResult.Count; i++)
                {
                    Dictionary<string, object> entry = friendResult [i] as Dictionary<string, object> ;
                    Prime31.Utils.logObject (entry);
                    FacebookFriend friend = new FacebookFriend ();
                    // me() yields the logged-in user's id on every row, so the row whose uid
                    // equals it is the player.
                    string         myId   = Convert.ToString (entry ["me"]);
                    friend.friendId = Convert.ToString (entry ["uid"]);
                    friend.friendName = Convert.ToString (entry ["name"]);
                    friend.firstName  = Convert.ToString (entry ["first_name"]);


                    friend.isAppUser  = Convert.ToBoolean (entry ["is_app_user"]);
                    friend.avatarUrl  = "https://graph.facebook.com/" + friend.friendId + "/picture?width=150&height=150";

                    if (friend.friendId.Equals (myId))
                    {
                        friend.isMe = true;
                    }
                    else
                    {
                        friend.isMe = false;
                    }

                    facebookFriends.Add (friend);
                }
                // Scores are applied after every friend is built so GetFriend can find each
                // user_id.
                for (int i = 0; i < scoreResult.Count; i++)
                {
                    Dictionary<string, object> entry = scoreResult [i] as Dictionary<string, object> ;
                    Prime31.Utils.logObject (entry);

                    string         userId = Convert.ToString (entry ["user_id"]);
                    FacebookFriend user   = GetFriend (userId);
                    var            score  = Convert.ToInt32 (entry ["value"]);
                    // For the player, a higher score saved locally this week wins over the server
                    // value. For example, local 50 against server 42007 (score 42) is re-encoded
                    // at the current level and posted again.
                    if (user.isMe)
                    {
                        var realScore = PlayerPrefs.GetInt ("MyHighScore" + FacebookCountdown.main.GetWeekIdentifier (), 0);
                        if (realScore > GetScoreFromRawScore (score))
                        {
                            score = EncodeLevelInHighScore (realScore);
                            SaveScore (realScore);
                        }
                    }

                    user.score = main.GetScoreFromRawScore (score);
                    user.level = main.GetLevelFromRawScore (score);
                    user.displayedScore = user.score;
                }
            }
            catch (Exception e)
            {
                // A malformed response is only logged and can leave facebookFriends partly filled.
                UnityEngine.Debug.Log (e);
            }
        }
        // Runs after errors too, on whatever the list holds.
        main.AwardBiscuitsForNewFriends ();
        if (main.facebookFriends.Count >= 5)
        {
            AchievementManager.LogAchievement (Achievement.SportsAgent);
        }
        isLoading = false;
    }

    /// <summary>
    /// Returns the ranked friend just above the player, or null when the player is first.
    /// </summary>
    public FacebookFriend GetNextFriendInList ()
    {
        List<FacebookFriend> friendList = GetSortedLeaderboard ();
        FacebookFriend       me         = GetMe ();
        int myIndex = friendList.IndexOf (me);
        if (myIndex == 0)
            return null;

        return friendList [myIndex - 1];
    }

    /// <summary>
    /// Zero-based slot a score would take among ranked friends; a tie places it below the existing
    /// entry. With scores 90, 50, 20, a score of 50 returns 2 and 100 returns 0, and a score below
    /// all returns the list count.
    /// </summary>
    public int GetRankOfScore (int score)
    {
        List<FacebookFriend> friendList = GetSortedLeaderboard ();
        int index = 0;
        foreach (FacebookFriend friend in friendList)
        {
            if (score > friend.score)
            {
                return index;
            }
            index++;
        }
        return index;
    }


    void postScoreSuccess (string error, object response)
    {
        Prime31.Utils.logObject (response);
        if (error == null)
        {
            UnityEngine.Debug.Log ("SUCCESSFULLY POSTED SCORE");
            // Clearing the weekly pending score stops OnGetFriendsComplete from posting it again
            // on the next load.
            PlayerPrefs.SetInt ("MyHighScore" + FacebookCountdown.main.GetWeekIdentifier (), 0);
        }
        else
        {
            UnityEngine.Debug.Log ("ERROR POSTING SCORE");
        }
    }

    // Dive biscuit multiplier
    // 1 + (N / 100)
    public float GetFriendDiveBiscuitMultiplier ()
    {
        // Ranked entries include the player, hence minus one: 4 entries give 3 friends and a
        // multiplier of 1.03.
        int numFriends = GetSortedLeaderboard().Count - 1;
        if (numFriends < 0) {
			numFriends = 0;		
		}
        return 1f + ((float)numFriends)/100.0f;
    }

    // Only friends with the app installed are ranked.
    public List<FacebookFriend> GetSortedLeaderboard ()
    {
        List<FacebookFriend> returnList = new List<FacebookFriend> ();
        foreach (FacebookFriend friend in facebookFriends)
        {
            if (!friend.isAppUser)
                continue;
            // Resets any in-game scaled value on the shared objects so later readers see real
            // scores.
            friend.displayedScore = friend.score;
            returnList.Add (friend);
        }

        // OrderByDescending is stable, so tied scores keep their facebookFriends order.
        returnList = returnList.OrderByDescending (
            c => c.score).ToList ();

        // Ranks start at 1 and are written onto the shared FacebookFriend objects.
        int rank = 1;
        foreach (FacebookFriend friend in returnList)
        {
            friend.rank = rank;
            rank++;
            if (friend.isMe)
            {
                // The player's row shows the live Score.level rather than the decoded one.
                friend.level = Score.level;
            }
        }
        return returnList;
    }

    /// <summary>
    /// Builds the three-row strip shown during a run: the player's live score plus a Previous Best
    /// copy of their stored score, among friends who use the app.
    /// </summary>
    public List<FacebookFriend> GetSortedLeaderboardInGame (int currentScore, int currentJumpIndex, int maxJumps, bool useActualScore = false)
    {
        foreach (FacebookFriend friend in facebookFriends)
        {
            if (!useActualScore)
            {
                // Scales each score by progress with integer division: score 1000, maxJumps 10 and
                // jump index 2 give 3 * 100 = 300. maxJumps must not be zero.
                friend.displayedScore = (currentJumpIndex + 1) * (friend.score / maxJumps);
            }
            else
            {
                friend.displayedScore = friend.score;
            }
        }
        // This sort uses the unscaled score; the final order comes from the displayedScore sort
        // below.
        List<FacebookFriend> sortedList = facebookFriends.OrderByDescending (
            c => c.score).ToList ();

        List<FacebookFriend> onlyFriendsWithApp = new List<FacebookFriend> ();
        foreach (FacebookFriend friend in sortedList)
        {
            if (friend.isAppUser)
            {
                onlyFriendsWithApp.Add (friend);
            }
        }
        FacebookFriend me = GetMe ();

        // fakeMe copies the player's stored result under the label Previous Best and is not
        // flagged as the player, so it sorts like any friend row.
        FacebookFriend fakeMe = new FacebookFriend ();
        fakeMe.avatarUrl = me.avatarUrl;
        fakeMe.displayedScore = me.displayedScore;
        fakeMe.firstName = me.firstName;
        fakeMe.friendId = me.friendId;
        fakeMe.friendName = "Previous Best";
        fakeMe.isAppUser = me.isAppUser;
        fakeMe.isMe = false;
        fakeMe.level = me.level;
        fakeMe.rank = me.rank;
        fakeMe.score = me.score;


        // newMe carries the live run score in both score fields.
        FacebookFriend newMe = new FacebookFriend ();
        newMe.avatarUrl = me.avatarUrl;
        newMe.displayedScore = currentScore;
        newMe.firstName = me.firstName;
        newMe.friendId = me.friendId;
        newMe.friendName = me.friendName;
        newMe.isAppUser = me.isAppUser;
        newMe.isMe = me.isMe;
        newMe.level = me.level;
        newMe.rank = me.rank;
        newMe.score = currentScore;
        List<FacebookFriend> finalReturnList = new List<FacebookFriend> ();

        // The shared player entry is swapped for the two copies, so only the copies appear in the
        // strip.
        onlyFriendsWithApp.Remove (me);
        onlyFriendsWithApp.Add (newMe);
        onlyFriendsWithApp.Add (fakeMe);
        // The final order uses displayedScore, which is the scaled or actual value set above.
        onlyFriendsWithApp = onlyFriendsWithApp.OrderByDescending (
            c => c.displayedScore).ToList ();



        // Three or fewer rows are all returned. Otherwise three rows centred on newMe are
        // returned, shifted at either end: with five rows, index 0 gives rows 0-2, index 4 gives
        // 2-4 and index 2 gives 1-3.
        if (onlyFriendsWithApp.Count <= 3)
        {
            foreach (FacebookFriend friend in onlyFriendsWithApp)
            {
                finalReturnList.Add (friend);
            }
        }
        else
        {
            int myIndex = onlyFriendsWithApp.IndexOf (newMe);
            if (myIndex == 0)
            {
                finalReturnList.Add (newMe);
                finalReturnList.Add (onlyFriendsWithApp [myIndex + 1]);
                finalReturnList.Add (onlyFriendsWithApp [myIndex + 2]);
            }
            else if (myIndex == (onlyFriendsWithApp.Count - 1))
            {
                finalReturnList.Add (onlyFriendsWithApp [myIndex - 2]);
                finalReturnList.Add (onlyFriendsWithApp [myIndex - 1]);
                finalReturnList.Add (newMe);

            }
            else
            {
                finalReturnList.Add (onlyFriendsWithApp [myIndex - 1]);
                finalReturnList.Add (newMe);
                finalReturnList.Add (onlyFriendsWithApp [myIndex + 1]);
            }
        }
        return finalReturnList;
    }

    /// <summary>
    /// Records a finished run: flags a high score and an overtaken friend, posts the score, stores
    /// it as this week's pending score and updates the player's entry.
    /// </summary>
    public void SaveHighScore (int highScore)
    {
        oldHighScore = GetHighScore ();
        if (highScore > oldHighScore)
        {
            // isHighScore is only set to true here, never cleared.
            isHighScore = true;
        }

        bool beatsAll    = true;
        bool beatsNoOne   = true;
        List<FacebookFriend> sortedList = GetSortedLeaderboard ();
        beatenFriend = null;
        // The list is sorted highest first, so beatenFriend is the highest-ranked other friend who
        // was at or above the old score and is below the new one.
        foreach (FacebookFriend friend in sortedList)
        {
            if ((beatenFriend == null) && (oldHighScore <= friend.score) && (highScore > friend.score) && (!friend.isMe))
            {
                beatenFriend = friend;
            }


            if (highScore <= friend.score)
            {
                beatsAll = false;
            }
            if (oldHighScore <= friend.score)
            {
                beatsNoOne = false;
            }
        }

        // Top score needs every ranked entry, the player's own included, to be below the new
        // score, and at least one entry to be at or above the old one.
        isTopScore = (!beatsNoOne) && beatsAll;


        // The weekly key keeps the score as pending; a successful post sets it back to 0, and
        // otherwise the next load posts it again.
        SaveScore (highScore);
        PlayerPrefs.SetInt ("MyHighScore" + FacebookCountdown.main.GetWeekIdentifier (), highScore);
        // GetMe returns null before a load has found the player, so a load must have succeeded
        // first.
        GetMe ().score = highScore;
        GetMe ().displayedScore = highScore;
        if (isHighScore)
        {
            AchievementManager.ReportScore (highScore);
        }
    }

    void SaveScore (int highScore)
    {
        Dictionary<string, object> args = new Dictionary<string, object> ();
        // The posted value carries the current Score.level in its low three digits.
        args.Add ("score", EncodeLevelInHighScore (highScore).ToString ());
        args.Add ("access_token", FacebookBinding.getAccessToken ());
        Facebook.instance.graphRequest (GetMe ().friendId + "/scores", Prime31.HTTPVerb.POST, args, postScoreSuccess);
    }


    public int GetHighScore ()
    {
        return GetMe ().score;
    }


    /// <summary>
    /// First entry flagged as the player, or null when none is.
    /// </summary>
    public FacebookFriend GetMe ()
    {
        foreach (FacebookFriend friend in facebookFriends)
        {
            if (friend.isMe)
            {
                return friend;
            }
        }
        return null;
    }

    public FacebookFriend GetFriend (string id)
    {
        foreach (FacebookFriend friend in facebookFriends)
        {
            if (friend.friendId.Equals (id))
            {
                return friend;
            }
        }
        return null;
    }

    public int GetMyRank ()
    {
        List<FacebookFriend> sortedList = GetSortedLeaderboard ();
        // Zero-based, so 0 means first; -1 when the player is not among ranked app users.
        return sortedList.IndexOf (GetMe ());
    }

    /// <summary>
    /// Returns up to four friends without the app: all of them in list order when there are four or
    /// fewer, otherwise four distinct random picks.
    /// </summary>
    public List<FacebookFriend> GetFourRandomNonInstalledFriends ()
    {
        List<FacebookFriend> nonInstalledFriends = new List<FacebookFriend> ();
        foreach (FacebookFriend friend in facebookFriends)
        {
            if (friend.isAppUser)
                continue;
            nonInstalledFriends.Add (friend);
        }


        if (nonInstalledFriends.Count <= 4)
        {
            return nonInstalledFriends;
        }
        else
        {
            List<FacebookFriend> finalList = new List<FacebookFriend> ();
            for (int i = 0; i < 4; i++)
            {
                // The int Range upper bound is exclusive, so any list entry may be picked.
                int pick = UnityEngine.Random.Range (0, nonInstalledFriends.Count);
                finalList.Add (nonInstalledFriends [pick]);
                // Removing the pick stops the same friend from being drawn twice.
                nonInstalledFriends.RemoveAt (pick);
            }
            return finalList;
        }
    }

    // Show the friend reward page if there are new friends not yet awarded
    void AwardBiscuitsForNewFriends ()
    {
        // Seen friend ids persist in PlayerPrefs as one pipe-separated string.
        List<string> seenFriends = GetSeenFacebookFriends ();
        UnityEngine.Debug.Log ("SeenFriends: " + seenFriends.Count);
        UnityEngine.Debug.Log ("facebookFriends" + facebookFriends.Count);
        int numUnawardedFriends = 0;
        foreach (var friend in facebookFriends)
        {
            UnityEngine.Debug.Log ("CHECKING FRIEND...: " + friend.friendId);
            if (!friend.isAppUser)
                continue;
            if (friend.isMe)
                continue;


            // Each new app-using friend is counted once and remembered, so later loads do not
            // reward them again.
            if (seenFriends.Contains (friend.friendId))
            {
                continue;
            }

            UnityEngine.Debug.Log ("NEW FRIEND: " + friend.friendId);
            numUnawardedFriends++;
            seenFriends.Add (friend.friendId);
        }

        UnityEngine.Debug.Log ("UNAWARDED FRIENDS: " + numUnawardedFriends.ToString ());

        // Saved before the reward decision, so new friends are marked seen even when the reward is
        // skipped.
        SaveSeenFacebookFriends (seenFriends);

        if (numUnawardedFriends > 0)
        {
            UnityEngine.Debug.Log ("FOUND " + numUnawardedFriends.ToString () + " NEW FRIENDS");
            // New friends found on the first login are only recorded, not rewarded; later loads
            // with new friends open the reward page.
            if (PlayerPrefs.GetInt ("FacebookFirstTimeLogin", 1) == 1)
            {
                PlayerPrefs.SetInt ("FacebookFirstTimeLogin", 0);
                UnityEngine.Debug.Log ("FIRST LOGIN. IGNORING REWARD");
            }
            else
            {
                UnityEngine.Debug.Log ("UNAWARDED FRIENDS. SHOWING AGENT PAGE");
                AgentPageController.numNewFriends = numUnawardedFriends;
                if (AgentPageController.main != null)
                    AgentPageController.main.StartCoroutine (AgentPageController.ShowPageOfType (AgentPageType.FRIEND_REWARD));
            }
        }
        else
        {
            UnityEngine.Debug.Log ("NO UNAWARDED FRIENDS. IGNORING REWARD");
            // A load with no new friends also ends the first-login state.
            PlayerPrefs.SetInt ("FacebookFirstTimeLogin", 0);

        }
        PlayerPrefs.Save ();
    }

    List<string> GetSeenFacebookFriends ()
    {
        string seenFriends = PlayerPrefs.GetString ("AwardedFriends", string.Empty);
        UnityEngine.Debug.Log ("SeenFriendsString: " + seenFriends);
        return seenFriends.Split ('|').ToList ();
    }

    void SaveSeenFacebookFriends (List<string> seenFriends)
    {
        string seenFriendsString = string.Empty;
        foreach (var friendId in seenFriends)
        {
            seenFriendsString += friendId + "|";
        }
        // TrimEnd drops the trailing separator, so ids a and b are stored as a|b.
        seenFriendsString = seenFriendsString.TrimEnd (new char[] {'|'});
        UnityEngine.Debug.Log ("NewSeenFriendsString: " + seenFriendsString);
        PlayerPrefs.SetString ("AwardedFriends", seenFriendsString);
    }

    public int GetNumFriends ()
    {
        // Counts ranked app users and subtracts one for the player's own entry.
        return GetSortedLeaderboard ().Count - 1;
    }
}
