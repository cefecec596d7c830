/*
 * Exposes the speaker list from a SpeakersModel created at construction, and opens a speaker page
 * for the tapped item.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ConferenceSchedule.Model;
using ConferenceSchedule.View;
using Xamarin.Forms;

namespace ConferenceSchedule.ViewModel
{
    public class SpeakersViewModel : BindableObject
    {
        SpeakersModel speakersModel { get; set; }

        public INavigation Navigation { get; set; }

        public SpeakersViewModel()
        {
            speakersModel = new SpeakersModel();

            TappedItemCommand = new Command(HandleTappedItem);
        }

        private void HandleTappedItem(object obj)
        {
            // The command parameter must be the ListView, and its selected item must be a
            // SpeakerModel, which is handed to the new page.
            var listView = (ListView)obj;

            Navigation.PushAsync(new SpeakerView((SpeakerModel)listView.SelectedItem));
        }

        public ICommand TappedItemCommand { get; set; }

        public ObservableCollection<SpeakerModel> Speakers
        {
            get { return speakersModel.Speakers; }
            // Replacing the collection raises a change notice so the bound list reads the new one.
            set
            {
                speakersModel.Speakers = value;
                OnPropertyChanged("Speakers");
            }
        }
    }
}
