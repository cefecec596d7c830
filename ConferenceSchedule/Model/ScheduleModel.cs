/*
 * Builds the schedule page data from the local store. It creates one ConDay per stored date, in
 * the order GetDates returns them, and each ConDay loads its own sessions. EventName is the
 * current event's title, or null when no event is current.
 */
using ConferenceSchedule.Helper;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ConferenceSchedule.Model
{
    public class ScheduleModel
    {
        public ObservableCollection<ConDay> Schedule { get; set; }

        public ScheduleModel()
        {
            // Show blocks for each day
            List<ConferenceDay> dates = App.DataStorage.GetDates(); 

            ObservableCollection<ConDay> days = new ObservableCollection<ConDay>();
            foreach (var date in dates)
                days.Add(new ConDay(date.CONFDAY));

            Schedule = days;

            EventName = App.DataStorage.GetCurrentEvent()?.WORKTITLE;
        }

        public string EventName { get; set; }

        public string EventId { get; set; }
    }
}
