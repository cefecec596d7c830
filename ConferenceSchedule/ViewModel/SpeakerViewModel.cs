/*
 * Presents one speaker's details and lists that speaker's sessions, opening a session page for the
 * one tapped. Each setter writes back to the SpeakerModel and notifies bindings. Sessions are
 * fetched from storage on first read and then kept on the model.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ConferenceSchedule.Model;
using ConferenceSchedule.View;
using Xamarin.Forms;

namespace ConferenceSchedule.ViewModel
{
    public class SpeakerViewModel : BindableObject
    {
        readonly SpeakerModel speaker;

        public INavigation Navigation;

        public SpeakerViewModel(SpeakerModel item)
        {
            speaker = item;

            TappedItemCommand = new Command(HandleTappedItem);
        }

        private void HandleTappedItem(object obj)
        {
            // The command parameter must be the ListView, and its selected item must be a
            // SessionModel.
            var listView = (ListView)obj;

            Navigation.PushAsync(new SessionView((SessionModel)listView.SelectedItem));
        }

        public ICommand TappedItemCommand { get; set; }

        public string Id
        {
            get { return speaker.ID; }
            set
            {
                speaker.ID = value;
                OnPropertyChanged("Id");
            }
        }

        public string FirstName
        {
            get { return speaker.FIRSTNAME; }
            set
            {
                speaker.FIRSTNAME = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get { return speaker.LASTNAME; }
            set
            {
                speaker.LASTNAME = value;
                OnPropertyChanged("LastName");
            }
        }

        public string Vita
        {
            get { return speaker.VITA; }
            set
            {
                speaker.VITA = value;
                OnPropertyChanged("Vita");
            }
        }

        public ObservableCollection<SessionModel> Sessions
        {
            get
            {
                // Storage is queried only while Sessions is null, so an empty result is kept and
                // not fetched again. This lazy load raises no change notice.
                if (speaker.Sessions == null)
                {
                    // Sessions are matched by name in a where clause built as text. Each single
                    // quote is doubled so the name stays one quoted literal: a'b becomes 'a''b'. A
                    // null name produces an empty literal.
                    speaker.Sessions =
                        App.DataStorage.GetSchedule($"where FirstName = '{speaker.FIRSTNAME?.Replace("'", "''")}' and LastName = '{speaker.LASTNAME?.Replace("'", "''")}'");
                }
                return speaker.Sessions;
            }
            set
            {
                speaker.Sessions = value;
                OnPropertyChanged("Sessions");
            }
        }

        public string Picture
        {
            get { return speaker.PICTURE; }
        }
    }
}
