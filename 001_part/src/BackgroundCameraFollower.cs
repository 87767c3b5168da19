/*
 * Moves this object so its X and Y follow the camera proportionally. Each axis maps the camera's
 * position within a camera range onto a background range, and Z stays at the value read in Start.
 * LateUpdate recomputes the position every frame after the camera has moved, and ExecuteInEditMode
 * makes it run in the editor as well. When the object is selected, gizmos draw both pairs of
 * ranges as lines with cubes at the ends, so they can be tuned in the scene view.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BackgroundCameraFollower : MonoBehaviour
{
	public float lowestCameraY;
	public float highestCameraY;
	public float lowestBackgroundY;
	public float highestBackgroundY;
	
	public float lowestCameraX;
	public float highestCameraX;
	public float lowestBackgroundX;
	public float highestBackgroundX;
	
	/// <summary>
	/// Depth is captured from the object's own position in Start, so the follow movement never
	/// changes Z.
	/// </summary>
	public float setZ;
	
	public Camera myCamera;
	
	// Use this for initialization
	void Start ()
	{
		if (!myCamera) {
			myCamera = Camera.mainCamera;
		}
		
		setZ = transform.position.z;
	}
	
	void LateUpdate() {
		if (!myCamera) {
			myCamera = Camera.mainCamera;
		}
		
		transform.position = new Vector3(GetX(), GetY(), setZ);
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.DrawCube(new Vector3(GetX(), lowestBackgroundY, setZ), Vector3.one);
		Gizmos.DrawCube(new Vector3(GetX(), highestBackgroundY, setZ), Vector3.one);
		Gizmos.DrawLine(new Vector3(GetX(), lowestBackgroundY, setZ), new Vector3(GetX(), highestBackgroundY, setZ));
	
		Gizmos.DrawCube(new Vector3(myCamera.transform.position.x, lowestCameraY, myCamera.transform.position.z), Vector3.one);
		Gizmos.DrawCube(new Vector3(myCamera.transform.position.x, highestCameraY, myCamera.transform.position.z), Vector3.one);
		Gizmos.DrawLine(new Vector3(myCamera.transform.position.x, lowestCameraY, myCamera.transform.position.z), new Vector3(myCamera.transform.position.x, highestCameraY, myCamera.transform.position.z));
	
	
		Gizmos.DrawCube(new Vector3(lowestBackgroundX, GetY(), setZ), Vector3.one);
		Gizmos.DrawCube(new Vector3(highestBackgroundX, GetY(), setZ), Vector3.one);
		Gizmos.DrawLine(new Vector3(lowestBackgroundX, GetY(), setZ), new Vector3(highestBackgroundX, GetY(), setZ));
	
		Gizmos.DrawCube(new Vector3(lowestCameraX, myCamera.transform.position.y, myCamera.transform.position.z), Vector3.one);
		Gizmos.DrawCube(new Vector3(highestCameraX, myCamera.transform.position.y, myCamera.transform.position.z), Vector3.one);
		Gizmos.DrawLine(new Vector3(lowestCameraX, myCamera.transform.position.y, myCamera.transform.position.z), new Vector3(highestCameraX, myCamera.transform.position.y, myCamera.transform.position.z));
	}
	
	float GetX() {
		// Mathf.Lerp clamps this fraction to 0..1, so outside the camera range the background
		// stays at the nearer end. For example, camera range 0..10 with x at 5 gives 0.5, and
		// background range 20..40 then gives 30.
		var percentage = (myCamera.transform.position.x - lowestCameraX) / (highestCameraX - lowestCameraX);
		return Mathf.Lerp(lowestBackgroundX, highestBackgroundX, percentage);
	}
	
	float GetY() {
		var percentage = (myCamera.transform.position.y - lowestCameraY) / (highestCameraY - lowestCameraY);
		return Mathf.Lerp(lowestBackgroundY, highestBackgroundY, percentage);
	}
}
