// Stand-in for SAP UltraLite's Android binding (Com.Sap.Ultralitejni17), which can't be had here: only the
// members that the app's DbLayer calls, over SQLite (Microsoft.Data.Sqlite). As in UltraLite, a database
// file that is missing gives error -954 on Connect, changes stay in a transaction until Commit, :Name
// parameters bind by name, a column reports its table's own name, and "DEFAULT AUTOINCREMENT" is accepted.
// One connection runs one statement at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Microsoft.Data.Sqlite;

namespace Com.Sap.Ultralitejni17
{
    public interface IConfigPersistent
    {
    }

    public interface IConnection : IDisposable
    {
        long LastIdentity { get; }

        IPreparedStatement PrepareStatement(string sql);

        void Commit();
    }

    public interface IPreparedStatement
    {
        void Set(string name, string value);

        bool Execute();

        IResultSet ExecuteQuery();

        void Close();
    }

    public interface IResultSet
    {
        IResultSetMetadata ResultSetMetadata { get; }

        bool Next();

        // Columns are numbered from 1.
        string GetString(int column);
        int GetInt(int column);
        bool GetBoolean(int column);
        double GetDouble(int column);
        int GetSize(int column);
        Java.IO.Reader GetClobReader(int column);

        void Close();
    }

    public interface IResultSetMetadata
    {
        int ColumnCount { get; }

        string GetTableColumnName(int column);
    }

    public class ULjException : Exception
    {
        public ULjException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    public static class DatabaseManager
    {
        const int DatabaseNotFound = -954;

        /// <summary>The database file lies in the app's files folder.</summary>
        public static IConfigPersistent CreateConfigurationFileAndroid(string name, Context context) =>
            new Configuration(Path.Combine(context.FilesDir, name));

        public static IConnection Connect(IConfigPersistent config)
        {
            var file = ((Configuration)config).File;
            if (!File.Exists(file))
                throw new ULjException(DatabaseNotFound, $"Database not found: {file}");
            return new Connection(file);
        }

        public static IConnection CreateDatabase(IConfigPersistent config)
        {
            var file = ((Configuration)config).File;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return new Connection(file);
        }

        class Configuration : IConfigPersistent
        {
            public Configuration(string file)
            {
                File = file;
            }

            public string File { get; }
        }
    }

    class Connection : IConnection
    {
        static readonly Regex Autoincrement = new Regex(@"\bDEFAULT\s+AUTOINCREMENT\b", RegexOptions.IgnoreCase);

        readonly SqliteConnection sqlite;
        SqliteTransaction transaction;

        public Connection(string file)
        {
            sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
            sqlite.Open();
        }

        public long LastIdentity
        {
            get
            {
                lock (this)
                    using (var command = Command("select last_insert_rowid()", false))
                        return (long)command.ExecuteScalar();
            }
        }

        public IPreparedStatement PrepareStatement(string sql) => new PreparedStatement(this, sql);

        /// <summary>A change opens the transaction that Commit ends; callers hold the connection's lock
        /// until the command has run.</summary>
        internal SqliteCommand Command(string sql, bool changes)
        {
            if (changes && transaction == null)
                transaction = sqlite.BeginTransaction();
            var command = sqlite.CreateCommand();
            command.CommandText = Autoincrement.Replace(sql, "");
            command.Transaction = transaction;
            return command;
        }

        public void Commit()
        {
            lock (this)
            {
                transaction?.Commit();
                transaction = null;
            }
        }

        public void Dispose() => sqlite.Dispose();
    }

    class PreparedStatement : IPreparedStatement
    {
        readonly Connection connection;
        readonly string sql;
        readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public PreparedStatement(Connection connection, string sql)
        {
            this.connection = connection;
            this.sql = sql;
        }

        public void Set(string name, string value) => parameters[name] = value;

        public bool Execute()
        {
            lock (connection)
                using (var command = Bind(true))
                    command.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Reads all rows into memory while holding the lock, so the returned result set keeps no
        /// cursor open on the database, unlike UltraLite's.
        /// </summary>
        public IResultSet ExecuteQuery()
        {
            lock (connection)
            using (var command = Bind(false))
            using (var reader = command.ExecuteReader())
            {
                var schema = reader.GetSchemaTable();
                var names = Enumerable.Range(0, reader.FieldCount)
                    .Select(i => schema.Rows[i]["BaseColumnName"] as string ?? reader.GetName(i))
                    .ToArray();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return new ResultSet(names, rows);
            }
        }

        /// <summary>
        /// Does nothing here; UltraLite frees the statement's resources.
        /// </summary>
        public void Close()
        {
        }

        SqliteCommand Bind(bool changes)
        {
            var command = connection.Command(sql, changes);
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue(":" + parameter.Key, (object)parameter.Value ?? DBNull.Value);
            return command;
        }
    }

    class ResultSet : IResultSet, IResultSetMetadata
    {
        readonly string[] names;
        readonly List<object[]> rows;
        int current = -1;

        public ResultSet(string[] names, List<object[]> rows)
        {
            this.names = names;
            this.rows = rows;
        }

        public IResultSetMetadata ResultSetMetadata => this;

        public int ColumnCount => names.Length;

        public string GetTableColumnName(int column) => names[column - 1];

        public bool Next() => ++current < rows.Count;

        object Value(int column) => rows[current][column - 1] is DBNull ? null : rows[current][column - 1];

        public string GetString(int column) => Value(column) == null ? null : Convert.ToString(Value(column));

        public int GetInt(int column) => Convert.ToInt32(Value(column));

        public bool GetBoolean(int column) => Convert.ToBoolean(Value(column));

        public double GetDouble(int column) => Convert.ToDouble(Value(column));

        public int GetSize(int column) => GetString(column)?.Length ?? 0;

        public Java.IO.Reader GetClobReader(int column) => new Java.IO.Reader(new StringReader(GetString(column) ?? ""));

        public void Close() => rows.Clear();
    }
}
