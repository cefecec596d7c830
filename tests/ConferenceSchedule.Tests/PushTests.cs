/*
 * Feeds push messages and token refreshes to the app's Firebase services, and checks what the app
 * does with them: registering the token, reloading the schedule, posting a notification, and
 * restarting from a tap on it. Messages are received on a thread-pool thread.
 * ReceiveAndWaitForTheRefresh waits for the app's completion message before it reads the schedule
 * page.
 */
using Android.App;
using ConferenceSchedule.Droid;
using Firebase.Iid;
using Firebase.Messaging;
using Microsoft.WindowsAzure.MobileServices;
using Xamarin.Forms;

namespace ConferenceSchedule.Tests;

public class PushTests : Phone
{
    /// <summary>
    /// The message carries its kind in the name data field, with hub as the sender.
    /// </summary>
    static Task Receive(string name) => Task.Run(() =>
        new FirebaseNotificationService().OnMessageReceived(new RemoteMessage("hub", new Dictionary<string, string> { ["name"] = name })));

    /// <summary>Receives the message and gives the session titles that the schedule page shows once the
    /// main thread has handled the app's word that the download after the change is complete.</summary>
    async Task<List<string>> ReceiveAndWaitForTheRefresh(string name)
    {
        List<string> shown = null;
        MessagingCenter.Subscribe<object>(this, "Download after change Complete", _ => Device.BeginInvokeOnMainThread(() =>
            shown = SchedulePage.Children.SelectMany(Slots).SelectMany(slot => slot).Select(s => s.TITLE).ToList()));
        await Receive(name);
        WaitUntil(() => shown != null, "the download after the change is complete");
        // Unsubscribing keeps later completion messages from overwriting the list.
        MessagingCenter.Unsubscribe<object>(this, "Download after change Complete");
        return shown;
    }

    [Fact]
    public void ATokenRefreshRegistersTheTokenWithTheGenericTemplate()
    {
        // A new token on each run means that no registration left by another run can satisfy the
        // wait.
        var token = "token-" + Guid.NewGuid();
        FirebaseInstanceId.Instance.Token = token;

        new FirebaseIIDService().OnTokenRefresh();

        WaitUntil(() => Push.Registrations.ContainsKey(token), "the token is registered");
        // The template body forwards the message parameter as data.message.
        Assert.Equal("{\"data\":{\"message\":\"$(messageParam)\"}}", (string)Push.Registrations[token]["genericMessage"]["body"]);
    }

    [Fact]
    public async Task ASessionMessageReloadsTheSchedulePageWithTheChangedScheduleAndNotifies()
    {
        StartAndChooseEvent("Developer Days 2025");
        // The second session in the sample data is renamed before the message arrives.
        service.Change(data => data["ScheduleModel"][1]["TITLE"] = "Async, revisited");

        var shownWhenComplete = await ReceiveAndWaitForTheRefresh("session");

        Assert.Contains("Async, revisited", shownWhenComplete);
        // All five of the event's sessions are still shown, and only one of them has a new title.
        Assert.Equal(5, shownWhenComplete.Count);
        WaitForScreen("Notification: Session: Session title was changed");
    }

    [Fact]
    public async Task AMessageWithAnUnknownNameIsShownAsNews()
    {
        Start();

        await ReceiveAndWaitForTheRefresh("Keynote streamed");

        // A name the app does not recognise becomes the text of a news notification.
        WaitForScreen("Notification: News: Keynote streamed");
    }

    [Fact]
    public async Task TappingTheNotificationStartsTheAppFromItThatDownloadsEverything()
    {
        StartAndChooseEvent("Developer Days 2025");
        await ReceiveAndWaitForTheRefresh("slot");
        WaitForScreen("Notification: Time: Time has changed");
        var first = Application.Current;
        service.Change(data =>
        {
            data["ScheduleModel"][0]["TITLE"] = "Keynote moved";
            data["ScheduleModel"][0]["CONFERENCEDAY"] = "2025-03-19T00:00:00";
        });

        // Sends the content intent of the first notification, as tapping it would.
        NotificationManager.FromContext(new Android.Content.Context()).Notifications[0].ContentIntent.Send();

        // The tap has started a new App.
        Assert.NotSame(first, Application.Current);
        // The new start downloads everything, including the changed schedule with its third day.
        WaitUntil(() => App.DataStorage.GetDates().Count == 3, "the changed schedule and its days are downloaded");
        Assert.Single(App.DataStorage.GetSchedule("where Title = 'Keynote moved'"));
    }
}
