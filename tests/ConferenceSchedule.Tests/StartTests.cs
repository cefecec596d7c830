using ConferenceSchedule.Droid;
using ConferenceSchedule.Interface;
using ConferenceSchedule.Model;
using ConferenceSchedule.Model.Navigation;
using ConferenceSchedule.View;
using Xamarin.Forms;

namespace ConferenceSchedule.Tests;

public class StartTests : Phone
{
    [Fact]
    public async Task StartShowsTheMenuAndScheduleAndCachesEventsAndSpeakers()
    {
        Start();

        var menu = ((NavigationMaster)MainPage.Master).ListView.ItemsSource.Cast<NavigationMenuItem>();
        Assert.Equal(new[] { "Schedule", "Speakers", "Favorites" }, menu.Select(item => item.Title));
        Assert.IsType<ScheduleView>(DetailRoot);
        Assert.Equal(new[] { "Developer Days 2025", "Cloud Summit 2025" }, (await App.DataStorage.GetEvents()).Select(e => e.WORKTITLE));
        Assert.Contains(App.DataStorage.GetSpeakers(), s => s.LASTNAME == "O'Neil");
        Assert.DoesNotContain("Connection Error", Screen);
    }

    [Fact]
    public async Task AFirstStartFromANotificationCachesEventsAndSpeakersWithNoConnectionError()
    {
        // A phone busy with its start, as on a cold start: the start's download gets a thread only once the
        // app is up, and then runs at the same time as the notification's, each on a thread of its own.
        ThreadPool.GetMinThreads(out var workers, out var ports);
        var threads = Math.Max(ThreadPool.ThreadCount, 8);
        ThreadPool.SetMinThreads(threads, threads);
        var busy = new ManualResetEventSlim();
        for (var i = 0; i < threads; i++)
            ThreadPool.QueueUserWorkItem(_ => busy.Wait());
        Launch("Session title was changed");
        busy.Set();

        WaitForScreen("3. Cancel");
        // Its turn comes after the start's downloads, and the main thread has shown what they reported.
        Assert.Equal(2, (await App.DataStorage.GetEvents()).Count);
        Assert.Equal(3, App.DataStorage.GetSpeakers().Count);
        OnPhone(() => { });
        Assert.DoesNotContain("Connection Error", Screen);
        ThreadPool.SetMinThreads(workers, ports);
    }

    [Fact]
    public void AFirstStartWithTheServiceDownReportsEachFailedDownload()
    {
        ConferenceService.Down();

        Launch();

        // The start's download, the event picker's, and then the picker's empty list.
        WaitForScreen("Toast: Connection Error", 3);
        Assert.DoesNotContain("Events", Screen);
    }

    [Fact]
    public void DbLayerKeepsQuotesAndLongTextsAndGivesDefaultsForNoRow()
    {
        Start();
        var vita = string.Concat(Enumerable.Repeat("Talks about 'quotes'. ", 1400));

        App.DataStorage.SaveSpeakers(new[] { new SpeakerModel { ID = "x'1", FIRSTNAME = "Mary", LASTNAME = "O'Hara", VITA = vita, PICTURE = "it's.png" } });

        var speaker = App.DataStorage.GetSpeaker("Mary", "O'Hara");
        Assert.True(vita.Length >= 29000);
        Assert.Equal(("x'1", vita, "it's.png"), (speaker.ID, speaker.VITA, speaker.PICTURE));
        var db = DependencyService.Get<IDbLayer>();
        Assert.Null(db.ExecuteScalar<string>("select Vita from Speaker where Id = 'none'"));
        Assert.Equal(0, db.ExecuteScalar<int>("select RoomCode from Schedule"));
    }
}
