/*
 * Shows one dialog line per platform from jumpStrings through the shared Dialog, and dismisses it
 * as soon as the player starts dragging. currentPlatform holds the index shown last, and the three
 * show methods move it forward, move it back or set it directly.
 */
using UnityEngine;

public class JumppingDialog : MonoBehaviour {

	public 		string[]		jumpStrings;
	
	private		bool			showingText		=	false;
	
	private	int	currentPlatform	=	-1;
	
	private void Update()
	{
		if(showingText&&ZombieControl.main.isDragging)
		{
			if(showingText)
			{
				Dialog.main.DismissActiveDialog();
				showingText = false;
			}
		}
	}

	private void ShowNextDialog()
	{
		// The index starts at -1, so the first call shows entry 0; empty entries and indexes past
		// the end show nothing.
		currentPlatform++;
		
		if(jumpStrings.Length<=currentPlatform)
		{
			return;
		}

		if(jumpStrings[currentPlatform]!=string.Empty)
		{
			Dialog.main.StartCoroutine(Dialog.main.Show(new DialogData(jumpStrings[currentPlatform])));
			showingText		=	true;
		}
	}
	
	private void ShowPreviousDialog()
	{
		currentPlatform--;
		
		if(currentPlatform<0)
		{
			currentPlatform = 0;
		}
		
		
		if(jumpStrings[currentPlatform]!=string.Empty)
		{

			Dialog.main.StartCoroutine(Dialog.main.Show(new DialogData(jumpStrings[currentPlatform])));
			showingText		=	true;

		}
	}
	
	private void ShowDialog(int platform)
	{
		currentPlatform = platform;
		
		if(jumpStrings.Length<=currentPlatform)
		{
			return;
		}
		
		if(jumpStrings[currentPlatform]!=string.Empty)
		{
			Dialog.main.StartCoroutine(Dialog.main.Show(new DialogData(jumpStrings[currentPlatform])));
			showingText		=	true;
		}
	
	}
}
