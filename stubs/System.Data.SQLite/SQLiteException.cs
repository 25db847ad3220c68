// Replacement of the System.Data.SQLite library: the error SQLite reports, carrying Mono.Data.Sqlite's
// as its inner exception; written from this project's callers (see README, stubs/).
using System.Data.Common;

namespace System.Data.SQLite
{
    public sealed class SQLiteException : DbException
    {
        public SQLiteException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
