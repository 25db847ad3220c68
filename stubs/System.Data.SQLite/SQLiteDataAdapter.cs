// Replacement of the System.Data.SQLite library: fills a DataTable from a query, handing on to
// Mono.Data.Sqlite; written from this project's callers (see README, stubs/).
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public class SQLiteDataAdapter
    {
        public SQLiteCommand SelectCommand { get; set; }

        /// <summary>
        /// Adds the rows of SelectCommand's result (and their columns) to table; returns the
        /// number of rows added.
        /// </summary>
        public int Fill(DataTable table)
        {
            try
            {
                SqliteDataAdapter da = new SqliteDataAdapter(SelectCommand.inner);
                return da.Fill(table);
            }
            catch (SqliteException e)
            {
                throw new SQLiteException(e.Message, e);
            }
        }
    }
}
