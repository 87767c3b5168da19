/*
 * Sets up the post-game board: one of two comparison panes, chosen by the player's rank and last
 * score, and up to four friends without the app who can be invited. Each invite slot stores its
 * shown friend's id so the matching InviteFriend button can open an app request for that friend.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class FacebookPostgameBoard : MonoBehaviour
{

    public FacebookPostgameComparisonPane pane1;
    public FacebookPostgameComparisonPane pane2;

    public Renderer invitableFriend1;
    public Renderer invitableFriend2;
    public Renderer invitableFriend3;
    public Renderer invitableFriend4;
    public string   invitableFriendId1;
    public string   invitableFriendId2;
    public string   invitableFriendId3;
    public string   invitableFriendId4;
    public tk2dSprite nextButton;

    public void UpdateBoard ()
    {
        // GetMyRank is zero-based, so pane1 shows when the player is not first or the last run did
        // not beat the old high score; pane2 shows only when the player is first and the last run
        // beat it.
        if (((FacebookLeaderboard.main.GetMyRank () > 0) || (FacebookLeaderboard.main.lastScore <= FacebookLeaderboard.main.oldHighScore)))
        {
            pane1.gameObject.SetActiveRecursively (true);
            pane2.gameObject.SetActiveRecursively (false);
            pane1.UpdatePane ();
        }
        else
        {
            pane1.gameObject.SetActiveRecursively (false);
            pane2.gameObject.SetActiveRecursively (true);
            pane2.UpdatePane ();

        }
        UpdateInviteFriends ();
    }

    public void UpdateInviteFriends ()
    {
        List<FacebookFriend> potentialFriends = FacebookLeaderboard.main.GetFourRandomNonInstalledFriends ();
        // Slots are handled from the fourth down, and any slot past the list count is hidden: two
        // friends leave only slots 1 and 2 showing.
        if (potentialFriends.Count < 4)
        {
            invitableFriend4.gameObject.SetActiveRecursively (false);
        }
        else
        {
            invitableFriend4.gameObject.SetActiveRecursively (true);
            // The avatar downloads in a coroutine, while the id is stored at once for the invite
            // button.
            StartCoroutine (Utilities.LoadAvatarImage (potentialFriends [3].avatarUrl, invitableFriend4));
            invitableFriendId4 = potentialFriends [3].friendId;
        }
        if (potentialFriends.Count < 3)
        {
            invitableFriend3.gameObject.SetActiveRecursively (false);
        }
        else
        {
            invitableFriend3.gameObject.SetActiveRecursively (true);
            StartCoroutine (Utilities.LoadAvatarImage (potentialFriends [2].avatarUrl, invitableFriend3));
            invitableFriendId3 = potentialFriends [2].friendId;
        }
        if (potentialFriends.Count < 2)
        {
            invitableFriend2.gameObject.SetActiveRecursively (false);
        }
        else
        {
            invitableFriend2.gameObject.SetActiveRecursively (true);
            StartCoroutine (Utilities.LoadAvatarImage (potentialFriends [1].avatarUrl, invitableFriend2));
            invitableFriendId2 = potentialFriends [1].friendId;
        }
        if (potentialFriends.Count < 1)
        {
            invitableFriend1.gameObject.SetActiveRecursively (false);
        }
        else
        {
            invitableFriend1.gameObject.SetActiveRecursively (true);
            StartCoroutine (Utilities.LoadAvatarImage (potentialFriends [0].avatarUrl, invitableFriend1));
            invitableFriendId1 = potentialFriends [0].friendId;
        }
    }

    public void InviteFriend1 ()
    {
        InviteFriend (invitableFriendId1);
    }

    public void InviteFriend2 ()
    {
        InviteFriend (invitableFriendId2);
    }

    public void InviteFriend3 ()
    {
        InviteFriend (invitableFriendId3);
    }

    public void InviteFriend4 ()
    {
        InviteFriend (invitableFriendId4);
    }

    void InviteFriend (string friendId)
    {
        StatisticsManager.RegisterEvent ("FacebookInviteFriendsClick");
        // Counts every invite click in PlayerPrefs and saves immediately.
        int numInvites = PlayerPrefs.GetInt ("NumTimesInvitedFriends",0);
        PlayerPrefs.SetInt ("NumTimesInvitedFriends", numInvites + 1);
        PlayerPrefs.Save ();
        Dictionary<string, string> requestDictionary = new Dictionary<string, string> ();
        requestDictionary ["message"] = FacebookConfig.inviteFriendsMessage;
        requestDictionary ["title"] = FacebookConfig.inviteFriendsTitle;
        requestDictionary ["app_id"] = FacebookConfig.appId;
        requestDictionary ["to"] = friendId;

        // Opens the apprequests dialog addressed to the single friend in the to field.
        FacebookBinding.showDialog ("apprequests", requestDictionary);
    }

    public void UseNextButton(){
        // Both methods swap the same sprite by name, so the names must exist in its sprite
        // collection.
        nextButton.spriteId = nextButton.GetSpriteIdByName ("next_btn");
    }
    public void UseRestartButton(){
        nextButton.spriteId = nextButton.GetSpriteIdByName ("Restart_btn");

    }
}
