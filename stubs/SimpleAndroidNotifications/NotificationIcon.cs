// Stand-in for the Simple Android Notifications plugin's icon choice (device notifications not available here).
namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		Bell,
		Event,
		Message
	}
}
