/*
 * One co-speaker entry from the service, linking a session to a speaker with names.
 */
namespace ConferenceSchedule.Model
{
    public class CoSpeakerModel
    {
        public string ID { get; set; }
        public string SESSIONID { get; set; }
        public string SPEAKERID { get; set; }
        public string FIRSTNAME { get; set; }
        public string LASTNAME { get; set; }
    }
}
