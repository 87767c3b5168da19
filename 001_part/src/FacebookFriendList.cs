using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The leaderboard's rows. Each row is a copy of a row prefab placed under the list, rowSpacing below
/// the one before, with a FacebookFriendRow holding the friend's id; a friend row's "Name", "Score"
/// and "Rank" text meshes show the friend.
/// </summary>
public class FacebookFriendList : MonoBehaviour
{
	public GameObject friendRowPrefab;
	public GameObject inviteRowPrefab;
	public float rowSpacing = 1f;

	readonly List<GameObject> rows = new List<GameObject>();

	public void Clear()
	{
		foreach (GameObject row in rows)
		{
			if (row)
				Destroy(row);
		}
		rows.Clear();
	}

	public void AddFriend(int rowIndex, FacebookFriend friend)
	{
		GameObject row = AddRow(friendRowPrefab, rowIndex);
		row.GetComponent<FacebookFriendRow>().dataId = friend.friendId;
		SetText(row, "Name", friend.friendName);
		SetText(row, "Score", friend.displayedScore.ToString("#,##0"));
		SetText(row, "Rank", "#" + friend.rank + ".");
	}

	public void AddInviteRow(int rowIndex)
	{
		AddRow(inviteRowPrefab, rowIndex);
	}

	GameObject AddRow(GameObject prefab, int rowIndex)
	{
		GameObject row = (GameObject)Instantiate(prefab);
		row.transform.parent = transform;
		row.transform.localPosition = new Vector3(0f, -rowIndex * rowSpacing, 0f);
		if (!row.GetComponent<FacebookFriendRow>())
			row.AddComponent<FacebookFriendRow>();
		rows.Add(row);
		return row;
	}

	static void SetText(GameObject row, string child, string text)
	{
		Transform t = row.transform.Find(child);
		tk2dTextMesh mesh = t ? t.GetComponent<tk2dTextMesh>() : null;
		if (mesh)
		{
			mesh.text = text;
			mesh.Commit();
		}
	}
}
