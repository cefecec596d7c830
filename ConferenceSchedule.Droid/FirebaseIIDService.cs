/*
 * Receives Firebase token refreshes, logs the new token and hands it to
 * AzureNotificationHubService for template registration, so the device keeps receiving pushes
 * after its token changes.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Util;
using Firebase.Iid;
using WindowsAzure.Messaging;
using Microsoft.WindowsAzure.MobileServices;

namespace ConferenceSchedule.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "FirebaseIIDService";
        NotificationHub hub;

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, $"Refreshed token: {refreshedToken}");
            SendRegistrationTokenToAzureNotificationHub(refreshedToken);
        }
        void SendRegistrationTokenToAzureNotificationHub(string refreshedToken)
        {
            // Registration runs on a background task that is not awaited, so OnTokenRefresh
            // returns at once; a new backend client is built for each refresh.
            Task.Run(async () =>
            {
                await AzureNotificationHubService.RegisterAsync(new MobileServiceClient("https://mobile-backend.example/").GetPush(), refreshedToken);
            });

        }
    }
}
