/*
 * Shows one speaker: the constructor wraps the given SpeakerModel in a SpeakerViewModel, gives it
 * this page's Navigation and binds it; a tapped row runs the view model's TappedItemCommand with
 * the ListView as parameter, then clears the selection.
 */
using ConferenceSchedule.Model;
using ConferenceSchedule.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConferenceSchedule.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakerView : ContentPage
    {
        public SpeakerView(SpeakerModel item)
        {
            InitializeComponent();
            var viewModel = new SpeakerViewModel(item);
            // The view model opens the session page through this page's Navigation.
            viewModel.Navigation = Navigation;
            BindingContext = viewModel;
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((SpeakerViewModel)BindingContext).TappedItemCommand.Execute(sender);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
