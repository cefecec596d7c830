/*
 * Speaker list page that builds its own view model, gives it the page's navigation, and passes
 * list taps to the view model's command.
 */
using Xamarin.Forms;
using ConferenceSchedule.ViewModel;

using Xamarin.Forms.Xaml;

namespace ConferenceSchedule.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SpeakersView : ContentPage
	{
		public SpeakersView()
		{
			InitializeComponent();
			var viewModel = new SpeakersViewModel();
			viewModel.Navigation = Navigation;
			BindingContext = viewModel;
		}

		/// <summary>
		/// The command receives the ListView as its parameter; clearing SelectedItem afterwards
		/// removes the row highlight.
		/// </summary>
		void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			((SpeakersViewModel)BindingContext).TappedItemCommand.Execute(sender);
			((ListView)sender).SelectedItem = null;
		}
	}
}
