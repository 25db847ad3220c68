// Replacement of the System.Data.SQLite library: a named value bound into a statement ("@name" in
// the SQL) and a command's list of them, handing on to Mono.Data.Sqlite; written from this project's
// callers (see README, stubs/).
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public class SQLiteParameter
    {
        internal readonly SqliteParameter inner;

        public SQLiteParameter(string parameterName, object value)
        {
            inner = new SqliteParameter(parameterName, value);
        }

        public string ParameterName
        {
            get { return inner.ParameterName; }
        }

        public object Value
        {
            get { return inner.Value; }
            set { inner.Value = value; }
        }
    }

    public class SQLiteParameterCollection
    {
        private readonly SqliteParameterCollection inner;

        internal SQLiteParameterCollection(SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        public int Count
        {
            get { return inner.Count; }
        }

        public void Clear()
        {
            inner.Clear();
        }

        public SQLiteParameter Add(SQLiteParameter parameter)
        {
            inner.Add(parameter.inner);
            return parameter;
        }

        public void AddRange(SQLiteParameter[] values)
        {
            foreach (SQLiteParameter p in values)
                Add(p);
        }
    }
}
