/*
 * Code-behind for a list page that gives a FavListViewModel this page's Navigation, binds to it,
 * and passes item taps to its command.
 */
using ConferenceSchedule.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConferenceSchedule.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavListView : ContentPage
    {
        public FavListView()
        {
            InitializeComponent();
            var vm = new FavListViewModel();
            vm.Navigation = Navigation;
            BindingContext = vm;
        }

        /// <summary>
        /// Clears the selection after running the command so that tapping the same row again raises
        /// the event again.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((FavListViewModel)BindingContext).TappedItemCommand.Execute(sender);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
