using System;

namespace ConferenceSchedule.Model
{
    /// <summary>
    /// A day that has sessions; equality ignores the time of day.
    /// </summary>
    public class ConferenceDay
    {
        public DateTime CONFDAY { get; set; }

        public string ConfDayAsString
        {
            get { return CONFDAY.ToString("yyyyMMdd"); }
            set { CONFDAY = DateTime.ParseExact(value, "yyyyMMdd", null); }
        }

        public override bool Equals(object obj)
        {
            // compare on ConfDay!
            var confday = obj as ConferenceDay;
            if (confday == null)
                return false;

            return confday.CONFDAY.Date == this.CONFDAY.Date;
                
        }

        public override int GetHashCode()
        {

            // The hash uses the date alone, as Equals does, so equal days get equal hashes.
            return CONFDAY.Date.GetHashCode();
        }
    }
}
