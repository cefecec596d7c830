/*
 * Shows the page chosen from the master menu in the detail pane, building each destination page
 * once and reusing it on later picks, then clears the menu selection and closes the drawer.
 */
using ConferenceSchedule.Model.Navigation;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConferenceSchedule.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Navigation : MasterDetailPage
    {
        /// <summary>
        /// Pages are cached by menu title, so two items with the same title get the same page.
        /// </summary>
        Dictionary<string, Page> pageContainer = new Dictionary<string, Page>();

        public Navigation()
        {
            InitializeComponent();

            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as NavigationMenuItem;
            if (item == null)
                return;

            try // navigation stack for app to main page
            {
                Page currentPage = null;

                if (pageContainer.ContainsKey(item.Title))
                {
                    currentPage = pageContainer[item.Title];
                }
                else
                {
                    // TargetType must be a Page with a public parameterless constructor, or this
                    // line throws.
                    var navigationPage = (Page)Activator.CreateInstance(item.TargetType);

                    navigationPage.Title = item.Title;

                    currentPage = new NavigationPage(navigationPage);

                    pageContainer.Add(item.Title, currentPage);
                }

                Detail = currentPage;
                // ItemSelected fires only when the selection changes, so clearing it lets the same
                // item be tapped again.
                MasterPage.ListView.SelectedItem = null;
                IsPresented = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
