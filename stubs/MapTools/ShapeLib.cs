// Replacement of the MapTools library's ShapeLib class (see README, stubs/): the shapelib C
// functions that read and write a shapefile (and write its .dbf), called through P/Invoke
// (Debian's libshp under Mono, see MapTools.dll.config); written from this project's callers.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MapTools
{
    public class ShapeLib
    {
        private const string Library = "shapelib.dll";

        /// <summary>
        /// Shape types, with the shapefile's type codes.
        /// </summary>
        public enum ShapeType
        {
            Null = 0,
            Point = 1,
            Arc = 3,
            Polygon = 5,
            MultiPoint = 8,
            PointZ = 11,
            ArcZ = 13,
            PolygonZ = 15,
            MultiPointZ = 18,
            PointM = 21,
            ArcM = 23,
            PolygonM = 25,
            MultiPointM = 28,
            MultiPatch = 31
        }

        /// <summary>
        /// One shape as shapelib's SHPReadObject returns it (read with Marshal.PtrToStructure):
        /// nParts parts starting at the vertex indices in paPartStart, and nVertices vertices in
        /// the arrays padfX, padfY, padfZ and padfM.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SHPObject
        {
            public ShapeType shpType;
            public int nShapeId;
            public int nParts;
            public IntPtr paPartStart;
            public IntPtr paPartType;
            public int nVertices;
            public IntPtr padfX;
            public IntPtr padfY;
            public IntPtr padfZ;
            public IntPtr padfM;
            public double dfXMin;
            public double dfYMin;
            public double dfZMin;
            public double dfMMin;
            public double dfXMax;
            public double dfYMax;
            public double dfZMax;
            public double dfMMax;
            public int bMeasureIsUsed;
            public int bFastModeReadObject;
        }

        /// <summary>
        /// Opens the .shp (with its .shx) for access "rb" or "rb+"; IntPtr.Zero when it cannot.
        /// </summary>
        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern IntPtr SHPOpen(string szShapeFile, string szAccess);

        /// <summary>
        /// The number of shapes, their type and the file's bounds (x, y, z, m).
        /// </summary>
        [DllImport(Library)]
        public static extern void SHPGetInfo(IntPtr hSHP, ref int pnEntities, ref ShapeType pshpType, double[] adfMinBound, double[] adfMaxBound);

        /// <summary>
        /// The shape at iShape as a pointer to an SHPObject.
        /// </summary>
        [DllImport(Library)]
        public static extern IntPtr SHPReadObject(IntPtr hSHP, int iShape);

        [DllImport(Library)]
        public static extern void SHPClose(IntPtr hSHP);

        /// <summary>
        /// Field types of a .dbf column, as shapelib numbers them (FTDouble is a numeric 'N' column).
        /// </summary>
        public enum DBFFieldType
        {
            FTString = 0,
            FTInteger = 1,
            FTDouble = 2,
            FTLogical = 3
        }

        /// <summary>
        /// Creates an empty .shp and .shx of the given shape type; IntPtr.Zero when it cannot.
        /// </summary>
        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern IntPtr SHPCreate(string szShapeFile, ShapeType shpType);

        /// <summary>
        /// A one-part shape of nVertices vertices (padfZ may be null), for SHPWriteObject; freed
        /// with SHPDestroyObject.
        /// </summary>
        [DllImport(Library)]
        public static extern IntPtr SHPCreateSimpleObject(ShapeType shpType, int nVertices, double[] padfX, double[] padfY, double[] padfZ);

        /// <summary>
        /// Writes the shape at iShape (-1 appends); returns the shape's number.
        /// </summary>
        [DllImport(Library)]
        public static extern int SHPWriteObject(IntPtr hSHP, int iShape, IntPtr psObject);

        /// <summary>
        /// Turns the rings of a polygon the shapefile's way (outer rings clockwise).
        /// </summary>
        [DllImport(Library)]
        public static extern int SHPRewindObject(IntPtr hSHP, IntPtr psObject);

        [DllImport(Library)]
        public static extern void SHPDestroyObject(IntPtr psObject);

        /// <summary>
        /// Creates an empty .dbf; IntPtr.Zero when it cannot.
        /// </summary>
        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern IntPtr DBFCreate(string szDBFFile);

        /// <summary>
        /// Adds a column before the first record is written; returns its index, -1 on failure.
        /// </summary>
        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int DBFAddField(IntPtr hDBF, string szFieldName, DBFFieldType eType, int nWidth, int nDecimals);

        /// <summary>
        /// Writes the text in Windows-1252, the code page DBFCreate marks the file with (LDID/87).
        /// </summary>
        public static int DBFWriteStringAttribute(IntPtr hDBF, int iShape, int iField, string szFieldValue)
        {
            return DBFWriteStringAttribute(hDBF, iShape, iField, Encoding.GetEncoding(1252).GetBytes(szFieldValue + "\0"));
        }

        [DllImport(Library)]
        private static extern int DBFWriteStringAttribute(IntPtr hDBF, int iShape, int iField, byte[] szFieldValue);

        [DllImport(Library)]
        public static extern int DBFWriteDoubleAttribute(IntPtr hDBF, int iShape, int iField, double dFieldValue);

        [DllImport(Library)]
        public static extern void DBFClose(IntPtr hDBF);
    }
}
