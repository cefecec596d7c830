/*
 * Contract for the local database: typed queries, statements with optional named string arguments,
 * explicit commits, and schema set-up at initialization.
 */
using System;
using System.Collections.Generic;

namespace ConferenceSchedule.Interface
{
    public interface IDbLayer
    {
        List<T> ExecuteQuery<T>(string query);
        void ExecuteNonQuery(string query, List<KeyValuePair<string, string>> args);
        void ExecuteNonQuery(string query);
        T ExecuteScalar<T>(string query);
        
        void ResetSync();
        void Initialize(string dbName, Func<List<string>> schema);

        void Commit();

        int GetLastIdentity();

        void Dispose();
    }
}
