using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class AudioMute : MonoBehaviour
{
		[NonSerialized]
		public static AudioListener listener;
	
		public void Awake ()
		{
				listener = (AudioListener)GetComponent (typeof(AudioListener)); //get the audiolistener
		}
		//Delay the start by a frame to avoid mute problems.
		public void Start ()
		{
				// Saved setting: 1 means muted; a missing key defaults to 0, leaving sound on.
				if (PlayerPrefs.GetInt ("MuteSounds", 0) == 1) {
						StartCoroutine (MuteThis (true));
				}
		}

		public IEnumerator MuteThis (bool mute)
		{
				//toggle mute and if false set volume back to 1
				AudioListener.pause = mute; //mute and unmute first to fix a "bug" in unity that continues playing the sound if it was disabled and enabled
				if (mute) {
						AudioListener.volume = 0;
				} else {
						AudioListener.volume = 1;
				}
				// Wait one frame, then apply the same state again so it holds.
				yield return null;
				AudioListener.pause = mute;
				if (mute) {
						AudioListener.volume = 0;
				} else {
						AudioListener.volume = 1;
				}
		}

		/// <summary>
		/// Applies the state at once, without the one-frame reapply.
		/// </summary>
		public static void Mute (bool mute)
		{
				//toggle mute and if false set volume back to 1
				AudioListener.pause = mute;
				if (mute) {
						AudioListener.volume = 0;
				} else {
						AudioListener.volume = 1;
				}
		}
}
