// Replacement of the System.Data.SQLite library: a connection to an SQLite database file, handing on
// to Mono.Data.Sqlite; written from this project's callers (see README, stubs/).
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// The connection string is System.Data.SQLite's ("Data Source=path;Version=3;New=True;..."),
    /// which Mono.Data.Sqlite reads the same way; a file that does not exist is made on Open.
    /// </summary>
    public class SQLiteConnection
    {
        internal readonly SqliteConnection inner = new SqliteConnection();

        public string ConnectionString
        {
            get { return inner.ConnectionString; }
            set { inner.ConnectionString = value; }
        }

        public ConnectionState State
        {
            get { return inner.State; }
        }

        public void Open()
        {
            try
            {
                inner.Open();
            }
            catch (SqliteException e)
            {
                throw new SQLiteException(e.Message, e);
            }
        }

        public void Close()
        {
            inner.Close();
        }
    }
}
