/*
 * Presents one session's details as display-ready strings. It lets the user toggle the session as
 * a favorite or open its speaker's page. A toggle writes to storage, flips the in-memory IsFav
 * flag and sends "FavListChanged" so the favorites list reloads. It then updates the star icon on
 * the tapped control. Every value is read through to the SessionModel given at construction.
 */
using System;
using System.Windows.Input;
using ConferenceSchedule.Interface;
using ConferenceSchedule.Model;
using ConferenceSchedule.View;
using Xamarin.Forms;

namespace ConferenceSchedule.ViewModel
{
    class SessionViewModel : BindableObject
    {
        readonly SessionModel session;

        public INavigation Navigation { get; set; }

        public SessionViewModel(SessionModel item)
        {
            session = item;

            TappedFavIconCommand = new Command(HandleTappedItemCommand);

            TappedSpeakerNameCommand = new Command(HandleTappedSpeakerNameCommand);
        }

        private void HandleTappedSpeakerNameCommand(object obj)
        {
            try
            {
                // The speaker is looked up by first and last name, not by SpeakerId.
                Navigation.PushAsync(new SpeakerView(App.DataStorage.GetSpeaker(FirstName, LastName)));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        void HandleTappedItemCommand(object obj)
        {
            // Storage receives the flag's value from before the flip below.
            App.DataStorage.SetFavSession(Id, session.IsFav);
            // IsFav is treated as a 0/1 flag: 0 becomes 1, and any other value becomes 0.
            if (session.IsFav == 0)
            {
                session.IsFav = 1;
                DependencyService.Get<IToast>().MakeToastShort("Added to Favorites");
                MessagingCenter.Send<Object>(this, "FavListChanged");
            }
            else
            {
                session.IsFav = 0;
                MessagingCenter.Send<Object>(this, "FavListChanged");
                DependencyService.Get<IToast>().MakeToastShort("Deleted from Favorites");
            }

            // FavIcon already reflects the flipped flag, so a 0 to 1 flip sets the filled star. On
            // Android the parameter must be the tapped Image.
            if (Device.RuntimePlatform == Device.Android)
            {
                ((Image)obj).Source = FavIcon;

                OnPropertyChanged("FavIcon");
            }

            // On iOS the parameter must be the ToolbarItem.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ((ToolbarItem)obj).Icon = FavIcon;
                // The notice is raised under the name of MenuItem's icon property rather than
                // under FavIcon.
                OnPropertyChanged(MenuItem.IconProperty.PropertyName);
            }
        }

        public ICommand TappedSpeakerNameCommand { get; set; }

        public ICommand TappedFavIconCommand { get; set; }

        public string SpeakerFullName
        {
            get { return $"{FirstName} {LastName}"; }
        }

        public string Id
        {
            get { return session.ID; }
        }

        public string WorkTitle
        {
            get { return session.WORKTITLE; }
        }

        public string SpeakerId
        {
            get { return session.SPEAKERID; }
        }

        public string Title
        {
            // TITLE must be non-null, and surrounding whitespace is removed.
            get { return session.TITLE.Trim(); }
        }

        public string ConferenceDay
        {
            // The time of day is dropped, and the day and month are always shown with two digits.
            get { return session.CONFERENCEDAY.Date.ToString("dd.MM.yyyy"); }
        }

        public string FirstName
        {
            get { return session.FIRSTNAME; }
        }

        public string Abstract
        {
            get { return session.ABSTRACT; }
        }

        public string LastName
        {
            get { return session.LASTNAME; }
        }

        public string StartTime
        {
            // The time is shown as a 24-hour clock with hours and minutes, and seconds are
            // dropped.
            get { return session.STARTTIME.ToString("HH:mm"); }
        }

        public string EndTime
        {
            get { return session.ENDTIME.ToString("HH:mm"); }
        }

        public string Language
        {
            get { return session.LANGUAGE; }
        }

        public string Room
        {
            get { return session.ROOM; }
        }

        public string FavIcon
        {
            get
            {
                // Only IsFav equal to 1 shows the filled star, and every other value shows the
                // outline.
                if (session.IsFav == 1)
                {
                    return "ic_star_grey600_36dp.png";
                }
                return "ic_star_outline_grey600_36dp.png";
            }
        }
    }
}
