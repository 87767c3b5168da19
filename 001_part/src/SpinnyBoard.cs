/*
 * Keeps a static registry of enabled boards and flips each one with a coroutine that rotates it
 * about its axis and returns it to identity after duration seconds. Boards register on enable.
 * They can be spun all together, by the s key, or on their next enable if they were inactive when
 * asked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpinnyBoard : MonoBehaviour {
	
	private static List<SpinnyBoard > m_all;
	
	/// <summary>
	/// Uses the first registered board's duration, or 0 when no board has been enabled.
	/// </summary>
	public static float GetDuration()
	{
		if(all.Length > 0)
			return all[0].duration;
		
		return 0;
	}
	
	public bool spinOnEnable = false;
	public Vector3 axis = Vector3.up;
	public float duration = 0.4f;
	
	public static SpinnyBoard[] all
	{
		get
		{
			// During startup the list may not exist yet.
			// Return an empty array in that case.
			if(m_all == null)
			{
				return new SpinnyBoard[0];
			}
			
			// ToArray returns a new array, so callers can loop over it even if the list changes.
			return m_all.ToArray();
		}
	}
	
	void OnEnable()
	{
		if(m_all == null)
			m_all = new List<SpinnyBoard>();
		
		if(!(m_all.Contains(this)))
			m_all.Add(this);
		if(spinOnEnable)
			StartCoroutine(SpinMe());
	}
	
	public static void SpinAllBoards()
	{
		// If any of the array is null, remove it
		m_all.RemoveAll(IsNull);
			
		foreach(SpinnyBoard board in m_all)
		{
			if(board)
			{
				if(board.gameObject.active)
				{
					board.StartCoroutine(board.SpinMe());
				}
				else
				{
					// An inactive board can't run a coroutine, so the spin is deferred until
					// OnEnable.
					board.spinOnEnable = true;
				}
			}
			else
				Debug.Log("Found a null object in the array of all spinny boards. That shouldn't happen.");
		}
		
		for(int i = 0; i < all.Length; i++)
		{
			if(all[i] && all[i].gameObject)
			{
				if(all[i].gameObject.active)
				{
					all[i].StartCoroutine(all[i].SpinMe());
				}
				else
				{
					all[i].spinOnEnable = true;
				}
			}
		}
	}
	
	static public bool IsNull(SpinnyBoard s)
	{
		return (s == null);
	}
	
	public IEnumerator SpinMe()
	{
		float t= 0;
		
		while (t<duration)
		{
			
			// The fraction climbs to 0.5 at half time and then falls back: with duration 0.4, t
			// values of 0.1 and 0.3 both give 0.25.
			float angle = Utilities.LerpWithType(LerpType.Sinerp,0,180, (t > 0.5f*duration?duration-t:t) / duration);
			transform.rotation = Quaternion.AngleAxis(angle,axis);
			yield return 0;
			t+=Time.deltaTime;
		}
		
		transform.rotation = Quaternion.identity;
		// Cleared so that a later enable doesn't spin the board again.
		spinOnEnable = false;
	}
	
	void Update()
	{
		if(Input.GetKeyDown("s"))
		{
			StartCoroutine(SpinMe());
		}
	}
}
