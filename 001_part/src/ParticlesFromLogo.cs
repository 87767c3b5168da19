/*
 * Attaches an empty Unity behaviour with no Start or Update work.
 */
using UnityEngine;

public class ParticlesFromLogo : MonoBehaviour {
	void Start () {
	}
	
	void Update ()
	{
	}
	
} // Scripted Finished
