/*
 * Drifts the object by movementRate per second along its local axes and destroys it destroyAfter
 * seconds after Start.
 */
using UnityEngine;

public class MoveDownwardThenDestroy : MonoBehaviour 
{
	public Vector3 movementRate = new Vector3(0,-1.5f,0);
	public float destroyAfter = 4;
	
	void Start () 
	{
		Destroy(gameObject, destroyAfter);
	}
	
	void Update () 
	{
		transform.Translate(movementRate * Time.deltaTime);
	}
}
