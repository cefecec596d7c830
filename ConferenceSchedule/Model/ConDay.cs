/*
 * Builds one schedule day. It reads the current event from App.DataStorage and keeps that event's
 * sessions whose CONFERENCEDAY equals the given date. It sorts them by start time, then groups
 * them by GroupName. Grouping keeps the sorted order, so groups appear in order of their first
 * start time and items keep start order.
 */
using ConferenceSchedule.Helper;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ConferenceSchedule.Model
{
    public class ConDay
    {
        public ObservableCollection<SessionModel> Sessions { get; set; }
        public ObservableCollection<Grouping<string, SessionModel>> SessionsGrouped { get; set; }

        public DateTime Date { get; set; }
        public string Title { get; set; }

        public ConDay(DateTime date)
        {
            // Title is the two-digit day and the two-digit month, each followed by a dot.
            this.Title = date.ToString("dd.MM.");
            this.Date = date;
            
            var selectedEvent = App.DataStorage.GetCurrentEvent();

            Sessions = new ObservableCollection<SessionModel>(App.DataStorage.GetSchedule(selectedEvent).Where(p => p.CONFERENCEDAY == Date));

            var sorted = from session in Sessions
                         orderby session.STARTTIME
                         group session by session.GroupName into sessionGroup
                         select new Grouping<string, SessionModel>(sessionGroup.Key, sessionGroup);


            // ListView with blocks
            SessionsGrouped = new ObservableCollection<Grouping<string, SessionModel>>(sorted);
            

        }        
        
    }
}
