using UnityEngine;

public class ParticlesFromLogo : MonoBehaviour {
	public ParticlesFromLogo() {
	}
	
	void Start () {
	}
	
	void Update ()
	{
	}
	
} // Scripted Finished
