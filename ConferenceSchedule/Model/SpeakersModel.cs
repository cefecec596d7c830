/*
 * Loads all speakers from the local store through App.DataStorage on construction; a database
 * error reaches the caller.
 */
using ConferenceSchedule.Helper;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ConferenceSchedule.Model
{
    public class SpeakersModel
    {
       public ObservableCollection<SpeakerModel> Speakers;
        public SpeakersModel()
        {
            // Load from local cache
            try
            {
                Speakers = App.DataStorage.GetSpeakers();

            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
