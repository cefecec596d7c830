/*
 * Holds a favourite session list for binding; the constructor sets nothing, so FavList stays null
 * until assigned.
 */
using ConferenceSchedule;
using ConferenceSchedule.Helper;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ConferenceSchedule.Model
{
    public class FavListModel
    {
        

        public ObservableCollection<SessionModel> FavList  { get; set; }

        public FavListModel()
        {
        }
    }
}
