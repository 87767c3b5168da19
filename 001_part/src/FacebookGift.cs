/// <summary>Gifts and messages between friends. There is no gift service here, so there are never any messages.</summary>
public static class FacebookGift
{
	public class FacebookMessage
	{
		public string messageText;
	}

	public static bool HasMessages()
	{
		return false;
	}
}
