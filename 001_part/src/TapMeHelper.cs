/*
 * Plays the tap-hint animation on the target object, then destroys this component's own game
 * object two seconds later.
 */
using System.Collections;

using UnityEngine;

public class TapMeHelper : MonoBehaviour
{
	public GameObject objectToManipulate;

	private void Start() 
	{
		objectToManipulate.animation.Play("TapMeAnimation");
		StartCoroutine( DestroyTheGameObject() );
	}

	IEnumerator DestroyTheGameObject()
	{
		yield return new WaitForSeconds(2.0f);
		Destroy(gameObject);
	}
}
