/*
 * Holds an event's identifier, title and whether it is current.
 */
namespace ConferenceSchedule.Helper
{
    public class EventModel
    {
        public string ID { get; set; }
        public string WORKTITLE { get; set; }
        public bool ISCURRENT { get; set; }
    }
}
