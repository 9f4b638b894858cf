/// <summary>
/// One local notification to schedule: when it fires, counted from now, and the texts it shows.
/// </summary>
public class LocalNotificationData
{
	public int secondsFromNow;
	public string title;
	public string subtitle;
	public string tickerText;
}
