/*
 * Holds an animation stopped for a random delay between minDelay and maxDelay seconds, then plays
 * it and removes this component.
 */
using UnityEngine;

public class DelayAnimationRandomly : MonoBehaviour 
{
	public float minDelay;
	public float maxDelay = 1f;
	
	private float timeToStartAnimation;
	
	void Start () 
	{
		timeToStartAnimation = Time.time + Random.Range( minDelay, maxDelay );
		animation.Stop();
	}
	
	void Update () 
	{
		if ( Time.time > timeToStartAnimation )
		{
			animation.Play();
			Destroy( this );
		}
	}
}
