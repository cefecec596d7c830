/*
 * Sets up the app's shared DataStorage and makes a Navigation page the root page. The constructor
 * that takes a flag also starts a data download before the root page is assigned.
 */
using ConferenceSchedule.Helper;
using ConferenceSchedule.View;
using Simple.OData.Client;

using Xamarin.Forms;

namespace ConferenceSchedule
{
    public partial class App : Application
    {
        static DataStorage dataStorage;

        public App(bool openFromIntent)
        {
            InitializeComponent();
            // Runs before any OData client is used so that the Simple.OData V4 adapter is
            // referenced.
            V4Adapter.Reference();

            dataStorage = new DataStorage();
            var nav = new Navigation();
            
            DataStorage.DownloadData();

            MainPage = nav;
        }

        public App()
        {
            InitializeComponent();
            V4Adapter.Reference();

            dataStorage = new DataStorage();

            MainPage = new Navigation();
        }

        /// <summary>
        /// Creates the shared instance on first access if no constructor has set it yet; each
        /// constructor replaces it with a new instance.
        /// </summary>
        public static DataStorage DataStorage
        {
            get
            {
                if (dataStorage == null)
                {
                    dataStorage = new DataStorage();
                }
                return dataStorage;
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
