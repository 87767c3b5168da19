/*
 * A checkbox whose Toggle flips isOn and shows or hides checkIcon to match. Changed reports true
 * from a toggle until that frame's LateUpdate clears it.
 */
using UnityEngine;

public class CheckboxButton : MonoBehaviour
{
	public GameObject checkIcon;
	public bool isOn;
	private bool isChanged = false;
	public string dataID = string.Empty;
	
	void Start ()
	{
		Refresh();
	}
	
	void LateUpdate ()
	{
		isChanged = false;
	}
	
	void Toggle ()
	{
		isChanged = true;
		isOn = !isOn;
		
		Refresh();
	}
	
	public bool Changed ()
	{
		return isChanged;
	}
	
	public void Refresh ()
	{
		if (isOn) {
			checkIcon.active = true;
		} else {
			checkIcon.active = false;
		}
	}
}
