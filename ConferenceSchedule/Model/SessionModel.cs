/*
 * One session row, as read from the service and the local Schedule table, with string forms of its
 * day and times for queries and display.
 */
using System;

namespace ConferenceSchedule.Model
{
    public class SessionModel
    {
       
        public string ID { get; set; }
        public string WORKTITLE { get; set; }
        public string FIRSTNAME { get; set; }
        public string LASTNAME { get; set; }
        public string COSPEAKERID { get; set; } // Co Sprecher mit Id
        public string SPEAKERID { get; set; } // Sprecher mit Id
        public string SESSIONID { get; set; }
        public string SLOTID { get; set; }
        public DateTime CONFERENCEDAY { get; set; }
        public DateTime STARTTIME { get; set; }
        public DateTime ENDTIME { get; set; }
        
        public int ROOMCODE { get; set; }
        public string ROOM { get; set; }
        public string LANGUAGECODE { get; set; }
        public string LANGUAGE { get; set; }
        public string TITLE { get; set; }
        public string ABSTRACT { get; set; }
        public int IsFav { get; set; }

        public string EVENTID { get; set; }
        public string EVENTTITLE { get; set; }

        // needed for client side data queries
        public string ConferenceDayAsString
        {
            get { return CONFERENCEDAY.ToString("yyyyMMdd"); }
            // Accepts only eight digits of year, month and day; any other form throws
            // FormatException.
            set { CONFERENCEDAY = DateTime.ParseExact(value, "yyyyMMdd", null); }
        }

        public string StartTimeAsString
        {
            // Shows 24-hour hours and minutes, e.g. 14:05. The setter uses DateTime.Parse, so
            // culture rules apply and a bad string throws.
            get { return STARTTIME.ToString(@"HH\:mm"); }
            set { STARTTIME = DateTime.Parse(value); }
        }

        public string EndTimeAsString
        {
            get { return ENDTIME.ToString(@"HH\:mm"); }
            set { ENDTIME = DateTime.Parse(value); }
        }

        /// <summary>
        /// Slot label from the time of day only: start 09:00 and end 09:45 give "09:00 | 09:45".
        /// ConDay groups by this label, so sessions with the same start and end share a group.
        /// </summary>
        public string GroupName { get { return STARTTIME.TimeOfDay.ToString(@"hh\:mm") + " | " + ENDTIME.TimeOfDay.ToString(@"hh\:mm"); } }


    }
}
