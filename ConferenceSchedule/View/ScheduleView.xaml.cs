/*
 * Code-behind for a tabbed schedule page: it creates the view model, hands it the page's
 * navigation, and adds a toolbar button that runs the view model's event-change command. List taps
 * are passed on to the view model's tap command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConferenceSchedule.View
{
    using ConferenceSchedule.Model;
    using ConferenceSchedule.ViewModel;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleView : TabbedPage
    {
        public ScheduleView()
        {
            InitializeComponent();
            var model = new ScheduleViewModel { Navigation = this.Navigation };
            BindingContext = model;

            ToolbarItems.Add(new ToolbarItem(
                "Change Event",
                "",
                () =>
                {
                    model.ChangeEventCommand.Execute(null);
                },
                ToolbarItemOrder.Primary,
                1));

            // When the schedule is empty, the event-change command runs once while the page is
            // being constructed.
            if (model.Schedule.Count == 0)
            {
                model.ChangeEventCommand.Execute(null);
            }
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ((ScheduleViewModel)BindingContext).TappedItemCommand.Execute(sender);
            // The tapped row's selection is cleared after the command runs, except on UWP.
            if (Device.RuntimePlatform != Device.UWP)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
