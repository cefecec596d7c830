using System.Collections.Concurrent;
using Android.Content;
using ConferenceSchedule.Droid;
using ConferenceSchedule.Helper;
using ConferenceSchedule.Model;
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
        // Apps of earlier tests, and their subscriptions to the app's messages, are gone.
        GC.Collect();
        GC.WaitForPendingFinalizers();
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
        // As on the phone, the app runs on a thread of its own, not in the test's synchronization context.
        Task.Run(() => launcher.StartActivity(intent)).Wait();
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
        ((ListView)((ContentPage)day).Content).ItemsSource.Cast<Grouping<string, SessionModel>>();

    protected static async Task StartWithCurrentEvent(string eventName)
    {
        Launch();
        WaitUntil(() => App.DataStorage.GetSpeakers().Count == 3, "the speakers are cached");
        await App.DataStorage.ChangeCurrenEvent(eventName);
    }

    protected static void WaitUntil(Func<bool> condition, string what)
    {
        for (var tries = 0; tries < 200 && !condition(); tries++)
            Thread.Sleep(50);
        Assert.True(condition(), "Timed out waiting until " + what);
    }

    protected void WaitForScreen(string text, int times = 1) =>
        WaitUntil(() => Screen.Split(text).Length > times, $"the screen shows \"{text}\" {times} time(s):\n{Screen}");

    public virtual void Dispose()
    {
        keyboard.Lines.CompleteAdding();
        service.Dispose();
    }

    sealed class Keyboard : TextReader
    {
        public readonly BlockingCollection<string> Lines = new();

        public override string ReadLine() => Lines.TryTake(out var line, Timeout.Infinite) ? line : null;
    }
}
