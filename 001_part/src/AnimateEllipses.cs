/*
 * Adds one to three dots after a text mesh's original text on a half-second cycle, for as long as
 * the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class AnimateEllipses : MonoBehaviour 
{
	private tk2dTextMesh textMesh;
	private string textString = "Loading";
	private string ellipses = string.Empty;	
	
	void Start () 
	{
		textMesh = gameObject.GetComponent< tk2dTextMesh >();
		textString = textMesh.text;
	}
	
	void OnEnable()
	{
		StartCoroutine( "Animate" );
	}
	
	void OnDisable()
	{
		StopCoroutine( "Animate" );
	}
	
	private IEnumerator Animate()
	{
		while( true )
		{
			yield return new WaitForSeconds( 0.5f );
			
			// A fourth dot clears them, so the text cycles through one, two, three and no dots,
			// taking two seconds per cycle.
			ellipses += ".";
			if ( ellipses.Length > 3 )
			{
				ellipses = string.Empty;
			}
			
			textMesh.text = textString + ellipses;
		}
	}
}
