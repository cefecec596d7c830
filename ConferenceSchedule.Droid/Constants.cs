/*
 * Connection settings for the notification hub: the listen-only connection string and the hub
 * name, as compile-time constants.
 */
namespace ConferenceSchedule.Droid
{
    public class Constants
    {
        public const string ListenConnectionString = "Endpoint=sb://YOUR_NAMESPACE.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";

        public const string NotificationHubName = "YOUR_NOTIFICATION_HUB_NAME";
    }
}
