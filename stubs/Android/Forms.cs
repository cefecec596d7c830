// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android), which can't be had here.
// Forms.Init gives Xamarin.Forms its platform services, with the phone's main thread; LoadApplication shows
// the app's main page on the console, the phone's screen. No page is drawn: an action sheet is printed with
// numbered buttons and is answered by the next line of standard input (a number or a button's text; end of
// input dismisses it).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Ignores the activity and bundle and sets up only the platform services and system
        /// resources, unlike the Android Init, which also registers the renderers and keeps the
        /// activity as its context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light in this stub, where the Android platform reports the device's
            /// night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

            public Ticker CreateTicker() => new TimerTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                NamedSize.Caption => 12,
                _ => 14,
            };

            /// <summary>
            /// Every name gives Color.Default here, where the Android platform looks the name up
            /// among Android's system colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    if (!callback())
                        timer.Dispose();
                }, null, interval, interval);
            }

            /// <summary>
            /// Measures nothing and gives an empty SizeRequest, where the Android platform measures
            /// the view's native control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

            /// <summary>
            /// This member and the two below it throw NotSupportedException here, where the Android
            /// platform fetches the stream, gives isolated storage and opens the URI.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();
        }

        /// <summary>Drives animations on the main thread from a timer.</summary>
        class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        static readonly object actionSheets = new object();
        static readonly object input = new object();
        static TextReader inputSource;
        static BlockingCollection<string> inputLines;
        static Task inputReader;

        static FormsAppCompatActivity()
        {
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(actionSheets, Page.ActionSheetSignalName,
                (page, sheet) => Task.Run(() => ShowActionSheet(sheet)));
        }

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>Ends when standard input ends.</summary>
        public static Task InputEnded
        {
            get
            {
                lock (input)
                {
                    InputLines();
                    return inputReader;
                }
            }
        }

        protected void LoadApplication(Application application)
        {
            // Only marks the main page as enabled; the Android platform also builds its renderers
            // and sets them as the activity's content.
            application.MainPage.IsPlatformEnabled = true;
        }

        static BlockingCollection<string> InputLines()
        {
            lock (input)
            {
                if (inputSource != Console.In)
                {
                    var source = inputSource = Console.In;
                    var lines = inputLines = new BlockingCollection<string>();
                    inputReader = Task.Factory.StartNew(() =>
                    {
                        for (var line = source.ReadLine(); line != null; line = source.ReadLine())
                            lines.Add(line);
                        lines.CompleteAdding();
                    }, TaskCreationOptions.LongRunning);
                }
                return inputLines;
            }
        }

        static void ShowActionSheet(ActionSheetArguments sheet)
        {
            lock (actionSheets)
            {
                var buttons = sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null).ToArray();
                Console.WriteLine(sheet.Title);
                for (var i = 0; i < buttons.Length; i++)
                    Console.WriteLine($"  {i + 1}. {buttons[i]}");

                string answer = null;
                if (InputLines().TryTake(out var line, Timeout.Infinite))
                    answer = int.TryParse(line, out var number) && number >= 1 && number <= buttons.Length
                        ? buttons[number - 1]
                        : buttons.FirstOrDefault(b => b == line.Trim());
                sheet.SetResult(answer);
                Console.WriteLine($"{sheet.Title}: {answer ?? "(dismissed)"}");
            }
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color(((int)(color.A * 255) << 24) | ((int)(color.R * 255) << 16) | ((int)(color.G * 255) << 8) | (int)(color.B * 255));
    }
}
