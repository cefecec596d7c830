// Stands in for Android starting the app: runs MainActivity as the launcher does (or, given a message, as
// tapping a notification does) and keeps the app running until standard input ends.
using Android.Content;
using ConferenceSchedule.Droid;
using Xamarin.Forms.Platform.Android;

var launcher = new Context();
var intent = new Intent(launcher, typeof(MainActivity));
if (args.Length > 0)
    intent.PutExtra("Message", args[0]);
launcher.StartActivity(intent);
FormsAppCompatActivity.InputEnded.Wait();
