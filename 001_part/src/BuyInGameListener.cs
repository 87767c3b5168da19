/*
 * Coroutines that wait one frame, then add a parsed number of biscuits or cakes or grant the
 * biscuit baker.
 */
using UnityEngine;
using System.Collections;

public class BuyInGameListener : MonoBehaviour 
{
	public IEnumerator StoreButtonBuyBiscuits( string input )
	{
		yield return 0;
		// int.Parse throws on non-numeric input, which ends the coroutine before anything is
		// added.
		int amount = int.Parse( input );
		Score.biscuitsRaw += amount;
	}
	
	public IEnumerator StoreButtonBuyCakes( string input )
	{
		yield return 0;
		int amount = int.Parse( input );
		Score.cakes += amount;
	}
	
	public IEnumerator StoreButtonBiscuitBaker()
	{
		yield return 0;
		Score.hasBiscuitBaker = true;
	}
}
