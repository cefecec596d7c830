/*
 * Handles incoming Firebase messages: each one first broadcasts "Remote Db Changed" through
 * MessagingCenter so Forms subscribers can reload, then turns the message's name field into a
 * local notification. Tapping the notification reopens MainActivity with a Message extra, which
 * makes MainActivity start the app in its notified mode.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Firebase.Messaging;
using WindowsAzure.Messaging;

using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ConferenceSchedule;

namespace ConferenceSchedule.Droid
{
    [Service]
    [IntentFilter(new string[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseNotificationService : FirebaseMessagingService
    {
        const string TAG = "FirebaseNotificationService";


        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            MessagingCenter.Send<object>(this, "Remote Db Changed");

            SendNotification(message);
        }

        void SendNotification(RemoteMessage message)
        {
            string subject = "";
            string mess = "";
			try {
				// The name value is compared in lower case, so "Slot" and "slot" both give the
				// Time text; unrecognised names are shown verbatim under the News title. A message
				// without a name key throws here and is only logged, so no notification appears.
				switch (message.Data["name"].ToLower()) {
					case "translation":
						subject = "Description";
						mess = "Description has Changed";
						break;

					case "session":
						subject = "Session";
						mess = "Session title was changed";
						break;

					case "slot":
						subject = "Time";
						mess = "Time has changed";
						break;
					case "sessionnew":
						subject = "Session";
						mess = "A new session was added";
						break;

					default:
						subject = "News";
						mess = message.Data["name"];
						break;
				}

				var notificationManager = NotificationManager.FromContext(this);

				var intent = new Intent(this, typeof(MainActivity));
				// ClearTop brings an existing MainActivity to the front instead of stacking a
				// second one, and the OneShot pending intent can be used only once.
				intent.AddFlags(ActivityFlags.ClearTop);
				intent.PutExtra("Message", mess);
				var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

				var notificationBuilder = new NotificationCompat.Builder(this)
					.SetSmallIcon(Resource.Drawable.JalviTro100)
					.SetContentTitle(subject)
					.SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.JalviTro100))
					.SetContentText(mess)
					.SetContentIntent(pendingIntent)
					.SetAutoCancel(true);

				// From Oreo on, a notification must belong to a channel to be shown, so the
				// channel is created and assigned here.
				if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Oreo)
				{

					string channelName = "ConferenceSchedule";
					string channelId = "ConferenceChannel";
					string channelDescription = "";
					NotificationImportance channelImportance = NotificationImportance.Default;

					NotificationChannel mChannel = new NotificationChannel(channelId, channelName, channelImportance);
					mChannel.Description = channelDescription;
					mChannel.EnableLights(true);
					mChannel.EnableVibration(true);
					mChannel.LightColor = (int)Xamarin.Forms.Color.Blue.ToAndroid();

					notificationManager.CreateNotificationChannel(mChannel);
					notificationBuilder.SetChannelId(channelId);
				}

				// A fixed id of 0 means each new notification replaces the one shown before.
				notificationManager.Notify(0, notificationBuilder.Build());
			}
			catch (Exception er) {
				Log.Debug("ConferenceSchedule", er.Message);
			}
		}
    }
}
