/*
 * Sends messageToSend to a listener when another collider enters the trigger. It does nothing if
 * that collider's layer is in ignoreLayers or if waitBeforeTriggering has not yet passed since
 * Start.
 */
using UnityEngine;

public class MessageOnTrigger : MonoBehaviour
{
	public MonoBehaviour messageListener;
	public string messageToSend = "GoRagdoll";
	public float waitBeforeTriggering = 0.5f;
	public int[] ignoreLayers = new int[] { 8, 10 };
	float timeSpawned;
	
	void Start()
	{
		timeSpawned = Time.time;
	}
	
	void OnTriggerEnter(Collider c)
	{
		foreach (var item in ignoreLayers) {
			if (c.gameObject.layer == item) {
				return;
			}
		}
		if (Time.time > timeSpawned + waitBeforeTriggering) {
			Debug.Log("Going ragdoll after colliding with " + c.gameObject.name, gameObject);
			messageListener.SendMessage(messageToSend);
		}
	}
}
