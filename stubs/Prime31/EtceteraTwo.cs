// Stand-in for the Prime31 EtceteraTwo plug-in (local notifications), recorded in StandIn.Device.
using StandIn;

public static class EtceteraTwoBinding
{
	public static void scheduleLocalNotification(int secondsFromNow, string text, string action)
	{
		Device.Notifications.Add((secondsFromNow, text, action));
	}

	public static void cancelAllLocalNotifications()
	{
		Device.Notifications.Clear();
		Device.NotificationCancels++;
	}
}
