/*
 * Places up to nine anchors on a 3x3 grid of viewport points near this object's camera's far
 * plane. The multiplier sets the grid spacing. In play mode it moves toward the visible or
 * invisible value at a fixed rate, and the anchors are repositioned only while it changes.
 */
using UnityEngine;

public class GUIAnchors : MonoBehaviour 
{
	public Transform[] allAnchors;
	public Camera renderingCamera;
	public bool guiVisible = true;
	
	private float currentMultiplier = 2f;
	public float multiplierChangeRate = 2f;
	public float invisibleMultiplier = 1f;
	public float visibleMultiplier = .5f;
	
	void Awake()
	{
		currentMultiplier = this.guiVisible ? this.visibleMultiplier : this.invisibleMultiplier;
		SetPositions( this.currentMultiplier );
	}
	
	void Update()
	{
		if ( ! Application.isPlaying )
		{
			SetPositions( guiVisible ? this.visibleMultiplier : this.invisibleMultiplier );
		}
		else
		{
			float targetMultiplier = this.guiVisible ? this.visibleMultiplier : this.invisibleMultiplier;
			float step = this.multiplierChangeRate * Time.deltaTime;
			
			bool changed = true;
			// Within one step of the target the multiplier snaps to it; with rate 2 and 0.1 s
			// frames, 0.5 goes to 0.7, then 0.9, then 1.
			if ( this.currentMultiplier < targetMultiplier - step )
			{
				this.currentMultiplier += step;
			}
			else if ( this.currentMultiplier > targetMultiplier + step )
			{
				this.currentMultiplier -= step;
			}
			else
			{
				changed = this.currentMultiplier != targetMultiplier;
				this.currentMultiplier = targetMultiplier;
			}
			
			if ( changed )
			{
				SetPositions( this.currentMultiplier );	
			}
		}
	}
	
	void LateUpdate()
	{
		if ( CameraFollower.main )
		{		
			this.renderingCamera.transform.rotation = CameraFollower.main.transform.rotation;
		}
	}
	
	void SetPositions( float multiplier )
	{
		// An array of any other length is replaced by nine empty slots, so no anchor is placed
		// until the anchors are reassigned.
		if (allAnchors == null || allAnchors.Length != 9)
		{
			allAnchors = new Transform[ 9 ];	
		}

		for ( int i = 0; i < allAnchors.Length; ++i )
		{
			if (allAnchors[ i ] != null)
			{
				// Anchor i uses column i % 3 and row i / 3. With 0.5, anchor 4 lands at (0.5, 0.5)
				// and anchor 8 at (1, 1); with 1, anchor 8 moves to (2, 2), off screen. Anchor 0
				// always stays at (0, 0).
				float posX = ( i % 3 ) * multiplier;
				float posY = ( i / 3 ) * multiplier;
				allAnchors[ i ].position = camera.ViewportToWorldPoint(  new Vector3( posX, posY, camera.farClipPlane - .1f ) );	
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		for ( int i = 0; i < allAnchors.Length; ++i )
		{
			if ( allAnchors[ i ] != null )
			{
				Gizmos.DrawCube( allAnchors[ i ].position, Vector3.one );
			}
		}
	}
}
