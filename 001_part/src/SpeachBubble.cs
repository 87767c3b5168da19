/*
 * Pops a speech bubble from zero to full scale with an iTween easeOutBack tween and plays a pop
 * sound. A quarter second later it starts a child TextFieldTyper typing the given text. SetPointer
 * moves and flips the pointer toward the speaking side, mirrored when reversePointers is set.
 * Reset collapses the bubble and resets the typer.
 */
using UnityEngine;
using System.Collections;

public class SpeachBubble : MonoBehaviour {
	private TextFieldTyper typer;
	
	public GameObject pointer;
	
	public AudioClip speechBubblePopUpSound;
	
	public bool reversePointers = false;
	
	// Use this for initialization
	void Start () {
		transform.localScale = Vector3.zero;
		 typer = GetComponentInChildren<TextFieldTyper>();
	}
	
	public void Reset() {
		transform.localScale = Vector3.zero;
		
		if (typer) {
			typer.Reset();
		}
	}
	
	public void Popup(string text, DialogPlayer player) {
		StartCoroutine(_Popup(text, player));
	}

	/// <summary>
	/// Typing starts at 0.25 s, while the 0.3 s scale tween is still finishing.
	/// </summary>
	public IEnumerator _Popup(string text, DialogPlayer player) {
		SetPointer(player);
		
		typer.SetText(text);
		
		typer.Reset();
		
		transform.localScale = Vector3.zero;
		
		iTween.ScaleTo(gameObject, 
			iTween.Hash(
				"scale", Vector3.one,
				"time", 0.3f,
				"easetype", "easeOutBack",
				"oncomplete", "PopupFinished"
			));
			
			audio.clip = speechBubblePopUpSound;
			audio.Play();
			
			yield return new WaitForSeconds(0.25f);
			
			typer.StartTyping();			
	}
	
	void PopupFinished() {
	}
	
	
	/// <summary>
	/// Without reversal, Opponent gets the smaller x with positive scale, and anyone else gets the
	/// larger x mirrored by a negative x scale. reversePointers swaps the two cases. Abs makes the
	/// result independent of the current sign.
	/// </summary>
	void SetPointer(DialogPlayer player) {
		Vector3 position = pointer.transform.localPosition;
		
		Vector3 scale = pointer.transform.localScale;
		
		if (player == DialogPlayer.Opponent) {
			if (!reversePointers) {
				position.x = -0.01710468f;
				scale.x = Mathf.Abs(scale.x);
			} else {
				position.x = 0.8379793f;
				scale.x = -Mathf.Abs(scale.x);
			}
		} else {
			if (!reversePointers) {
				position.x = 0.8379793f;
				scale.x = -Mathf.Abs(scale.x);
			} else {
				position.x = -0.01710468f;
				scale.x = Mathf.Abs(scale.x);
			}
		}
		pointer.transform.localPosition = position;
		pointer.transform.localScale = scale;
	}
	
}
