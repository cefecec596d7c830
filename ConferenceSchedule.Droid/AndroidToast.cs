using Android.Widget;
using ConferenceSchedule.Interface;
using Xamarin.Forms;

[assembly: Dependency(typeof(ConferenceSchedule.Droid.AndroidToast))]

namespace ConferenceSchedule.Droid
{
    /// <summary>
    /// Shows the shared app's short messages as Android toasts over the main activity.
    /// </summary>
    public class AndroidToast : IToast
    {
        public void MakeToastShort(string message)
        {
            Toast.MakeText(MainActivity.Instance, message, ToastLength.Short).Show();
        }

        public void MakeToastLong(string message)
        {
            Toast.MakeText(MainActivity.Instance, message, ToastLength.Long).Show();
        }
    }
}
