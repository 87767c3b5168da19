/*
 * Scrolls an obstacle at a random rate. Once it passes the x limit, it is put back at
 * positionToRestartTo with a new scale and rate, so a fixed set of objects loops endlessly.
 */
using UnityEngine;

public class ObstacleMover : MonoBehaviour 
{
	public Vector3 moveRateMin = new Vector3(-1,0,0);
	public Vector3 moveRateMax = new Vector3(-1.5f,0,0);
	public float minScale = 1;
	public float maxScale = 2;
	public float replaceUnitAfterCrossingXPosition = -15;
	
	[HideInInspector]
	public Vector3 positionToRestartTo = Vector3.zero;
	private Vector3 moveRate;
		
	void Start () 
	{
		RandomizeProperties();
	}
	
	void Update () 
	{
		if (transform.position.x < replaceUnitAfterCrossingXPosition)
		{
			transform.position = positionToRestartTo;
			RandomizeProperties();
		}
		transform.Translate(moveRate * Time.deltaTime);
	}
	
	public void PresimulateMovement(float duration)
	{
		transform.Translate(moveRate * duration);
	}

	public void RandomizeProperties()
	{
		transform.localScale = Vector3.one * Random.Range(minScale, maxScale);
		// Random.value picks a point between the two rates; with the defaults the x speed falls
		// between -1.5 and -1.
		moveRate = Vector3.Lerp(moveRateMax, moveRateMin, Random.value);
	}

}
