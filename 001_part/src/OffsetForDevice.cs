/*
 * Shifts its object by xOffset and yOffset once at Start when the screen width equals the chosen
 * device's width. Outside the editor, testThisOffset is forced off, so there only a real width
 * match applies the offset.
 */
using UnityEngine;

public class OffsetForDevice : MonoBehaviour
{
	public float xOffset = 0;
	public float yOffset = 0;
	public bool testThisOffset = false;
	public DeviceType deviceType = DeviceType.Iphone5;
	
	// Use this for initialization
	void Start ()
	{
		if (!Application.isEditor) {
			testThisOffset = false;
		}
		
		if (DeviceTypeMatch() || testThisOffset) {
			Vector3 pos = transform.position;
			pos.x += xOffset;
			pos.y += yOffset;
			
			transform.position = pos;
		}
	}
	
	bool DeviceTypeMatch()
	{
		switch (deviceType) {
		case DeviceType.Iphone:
			return Screen.width == 480;
		case DeviceType.Iphone4:
			return Screen.width == 960;
		case DeviceType.Iphone5:
			return Screen.width == 1136;
		case DeviceType.Ipad:
			return Screen.width == 1024;
		case DeviceType.RetinaIpad:
			return Screen.width == 2048;
		default:
			return false;
		}
	}
}
