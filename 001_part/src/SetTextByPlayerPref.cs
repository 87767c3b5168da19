/*
 * Each frame, copies a PlayerPrefs value, read as the chosen type, into a tk2d text mesh. When a
 * TextFieldTicker is attached and the type is Int, the value goes to the ticker's target instead.
 * Start caches both components. Update formats the value and writes the mesh text only when the
 * string differs from the last one written. A missing key shows errorText.
 */
using UnityEngine;

public class SetTextByPlayerPref : MonoBehaviour {
	TextFieldTicker myTicker;
	tk2dTextMesh textMesh;
	
	public string playerPrefName;
	
	public enum PlayerPrefDataType {
		Int,
		Float,
		String
	};
	
	public  PlayerPrefDataType myType = PlayerPrefDataType.String;
	
	string previousString = string.Empty;
	
	public string errorText = "Error";
	
	public bool useCommas = true;
	
	void Start() {
		myTicker = GetComponent<TextFieldTicker>();
		textMesh = GetComponent<tk2dTextMesh>();
	}
	
	// Update is called once per frame
	void Update () {
		string valueToUpdateWithString = string.Empty;
		
		if (PlayerPrefs.HasKey(playerPrefName)) {
			if (myType == PlayerPrefDataType.Float) {
				valueToUpdateWithString = PlayerPrefs.GetFloat(playerPrefName, 0.0f).ToString();
			} else if (myType == PlayerPrefDataType.Int) {
				
				if (myTicker) {
					// A negative stored int is clamped to zero in PlayerPrefs itself before the
					// ticker reads it.
					if (PlayerPrefs.GetInt(playerPrefName, 0) < 0) {
						PlayerPrefs.SetInt(playerPrefName, 0);
						myTicker.targetValue = 0;
					}
					
					myTicker.targetValue = PlayerPrefs.GetInt(playerPrefName, 0);
					
				} else if (useCommas) {
					// "#,##0" groups thousands by culture. For example, 1234567 becomes
					// "1,234,567" under en-US, and 0 shows "0".
					valueToUpdateWithString = PlayerPrefs.GetInt(playerPrefName, 0).ToString("#,##0");
				} else
					valueToUpdateWithString = PlayerPrefs.GetInt(playerPrefName, 0).ToString();
				
				
			} else {
				valueToUpdateWithString = PlayerPrefs.GetString(playerPrefName, string.Empty);
			}
		} else {
			
			if (textMesh.text != errorText) {
				textMesh.text = errorText;
			}
		}
		
		// With a ticker attached, this block never writes, so the ticker alone drives the
		// displayed text.
		if (valueToUpdateWithString != previousString) { // Hach for "if (myType != PlayerPrefDataType.Int) ..."
			if (!myTicker) {
				// Update Text Mesh
				textMesh.text = valueToUpdateWithString;
				previousString = valueToUpdateWithString;
			}
		}
	}
} // Scrript Finished
