/*
 * Keeps a local database copy of the conference data and serves the app's reads from it. At
 * construction it opens the database with the statements from GetSchema and starts a background
 * download. Later, a remote change notice triggers a full refresh. Each save deletes a table's
 * rows, inserts the downloaded ones and commits, and keeps the current event flag and the
 * favourite flags across the reload. The eventDownload semaphore runs downloads and the event list
 * read one at a time. Dates are derived from the saved schedule, so the schedule must be saved
 * before them.
 */
using ConferenceSchedule.Interface;
using ConferenceSchedule.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ConferenceSchedule.Helper
{
    public class DataStorage
    {
        /// <summary>
        /// Platform database from DependencyService, set in the constructor; every read and save
        /// below goes through it.
        /// </summary>
        IDbLayer dbLayer;
        // The start, the event picker and the full refresh all download events and speakers; one at a
        // time, so that their deletes and inserts don't interleave, and the picker reads no half-saved list.
        readonly SemaphoreSlim eventDownload = new SemaphoreSlim(1);

        public DataStorage()
        {
            // A remote change notice triggers a full refresh; the completion message is sent once
            // the download has finished.
            MessagingCenter.Subscribe<object>(this, "Remote Db Changed", async (a) => {
                // Task.Run unwraps the task that DownloadData returns, so the continuation follows
                // the whole download and not just its first await.
                await Task.Run( () =>
                {
                    // download all data
                    return DownloadData();

                }).ContinueWith(p=>MessagingCenter.Send<object>(this, "Download after change Complete"));
            });
            dbLayer = DependencyService.Get<IDbLayer>();
            // The schema is handed over as a delegate, so the database layer decides when those
            // statements run.
            dbLayer.Initialize("ConferenceDatabase1.udb", GetSchema);
                       
            //download all data initial
            Task.Run( () =>
            {
                // The returned task is dropped, so the constructor does not wait. A GetEvents call
                // made while this download holds the semaphore waits for it to finish.
                DownloadData(true);
            });

        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. it's becomes
        /// it''s; null stays null.
        /// </summary>
        private static string Escape(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Statements that build the database: tables for events, schedule, speakers and dates,
        /// plus LastChanged.
        /// </summary>
        private List<string> GetSchema()
        {
            List<string> schema = new List<string>();

            // Create TABLEs

            schema.Add("CREATE TABLE Event (ID varchar(36) NOT NULL, WORKTITLE varchar(80), ISCURRENT Bit, PRIMARY KEY (Id))");
            // LastChanged is seeded below with a single row of ID 1.
            schema.Add("CREATE TABLE LastChanged (ID int NOT NULL, LASTDOWNLOAD varchar(24), PRIMARY KEY(Id))");

            schema.Add( string.Format("INSERT INTO LastChanged (ID, LASTDOWNLOAD) VALUES (1,'{0}')", new DateTime(1900,1,1).ToString()));

            schema.Add("CREATE TABLE Schedule (ID varchar(36) NOT NULL, WORKTITLE varchar(80), TITLE varchar(80), ABSTRACT long varchar, FIRSTNAME varchar(80), LASTNAME varchar(80), SESSIONID varchar(36), SPEAKERID varchar(36), COSPEAKERID varchar(36), SLOTID varchar(36), EVENTID varchar(36), EVENTTITLE varchar(36), CONFERENCEDAY varchar(24), STARTTIME varchar(24), ENDTIME varchar(24), ROOMCODE integer, ROOM varchar(1024), LANGUAGECODE varchar(3), LANGUAGE varchar(1024), IsFav Bit, PRIMARY KEY (Id)) ");

            schema.Add("CREATE TABLE Speaker (ID varchar(36) NOT NULL, FIRSTNAME varchar(80), LASTNAME varchar(80), VITA long varchar, PICTURE varchar(1024), PRIMARY KEY (Id))");
            // The database assigns the Dates ID, which is why SaveDates inserts only ConfDay.
            schema.Add("CREATE TABLE Dates (ID Integer DEFAULT AUTOINCREMENT NOT NULL, CONFDAY varchar(36), PRIMARY KEY (Id))");
            return schema;
        }

        public async Task<ObservableCollection<EventModel>> GetEvents()
        {
            // Not while a download is saving the events: the list would be part of them.
            await eventDownload.WaitAsync();
            List<EventModel> list;
            try
            {
                // The query runs on the thread pool. The release in finally keeps a failing query
                // from blocking later downloads.
                list = await Task.Run(() => dbLayer.ExecuteQuery<EventModel>("Select * from Event"));
            }
            finally
            {
                eventDownload.Release();
            }

            // Both branches return a new collection, so an empty Event table yields an empty
            // collection.
            if ( list.Count > 0 )
                return new ObservableCollection<EventModel>(list);

            return new ObservableCollection<EventModel>();
        }

        /// <summary>
        /// The task ends once events and speakers are saved; a failure reaches the catch below.
        /// </summary>
        public async Task DownloadData(bool init)
        {
            await eventDownload.WaitAsync();
            try
            {
                // Downloads only when no event is marked current; otherwise this call saves
                // nothing.
                if (this.GetCurrentEvent() == null)
                {

                    // Events are saved before speakers. A failure in either ends the inner task
                    // and reaches the catch, and saves that were already committed stay in place.
                    await Task.Run(async () =>
                    {
                        // download events, then speakers
                        SaveEvents(await Service.GetConferences());
                        SaveSpeakers(await Service.getSpeakers());
                    });
                }
            }
            catch (Exception)
            {
                // connection error
                Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToast>().MakeToastLong("Connection Error"));
            }
            finally
            {
                eventDownload.Release();
            }

        }

        /// <summary>
        /// Full refresh. With a current event it reloads the speakers, that event's schedule and
        /// the dates. Without one it loads events and speakers, like the start does.
        /// </summary>
        public async Task DownloadData()
        {
            await eventDownload.WaitAsync();
            try
            {
                if ( this.GetCurrentEvent() != null)
                    {
                        SaveSpeakers(await Service.getSpeakers());
                        SaveSchedule(await Service.getSchedule(this.GetCurrentEvent()));
                        // CalculateDates reads the Schedule table that the previous line has just
                        // written, so this step must come after SaveSchedule.
                        SaveDates(CalculateDates(GetCurrentEvent()));
                    }
                    else
                    {
                        SaveEvents(await Service.GetConferences());
                        SaveSpeakers(await Service.getSpeakers());
                    }

            }
            catch (Exception)
            {
                // connection error
                Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToast>().MakeToastLong("Connection Error"));
            }
            finally
            {
                eventDownload.Release();
            }
        }

        public SessionModel GetSessionById(string sessionId)
        {
            // Looks up one session by its row ID, which is quoted with Escape.
            return dbLayer.ExecuteScalar<SessionModel>(string.Format("select * from Schedule where Id = '{0}'", Escape(sessionId)));
        }
     
        private IEnumerable<ConferenceDay> CalculateDates(EventModel eventModel)
        {
            // Deferred query: it runs in the foreach below. It reads the event's saved sessions,
            // keeps distinct CONFERENCEDAY values by exact DateTime equality and sorts them
            // ascending.
            var dates =
                    GetSchedule(eventModel).
                    Select(x => x.CONFERENCEDAY).Distinct().
                    OrderBy(x => x);

            ObservableCollection<ConferenceDay> list = new ObservableCollection<ConferenceDay>();
            foreach (DateTime date in dates)
                list.Add(new ConferenceDay() {  CONFDAY = date});

            return list;
        }

        /// <summary>
        /// Switches the current event by title. It marks the event, downloads its schedule, then
        /// recalculates the dates from that schedule. An unknown title yields the blank EventModel
        /// from GetEventByName, and that model's ID is used as it is.
        /// </summary>
        public async Task ChangeCurrentEvent(string eventName)
        {
            try
            {
                EventModel newCurrentEvent = GetEventByName(eventName);
                SetCurrentEvent(newCurrentEvent);
                SaveSchedule(await Service.getSchedule(newCurrentEvent));
                SaveDates(CalculateDates(newCurrentEvent));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
     
        public EventModel GetCurrentEvent()
        {
            // Only three event columns are read. If several rows were flagged, the first returned
            // would win, but SetCurrentEvent leaves at most one.
            List<EventModel> list = dbLayer.ExecuteQuery<EventModel>("select id, Worktitle, iscurrent from Event where iscurrent = 1");

            if (list.Count == 0)
                return null;
            else
                return list[0];
            
        }

        public void SetCurrentEvent(EventModel eventModel)
        {
            try
            {
                // Clearing every flag before setting one keeps at most one current event, since ID
                // is the table's primary key. A null eventModel throws at the next statement,
                // after this one has already run.
                dbLayer.ExecuteNonQuery("UPDATE Event set IsCurrent = 0 where IsCurrent = 1");
                dbLayer.ExecuteNonQuery(string.Format("UPDATE Event set IsCurrent = 1 where Id = '{0}'", Escape(eventModel.ID)));
                dbLayer.Commit();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
       
        public EventModel GetEventByName(string name)
        {
            // Never returns null. On a title match the first row found is returned; without a
            // match a new blank EventModel is returned.
            string query = string.Format("select Id, WorkTitle, IsCurrent from Event where Worktitle = '{0}'", Escape(name));
            var list = dbLayer.ExecuteQuery<EventModel>(query);
            EventModel result;
            if (list.Count == 0)
            {
                result = new EventModel();
            }
            else
            {
                result = list[0];
            }

            return result;
        }

        public EventModel GetEventById(string id)
        {
            string query = string.Format("select Id, WorkTitle, IsCurrent from Event where id = '{0}'", Escape(id));
            var list = dbLayer.ExecuteQuery<EventModel>(query);
                
            // An unknown id leaves the list empty, so list[0] throws ArgumentOutOfRangeException.
            return list[0];
        }

        public SpeakerModel GetSpeaker(string Id)
        {
            var speakers = dbLayer.ExecuteQuery<SpeakerModel>(string.Format("select Id, FirstName, LastName, Vita, Picture from Speaker where Id = '{0}'", Escape(Id)));
            // No speaker with this Id makes list[0] throw ArgumentOutOfRangeException.
            return speakers[0];
        }

        public SpeakerModel GetSpeaker(string firstName, string lastName)
        {
            var speakers = dbLayer.ExecuteQuery<SpeakerModel>(string.Format("select Id, FirstName, LastName, Vita, Picture from Speaker where FirstName = '{0}' and LastName = '{1}'", Escape(firstName), Escape(lastName)));
            // Without a row matching both names this throws ArgumentOutOfRangeException; if
            // several match, the first is returned.
            return speakers[0];
        }

        public ObservableCollection<SessionModel> GetSchedule(EventModel eventModel)
        {
            try
            {
                // A null event returns an empty collection without querying.
                if (eventModel != null)
                    return new ObservableCollection<SessionModel>(dbLayer.ExecuteQuery<SessionModel>(string.Format("select Id, WorkTitle, Title, Abstract, FirstName, LastName, SessionId, SlotId, ConferenceDay, SpeakerId, CoSpeakerId, EventId, EventTitle, StartTime, EndTime, RoomCode, Room, LanguageCode, Language, IsFav from Schedule where EventId = '{0}'", Escape(eventModel.ID))));
                else
                    return new ObservableCollection<SessionModel>();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public ObservableCollection<SessionModel> GetSchedule(string whereClause)
        {
            try
            {
                // whereClause goes after the table name exactly as given, so it must contain the
                // WHERE keyword itself, as in the "where IsFav = 1" that SaveSchedule passes.
                return new ObservableCollection<SessionModel>(dbLayer.ExecuteQuery<SessionModel>(string.Format("select Id, WorkTitle, Title, Abstract, FirstName, LastName, SessionId, CoSpeakerId, SpeakerId, SlotId, EventId, EventTitle, ConferenceDay, StartTime, EndTime, RoomCode, Room, LanguageCode, Language, IsFav from Schedule {0} ", whereClause)));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void SetFavSession(string Id, int Isfav)
        {
            // Isfav is the current state and the opposite is stored: 0 becomes 1, and 1 or any
            // other value becomes 0. SaveSchedule passes 0 to set a favourite.
            int newIsFav = (Isfav == 0) ? 1 : 0;
            
            try
            {
                dbLayer.ExecuteNonQuery(string.Format("Update Schedule Set IsFav = {0} where Id = '{1}'", newIsFav, Escape(Id)));
                dbLayer.Commit();
            }
            catch (Exception e)
            {
                throw e;
            }


        }

        public ObservableCollection<SpeakerModel> GetSpeakers()
        {
            try
            {
                return new ObservableCollection<SpeakerModel>(dbLayer.ExecuteQuery<SpeakerModel>("select Id, FirstName, LastName, Vita, Picture from Speaker"));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<ConferenceDay> GetDates()
        {
            try
            {
                // Only ConfDay is selected, with no ORDER BY, so rows arrive in the database's
                // order, and ScheduleModel keeps that order for its days.
                return dbLayer.ExecuteQuery<ConferenceDay>("select ConfDay from Dates");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void SaveEvents(IEnumerable<EventModel> events)
        {
            // The current event is read before the delete wipes its flag, then reapplied by ID. If
            // that ID is missing from the new list, no row matches and no event is current.
            EventModel currentEvent = GetCurrentEvent();
                
            dbLayer.ExecuteNonQuery("delete from event");
            foreach (EventModel ev in events)
            {
                // Every event is inserted as not current; the flag is restored afterwards.
                string query = string.Format("insert into Event (Id, Worktitle, IsCurrent) values ('{0}', '{1}', '0')", Escape(ev.ID), Escape(ev.WORKTITLE));
                dbLayer.ExecuteNonQuery(query);
            }

            if (currentEvent != null)
            {
                SetCurrentEvent(currentEvent);
            }
            // SetCurrentEvent commits on its own; this commit covers the inserts when no event was
            // current.
            dbLayer.Commit();
        }

        public void SaveDates(IEnumerable<ConferenceDay> days)
        {
            dbLayer.ExecuteNonQuery("delete from Dates");
            foreach ( ConferenceDay day in days)
            {
                // Days are stored as eight-digit year, month, day text, the same form SaveSession
                // writes for CONFERENCEDAY.
                string query = string.Format("insert into Dates (ConfDay) values ('{0}')", day.CONFDAY.ToString("yyyyMMdd"));
                dbLayer.ExecuteNonQuery(query);
            }
            dbLayer.Commit();
        }

        public void SaveSpeakers( IEnumerable<SpeakerModel> speakers)
        {
            // The whole table is replaced. SaveSpeaker does not commit, so the single commit after
            // the loop covers every insert.
            dbLayer.ExecuteNonQuery("delete from Speaker");
            foreach ( SpeakerModel speaker in speakers)
            {
                SaveSpeaker(speaker);
            }

            dbLayer.Commit();
        }

        public void SaveSpeaker(SpeakerModel speaker)
        {
            // VITA is passed as the named argument Vita; the other values are escaped and quoted
            // inline.
            dbLayer.ExecuteNonQuery(string.Format(@"insert into Speaker (Id, FirstName, Lastname, Vita, Picture)
                                                values ('{0}', '{1}', '{2}', :Vita, '{3}')", Escape(speaker.ID), Escape(speaker.FIRSTNAME), Escape(speaker.LASTNAME), Escape(speaker.PICTURE)),
                                                new List<KeyValuePair<string,string>>{new KeyValuePair<string, string>("Vita", speaker.VITA)});
        }

        public void SaveSchedule( IEnumerable<SessionModel> schedule)
        {
            // Favourites are read before the delete and reapplied by ID after the inserts; passing
            // 0 to SetFavSession stores 1. Sessions whose ID is gone match no row. Each
            // SetFavSession commits, and the last commit covers a schedule with no favourites.
            ObservableCollection<SessionModel> favList = GetSchedule("where IsFav = 1");

            dbLayer.ExecuteNonQuery("delete from Schedule");
            foreach(SessionModel s in schedule)
            {
                SaveSession(s);
            }

            foreach (SessionModel s in favList)
            {
                SetFavSession(s.ID, 0);
            }

            dbLayer.Commit();
        }


        public void SaveSession(SessionModel Session)
        {
            // Text fields are escaped and quoted. CONFERENCEDAY is written as yyyyMMdd, STARTTIME
            // and ENDTIME with DateTime's default ToString, and ROOMCODE and IsFav as bare
            // numbers. There is no commit here, because the caller commits.
            string query = string.Format(@"insert into schedule (Id, WorkTitle, Title, Abstract, FirstName, LastName, SessionId, SpeakerId, CoSpeakerId, EventId, EventTitle, SlotId, ConferenceDay, StartTime, EndTime, RoomCode, Room, LanguageCode, Language, IsFav) 
                                            values ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}','{8}','{9}','{10}', '{11}', '{12}',
                                                    '{13}', '{14}', {15}, '{16}', '{17}', '{18}', {19})",
                Escape(Session.ID),
                Escape(Session.WORKTITLE),
                Escape(Session.TITLE),
                Escape(Session.ABSTRACT),
                Escape(Session.FIRSTNAME),
                Escape(Session.LASTNAME),
                Escape(Session.SESSIONID),
                Escape(Session.SPEAKERID),
                Escape(Session.COSPEAKERID),
                Escape(Session.EVENTID),
                Escape(Session.EVENTTITLE),
                Escape(Session.SLOTID),
                Session.CONFERENCEDAY.ToString("yyyyMMdd"),
                Session.STARTTIME, 
                Session.ENDTIME, 
                Session.ROOMCODE, 
                Escape(Session.ROOM),
                Escape(Session.LANGUAGECODE), 
                Escape(Session.LANGUAGE),
                Session.IsFav
                 );

            dbLayer.ExecuteNonQuery(query);
        }
  
    }
}
