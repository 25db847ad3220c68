// Replacement of the FastDBF library (SocialExplorer.IO.FastDBF, see README, stubs/): reads a
// dBase table (.dbf, as beside a shapefile) record by record; written from this project's callers.
using System;
using System.IO;
using System.Text;

namespace SocialExplorer.IO.FastDBF
{
    /// <summary>
    /// A .dbf file: Open reads its header, Read(i, rec) fills rec with record i.
    /// </summary>
    public class DbfFile
    {
        private FileStream stream;
        private DbfHeader header;
        private string fileName;

        public DbfHeader Header
        {
            get { return header; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public void Open(string path, FileMode mode)
        {
            fileName = path;
            stream = new FileStream(path, mode, FileAccess.Read);
            header = DbfHeader.Read(stream);
        }

        /// <summary>
        /// Fills rec with the record at index; false past the last record.
        /// </summary>
        public bool Read(int index, DbfRecord rec)
        {
            if (index < 0 || index >= header.RecordCount)
                return false;
            stream.Position = header.HeaderLength + (long)index * header.RecordLength;
            byte[] data = new byte[header.RecordLength];
            int done = 0;
            while (done < data.Length)
            {
                int n = stream.Read(data, done, data.Length - done);
                if (n <= 0)
                    return false;
                done += n;
            }
            rec.Fill(data);
            return true;
        }

        public void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }
    }

    /// <summary>
    /// The table's layout: the record count and size and the columns.
    /// </summary>
    public class DbfHeader
    {
        private DbfColumn[] columns;

        public int RecordCount { get; private set; }
        public int HeaderLength { get; private set; }
        public int RecordLength { get; private set; }

        public int ColumnCount
        {
            get { return columns.Length; }
        }

        public DbfColumn this[int index]
        {
            get { return columns[index]; }
        }

        /// <summary>
        /// Reads the 32-byte file header and the 32-byte column descriptors ending with 0x0D.
        /// </summary>
        internal static DbfHeader Read(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            DbfHeader h = new DbfHeader();
            stream.Position = 4;
            h.RecordCount = reader.ReadInt32();
            h.HeaderLength = reader.ReadUInt16();
            h.RecordLength = reader.ReadUInt16();
            stream.Position = 32;
            var list = new System.Collections.Generic.List<DbfColumn>();
            int offset = 1;
            while (stream.Position + 32 <= h.HeaderLength)
            {
                byte[] d = reader.ReadBytes(32);
                if (d[0] == 0x0D)
                    break;
                string name = Encoding.ASCII.GetString(d, 0, 11).Split('\0')[0].Trim();
                DbfColumn column = new DbfColumn(name, DbfColumn.GetColumnType((char)d[11]), d[16], offset);
                offset += column.Length;
                list.Add(column);
            }
            h.columns = list.ToArray();
            return h;
        }
    }

    public class DbfColumn
    {
        public enum DbfColumnType
        {
            Character,
            Number,
            Boolean,
            Date,
            Memo,
            Binary,
            Integer,
            Float,
            Double
        }

        public string Name { get; private set; }
        public DbfColumnType ColumnType { get; private set; }
        public int Length { get; private set; }

        /// <summary>
        /// Where the column starts in a record (after the deleted flag).
        /// </summary>
        internal int Offset { get; private set; }

        internal DbfColumn(string name, DbfColumnType type, int length, int offset)
        {
            Name = name;
            ColumnType = type;
            Length = length;
            Offset = offset;
        }

        internal static DbfColumnType GetColumnType(char code)
        {
            switch (code)
            {
                case 'N': return DbfColumnType.Number;
                case 'F': return DbfColumnType.Float;
                case 'O': return DbfColumnType.Double;
                case 'L': return DbfColumnType.Boolean;
                case 'D': return DbfColumnType.Date;
                case 'M': return DbfColumnType.Memo;
                case 'B': return DbfColumnType.Binary;
                case 'I': return DbfColumnType.Integer;
                default: return DbfColumnType.Character;
            }
        }
    }

    /// <summary>
    /// One record's values as the text stored in the file (padded as stored).
    /// </summary>
    public class DbfRecord
    {
        private static readonly Encoding TextEncoding = Encoding.GetEncoding(1252);
        private string[] values;

        public DbfHeader Header { get; private set; }

        public DbfRecord(DbfHeader header)
        {
            Header = header;
            values = new string[header.ColumnCount];
        }

        public string this[int column]
        {
            get { return values[column]; }
        }

        internal void Fill(byte[] data)
        {
            for (int i = 0; i < Header.ColumnCount; i++)
            {
                DbfColumn c = Header[i];
                values[i] = TextEncoding.GetString(data, c.Offset, Math.Min(c.Length, data.Length - c.Offset));
            }
        }
    }
}
