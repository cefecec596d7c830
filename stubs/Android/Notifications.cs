// Stand-in for Android's notification API and the support library's NotificationCompat, which can't be had
// here: a notification is shown by printing its title and text on the console, the phone's screen, and
// the manager keeps it with the intent that tapping it opens.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel
    {
        /// <summary>
        /// Id, name and importance are dropped here, and the members below keep or do nothing; on
        /// Android the channel carries them to the system.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }

        public string Description { get; set; }
        public int LightColor { get; set; }

        public void EnableLights(bool lights)
        {
        }

        public void EnableVibration(bool vibration)
        {
        }
    }

    public class Notification
    {
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    public class NotificationManager
    {
        static readonly NotificationManager shown = new NotificationManager();

        public static NotificationManager FromContext(Context context) => shown;

        /// <summary>The notifications on the screen by id; a new one with the same id replaces the old.</summary>
        public Dictionary<int, Notification> Notifications { get; } = new Dictionary<int, Notification>();

        /// <summary>
        /// Does nothing here, where Android registers the channel with the system.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification)
        {
            lock (Notifications)
                Notifications[id] = notification;
            Console.WriteLine($"Notification: {notification.ContentTitle}: {notification.ContentText}");
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
    }

    public class PendingIntent
    {
        readonly Context context;
        readonly Intent intent;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            this.intent = intent;
        }

        /// <summary>
        /// The request code and flags are ignored, so OneShot does not stop a second Send here as
        /// it does on Android.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent);

        /// <summary>What tapping the notification does: the activity starts with the intent.</summary>
        public void Send() => context.StartActivity(intent);
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Oreo = 26,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always P (28) here, where Android reports the device's own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static explicit operator int(Color color) => color.argb;
    }

    public class Bitmap
    {
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Content.Res.Resources resources, int id) => new Bitmap();
    }
}

namespace Android.Support.V4.App
{
    using Android.App;

    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetChannelId(string channelId) => this;

            public Builder SetContentTitle(string title)
            {
                notification.ContentTitle = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.ContentText = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => notification;
        }
    }
}
