/*
 * Loops a tutorial gesture. A hand sprite fades in at the first path point, travels from point to
 * point revealing each dotted point while ramping the launch path's preview velocity, holds,
 * switches to the released-hand sprite, fades out and pauses. isLooping is the shared state:
 * RunAnimation sets it and starts the loop coroutine, and EndAnimation clears it, after which the
 * coroutine finishes its pass quickly and hides everything. Enabling starts the loop; disabling
 * stops the coroutines and hides the sprites directly.
 */
using System.Collections;

using UnityEngine;

public class TutorialPathTracer : MonoBehaviour 
{
	public		tk2dSprite[]	pathPoints;
	public		tk2dSprite		pathTracer;
	public		float			fadeInDuration	=	0.5f;
	public		float			fadeOutDuration	=	0.5f;
	public		float			timeBetweenPathPoints	=	0.5f;
	public		float			timeBeforeFadeoutAtEnd	=	1.0f;
	public		float			timeBetweenLoops		=	2.0f;
	public		int				beforeHandSpriteID		=	5;
	public		int				normalHandSpriteID		=	5;
	public		int				releasedHandSpriteID	=	16;
	public		bool			rotateDottedLine		=	false;
	public		bool			reverseLastLineSegment	=	true;
	public		float			randomizeAngleOfDottedLine	=	15;
	public		Vector3			nativeDirectionOfSprites	=	Vector3.up;
	/// <summary>
	/// True only during the pause between passes, after the hand has faded out.
	/// </summary>
	public		bool			isBetweenLoops			=	false;
	public		LaunchPath		tutorialLaunchPath;
	public		Vector3			handOffset				=	new Vector3(0, 0, -1);
	public		Vector3			tutorialLaunchPathTargetVelocity	=	Vector3.zero;
	public		Vector3			tutorialLaunchPathStartVelocity	=	Vector3.one;
	
	public	bool	isLooping;

	private void OnEnable()
	{
		if(ZombieControl.main)
		{
			tutorialLaunchPath.startFromPosition	=	ZombieControl.main.centerPointForAngleCalculation.position;	
		}
		
		for(int path = 0; path<pathPoints.Length; path++)
		{
			pathPoints[path].gameObject.active = false;	
		}
		
		tutorialLaunchPath.showVelocity	=	tutorialLaunchPathStartVelocity;
		
		pathTracer.gameObject.active = false;	
		
		RunAnimation();

		// Ends the animation shortly after enabling when the competition key names the friend
		// mode; its loop then hides the points and the hand.
		StartCoroutine("CheckFriendMode");
	}
	
	/// <summary>
	/// StopAllCoroutines halts the loop before its own cleanup runs, so the sprites are hidden here
	/// instead. Clearing isLooping through EndAnimation lets the next OnEnable start the loop again
	/// rather than return early.
	/// </summary>
	private void OnDisable()
	{
		tutorialLaunchPath.showingPath	=	false;
		
		StopAllCoroutines();
		EndAnimation();

		for(int path = 0; path<pathPoints.Length; path++)
		{
			if(pathPoints[path]!=null && pathPoints[path].gameObject!=null)
				pathPoints[path].gameObject.active = false;	
		}

		if(pathTracer != null && pathTracer.gameObject != null) pathTracer.gameObject.active = false;	
	}

	IEnumerator CheckFriendMode()
	{
		yield return new WaitForSeconds(0.2f);

		if(CompetitionSequenceBase.loadCompetitionUponLevelStarting.Contains("Kiddie.FriendMode."))
		{
			EndAnimation();
		}
	}
	
	public void RunAnimation()
	{
		// This guard keeps a second loop coroutine from running at the same time.
		if(isLooping)
			return;

		
		isLooping = true;
		StartCoroutine("RunAnimationHelper");
	}
	
	IEnumerator RunAnimationHelper()
	{
		while(isLooping)
		{
			for(int path = 0; path<pathPoints.Length; path++)
			{
				Vector3	direction	=	Vector3.up;

					// Each point gets its own orientation. The first faces the next point, and the
					// last faces back toward the previous one unless reverseLastLineSegment is
					// off. A middle point uses incoming plus outgoing, so points (0,0), (1,0),
					// (1,1) give (1,1) at the middle. At least two points are needed.
					if(path == 0) 
						direction	=	pathPoints[path+1].transform.position - pathPoints[path].transform.position;
					
					else if(path == pathPoints.Length - 1) 
					{
						if(reverseLastLineSegment) {
							direction	=	pathPoints[path-1].transform.position - pathPoints[path].transform.position;
						} else {
							direction	=	pathPoints[path].transform.position - pathPoints[path-1].transform.position;
						}
					}
							
					else 
						direction	=	(pathPoints[path + 1].transform.position - pathPoints[path].transform.position)+
										(pathPoints[path].transform.position - pathPoints[path-1].transform.position);



				// Adds a random tilt of up to randomizeAngleOfDottedLine degrees either way around
				// the view axis, so each pass draws slightly different dots.
				direction	=	(Quaternion.AngleAxis(Random.Range(-randomizeAngleOfDottedLine, randomizeAngleOfDottedLine), Vector3.forward)*direction);

				
				if(rotateDottedLine)
					pathPoints[path].transform.rotation	=	Quaternion.FromToRotation(nativeDirectionOfSprites, direction);
				
				pathPoints[path].gameObject.active = false;
			}
			
			isBetweenLoops			=	false;	
			
			
			pathTracer.gameObject.active = true;	
			
			pathTracer.spriteId	=	beforeHandSpriteID;
			
			// Once EndAnimation clears isLooping, these timed loops stop yielding and run through
			// within one frame, so the coroutine reaches its cleanup without waiting out the
			// durations.
			for( float t = 0; t<fadeInDuration; t+=Time.deltaTime )
			{
				pathTracer.transform.position	=	pathPoints[0].transform.position+handOffset;
				pathTracer.color				=	Color.Lerp(new Color(1,1,1,0), Color.white, t/fadeInDuration);
				if(isLooping)
					yield return 0;
			}
			
			pathPoints[0].gameObject.active = true;
		
			pathTracer.spriteId				=	normalHandSpriteID;
			
			tutorialLaunchPath.showingPath	=	true;

			float	lerpLaunchPath	=	0;
			for(int path=0; path<pathPoints.Length-1; path++)
			{
				for( float t = 0; t<timeBetweenPathPoints; t+=Time.deltaTime )
				{
					lerpLaunchPath+=Time.deltaTime;

					pathTracer.transform.position	=	Vector3.Lerp(pathPoints[path].transform.position, pathPoints[path+1].transform.position, t/timeBetweenPathPoints)+handOffset;
					// lerpLaunchPath spans all segments, not just one: with four points and 0.5 s
					// per segment the velocity ramp covers 1.5 s and is halfway after 0.75 s.
					tutorialLaunchPath.showVelocity	=	Vector3.Lerp(tutorialLaunchPathStartVelocity, tutorialLaunchPathTargetVelocity, lerpLaunchPath/(timeBetweenPathPoints*(pathPoints.Length-1)));
					
					if(isLooping)
						yield return 0;
				}
				
				pathPoints[path+1].gameObject.active = true;
			}
				
			if(isLooping)
			{
				yield return new WaitForSeconds(timeBeforeFadeoutAtEnd*.5f);
				
				pathTracer.spriteId	=	releasedHandSpriteID;
				
				yield return new WaitForSeconds(timeBeforeFadeoutAtEnd*.5f);
			}	
			
			for( float t = 0; t<fadeOutDuration; t+=Time.deltaTime )
			{
				pathTracer.color				=	Color.Lerp(Color.white, new Color(1,1,1,0), t/fadeOutDuration);
				pathTracer.transform.position	=	pathPoints[pathPoints.Length-1].transform.position+handOffset;
				if(isLooping)
					yield return 0;
			}
			
			tutorialLaunchPath.showingPath	=	false;

			pathTracer.gameObject.active = false;	
			
			isBetweenLoops			=	true;	

			// Waits timeBetweenLoops between passes, but leaves at once when isLooping goes false.
			float	timeStopLooping	=	Time.time+timeBetweenLoops;
			
			while(isLooping&&Time.time<timeStopLooping)
			{
				yield return 0;
			}
		}
		
		for(int path = 0; path<pathPoints.Length; path++)
		{
			pathPoints[path].gameObject.active = false;	
		}
		
		pathTracer.gameObject.active = false;		
	}
	
	public void EndAnimation()
	{
		isLooping = false;
	}

	public void Update()
	{
	}
}
