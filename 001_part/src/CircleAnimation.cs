/*
 * Pulses two sprites in a loop driven only by the game clock, recomputing each one's scale and
 * opacity every frame.
 */
using UnityEngine;

public class CircleAnimation : MonoBehaviour 
{
	public	tk2dSprite	smallSprite;
	public	tk2dSprite	bigSprite;
	public	float		scaleStart	=	1;
	public	float		scaleEnd	=	2.16f;
	public	float		animDuration	=	1;
	private void Update()
	{
		// The phase runs from 0 to 1 once per animDuration; for example, Time.time 2.5 with a
		// duration of 1 gives 0.5, a scale of 1.58 and a big-sprite alpha near 0.34.
		float	timeMod	=	(Time.time%animDuration)/animDuration;
		float	newScale = Mathf.Lerp(scaleStart, scaleEnd, timeMod);
		
		smallSprite.transform.localScale	=	new Vector3(newScale, newScale, 1);
		smallSprite.color =	Color.white;
		
		if(timeMod<0.75f)
		{
			bigSprite.transform.localScale	=	new Vector3(newScale, newScale, 1);
			bigSprite.color =	new Color(1, 1, 1, 1-(timeMod*1.33f));
		}
		
		else
		{
			smallSprite.color	=	new Color(1, 1, 1, 1-(timeMod-0.75f)*4);  
			bigSprite.color =	Color.white;
			
			newScale	=	timeMod;
			bigSprite.transform.localScale	=	new Vector3(newScale, newScale, 1);
		}
	}
}
