/*
 * Trigger logs a share event to StatisticsManager and Flurry, keeps its argument, and opens the
 * Facebook share dialog built from FacebookConfig and NewMenuController text. ShareSuccess then
 * adds the kept amount to the biscuit count if no error came back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class FacebookShareButton : MonoBehaviour {
	
	public string buttonId = string.Empty;
	
	void Trigger(string inp){
		
		
		var properties = new Hashtable(){
			{"ShareType", NewMenuController.main.facebookShareType}
		};

		StatisticsManager.RegisterEvent("FacebookShare", properties);
		
		var eventParams = new Dictionary<string, string>{
			{"ShareType", NewMenuController.main.facebookShareType.ToString ()}
		};
		FlurryAnalytics.logEventWithParameters("Facebook Share", eventParams, false);
		
		// ShareSuccess parses this stored string as an integer, so Trigger must run first and be
		// passed a number; otherwise int.Parse throws.
		input = inp;
		var parameters = new Dictionary<string, object>(){
			{"link", FacebookConfig.shareLink},
		    {"name", NewMenuController.main.facebookShareTitle},
		    {"picture",  FacebookConfig.shareImage},
		    {"caption",  NewMenuController.main.facebookShareCaption},
		    {"description", NewMenuController.main.facebookShareDescription}
		};
		FacebookBinding.showFacebookShareDialog(parameters);

		NewMenuController.shareContinue = true;
	}
	
	string input;
	
	void ShareSuccess(string error, object result){
		Debug.Log(error);
		Utils.logObject (result);

		if(string.IsNullOrEmpty(error)){
			int value = int.Parse(input);
			// The reward is added every time a share succeeds; nothing here stops it being paid twice.
			Score.biscuitsRaw += value;
		}
		// shareContinue is set whether or not the share failed.
		NewMenuController.shareContinue = true;
	}
	
	
}
