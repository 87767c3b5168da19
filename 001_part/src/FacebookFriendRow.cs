using UnityEngine;

/// <summary>One row of a FacebookFriendList; dataId is the id of the friend it shows.</summary>
public class FacebookFriendRow : MonoBehaviour
{
	public string dataId;
}
