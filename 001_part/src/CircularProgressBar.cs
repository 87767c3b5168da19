using UnityEngine;

public class CircularProgressBar : MonoBehaviour 
{
	
	void Update () 
	{
		// Drives the bar from elapsed game time, so it fills over twenty seconds after the level
		// loads, whatever SetProgress callers pass.
		SetProgress( Time.time / 10 );
	}
	
	
	public void SetProgress( float progress )
	{
		float bar = 0f;
		// Halving maps progress of 0 to 2 onto a texture offset of 0 to 1, for example progress 1
		// gives offset 0.5.
		bar = Mathf.Clamp01(progress / 2f);
		renderer.material.mainTextureOffset = new Vector2(bar , 0f);
	}
}
