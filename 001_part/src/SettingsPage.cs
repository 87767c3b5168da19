/*
 * Runs a settings menu. Show hides the Offers UI, fades a background in, enables the collider,
 * resets the scroll list to the top and activates the submenu. Hide reverses these steps and
 * brings Offers back at the bottom-left corner. The button handlers open web pages through
 * EtceteraBinding, log out of Facebook, or restore purchases through PurchaseManager. Update
 * restyles the Facebook logout button each frame from the session state. The inertia and bounds
 * helpers turn recorded drag positions and times into a decaying vertical drift and an ease back
 * into range.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SettingsPage : MonoBehaviour {
	Vector3 startScrollingPosition = Vector3.zero;
	Vector3 stopScrollingPosition = Vector3.zero;
	Vector3 lastScrollingPosition = Vector3.zero;
		
	DateTime startScrollingTime;
	DateTime stopScrollingTime;
	
	// References
	public Transform scrollList;
	public SubmenuController menuContents;
	public GameObject menuBackground;
	public Camera useCamera;
	
	public UIButton facebookLogoutButton;
	
	public GameObject facebookButton;
	
	float inertia;
	public float inertiaMultiplier = 1.0f;
	public float inertiaSpeedMultiplier = 4.0f;
	int inertiaDirection;
	public float inertiaDamping = 1.002f;
	public float noInertiaSpeedThreshold = 2.0f;
	public float noInertiaDistanceThreshold = 1.0f;
	public float startingInertia = 4.0f;
	float stationaryDuration;
	public float stationaryDurationNoInertia = 0.25f;
	float lastDistance;
	
	public float height;
	public float bounceBackSpeed = 5f;
	public Renderer background;
	
	public string cyritixWebsiteUrl = "http://www.google.com";
	
	public string eulaUrl = "http://www.google.com";
	public string tosUrl = "http://www.google.com";
	public string privacyPolicyUrl = "http://www.google.com";
	
	bool isScrolling;
	
	Vector3 clickOffset = Vector3.zero;
	
	/// <summary>
	/// Closing goes through Hide, so the Offers UI is restored as well.
	/// </summary>
	void CloseSettingsPage() {
		Hide();
		
		if (collider != null)
			collider.enabled = false;
	}
	
	void GoToBrinonorWebsite() {
		EtceteraBinding.showWebPage(cyritixWebsiteUrl, true);
		Debug.Log("GoToBrinonorWebsite");
	}
	
	void LogOutOfFacebook() {
		FacebookBinding.logout();
		Debug.Log("LogOutOfFacebook");
	}
	
	void RestorePurchases() {
		Debug.Log("RestorePurchases");
		PurchaseManager.RestorePurchases();
	}
	
	void EulaLink() {
		EtceteraBinding.showWebPage(eulaUrl, true);
		Debug.Log("EULA");
	}
	
	void TosLink() {
		EtceteraBinding.showWebPage(tosUrl, true);
		Debug.Log("TOS");
	}
	
	void PrivacyPolicyLink() {
		EtceteraBinding.showWebPage(privacyPolicyUrl, true);
		Debug.Log("PRIVACY POLICY");
	}
	
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
		useCamera = Camera.main;
	}

	/// <summary>
	/// Destroy removes the Facebook button for good, and nothing here recreates it on later calls
	/// to Show.
	/// </summary>
	public void Show() {
		Offers.deactivateOffersUI();
		
		if (PlayerPrefs.GetInt("IsPlayerUnderage", 0) == 1) {
			Destroy(facebookButton);
		}
		
		menuBackground.active = true;
		StartCoroutine(_Show());
	}
	
	/// <summary>
	/// The collider acts as an open flag, so the show sequence runs only while it is off.
	/// </summary>
	IEnumerator _Show() {
		if (collider.enabled == false) { 
			collider.enabled = true;
			
			// The list is moved to the top and the submenu activated only after the background
			// fade has finished.
			yield return StartCoroutine(WaitForShowBackground());
			
			Vector3 newPosition = scrollList.localPosition;
			
			newPosition.y = 0.0f;
			
			scrollList.localPosition = newPosition;
			
			menuContents.submenuActive = true;
		}
	}
	
	public void Hide() {
		Offers.activateOffersUI(Offers.OffersCornerToDisplayFrom.BottomLeft);
		
		StartCoroutine(_Hide());
	}
	
	/// <summary>
	/// This waits for the submenu's transitionDuration so its close transition plays out before the
	/// background starts fading.
	/// </summary>
	IEnumerator _Hide() {
		if (collider.enabled == true) {
			collider.enabled = false;
			menuContents.submenuActive = false;
			
			yield return new WaitForSeconds(menuContents.transitionDuration);
			
			yield return StartCoroutine(WaitForHideBackground());
		}
	}
		
	/// <summary>
	/// Fades alpha from 0 to 1 over about one second of scaled time and returns at once if the
	/// background is already opaque. A partly visible background restarts from 0, because cHid is
	/// forced to alpha 0.
	/// </summary>
	public IEnumerator WaitForShowBackground() {
		background.gameObject.active = true;

		Color cVis = background.material.color;
		
		if (cVis.a >= 1.0f)
			yield break;
		
		Color cHid = background.material.color;
		cVis.a = 1.0f;
		cHid.a = 0;
		
		float t = 0.0f;
		while(t < 1.0f) {
			background.material.color = Color.Lerp(cHid, cVis, t);
			// Time advances after the yield, so the first frame draws with t = 0.
			yield return 0;
			t += Time.deltaTime;
		}
		
		background.material.color = cVis;
	}
	
	/// <summary>
	/// Fades alpha from 1 down to 0 and then deactivates the object. A partly transparent
	/// background jumps to fully opaque on the first frame.
	/// </summary>
	public IEnumerator WaitForHideBackground() {
		Color cVis = background.material.color;
		
		if (cVis.a <= 0)
			yield break;
		
		Color cHid = background.material.color;
		cVis.a = 1.0f;
		cHid.a = 0.0f;
		
		float t = 0.0f;
		while(t < 1.0f) {
			background.material.color = Color.Lerp(cVis, cHid, t);
			yield return 0;
			t += Time.deltaTime;
		}

		background.material.color = cHid;
		background.gameObject.active = false;
	}

	void Update() {
		UpdateFacebookLogoutButton();
	}
	
	/// <summary>
	/// With a valid session the button is clickable and gets the first tint and the log-out label.
	/// Otherwise its collider is off and it gets an equal-channel grey tint. A tk2dTextMesh must be
	/// on the same object.
	/// </summary>
	void UpdateFacebookLogoutButton() {
		if (facebookLogoutButton != null) {
			if (FacebookBinding.isSessionValid()) {
				facebookLogoutButton.collider.enabled = true;
				
				tk2dTextMesh fbButtonTextMesh = facebookLogoutButton.GetComponent<tk2dTextMesh>();
				
				fbButtonTextMesh.color = new Color(0.5294118f, 0.6392157f, 0.70980394f);
				
				fbButtonTextMesh.text = "Log out of Facebook";
			}
			else {
				facebookLogoutButton.collider.enabled = false;
				
				tk2dTextMesh fbButtonTextMesh = facebookLogoutButton.GetComponent<tk2dTextMesh>();
				
				fbButtonTextMesh.color = new Color(0.5294118f, 0.5294118f, 0.5294118f);
				
				fbButtonTextMesh.text = "Logged out of Facebook";
			}
		}
	}
	
	/// <summary>
	/// The direction comes from the last step: lastDistance 0.3 gives +1, -0.3 gives -1, and 0
	/// gives 0. For the strength, a 0.5 s drag with a threshold of 2 gives dSpeedM = 0.75, so 4 * 1
	/// * 0.75 * deltaTime (0.016) = 0.048. Holding still longer than stationaryDurationNoInertia
	/// sets inertia to 0.
	/// </summary>
	void CalculateInertia() {
		
		lastDistance = stopScrollingPosition.y - lastScrollingPosition.y;
		
		inertiaDirection = (lastDistance > 0) ? 1 : -1;
		if (lastDistance == 0)
			inertiaDirection = 0;
		
		inertia = 1.0f;
		
		float dSpeed = (float)(stopScrollingTime.Ticks - startScrollingTime.Ticks) / TimeSpan.TicksPerSecond;
		float dSpeedM = 1 - (dSpeed / noInertiaSpeedThreshold);

		float distance = Mathf.Abs(stopScrollingPosition.y - startScrollingPosition.y);
		float dDistance = distance / noInertiaDistanceThreshold;
		
		if (stationaryDuration > stationaryDurationNoInertia)
			inertia = 0;
		else
			inertia = startingInertia * inertiaMultiplier * dSpeedM * Time.deltaTime;
	}
	
	/// <summary>
	/// Uses the absolute value, so only inertiaDirection sets the sign. Each call divides by
	/// inertiaDamping; at 1.002 every step is about 0.998 of the one before, a slow geometric
	/// decay.
	/// </summary>
	void ApplyInertia() {
		if (inertia == 0)
			return;
		
		Vector3 position = scrollList.position;
		position.y += Mathf.Abs(inertia) * inertiaDirection;
		
		scrollList.position = position;
		
		inertia /= inertiaDamping;
	}
	
	/// <summary>
	/// While the button is held the list may go past its ends. Once released, it eases back toward
	/// local y 0..height. For example, y = -2 with bounceBackSpeed 5 and deltaTime 0.02 moves up by
	/// 0.2, to -1.8.
	/// </summary>
	void StopListAtBounds() {
		if (Input.GetMouseButton(0))
			return;
				
		Vector3 position = scrollList.localPosition;
				
		if (position.y < 0) {
			float dist = Mathf.Abs(0 - position.y);
			position.y += dist * bounceBackSpeed * Time.deltaTime;
		}
		
		if (position.y > height) {
			float dist = Mathf.Abs(position.y - height);
			position.y -= dist * bounceBackSpeed * Time.deltaTime;
		}
		
		scrollList.localPosition = position;
	}
	
	

} // Script Finished
