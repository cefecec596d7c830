/*
 * Backs the menu page and its sync icon: a tap sends StartSync, downloads data through
 * App.DataStorage, then sends StopSync. The StartSync subscription spins the icon until StopSync
 * arrives.
 */
using System;
using System.Threading.Tasks;
using ConferenceSchedule.ViewModel;
using Xamarin.Forms;

namespace ConferenceSchedule.View
{
    public partial class NavigationMaster : ContentPage
    {
        public ListView ListView { get { return ListViewMenuItems; } }

        public NavigationMaster()
        {
            InitializeComponent();

            BindingContext = new NavigationMasterViewModel();

            SyncImage.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(OnSyncTapped)
                });

            MessagingCenter.Subscribe<object>(this, "StartSync", sender =>
                {
                    AnimateSyncButton();
                });
        }

        void OnSyncTapped(object obj)
        {
            // Unwrap makes StopSync wait for the download itself, and the plain continuation sends
            // it even if the download faults.
            Task.Run(() => MessagingCenter.Send<object>(this, "StartSync"))
                .ContinueWith(a => App.DataStorage.DownloadData()).Unwrap()
                .ContinueWith(a => MessagingCenter.Send<object>(this, "StopSync"));
        }

        async void AnimateSyncButton()
        {
            // Set by the StopSync handler below, which captures this local.
            bool stop = false;

            MessagingCenter.Subscribe<object>(this, "StopSync", sender =>
                {
                    stop = true;
                });

            // Stop is checked only between turns, so a 2-second rotation always finishes.
            while (true)
            {
                if (stop)
                {
                    MessagingCenter.Unsubscribe<object>(this, "StopSync");
                    break;
                }

                await SyncImage.RotateTo(-360, 2000, Easing.Linear);
                // Resets to 0 so the next turn to -360 animates.
                await SyncImage.RotateTo(0, 0);
            }
        }
    }
}
