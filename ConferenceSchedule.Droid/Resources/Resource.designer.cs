// The Resource class that Xamarin.Android generates from Resources/, committed because it isn't generated
// here; the ids are the ones that aapt gives these resources.
namespace ConferenceSchedule.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int JalviTro100 = 0x7f020008;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
