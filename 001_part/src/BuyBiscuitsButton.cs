/*
 * Grants biscuitAmount biscuits, and optionally the biscuit baker, when a tap or click starts on
 * this collider and is then released. Update tracks press and release edges, and CancelButtonPress
 * drops a pending grant.
 */
using UnityEngine;

public class BuyBiscuitsButton : MonoBehaviour
{
	public Camera useCamera;
	public int biscuitAmount = 2000;
	public bool addBiscuitBaker = false;
	
	private bool wasTappingPreviously;
	private bool triggerAfterTapping;

	void Start () 
	{
		if ( ! useCamera )
		{
			useCamera = Camera.main;	
		}
	}

	void Update()
	{
		if ( Utilities.IsTappingOrClicking() )
		{
			if ( ! wasTappingPreviously )
			{
				wasTappingPreviously = true;
				
	        	RaycastHit hitInfo;
				// Only the first frame of a press is tested, so dragging onto the button does not
				// count, while releasing anywhere afterwards still grants.
				if ( collider.Raycast( useCamera.ScreenPointToRay( Utilities.GetTapOrMousePosition() ), out hitInfo, 9999f ) )
				{
					triggerAfterTapping = true;
				}
			}
		}
		else
		{
			if ( triggerAfterTapping )
			{
				Score.biscuitsRaw += biscuitAmount;
				if ( addBiscuitBaker )
				{
					Score.hasBiscuitBaker = true;
				}
				
				triggerAfterTapping = false;
			}
			
			wasTappingPreviously = false;
		}
	}
	
	public static void CancelAllButtonPresses()
	{
		// Calls CancelButtonPress on each UIButton found in the scene.
		Object[] uiButtons = Object.FindSceneObjectsOfType( typeof( UIButton ) );
		for ( int i = 0; i < uiButtons.Length; ++i )
		{
			UIButton uiButton = uiButtons[ i ] as UIButton;
			uiButton.CancelButtonPress();			
		}
	}
	
	public void CancelButtonPress()
	{
		triggerAfterTapping = false;
	}
}
