// Stand-in for the Azure mobile client (Microsoft.WindowsAzure.MobileServices) and notification hub
// (WindowsAzure.Messaging), a push backend that can't be had here: only the members that the app's Android
// head uses. Push.RegisterAsync keeps the registration as the backend would and prints it; nothing is sent
// anywhere.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WindowsAzure.Messaging
{
    public class NotificationHub
    {
    }
}

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        public MobileServiceClient(string mobileAppUri)
        {
        }

        public Push GetPush() => new Push();
    }

    public class Push
    {
        /// <summary>The backend's registrations: each device token with its templates.</summary>
        public static ConcurrentDictionary<string, JObject> Registrations { get; } = new ConcurrentDictionary<string, JObject>();

        static readonly string installationId = Guid.NewGuid().ToString();

        public string InstallationId => installationId;

        public Task RegisterAsync(string channelUri, JObject templates)
        {
            Registrations[channelUri] = templates;
            Console.Error.WriteLine($"Push backend: registered {channelUri} for installation {installationId} with templates {templates.ToString(Newtonsoft.Json.Formatting.None)}");
            return Task.CompletedTask;
        }
    }
}
