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
