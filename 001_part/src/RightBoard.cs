/*
 * Holds two Inspector-assigned button objects for other code to read.
 */
using UnityEngine;

public class RightBoard : MonoBehaviour {

    public GameObject nextButton;
    public GameObject nextConversationButton;
	
	
}
