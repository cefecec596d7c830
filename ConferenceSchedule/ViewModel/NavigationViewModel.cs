/*
 * An empty view model with no state beyond a default constructor.
 */
namespace ConferenceSchedule.ViewModel
{
    public class NavigationViewModel
    {
        public NavigationViewModel()
        {
        }
    }
}
