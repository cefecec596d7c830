/*
 * Builds the fixed entries of the side menu, each pairing a title and an icon image with the page
 * type it opens. The collection is filled once in the constructor. Its property has no setter, so
 * no change notice is ever raised for it.
 */
using System.Collections.ObjectModel;
using ConferenceSchedule.Model.Navigation;
using ConferenceSchedule.View;
using Xamarin.Forms;

namespace ConferenceSchedule.ViewModel
{
    public class NavigationMasterViewModel : BindableObject
    {
        public ObservableCollection<NavigationMenuItem> MenuItems { get; }

        public NavigationMasterViewModel()
        {
            MenuItems = new ObservableCollection<NavigationMenuItem>(new[]
                {
                    new NavigationMenuItem()
                    {
                        // In list order the Ids are 1, 0 and 3, so an entry's Id is not its index
                        // in MenuItems.
                        Id = 1,
                        Title = "Schedule",
                        IconSource = "ic_calendar_blue_48dp.png",
                        TargetType = typeof(ScheduleView)
                    },
                    new NavigationMenuItem()
                    {
                        Id = 0,
                        Title = "Speakers",
                        IconSource = "ic_account_multiple_blue_48dp.png",
                        TargetType = typeof(SpeakersView)
                    },
                    new NavigationMenuItem()
                    {
                        Id = 3,
                        Title = "Favorites",
                        IconSource = "ic_star_blue600_48dp.png",
                        TargetType = typeof(FavListView)
                    },
                });
        }
    }
}
