using System.Collections.Concurrent;
using Android.Content;
using ConferenceSchedule.Droid;
using ConferenceSchedule.Helper;
using ConferenceSchedule.Model;
using ConferenceSchedule.Model.Navigation;
using ConferenceSchedule.View;
using Xamarin.Forms;

namespace ConferenceSchedule.Tests;

/// <summary>The app on the stand-in phone: started through MainActivity as Android starts it, on its own
/// files folder and against its own OData service; the console is its screen and a keyboard answers on
/// standard input.</summary>
public abstract class Phone : IDisposable
{
    protected readonly ConferenceService service = new();
    readonly Keyboard keyboard = new();
    readonly StringWriter screen = new();
    readonly TextWriter screenWriter;

    protected Phone()
    {
        Environment.SetEnvironmentVariable("ANDROID_FILES_DIR", Directory.CreateTempSubdirectory().FullName);
        screenWriter = TextWriter.Synchronized(screen);
        Console.SetOut(screenWriter);
        Console.SetIn(keyboard);
    }

    protected static void Launch(string message = null)
    {
        var launcher = new Context();
        var intent = new Intent(launcher, typeof(MainActivity));
        if (message != null)
            intent.PutExtra("Message", message);
        launcher.StartActivity(intent);
        // The apps of earlier tests, and their subscriptions to the app's messages, are gone.
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    protected string Screen
    {
        get
        {
            lock (screenWriter)
                return screen.ToString();
        }
    }

    /// <summary>Answers the action sheet that is shown, or the next one.</summary>
    protected void Type(string line) => keyboard.Lines.Add(line);

    protected static Navigation MainPage => (Navigation)Application.Current.MainPage;

    protected static Page DetailRoot => ((NavigationPage)MainPage.Detail).RootPage;

    protected static Page TopPage => ((NavigationPage)MainPage.Detail).CurrentPage;

    protected static ScheduleView SchedulePage => (ScheduleView)DetailRoot;

    /// <summary>The sessions that a day's tab of the schedule page lists, by slot.</summary>
    protected static IEnumerable<Grouping<string, SessionModel>> Slots(Page day) =>
        Find<ListView>(day).ItemsSource.Cast<Grouping<string, SessionModel>>();

    /// <summary>Runs a user's action on the phone's main thread.</summary>
    protected static void OnPhone(Action action) => Device.InvokeOnMainThreadAsync(action).Wait();

    /// <summary>A first start, until its downloads are saved and the event picker is open. Tests end with
    /// the app at rest: the app's database layer serves whichever app started last.</summary>
    protected void Start()
    {
        Launch();
        WaitForScreen("3. Cancel");
        WaitUntil(() => App.DataStorage.GetSpeakers().Count == 3, "the speakers are cached");
    }

    /// <summary>A first start, and the user answers the event picker.</summary>
    protected void StartAndChooseEvent(string answer)
    {
        Start();
        Type(answer);
        WaitUntil(() => SchedulePage.Children.Count == 2, "the chosen event's days are shown");
    }

    protected static Page SelectMenuEntry(string title)
    {
        var menu = ((NavigationMaster)MainPage.Master).ListView;
        var entry = menu.ItemsSource.Cast<NavigationMenuItem>().ToList().FindIndex(item => item.Title == title);
        OnPhone(() => menu.NotifyRowTapped(entry, null));
        return MainPage.Detail;
    }

    protected static void TapRow(ListView list, int group, int row) => OnPhone(() => list.NotifyRowTapped(group, row, null));

    /// <summary>The first element of that type on a page.</summary>
    protected static T Find<T>(Element element) where T : Element =>
        element as T ?? ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(found => found != null);

    /// <summary>The texts of the labels and buttons on a page.</summary>
    protected static List<string> Texts(Element element) =>
        ((IElementController)element).LogicalChildren.SelectMany(Texts)
            .Prepend(element is Label label ? label.Text : (element as Button)?.Text)
            .Where(text => text != null).ToList();

    protected static void WaitUntil(Func<bool> condition, string what)
    {
        for (var tries = 0; tries < 200 && !condition(); tries++)
            Thread.Sleep(50);
        Assert.True(condition(), "Timed out waiting until " + what);
    }

    protected void WaitForScreen(string text, int times = 1) =>
        WaitUntil(() => Screen.Split(text).Length > times, $"the screen shows \"{text}\" {times} time(s):\n{Screen}");

    public void Dispose()
    {
        keyboard.Lines.CompleteAdding();
        // The end of input dismisses a sheet that is still open: it says so on this screen, not the next test's.
        WaitUntil(() => Screen.Split("Events: ").Length >= Screen.Split("\n  1. ").Length, "the open sheet is dismissed");
        service.Dispose();
    }

    sealed class Keyboard : TextReader
    {
        public readonly BlockingCollection<string> Lines = new();

        public override string ReadLine() => Lines.TryTake(out var line, Timeout.Infinite) ? line : null;
    }
}
