// Helper Class for OData Requests (Service Proxy )
// ************************************************************
using ConferenceSchedule.Model;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace ConferenceSchedule.Helper
{
    /// <summary>
    /// Static OData proxy. Each call builds a new ODataClient for the Odata base address with
    /// IgnoreResourceNotFoundException set, so a not-found resource is not raised as an exception.
    /// The async methods return the entries found; the synchronous ones block on the request.
    /// </summary>
    public class Service
    {
        /// <summary>
        /// Loads all Conference Events
        /// </summary>
        /// <returns>IEnumerable<EventModel></returns>
        public static async Task<IEnumerable<EventModel>> GetConferences()
        {
            try
            {

                // A fresh client per call, so nothing is shared between requests.
                var client = new ODataClient(new ODataClientSettings(Odata)
                {
                    IgnoreResourceNotFoundException = true
                });


                return await client.For<EventModel>("EventModel").FindEntriesAsync();
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        public static async Task<IEnumerable<CoSpeakerModel>> GetAllCoSpeakers()
        {
            try
            {

                var client = new ODataClient(new ODataClientSettings(Odata)
                {
                    IgnoreResourceNotFoundException = true
                });


                return await client.For<CoSpeakerModel>("SessionCoSpeakerModel").FindEntriesAsync();
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Load all speakers
        /// </summary>
        /// <returns></returns>
        public static async Task<IEnumerable<SpeakerModel>> getSpeakers()
        {
            try
            {

                var client = new ODataClient(new ODataClientSettings(Odata)
                {
                    IgnoreResourceNotFoundException = true
                });

                return await client.For<SpeakerModel>("SpeakerModel").FindEntriesAsync();
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Read on every access: the CONFERENCE_ODATA_URL environment variable overrides the
        /// built-in address.
        /// </summary>
        static string Odata => Environment.GetEnvironmentVariable("CONFERENCE_ODATA_URL") ?? @"http://conference-odata-service.example/";

        internal static string GetLastDownload()
        {
            try
            {
                var client = new ODataClient(new ODataClientSettings(Odata)
                {
                    IgnoreResourceNotFoundException = true
                });

                // Wait blocks the calling thread, and a failed request surfaces as an
                // AggregateException.
                var task = client.For<string>("Stats").FindEntriesAsync();
                task.Wait();

                // First throws InvalidOperationException when the Stats collection is empty.
                return task.Result.First();
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Loads all sessions for the given event
        /// </summary>
        /// <param name="eventId">Unique Id</param>
        /// <returns>IEnumerable<SessionModel></returns>
        public static IEnumerable<SessionModel> getSessions( string eventId)
        {
            try
            {
                var client = new ODataClient(new ODataClientSettings(Odata)
                {
                    IgnoreResourceNotFoundException = true
                });

                var boundClient = client.For<SessionModel>("SessionModel");

                // The lambda on EVENTID becomes the server-side filter, so only the given event's
                // sessions are transferred.
                var task = boundClient.Filter(x => x.EVENTID == eventId).FindEntriesAsync();

                task.Wait();

                return task.Result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Loads the shedule
        /// </summary>
        /// <param name="eventModel">Instance of <see cref="EventModel"/></param>
        /// <returns>IEnumerable<SessionModel></returns>
        public static async Task<IEnumerable<SessionModel>> getSchedule(EventModel eventModel)
        {
            try
            {
                // A null event returns an empty collection without any request.
                if (eventModel != null)
                {
                    var client = new ODataClient(new ODataClientSettings(Odata)
                    {
                        IgnoreResourceNotFoundException = true
                    });

                    // Schedule rows come from the ScheduleModel collection but are read into
                    // SessionModel.
                    var boundClient = client.For<SessionModel>("ScheduleModel");

                    return await boundClient.Filter(x => x.EVENTID == eventModel.ID).FindEntriesAsync();
                }
                else
                    return new System.Collections.ObjectModel.ObservableCollection<SessionModel>();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same request as GetConferences, without the catch and rethrow.
        /// </summary>
        internal async static Task<IEnumerable<EventModel>> GetEvents()
        {
            var client = new ODataClient(new ODataClientSettings(Odata)
            {
                IgnoreResourceNotFoundException = true
            });


            return await client.For<EventModel>("EventModel").FindEntriesAsync();
        }



        

        /// <summary>
        /// Load all dates with event in it
        /// </summary>
        /// <returns>IEnumerable<DateModel/></returns>
        public static IEnumerable<ConferenceDay> getDates()
        {
            try
            {
                var client = new ODataClient(new ODataClientSettings(Odata)
                {
                    IgnoreResourceNotFoundException = true
                });

                // Blocks until every ConferenceDay entry is loaded.
                var task = client.For<ConferenceDay>("ConferenceDay").FindEntriesAsync();

                task.Wait();

                return task.Result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
