// Replacement of the System.Data.SQLite library: an SQL statement run on a connection, with its
// parameters, handing on to Mono.Data.Sqlite; written from this project's callers (see README, stubs/).
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// Errors reported by SQLite come out as SQLiteException; running without an open connection
    /// throws InvalidOperationException.
    /// </summary>
    public class SQLiteCommand
    {
        internal readonly SqliteCommand inner = new SqliteCommand();
        private SQLiteConnection connection;
        private readonly SQLiteParameterCollection parameters;

        public SQLiteCommand()
        {
            parameters = new SQLiteParameterCollection(inner.Parameters);
        }

        public SQLiteConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = value == null ? null : value.inner;
            }
        }

        public string CommandText
        {
            get { return inner.CommandText; }
            set { inner.CommandText = value; }
        }

        public SQLiteParameterCollection Parameters
        {
            get { return parameters; }
        }

        public int ExecuteNonQuery()
        {
            try
            {
                return inner.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw new SQLiteException(e.Message, e);
            }
        }

        /// <summary>
        /// The first column of the first row (an SQLite integer comes as long), or null when there
        /// is no row.
        /// </summary>
        public object ExecuteScalar()
        {
            try
            {
                return inner.ExecuteScalar();
            }
            catch (SqliteException e)
            {
                throw new SQLiteException(e.Message, e);
            }
        }
    }
}
