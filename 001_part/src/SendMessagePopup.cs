/*
 * Keeps scene references for a friend-messaging popup and exposes the latest awakened instance
 * through the static main. The helpers build a FacebookFriend from a mail message by copying the
 * message text over a friend with fixed field values. They also show or hide a new-messages icon
 * depending on whether FacebookGift reports messages. A further helper collects the data IDs of
 * every checked friend row in friendList.
 */
using UnityEngine;
using System.Collections.Generic;

public class SendMessagePopup : MonoBehaviour {
	public static SendMessagePopup main;
	
	public GameObject friendRowPrefabSend;
	public GameObject friendRowPrefabRecieve;
	
	public SubmenuController submenu;
	public Renderer screenDimmer;
	public FacebookFriendList friendList;
	
	public CheckboxButton checkAllButton;
	public UIButton acceptButton;
	
	public GameObject sendMessagesText;
	public GameObject recieveMessagesText;
	public GameObject requestMessagesText;
	
	public GameObject newMessagesIcon;
	
	
	void Awake() {
		// Whichever instance runs Awake last replaces any earlier one in main.
		main = this;
	}
		
	void Start() {
	}

	void OnEnable() {
	}
	
	public void UpdatePageRecievedMessage() {
	}
	
	public void UpdatePageSendMessage() {
	}
	
	// The Public Interface for activating and deactivating this popup
	
	public void Show() {
	}

	public void Hide() {
	}
	
	public void CloseSendMessagePopup() {
	}
		
	public void SendMessageAccept() {
	}
		
	public void RecieveTicketAccept() {
	}
	
	public void RequestTicketAccept() {
	}
	
	public void OpenSendMessages()	{ } 
	public void OpenNewMessages()	{ }
	public void OpenRequestTickets() {
	}
	
	FacebookFriend GetFakeFacebookFriend() {
		FacebookFriend fFriend = new FacebookFriend();
		fFriend.friendId = "123";
		fFriend.friendName = "Fake Friend";
		fFriend.avatarUrl = "http://avatars.example/fake_friend.jpg";
		fFriend.score = 0;
		fFriend.displayedScore = 0;
		fFriend.level = 0;
		fFriend.rank = 0;
		fFriend.isMe = false;
		fFriend.isAppUser = true;
		fFriend.firstName = "Fake Friend";
		return fFriend;
	}
	
	/// <summary>
	/// Only friendName takes the message text, so id, avatar, score and firstName keep the values
	/// set by GetFakeFacebookFriend.
	/// </summary>
	FacebookFriend GetFacebookFriendFromMail(FacebookGift.FacebookMessage message) {
		FacebookFriend fFriend = GetFakeFacebookFriend();
		
		fFriend.friendName = message.messageText;
		return fFriend;
	}
	
	/// <summary>
	/// SetActiveRecursively applies the state to the icon and all of its children.
	/// </summary>
	void UpdateMailIcon() {
		if (FacebookGift.HasMessages()) {
			newMessagesIcon.SetActiveRecursively(true);
		}
		else {
			newMessagesIcon.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Returns the IDs in the order GetComponentsInChildren finds the checkboxes, skipping
	/// unchecked ones. The list is empty when nothing is checked.
	/// </summary>
	List<string> GetCheckedFriendIDs() {
		CheckboxButton[] checkboxes = friendList.GetComponentsInChildren<CheckboxButton>();
		
		List<string> friendIds = new List<string>();
		
		foreach(CheckboxButton btn in checkboxes) {
			if (btn.isOn == false)
				continue;
			
			// Each checkbox has to sit directly under an object that carries a FacebookFriendRow,
			// because its dataId is read without a check.
			FacebookFriendRow fRow = btn.transform.parent.GetComponent<FacebookFriendRow>();
			
			friendIds.Add(fRow.dataId);
		}
		
		return friendIds;
	}
	
	
}
