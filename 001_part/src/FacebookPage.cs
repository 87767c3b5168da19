/*
 * Fills the child FacebookFriendList with leaderboard rows: either the full ranked list followed
 * by an invite row, or the three-row in-game strip.
 */
using UnityEngine;
using Prime31;

public class FacebookPage : MonoBehaviour
{
    FacebookFriendList friendList;

    void Awake ()
    {
        if (Application.isEditor)
        {
            // In the editor the page acts as logged in.
            FacebookConfig.isLoggedIn = true;
        }
        friendList = (FacebookFriendList)GetComponentInChildren (typeof (FacebookFriendList));
    }

    public void UpdatePage ()
    {
        friendList.Clear ();
        int i = 0;
        foreach (FacebookFriend friend in FacebookLeaderboard.main.GetSortedLeaderboard ())
        {
            friendList.AddFriend (i, friend);
            i++;
        }
        // The invite row takes the index after the last friend.
        friendList.AddInviteRow (i);
    }



    public void UpdatePageInGame (int currentScore, int currentJumpIndex, int maxJumps, bool useActualscore = false)
    {
        // Nothing is shown before the first leaderboard load.
        if (FacebookLeaderboard.main == null)
        {
            return;
        }
        friendList.Clear ();
        int i = 0;

        foreach (FacebookFriend friend in FacebookLeaderboard.main.GetSortedLeaderboardInGame (currentScore, currentJumpIndex, maxJumps, useActualscore))
        {
            friendList.AddFriend (i, friend);
            i++;
        }
    }
}
