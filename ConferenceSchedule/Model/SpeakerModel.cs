/*
 * One speaker, with a vita shortened for lists and an optional list of sessions.
 */
using System;
using System.Collections.ObjectModel;

using ConferenceSchedule.Helper;

namespace ConferenceSchedule.Model
{
    public class SpeakerModel
    {
        

        public string ID { get; set; }
        public string FIRSTNAME { get; set; }
        public string LASTNAME { get; set; }
        public string VITA { get; set; }
        public string PICTURE { get; set; }

        public string DisplayVita
        {
            get
            {
                if (VITA == null || VITA.Length <= 40)
                    return VITA;
                // Cuts at the last space within the first 40 characters so words stay whole. A
                // 60-character vita whose last early space is at index 35 shows 35 characters;
                // with no such space, or one at index 0, it shows 40.
                int lastSpace = VITA.Substring(0, 40).LastIndexOf(' ');
                return this.VITA.Substring(0, lastSpace > 0 ? lastSpace : 40);
            }
        }

        public ObservableCollection<Model.SessionModel> Sessions { get; set; }

    }
}
