/*
 * Gives the shared code a SQL database on Android through the UltraLite bindings, registered with
 * the Xamarin.Forms dependency service. Initialize must run first: it opens the database file, or
 * creates it and runs the supplied schema statements when the open fails with error -954, and the
 * other methods use the connection it stores. Query results are turned into objects by matching
 * each column name to a property and reading the value with the reader registered for that
 * property's type in typeProcessor.
 */
using Android.Content;
using Com.Sap.Ultralitejni17;
using ConferenceSchedule.Interface;
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Dependency(typeof(ConferenceSchedule.Droid.DbLayer))]

namespace ConferenceSchedule.Droid
{
    public class DbLayer : IDbLayer
    {
        private IConfigPersistent config;
        private IConnection conn;
        /// <summary>
        /// Maps a property or result type to a function that reads one column (1-based index) of
        /// the current row as that type. Types without an entry are skipped by mapToObject and give
        /// default(T) in ExecuteScalar.
        /// </summary>
        private Dictionary<Type, Func<IResultSet, int, object>> typeProcessor = new Dictionary<Type, Func<IResultSet, int, object>>();

		public DbLayer()
		{
			typeProcessor.Add(typeof(int), (resultSet, col) => resultSet.GetInt(col));
			typeProcessor.Add(typeof(string), (resultSet, col) => getString(resultSet, col));
			typeProcessor.Add(typeof(bool), (resultSet, col) => resultSet.GetBoolean(col));
			typeProcessor.Add(typeof(DateTime), (resultSet, col) =>
			{
				try
				{
					// Dates stored as eight digits in yyyyMMdd form parse here; any other text
					// falls back to DateTime.Parse with the current culture, which throws if that
					// fails too.
					return DateTime.ParseExact(resultSet.GetString(col), "yyyyMMdd", null);
				}
				catch
				{
					return DateTime.Parse(resultSet.GetString(col));
				}
			});
			typeProcessor.Add(typeof(double), (resultSet, col) => resultSet.GetDouble(col));
		}


		/// <summary>
		/// Context used by Initialize to place the database file; it has to be set before
		/// Initialize, as MainActivity.OnCreate does.
		/// </summary>
		public static Context MainActivity { get; set; }

		public string getString(IResultSet resultSet, int col)
		{
			string retVal;
			// Values under 29000 characters are read directly; longer ones are streamed through a
			// character reader into a buffer sized from GetSize, e.g. a 40000-character column
			// gets a 40000-char buffer.
			if (resultSet.GetSize(col) < 29000) {
				retVal = resultSet.GetString(col);
			} else {
				Java.IO.Reader tReader = resultSet.GetClobReader(col);
				char[] tBufReadBuffer = new char[resultSet.GetSize(col)];
				// A single Read may return fewer characters than requested, so it reads until the
				// buffer is full or the text ends.
				int tRead = 0, tCount;
				try
				{
					while (tRead < tBufReadBuffer.Length && (tCount = tReader.Read(tBufReadBuffer, tRead, tBufReadBuffer.Length - tRead)) > 0)
						tRead += tCount;
				}
				finally
				{
					tReader.Close();
				}
				retVal = new string(tBufReadBuffer, 0, tRead);
			}
			return retVal;

		}



        /// <summary>
        /// Each row becomes a new T, so T needs a public parameterless constructor; properties with
        /// no reader for their type keep their default values.
        /// </summary>
        public List<T> ExecuteQuery<T>(string query) 
        {
            List<T> results = new List<T>();

            IPreparedStatement ps = conn.PrepareStatement(query);
            IResultSet rs = ps.ExecuteQuery();

            try
            {
                while (rs.Next())
                {
                    var rowObj = (T)Activator.CreateInstance(typeof(T));

                    mapToObject(rowObj, rs, typeof(T));

                    results.Add(rowObj);

                }
            }
            finally
            {
                // Closed also when reading a row throws.
                rs.Close();
                ps.Close();
            }

            return results;
        }

        public void ExecuteNonQuery(string query)
        {
            IPreparedStatement ps = conn.PrepareStatement(query);
            ps.Execute();
            ps.Close();
        }

        public void ExecuteNonQuery(string query,List<KeyValuePair<string,string>> args)
        {
            IPreparedStatement ps = conn.PrepareStatement(query);

            foreach (var arg in args)
            {
                // Parameters are bound by name, each key naming a parameter in the query and each
                // value passed as a string.
                ps.Set(arg.Key, arg.Value);
            }

            ps.Execute();
            ps.Close();
        }

        private void mapToObject(object rowObject,IResultSet resultSet,Type t)
        {
            var ct = resultSet.ResultSetMetadata.ColumnCount;

            for (int i = 0; i < ct; i++)
            {
                var colname = resultSet.ResultSetMetadata.GetTableColumnName(i + 1);   // java is 1 based
                // Lookup is by exact, case-sensitive property name, so column names must match
                // property names on T.
                var prop = t.GetProperty(colname);
                var propType = prop.PropertyType;

                if (typeProcessor.ContainsKey(propType))
                {
                    // need to call the column type reader 
                    prop.SetValue(rowObject,typeProcessor[propType](resultSet, i+1));
                }
            }
        }

        /// <summary>
        /// Reads only the first column of the first row; an empty result or a type without a reader
        /// returns default(T).
        /// </summary>
        public T ExecuteScalar<T>(string query)
        {
            T retVal = default(T);
           
            IPreparedStatement ps = conn.PrepareStatement(query);
            IResultSet rs = ps.ExecuteQuery();

            try
            {
                if (rs.Next())
                {
                    var resultType = typeof(T);
                    if (typeProcessor.ContainsKey(resultType))
                    {
                        var typeProc = typeProcessor[resultType];
                        retVal = (T)typeProc(rs, 1);
                    }
                }
            }
            finally
            {
                rs.Close();
                ps.Close();
            }

            return retVal;
        }

        public int GetLastIdentity()
        {
            return (int)conn.LastIdentity;
        }

        public void ExecuteSQLStatement(string strSQLstmt)
        {
            IPreparedStatement ps = conn.PrepareStatement(strSQLstmt);
            ps.Execute();
            ps.Close();
        }

        public void Initialize(string dbName, Func<List<string>> schema)
        {
            try
            {
                config = DatabaseManager.CreateConfigurationFileAndroid(dbName, MainActivity);
                conn = DatabaseManager.Connect(config);

            }
            catch (ULjException ex)
            {
                // database is not installed
                if (ex.ErrorCode == -954)
                {
                    // create the database and set it up
                    try
                    {
                        conn = DatabaseManager.CreateDatabase(config);

                        // set the db up
                        // okay now create the schema
                        foreach (var statement in schema())
                        {
                            ExecuteSQLStatement(statement);
                        }
                        conn.Commit();

                    }
                    catch (System.Exception subException)
                    {
                        throw subException;
                    }
                }
                else if (ex.ErrorCode == -96)
                    Android.Util.Log.Debug("Ultralite", $"Errorcode -96 {ex.ToString()}");
                else
                    throw ex;
            }

          
        }

        public void ResetSync()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            conn.Dispose();
        }

        public void Commit()
        {
            conn.Commit();
        }
    }
}
