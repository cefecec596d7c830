/*
 * Supplies the favorite sessions to a list, ordered by conference day and then start time, and
 * opens a session page for a tapped item. The list is loaded at construction. It is loaded again
 * as a whole new collection, with a change notice, each time a "FavListChanged" message arrives.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ConferenceSchedule.Model;
using Xamarin.Forms;

namespace ConferenceSchedule.ViewModel
{
    public class FavListViewModel : BindableObject
    {
        private FavListModel favListModel { get; set; }

        public INavigation Navigation { get; set; }

        public FavListViewModel()
        {
            favListModel = new FavListModel();
            FavList = getFavList();

            TappedItemCommand = new Command(HandleTappedItem);

            MessagingCenter.Subscribe<Object>(this, "FavListChanged", (obj) =>
            {
                FavList = getFavList();
            });
        }

        public ICommand TappedItemCommand { get; set; }

        public void HandleTappedItem(object obj)
        {
            // The command parameter must be the ListView itself, and its selected item must be a
            // SessionModel.
            var listView = (ListView)obj;

            Navigation.PushAsync(new View.SessionView((SessionModel)listView.SelectedItem));
        }

        public ObservableCollection<SessionModel> FavList
        {
            get { return favListModel.FavList; }
            set
            {
                favListModel.FavList = value;
                OnPropertyChanged("FavList");
            }
        }

        ObservableCollection<SessionModel> getFavList()
        {
            // Ordering by CONFERENCEDAY.Date ignores the time of day, so STARTTIME alone orders
            // the sessions within one day.
            return new ObservableCollection<SessionModel>(App.DataStorage.GetSchedule("where IsFav = 1")
                    .OrderBy(session => session.CONFERENCEDAY.Date)
                    .ThenBy(session => session.STARTTIME)
                    .ToList());
        }
    }
}
