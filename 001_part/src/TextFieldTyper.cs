/*
 * Types a label's text out one character at a time while a typing sound plays, stopping the sound
 * when done. Reset must run first: it takes the label's current text as the string to type and
 * clears the label, and StartTyping then plays it back.
 */
using System.Collections;

using UnityEngine;

public class TextFieldTyper : MonoBehaviour
{
	public				AudioClip	typingSound;
    public 		float 		typingDelay = .07f;
    private 	tk2dTextMesh label;
    private 	string 		originalString;
	public		bool		isTyping = false;
	
	private void Awake()
	{
		label	=	GetComponentInChildren<tk2dTextMesh>();
	}
	
	public void Reset()
	{
		originalString	=	label.text;
		label.text		=	string.Empty;
		// Stopping by name works only because StartTyping starts the coroutine by the same string
		// name.
		StopCoroutine("_StartTyping");
		isTyping		=	false;
	}
	
    public void StartTyping() 
	{
		if(isTyping) return; // Prevent multitriggering
		
		isTyping	=	true;
        StartCoroutine("_StartTyping");
		
		audio.clip	=	typingSound;
		audio.Play();
    }
	
	public void SetText(string text)
	{
		label.text = text;
	}
	
    public IEnumerator _StartTyping () 
	{
        int characterPointer = 0;
        while (characterPointer < originalString.Length) 
		{
            label.text += originalString[characterPointer];
            characterPointer++;
            yield return new WaitForSeconds(typingDelay);
        }
		isTyping	=	false;
		
		audio.Stop();
    }
}
