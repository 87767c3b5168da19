/*
 * A two-state button whose state is stored in PlayerPrefs under settingsKey. OnEnable shows the
 * stored state, or defaultOn if none is stored, and writes it back. Toggle flips the state
 * according to which state object is active, then saves it.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
	public GameObject stateOn, stateOff;
	public bool defaultOn;
	public string settingsKey = "ToggleButton";
	
	void OnEnable ()
	{
		if (PlayerPrefs.GetInt(settingsKey, defaultOn ? 1 : 0) == 0) {
			stateOn.active = false;
			stateOff.active = true;
			
			SwitchOff();
		}
		else {
			stateOn.active = true;
			stateOff.active = false;
			
			SwitchOn();
		}
	}
	
	void Toggle ()
	{
		if (stateOn.active) {
			stateOn.active = false;
			stateOff.active = true;
			
			SwitchOff();
		}
		else {
			stateOn.active = true;
			stateOff.active = false;
			
			SwitchOn();
		}
	}
	
	void SwitchOn ()
	{
		PlayerPrefs.SetInt(settingsKey, 1);
		PlayerPrefs.Save();
	}
	
	void SwitchOff ()
	{
		PlayerPrefs.SetInt(settingsKey, 0);
		PlayerPrefs.Save();
	}
}
