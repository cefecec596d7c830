/*
 * Shows one conference session page with a SessionViewModel as its binding context, and wires a
 * favourite toggle whose taps all go to the view model's TappedFavIconCommand. On iOS that toggle
 * is a toolbar item, on Android the FavIcon image, and the image tap is attached on every
 * platform.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConferenceSchedule.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionView : ContentPage
    {
        /// <summary>
        /// Toolbar clicks pass the ToolbarItem as the command parameter, while image taps pass the
        /// FavIcon image.
        /// </summary>
        private async void ChangeToolbarItems(object sender, EventArgs args)
        {
            ((ViewModel.SessionViewModel)BindingContext).TappedFavIconCommand.Execute(sender);
        }

        public SessionView(Model.SessionModel item)
        {
            InitializeComponent();

            ViewModel.SessionViewModel viewModel = new ViewModel.SessionViewModel(item);
            viewModel.Navigation = this.Navigation;
            BindingContext = viewModel;

            // Codebehind Platform Check
            if (Device.RuntimePlatform == Device.iOS)
            {
                // The icon is copied once at construction rather than bound.
                ToolbarItem fav = new ToolbarItem { Text = "Fav", Icon = viewModel.FavIcon, Order = ToolbarItemOrder.Primary, Priority = 1 };
                fav.Clicked += ChangeToolbarItems;
                ToolbarItems.Add(fav);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                FavIcon.Source = viewModel.FavIcon;
            }

            var FavIconTap = new TapGestureRecognizer();
            FavIconTap.CommandParameter = FavIcon;
            // The path resolves against the page's view model once the recognizer is attached to
            // FavIcon.
            FavIconTap.SetBinding(TapGestureRecognizer.CommandProperty, "TappedFavIconCommand");
            FavIcon.GestureRecognizers.Add(FavIconTap);

            // Matching is case-sensitive; any other value leaves FlagImage unchanged.
            switch (viewModel.Language)
            {
                case "deutsch":
                    FlagImage.Source = "Germany_icon.png";
                    break;
                case "english":
                    FlagImage.Source = "English_Language_Flag.png";
                    break;
                default:
                    break;
            }
        }
    }
}
