/*
 * Shows or hides this renderer every frame from the ticket count: with showWhenTicketsFull set it
 * is visible only when tickets reach maxTickets, and otherwise only while they are below it.
 */
using UnityEngine;

public class TicketValueHideShow : MonoBehaviour 
{
	public	bool		showWhenTicketsFull;

	private void Awake()
	{
		UpdateShowState();
	}

	private void OnEnabled()
	{
		UpdateShowState();
	}

	private void OnDisabled()
	{
		UpdateShowState();
	}

	private void Update()
	{
		UpdateShowState();
	}

	private void UpdateShowState()
	{

		if(Tickets.tickets>=Tickets.maxTickets)
		{
			if(showWhenTicketsFull)
			{
				renderer.enabled	=	true;
			}
			
			else
			{
				renderer.enabled	=	false;
			}
		}
		
		else 
		{
			if(showWhenTicketsFull)
			{
				renderer.enabled	=	false;
			}
			else 
			{
				renderer.enabled	=	true;
			}
			
		}
	
	}
}
