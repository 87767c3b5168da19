/*
 * While the assigned launch path is showing, swings this object back and forth along it; when the
 * path is hidden, parks the object far below view.
 */
using UnityEngine;

public class SetPositionAlongLaunchPath : MonoBehaviour 
{
	public		LaunchPath	useThisPath;
	public		bool		setPosition;
	public		float		myTimePosition	=	1;
	public	float		myTimeMaxPosition	=	2;
	private		Vector3		fallbackToPosition;
	public		float		oscillationSpeed	=	2;

	private void Start()
	{
		fallbackToPosition	=	transform.localPosition;
	}
	
	private void Update()
	{
		if(useThisPath)
		{
			if(useThisPath.showingPath)
			{
				// The sine is mapped to 0..1, so the path time swings between myTimePosition and
				// myTimeMaxPosition, once every π seconds at speed 2.
				float	timeLerp	=	Mathf.Lerp(myTimePosition, myTimeMaxPosition, 0.5f * Mathf.Sin(Time.time * oscillationSpeed) + 0.5f);
				
				if(useThisPath&&setPosition)
				{
					transform.position	=	useThisPath.CalculateFor(timeLerp);
				}
				
				else
				{
					transform.localPosition	=	fallbackToPosition;
				}
			}
			
			else //If launch path is not showing
			{
				transform.position	=	new Vector3(0, -1000,0);
			}
		}
	}
}
