/*
 * Holds one bribe offer with its text, biscuit cost and two callbacks. Display writes the text and
 * cost to the game-over board and bribe button, then runs the display callback with false. Bribe
 * charges biscuits unless the bribe is free, shows the accepted text on the info board, and passes
 * the free flag to the execute callback.
 */
using UnityEngine;

public class BribeOption
{
	private string myText = "Default Bribe Offered";
	private string myPostBribeText = "Default Bribe Accepted";
	public NormalFunction displayFunction = null;
	public NormalFunction executeFunction = null;
	public int biscuitsRequired;
	public BribeOption(string displayText, string postBribeDisplayText, int biscuits_required, NormalFunction display_func, NormalFunction execute_func)
	{
		myText = displayText;
		myPostBribeText = postBribeDisplayText;
		displayFunction = display_func;
		executeFunction = execute_func;
		biscuitsRequired = biscuits_required;
	}
	public void Display()
	{
		InGameMenuController.main.gameOverBoard.SetBoardFieldText("Field Bribe Text", myText);

		InGameMenuController.main.bribeButton.SetBoardFieldText("Field Biscuits Required", biscuitsRequired, false);
		InGameMenuController.main.gameOverBoard.SetBoardFieldText("Field Biscuits Required", biscuitsRequired, false);
		if(displayFunction!=null)
		{
			displayFunction(false);
		}
	}
	public void Bribe(bool wasFreeBribe)
	{
		// A free bribe changes neither the balance nor the spent total.
		if(!wasFreeBribe)
		{
			Score.biscuits-=biscuitsRequired;
			Score.biscuitsSpent+=biscuitsRequired;
		}
		InGameMenuController.main.SetBoardFieldText(InGameMenuController.main.infoBoard , "Field Bribe Text", myPostBribeText);
		if(executeFunction!=null)
		{
			executeFunction(wasFreeBribe);
		}
		else
		{
			Debug.LogWarning("Tried to execute bribe, but no delegate has been set! Bribe text is:"+myText);
		}
	}
	public delegate void NormalFunction(bool wasFreeBribe);
}
