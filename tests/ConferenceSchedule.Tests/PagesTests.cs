/*
 * Drives the app through its pages as a user would, and checks what each page shows and what the
 * data layer stores. Every test inherits Phone, so it gets a fresh copy of the service's sample
 * data, its own files folder, and a console that serves as its screen and keyboard. The assembly
 * runs tests one at a time, which matters because environment variables and the console are shared
 * by the whole process. Each test begins with StartAndChooseEvent, then acts on the main thread
 * through OnPhone, TapRow or SelectMenuEntry, and reads pages back through Find, Texts and Slots.
 */
using ConferenceSchedule.Helper;
using ConferenceSchedule.Model;
using ConferenceSchedule.View;
using Xamarin.Forms;

namespace ConferenceSchedule.Tests;

public class PagesTests : Phone
{
    /// <summary>
    /// Activates the schedule page's toolbar item, found by its text, on the main thread. Single
    /// throws if there is no such item or more than one, and that fails the test.
    /// </summary>
    static void ChangeEvent() =>
        OnPhone(() => ((IMenuItemController)SchedulePage.ToolbarItems.Single(item => item.Text == "Change Event")).Activate());

    static List<string> Titles(IEnumerable<SessionModel> sessions) => sessions.Select(session => session.TITLE).ToList();

    [Fact]
    public async Task ChoosingAnEventShowsOneTabPerDayWithItsSessionsBySlot()
    {
        // The picker is answered by number here, and the title checked below shows which event
        // that picked. Other tests answer with the event's title instead.
        StartAndChooseEvent("1");

        Assert.Equal("Developer Days 2025", SchedulePage.Title);
        // There is one tab per conference day of the chosen event, titled as day and month.
        Assert.Equal(new[] { "17.03.", "18.03." }, SchedulePage.Children.Select(day => day.Title));
        var slots = Slots(SchedulePage.Children[0]).ToList();
        // A slot key pairs a start time and an end time. Sessions with the same times, here both
        // 09:00 to 10:00, are grouped under one key.
        Assert.Equal(new[] { "09:00 | 10:00", "10:30 | 11:30" }, slots.Select(slot => slot.Key));
        Assert.Equal(new[] { "Eröffnung: Apps für Kliniken", "Async in Practice" }, Titles(slots[0]));
        Assert.Equal(new[] { "09:00 | 10:30", "11:00 | 12:00" }, Slots(SchedulePage.Children[1]).Select(slot => slot.Key));
        // Reloaded events, the chosen one no longer first: it stays the current event.
        App.DataStorage.SaveEvents((await Service.GetConferences()).Reverse());
        // The null-conditional makes a lost current event fail as a null mismatch rather than as
        // an exception.
        Assert.Equal("Developer Days 2025", App.DataStorage.GetCurrentEvent()?.WORKTITLE);
    }

    [Fact]
    public void CancelKeepsTheScheduleAndAServiceDownToastsConnectionError()
    {
        StartAndChooseEvent("Developer Days 2025");

        ChangeEvent();
        // WaitForScreen counts every occurrence since the test began. The start's picker already
        // printed "3. Cancel" once, so 2 waits for this second sheet and 3, below, for the one
        // after Down.
        WaitForScreen("3. Cancel", 2);
        Type("3");
        // The sheet writes its result after its title, here Events: Cancel.
        WaitForScreen("Events: Cancel");
        // From here the service URL points at a port where nothing listens.
        ConferenceService.Down();
        ChangeEvent();
        // With the service down, the sheet still lists two events followed by Cancel.
        WaitForScreen("3. Cancel", 3);
        Type("Cloud Summit 2025");
        WaitForScreen("Toast: Connection Error");

        // The earlier event's title and both of its day tabs are still shown.
        Assert.Equal("Developer Days 2025", SchedulePage.Title);
        Assert.Equal(new[] { "17.03.", "18.03." }, SchedulePage.Children.Select(day => day.Title));
    }

    [Fact]
    public void TappingASessionOpensItsPage()
    {
        StartAndChooseEvent("1");

        // Group 0 is the first slot, 09:00 | 10:00, and row 1 is its second session, Async in
        // Practice.
        TapRow(Find<ListView>(SchedulePage.Children[0]), 0, 1);

        var page = Assert.IsType<SessionView>(TopPage);
        var texts = Texts(page);
        foreach (var text in new[] { "Async in Practice", "Sean O'Neil", "Room 2", "17.03.2025", "09:00", "10:00", "Tasks, awaits and the traps between them.", "english" })
            Assert.Contains(text, texts);
        // The flag image matches the session's language, and the outline star shows that it is not
        // a favourite.
        Assert.Equal("English_Language_Flag.png", ((FileImageSource)page.FindByName<Image>("FlagImage").Source).File);
        Assert.Equal("ic_star_outline_grey600_36dp.png", ((FileImageSource)page.FindByName<Image>("FavIcon").Source).File);
    }

    [Fact]
    public async Task TheStarTogglesTheStoredFavouriteAndTheFavouritesPageAndAFavouriteSurvivesARefresh()
    {
        StartAndChooseEvent("1");
        // Opening Favorites first creates that page now, so its list can be seen to update while
        // another page is in front.
        var favourites = Find<ListView>(((NavigationPage)SelectMenuEntry("Favorites")).RootPage);
        SelectMenuEntry("Schedule");
        WaitUntil(() => SchedulePage.Children.Count == 2, "the schedule page is shown");
        // Group 0, row 0 of the second day is Testing Mobile Apps, which runs from 09:00 to 10:30
        // on 18.03.
        TapRow(Find<ListView>(SchedulePage.Children[1]), 0, 0);
        var star = TopPage.FindByName<Image>("FavIcon");
        // Sends a tap to the star's first gesture recognizer on the main thread, as a touch would.
        void TapStar() => OnPhone(() => ((TapGestureRecognizer)star.GestureRecognizers[0]).SendTapped(star));

        TapStar();
        WaitForScreen("Toast: Added to Favorites");
        // The where clause goes to the data layer's query, so this checks the stored flag and not
        // the page.
        Assert.Equal(new[] { "Testing Mobile Apps" }, Titles(App.DataStorage.GetSchedule("where IsFav = 1")));
        Assert.Equal(new[] { "Testing Mobile Apps" }, Titles(favourites.ItemsSource.Cast<SessionModel>()));
        Assert.Equal("ic_star_grey600_36dp.png", ((FileImageSource)star.Source).File);

        TapStar();
        WaitForScreen("Toast: Deleted from Favorites");
        Assert.Empty(App.DataStorage.GetSchedule("where IsFav = 1"));
        Assert.Empty(favourites.ItemsSource.Cast<SessionModel>());

        // The third tap makes the session a favourite again, so the refresh below can show that
        // the flag is kept.
        TapStar();
        await App.DataStorage.DownloadData();
        Assert.Equal(new[] { "Testing Mobile Apps" }, Titles(App.DataStorage.GetSchedule("where IsFav = 1")));
    }

    [Fact]
    public void TheFavouritesPageIsOrderedByDayThenStartAndOpensTheSession()
    {
        StartAndChooseEvent("1");
        // The favourites are set through the data layer in an order that differs from the expected
        // listing, so the order checked below is the page's own. Single requires each title to
        // match exactly one session.
        foreach (var title in new[] { "Testing Mobile Apps", "XAML Layouts im Detail", "Async in Practice" })
            App.DataStorage.SetFavSession(App.DataStorage.GetSchedule($"where Title = '{title}'").Single().ID, 0);

        var favourites = Find<ListView>(((NavigationPage)SelectMenuEntry("Favorites")).RootPage);

        // Async in Practice, on 17.03., comes first, and Testing Mobile Apps, on 18.03., comes
        // last.
        Assert.Equal(new[] { "Async in Practice", "XAML Layouts im Detail", "Testing Mobile Apps" }, Titles(favourites.ItemsSource.Cast<SessionModel>()));
        // Group 0, row 2 is the third listed favourite, Testing Mobile Apps.
        TapRow(favourites, 0, 2);
        Assert.Contains("Testing Mobile Apps", Texts(Assert.IsType<SessionView>(TopPage)));
    }

    [Fact]
    public void TheSpeakersPageOpensASpeakerWithTheirSessionsWhichOpenTheSessionPage()
    {
        StartAndChooseEvent("1");

        var speakers = Find<ListView>(((NavigationPage)SelectMenuEntry("Speakers")).RootPage);
        var listed = speakers.ItemsSource.Cast<SpeakerModel>().ToList();
        // The speakers are listed in last-name order, and DisplayVita for the first one gives
        // exactly the text checked next.
        Assert.Equal(new[] { "Berger", "O'Neil", "Weber" }, listed.Select(speaker => speaker.LASTNAME));
        Assert.Equal("Anna Berger builds mobile apps for", listed[0].DisplayVita);
        TapRow(speakers, 0, 1);

        var speakerPage = Assert.IsType<SpeakerView>(TopPage);
        // The speaker page's first three texts are the first name, the last name and the vita, in
        // that order.
        Assert.Equal(new[] { "Sean", "O'Neil", "Cloud architect from Dublin." }, Texts(speakerPage).Take(3));
        Assert.Equal("sean_oneil.jpg", ((FileImageSource)Find<Image>(speakerPage).Source).File);
        var sessions = Find<ListView>(speakerPage);
        // The speaker's two sessions fall on different days, and row 1 is Async in Practice.
        Assert.Equal(new[] { "Testing Mobile Apps", "Async in Practice" }, Titles(sessions.ItemsSource.Cast<SessionModel>()));
        TapRow(sessions, 0, 1);
        Assert.Contains("Async in Practice", Texts(Assert.IsType<SessionView>(TopPage)));
    }

    [Fact]
    public void TheSessionPagesSpeakerNameOpensTheSpeakerPage()
    {
        StartAndChooseEvent("1");
        TapRow(Find<ListView>(SchedulePage.Children[0]), 0, 1);

        // The session page's first button carries the speaker's name, and clicking it shows the
        // speaker page.
        OnPhone(() => ((IButtonController)Find<Button>(TopPage)).SendClicked());

        Assert.Contains("Cloud architect from Dublin.", Texts(Assert.IsType<SpeakerView>(TopPage)));
    }

    [Fact]
    public void MenuEntriesSwitchTheDetailPageAndReuseAPageMadeBefore()
    {
        StartAndChooseEvent("1");

        var speakers = SelectMenuEntry("Speakers");
        Assert.IsType<SpeakersView>(((NavigationPage)speakers).RootPage);
        Assert.IsType<FavListView>(((NavigationPage)SelectMenuEntry("Favorites")).RootPage);
        // Selecting Speakers a second time returns the same page object, so a page that was
        // already made is reused.
        Assert.Same(speakers, SelectMenuEntry("Speakers"));
        Assert.IsType<ScheduleView>(((NavigationPage)SelectMenuEntry("Schedule")).RootPage);
        // After a selection the menu pane is closed.
        Assert.False(MainPage.IsPresented);
    }

    [Fact]
    public void TheSyncButtonSpinsWhileTheCacheReloadsFromAChangedService()
    {
        StartAndChooseEvent("1");
        // Changes Weber's vita, and renames the first session and moves it to 19.03., which gives
        // the event a third day.
        service.Change(data =>
        {
            data["SpeakerModel"][2]["VITA"] = "Tester, author and trainer.";
            data["ScheduleModel"][0]["TITLE"] = "Offline first";
            data["ScheduleModel"][0]["CONFERENCEDAY"] = "2025-03-19T00:00:00";
        });
        var sync = ((NavigationMaster)MainPage.Master).FindByName<Image>("SyncImage");
        var turned = false;
        // The |= keeps the flag true once any change of Rotation has left the image turned.
        sync.PropertyChanged += (_, e) => turned |= e.PropertyName == "Rotation" && sync.Rotation != 0;
        (string Vita, int Sessions, int Days)? cachedWhenStopped = null;
        // The handler runs when the app sends StopSync. It snapshots the cache at that moment, so
        // the assert below shows that the reload finished before the spinner stopped.
        MessagingCenter.Subscribe<object>(this, "StopSync", _ => cachedWhenStopped = (
            App.DataStorage.GetSpeakers().Single(s => s.LASTNAME == "Weber").VITA,
            App.DataStorage.GetSchedule("where Title = 'Offline first'").Count,
            App.DataStorage.GetDates().Count));

        OnPhone(() => ((TapGestureRecognizer)sync.GestureRecognizers[0]).SendTapped(sync));

        WaitUntil(() => cachedWhenStopped != null, "the sync stops");
        // Unsubscribing keeps any later StopSync from replacing the snapshot.
        MessagingCenter.Unsubscribe<object>(this, "StopSync");
        // The expected snapshot is the new vita, one session under its new title, and three days.
        Assert.Equal(("Tester, author and trainer.", 1, 3), cachedWhenStopped);
        // The image must have rotated at some point and then come back to a rotation of 0.
        WaitUntil(() => turned && sync.Rotation == 0, "the sync button has turned and come to rest");
    }
}
