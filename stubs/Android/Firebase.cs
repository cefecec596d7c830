// Stand-in for Firebase Cloud Messaging (Firebase.Iid, Firebase.Messaging), a push service that can't be had
// here: only the members that the app's Android head uses. The host, Firebase on the phone, issues the
// token and calls these services; a test or the example acts as that host.
using System.Collections.Generic;

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Android.App.Service
    {
        /// <summary>Called by the host when it issued this device a new token.</summary>
        public virtual void OnTokenRefresh()
        {
        }
    }

    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The token the host issued to this device.</summary>
        public string Token { get; set; }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        /// <summary>Called by the host for each push message.</summary>
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage
    {
        public RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data;
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }
    }
}
