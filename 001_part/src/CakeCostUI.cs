/*
 * Loads the ticket cost from remote config, falling back to the current value, stores it globally
 * and displays it.
 */
using UnityEngine;

public class CakeCostUI : MonoBehaviour
{
	void Start()
	{
		Tickets.ticketCostToBuy = FuseConfig.GetInt("TicketsCostCakes", Tickets.ticketCostToBuy);
		tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
		textMesh.text = Tickets.ticketCostToBuy.ToString();
		textMesh.Commit();
	}
}
