/*
 * Calls the static Service requests directly against a fresh copy of the sample OData data,
 * without starting the app. The tests check the parsed sessions and the failure when nothing
 * listens on the service's port.
 */
using ConferenceSchedule.Helper;

namespace ConferenceSchedule.Tests;

public class ServiceTests : IDisposable
{
    readonly ConferenceService service = new();

    public void Dispose() => service.Dispose();

    [Fact]
    public async Task GetScheduleReturnsOnlyTheChosenEventsSessionsWithTheirFields()
    {
        // Only sessions of the first event come back, and the sample data has five of them.
        var schedule = (await Service.getSchedule(new EventModel { ID = ConferenceService.FirstEventId })).ToList();

        Assert.Equal(5, schedule.Count);
        Assert.All(schedule, session => Assert.Equal(ConferenceService.FirstEventId, session.EVENTID));
        var session = schedule.Single(s => s.TITLE == "Testing Mobile Apps");
        Assert.Equal(new DateTime(2025, 3, 18), session.CONFERENCEDAY);
        Assert.Equal(new DateTime(2025, 3, 18, 9, 0, 0), session.STARTTIME);
        Assert.Equal(new DateTime(2025, 3, 18, 10, 30, 0), session.ENDTIME);
        Assert.Equal(("O'Neil", "Room 2", 2, "english"), (session.LASTNAME, session.ROOM, session.ROOMCODE, session.LANGUAGE));
    }

    [Fact]
    public async Task ServiceThrowsWhenTheServiceIsDown()
    {
        // Nothing listens on the new port, so both requests fail, and any exception type passes
        // the checks.
        ConferenceService.Down();

        await Assert.ThrowsAnyAsync<Exception>(() => Service.GetConferences());
        await Assert.ThrowsAnyAsync<Exception>(() => Service.getSchedule(new EventModel { ID = ConferenceService.FirstEventId }));
    }
}
