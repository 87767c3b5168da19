using UnityEngine;
using System.Collections;

public class Tickets : MonoBehaviour 
{
	public static Transform lastTicketBoughtGoesTo=null;
	public static int ticketCostToBuy=12;
	private static long secondsToTicks = 10000000;//this could be wrong, but it's the right number to use TESTED

	private static int _tickets = -1;//-1 means not yet loaded
	private static long _lastTicketTime=-1;//-1 means not yet loaded

	public void Start()
	{
		// The remote config value overrides the default when one is present.
		ticketCostToBuy = FuseConfig.GetInt("TicketsCostCakes", ticketCostToBuy);
	}
	public static void SaveTickets()
	{
		PlayerPrefs.SetString("LastTicketChange", System.Convert.ToString(_lastTicketTime));
		PlayerPrefs.SetInt("Tickets", _tickets);
		PlayerPrefs.Save();
	}

	public static int tickets
	{
		get{return ticketsRaw;}
		set//this actually unlocks more tickets for the player in a sort of "buy" way
		{
			if(value < 0)
				return;

			// Compared against the loaded value; a rise restarts the refill timer.
			int lastValue = tickets;
			if(lastValue != value)
			{
				ticketsRaw = value;
				if(value > lastValue)//if you get new tickets, last ticket time is NOW
				{
					lastTicketTime = System.DateTime.UtcNow.Ticks;
				}
				else//if you lose tickets, last ticket time is just adjusted to make the increase towards filled the proper amount of time away
				{
					int deltaTickets = lastValue-value;
					// Spending tickets moves the timer forward by one interval per ticket. Here
					// the interval is in seconds but the time is in ticks, unlike the regeneration
					// code.
					lastTicketTime += ticketInterval*deltaTickets;
				}
				SaveTickets();
			}
		}
	}

	public static int ticketsRaw
	{
		get
		{
			// Lazy load; -1 marks a value not loaded yet. A new player starts with 5.
			if(_tickets < 0)
				_tickets = PlayerPrefs.GetInt("Tickets", 5);//default is 5 only once (there had better not be a player out there having 5 tickets the first time, without this functionality existing).
			return _tickets;
		}
		set
		{
			if(value < 0)
				return;
			_tickets = value;
		}
	}
	public static long lastTicketTime
	{
		get{
			if(_lastTicketTime >= 0)
				return _lastTicketTime;
			long retVal = System.Convert.ToInt64(PlayerPrefs.GetString("LastTicketChange", "-1"));
			// If nothing was saved, the timer starts now.
			if(retVal < 0)
			{
				retVal = System.DateTime.UtcNow.Ticks;
				lastTicketTime = retVal;
			}
			return retVal;
		}
		set{_lastTicketTime = value;}
	}

	public static System.TimeSpan GetTimeUntilTicketsFullyRefilled()
	{
		if(tickets >= maxTickets)
			return new System.TimeSpan(0);
		System.TimeSpan retVal = TimeUntilNextTicket();//NextTicket is the current tickets-plus-one ticket you're waiting for
		for(int i=tickets+1;i<maxTickets;i++)
		{
			retVal = retVal + new System.TimeSpan(0, 0, ticketInterval);
		}
		return retVal;
	}
	public static System.TimeSpan TimeUntilNextTicket()
	{
		
		System.TimeSpan tsSinceLastTicket= TimeSinceLastTicket();
		// Capped at one interval, so an overdue ticket shows 0 left rather than a negative time.
		long numSecondsSinceLastTicket = System.Convert.ToInt64(tsSinceLastTicket.TotalSeconds);
		if(numSecondsSinceLastTicket > ticketInterval)
			numSecondsSinceLastTicket = ticketInterval;
		long numSecondsLeft = ticketInterval - numSecondsSinceLastTicket;
		return new System.TimeSpan(numSecondsLeft*secondsToTicks);
	}
	public static System.TimeSpan TimeSinceLastTicket()
	{
		System.DateTime lastTicket = new System.DateTime(lastTicketTime);
		System.DateTime nowTicket = System.DateTime.UtcNow;
		System.TimeSpan tsSinceLastTicket = new System.TimeSpan(nowTicket.Ticks-lastTicket.Ticks);
		return tsSinceLastTicket;
	}
	public static string GetTimeString()
	{
		System.TimeSpan ts = TimeUntilNextTicket();
		// Hours are dropped, so the display only stays correct while the interval is under an
		// hour.
		return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
	}
	public static void RegenerateTicketsIfNecessary()
	{
		// While full, the timer is kept at now so the first ticket used does not refill at once.
		if(tickets >= maxTickets)
			lastTicketTime = System.DateTime.UtcNow.Ticks;
		System.TimeSpan tsSinceLastTicket= TimeSinceLastTicket();
		long numSecondsSinceLastTicket = System.Convert.ToInt64(tsSinceLastTicket.TotalSeconds);
		while(numSecondsSinceLastTicket > ticketInterval)
		{
			if(tickets >= maxTickets)//if we have full tickets, next ticket time changes to basically now?
			{
				lastTicketTime = System.DateTime.UtcNow.Ticks;
				break;//get out of the while loop we're in, we don't wanna add tickets anymore
			}
			numSecondsSinceLastTicket -= ticketInterval;
			ticketsRaw++;
			// Moves forward by whole intervals, so leftover time carries over toward the next
			// ticket.
			lastTicketTime += ticketInterval*secondsToTicks;//so that the NEXT tick is always counting from the last one in whole increments, tested.
			SaveTickets();
		}
	}
	public static int ticketInterval
	{
		get{return FuseConfig.GetInt("TicketInterval", 150);}
	}
	public static int maxTickets
	{
		get{return 4;}
	}

	public static bool Buy(int ticketCost=1, Transform visualTargetForAnimation=null)
	{
		lastTicketBoughtGoesTo = visualTargetForAnimation;
		if(tickets >= ticketCost)
		{
			tickets-=ticketCost;
			return true;
		}
		else
		{
			return false;
		}
	}
	public static IEnumerator RefillTickets()
	{
		// Runs up to maxTickets+1, one above the normal cap, raising the count every 0.3 seconds
		// through the setter, which saves each step.
		while(tickets < maxTickets+1)
		{
			tickets++;
			yield return new WaitForSeconds(0.3f);
		}
	}
}
