/*
 * Starts the Xamarin.Forms app and hands its Context to DbLayer before Forms.Init and
 * LoadApplication, so the database can be opened when the app initializes. When the launching
 * intent carries a Message extra, added by a tapped push notification, the app is created with
 * App(true), otherwise with App().
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.WindowsAzure.MobileServices;
using ConferenceSchedule;
using Android.Util;
using Android.Content;

namespace ConferenceSchedule.Droid
{
    [Activity(Label = "ConferenceSchedule", Icon = "@drawable/JalviTro100", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static MobileServiceClient MobileService = new MobileServiceClient("https://mobile-backend.example");
        internal static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Instance = this;

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            DbLayer.MainActivity = this;
            Xamarin.Forms.Forms.Init(this, bundle);

            if (Intent.Extras != null)
            {
                // Every extra is logged until a Message key is found; the loop then returns, so
                // later keys are not logged.
                foreach (string key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Android.Util.Log.Debug("Conschedule Notification", "Key :  {0} Value: {1}", key, value);
                    if (key == "Message")
                    {
                        LoadApplication(new App(true));
                        return;
                    }
                }
            }

            LoadApplication(new App());
        }
    }
}
