/*
 * Shows and hides a persistent full-screen cover by fading its renderer's alpha over about one
 * second. It can also fade the listener volume the opposite way and show a loading submenu. A
 * single static instance runs the coroutines, and isShowing makes a repeated Show or Hide a no-op.
 * A Show during a hide fade keeps the cover up.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {
	
	public static SplashScreen main = null;
	
	public SubmenuController loadingText;
	public Renderer background;
	
	static bool isShowing = false;

	// Use this for initialization
	void Awake () {
		// A duplicate destroys its whole parent, which the first instance keeps across scene
		// loads.
		if(main != null)
		{
			DestroyImmediate(transform.parent.gameObject);
			return;
		}
		
		main = this;
		DontDestroyOnLoad(transform.parent.gameObject);
	}
	
	public static void Show()
	{
		Show(true,true);
	}
	
	public static void Hide()
	{
		Hide(true, true);
	}
	
	public static void Show(bool showText, bool fadeVolume = true)
	{
		// Does nothing before Awake has set main, or while the cover is already shown.
		if(main == null || isShowing)
			return;
		
		isShowing = true;
		
		main.StartCoroutine(WaitForShow(fadeVolume));
		if(showText)
		{
			main.loadingText.submenuActive = true;
		}
		
	}
	
	public static void Hide(bool showText, bool fadeVolume = true)
	{
		if(main == null || !isShowing)
			return;
		
		isShowing = false;
		
		if(showText)
		{
			main.loadingText.submenuActive = false;
		}
		
		main.StartCoroutine(WaitForHide(fadeVolume));
	}
	
	public static IEnumerator WaitForShow(bool fadeVolume = true)
	{
		// With MuteSetting on (1 is the default), the muter is switched off during the fade and
		// back on at the end, and the volume is faded only in that case.
		if(PlayerPrefs.GetInt("MuteSetting", 1) == 1)
			AudioMuter.main.enabled = false;
		
		main.background.gameObject.active = true;
		
		Color cVis = main.background.material.color;
		Color cHid = main.background.material.color;
		cVis.a = 1;
		cHid.a = 0;

		float t = 0;
		// t advances by frame time, so the fade lasts about one second whatever the frame rate.
		while(t < 1)
		{
			main.background.material.color = Color.Lerp(cHid,cVis,t);
			if(fadeVolume && PlayerPrefs.GetInt("MuteSetting", 1) == 1)
				AudioListener.volume = Mathf.Lerp(1,0,t);
			yield return 0;
			t += Time.deltaTime;
		}
		
		main.background.material.color = cVis;
		
		if(PlayerPrefs.GetInt("MuteSetting", 1) == 1)
			AudioMuter.main.enabled = true;
		
	}
	
	public static IEnumerator WaitForHide(bool fadeVolume = true)
	{
		if(PlayerPrefs.GetInt("MuteSetting", 1) == 1)
			AudioMuter.main.enabled = false;
		
		Color cVis = main.background.material.color;
		Color cHid = main.background.material.color;
		cVis.a = 1;
		cHid.a = 0;
		
		float t = 0;
		while(t < 1)
		{
			main.background.material.color = Color.Lerp(cVis,cHid,t);
			if(fadeVolume && PlayerPrefs.GetInt("MuteSetting", 1) == 1)
				AudioListener.volume = Mathf.Lerp(0,1,t);
			yield return 0;
			t += Time.deltaTime;
		}
		
		// A Show during the fade has taken over the cover, so it is left up.
		if(!isShowing)
		{
			main.background.material.color = cHid;
			main.background.gameObject.active = false;
		}
		
		if(PlayerPrefs.GetInt("MuteSetting", 1) == 1)
			AudioMuter.main.enabled = true;
		
	}
	
}
