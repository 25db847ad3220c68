/*
 * Creates, upgrades and queries a SQLite map database through static helpers on one class.
 * createDB builds the full schema on a fresh connection by splitting a newline-joined script and
 * running each statement. CheckUpdateDatabase upgrades older files in place: for each table it
 * inserts a marker row, reads it back with SELECT *, and uses the returned column count to decide
 * which ADD COLUMN steps are still missing, then deletes the marker. execSQL, execScalar and
 * getSQL run single commands on a caller-supplied connection, show SQLite errors in a message box
 * and signal failure with false, -1 or null.
 */
using System;
using System.Collections;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Data;
using TALVIDEX.Common.Localiser;

namespace LorviRex.SQL
{
	class mapSQL
	{
		#region NewDatabase
		/// <summary>
		/// Returns true only when every statement ran. A SQLiteException from opening is caught by
		/// the outer handler and one from a statement by the inner one, each with its own message.
		/// Both report and return false. The connection string's New=True lets the file be created
		/// at path.
		/// </summary>
		public static bool createDB(String path)
		{
			// Each statement ends with "\n" so the Split below yields one statement per element.
			// The column lists here are already at the newest layout CheckUpdateDatabase upgrades
			// to, e.g. points has 18 columns (15 + time + rotation + scale), so a new file matches
			// no upgrade count and is never altered. Adding a column here also needs a matching
			// upgrade step there.
			String sqlString = "CREATE TABLE farms (ID integer primary key, farmName, givenName, surname, address, city, postcode, suburb, email, phone1, phone2, fax, version, ord);\n";
			sqlString += "CREATE TABLE layers (ID integer primary key, type, farm integer, name, visible , style integer, pointSize float, lineSize float, pointColor, lineColor, fillColor, textured boolean, textSize integer, ord, showName, showArea, textColor, show3DArea, decPlace, displayType, opacity, showLengths, slColor, slSize);\n";												// new fields = show3DArea, slColor, slSize, decPlace to display area, show,m,km path opacity to alter layer or design opacity, displayType 0=points, 1=rotatable points, 2(future=seed spots)
			sqlString += "CREATE TABLE points (type integer, typeID integer, layerID integer, name, ind integer, longitude float, latitude float, altitude float, easting float, northing float, preident, ident, color, iValue, dValue, time,rotation,scale);\n";			// new fields = time,rotation,scale for future and rotatable photos
			sqlString += "CREATE TABLE polygons (ID integer primary key, layerID integer, name, units integer, coordinateSystem integer, fillColor, area3D, dValue1, dValue2, iValue, opacity);\n";										// add aread3D, dval1, dval2, ivalue, opacity
			sqlString += "CREATE TABLE polylines (ID integer primary key, layerID integer, name, preident, ident, lineColor);\n";
			sqlString += "CREATE TABLE pivots (ID integer primary key, layerID integer, name, startAngle, endAngle);\n";
			// These designer-table statements repeat the sql5 block in CheckUpdateDatabase, and
			// the two must stay in step so new and upgraded files share one layout.
			sqlString += "CREATE TABLE IF NOT EXISTS irrigators (ID integer primary key, layerID integer, name, easting float, northing float, altitude float, startAngle, endAngle, description, endGunRadius, paddockID, soilID, altitudeID,defAppRate,waterDepth24h,compensateFlowRates,slowMainForCorner);\n";
			sqlString += "CREATE TABLE IF NOT EXISTS spans (ID integer primary key, layerID integer, irrigatorID integer, radius, diameter, isOverhang, cornerAngles, cornerAdjustInside, cornerAdjustEnd, cornerStandardDistance);\n";
			sqlString += "CREATE TABLE IF NOT EXISTS sprinklers (ID integer primary key, layerID integer,irrigatorID integer, nozzleSize, colour, sprayRadius, sprayArray, targetFlow, type);\n";
			sqlString += "CREATE TABLE IF NOT EXISTS nodes (ID integer primary key, layerID integer, irrigatorID integer, spk1ID integer, spk2ID integer, spk3ID integer, MAC, controllerID, isController, netID, spk4ID integer);\n";
			sqlString += "CREATE TABLE IF NOT EXISTS vriLayerExtra (layerID integer, paddockID, soilID, altitudeID, soilMaxAdj, soilMinAdj, altMaxAdj, altMinAdj, maskID);\n";
			sqlString += "CREATE TABLE settings (ID integer primary key, zoom, trX, trY, pitch, roll, yaw, centreX, centreY, unit, datum, grid, zone, version );";
			SQLiteConnection newConnection;
            SQLiteCommand newCommand = new SQLiteCommand();
            newCommand.Parameters.Clear();
            newConnection = new System.Data.SQLite.SQLiteConnection();
            newConnection.ConnectionString = "Data Source=" + path + ";Version=3;New=True;Compress=False;";
			// The 12 statements give 12 elements, and the last one has no trailing newline so no
			// empty piece follows it.
			String[] strings = sqlString.Split("\n".ToCharArray());
			try
			{
				OpenDatabase(newConnection);
				try
				{
					newCommand.Connection = newConnection;
					for (int i = 0; i < strings.Length; i++)
					{
						sqlString = strings[i];
						// Skips empty or near-empty pieces so a stray newline does not send a
						// blank command.
						if (sqlString.Length > 5)
						{
                            newCommand.CommandText = sqlString;
                            newCommand.ExecuteNonQuery();
						}
					}
					// Returning here still runs the finally block, so the connection is closed on
					// success as well as on failure.
					return true;
				}
				catch (System.Data.SQLite.SQLiteException newException)
				{
					MessageBox.Show(Localisation.mapSQL_TheDatabase + newException.Message);
					return false;
				}
			}
			catch (System.Data.SQLite.SQLiteException newException)
			{
                MessageBox.Show(Localisation.mapSQL_Database + newException.Message);
				return false;
			}
			finally
			{
                // Runs on every return path, leaving the connection closed after createDB in all
                // cases.
                if (newConnection.State != System.Data.ConnectionState.Closed)
				{
                    newConnection.Close();
				}
			}
		}
		#endregion


		#region check update database
		/// <summary>
		/// Needs a connection already opened by the caller, since each step goes through execSQL
		/// and getSQL on conn. Always returns true, and failures inside a step are reported by
		/// those helpers. The checks run in order and each re-reads the table after the previous
		/// ALTER, so a file several versions behind climbs every step in one call. For example,
		/// layers with 17 columns gains show3DArea (18), then decPlace (19), then five more (24).
		/// </summary>
		public static bool CheckUpdateDatabase(SQLiteConnection conn)
		{
			// SELECT * returns every column of the table, so the result's column count is the
			// table's current width. The marker row with type -9999 is what the query matches and
			// is removed again below.
			execSQL(conn, "INSERT into points (type,latitude) values ('-9999','-99999.9');");
			DataTable table = getSQL(conn, "SELECT * from points where type='-9999';");
			if (table != null)
			{
				// 15 columns is the points layout before time was added, and the next check then
				// sees 16.
				if (table.Columns.Count == 15)		// this will update to new database
				{
					// The default is the current moment from DateTime.ToBinary, written as text,
					// so every existing row gets the upgrade time.
					string sql = "ALTER TABLE points ADD COLUMN time NOT NULL DEFAULT '" + DateTime.Now.ToBinary().ToString() + "';";
					execSQL(conn, sql);
					// VACUUM rebuilds the database file after the schema change.
					sql = "VACUUM";			// defrag database after table modification
					execSQL(conn, sql);
				}
			}
			// add new time, rotation and scale fields
			table = getSQL(conn, "SELECT * from points where type='-9999';");
			if (table != null)
			{
				if (table.Columns.Count == 16)		// this will update to new database
				{
					string sql = "ALTER TABLE points ADD COLUMN rotation NOT NULL DEFAULT '0.0';";
					execSQL(conn, sql);
					sql = "ALTER TABLE points ADD COLUMN scale NOT NULL DEFAULT '1.0';";
					execSQL(conn, sql);
					sql = "VACUUM";			// defrag database after table modification
					execSQL(conn, sql);
				}
			}
			// The marker row must go after all points checks, or a stray -9999 row would stay in
			// the user's data.
			execSQL(conn, "DELETE from points where type='-9999';");

			execSQL(conn, "INSERT into layers (type,name) values ('-9999','-99999.9');");
			table = getSQL(conn, "SELECT * from layers where type='-9999';");
			// 17 columns is layers before show3DArea, giving 18 for the next check.
			if (table.Columns.Count == 17)
			{
				// The boolean's string form is appended without quotes as the column default.
				string sql = "ALTER TABLE layers ADD COLUMN show3DArea DEFAULT " + false.ToString();
				execSQL(conn, sql);
				sql = "VACUUM";			// defrag database after table modification
				execSQL(conn, sql);
			}
			table = getSQL(conn, "SELECT * from layers where type='-9999';");
			if (table.Columns.Count == 18)
			{
				string sql = "ALTER TABLE layers ADD COLUMN decPlace DEFAULT '1'";
                execSQL(conn, sql);
				sql = "VACUUM";			// defrag database after table modification
				execSQL(conn, sql);
			}
			table = getSQL(conn, "SELECT * from layers where type='-9999';");
			// At 19 columns, five display columns are added together, reaching the 24 that
			// createDB builds.
			if (table.Columns.Count == 19)
			{
				string sql = "ALTER TABLE layers ADD COLUMN displayType DEFAULT '0'";
				execSQL(conn, sql);
				sql = "ALTER TABLE layers ADD COLUMN opacity DEFAULT '1.00'";
				execSQL(conn, sql);
				sql = "ALTER TABLE layers ADD COLUMN showLengths DEFAULT '0'";
				execSQL(conn, sql);
				sql = "ALTER TABLE layers ADD COLUMN slColor DEFAULT 'Blue'";
				execSQL(conn, sql);
				sql = "ALTER TABLE layers ADD COLUMN slSize DEFAULT '14'";
				execSQL(conn, sql);
				sql = "VACUUM";		// defrag database after table modification
				execSQL(conn, sql);
			}

			execSQL(conn, "DELETE from layers WHERE type='-9999';");
			// Settings has no type column, so the marker is keyed on yaw instead.
			execSQL(conn, "INSERT into settings (yaw) values ('-9999');");
			table = getSQL(conn, "SELECT * from settings where yaw='-9999';");
			// Steps run 9 to 12 (unit, datum, grid), 12 to 13 (zone), then 13 to 14 (version).
			if (table.Columns.Count == 9)
			{
				String sqlCommand = "ALTER TABLE settings ADD COLUMN unit DEFAULT '0'";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE settings ADD COLUMN datum DEFAULT '13'";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE settings ADD COLUMN grid DEFAULT '21'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			table = getSQL(conn, "SELECT * from settings where yaw='-9999';");
			if (table.Columns.Count == 12)
			{
				String sqlCommand = "ALTER TABLE settings ADD COLUMN zone DEFAULT ''";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			table = getSQL(conn, "SELECT * from settings where yaw='-9999';");
			if (table.Columns.Count == 13)
			{
				String sqlCommand = "ALTER TABLE settings ADD COLUMN version DEFAULT '0'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}

			execSQL(conn, "DELETE from settings WHERE yaw='-9999';");

			// Polygons markers set name and units and are matched on units.
			execSQL(conn, "INSERT into polygons (name,units) values ('-9999','-9999');");
			table = getSQL(conn, "SELECT * from polygons where units='-9999';");
			if (table.Columns.Count == 6)
			{
				String sqlCommand = "ALTER TABLE polygons ADD COLUMN area3D DEFAULT '0.00'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			table = getSQL(conn, "SELECT * from polygons where units='-9999';");
			if (table.Columns.Count == 7)
			{
				String sqlCommand = "ALTER TABLE polygons ADD COLUMN dValue1 DEFAULT '0.00'";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE polygons ADD COLUMN dValue2 DEFAULT '0.00'";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE polygons ADD COLUMN iValue DEFAULT '0'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			table = getSQL(conn, "SELECT * from polygons where units='-9999';");
			// 10 is reached because the previous step added three columns to a 7-column table.
			// Opacity brings it to 11.
			if (table.Columns.Count == 10)
			{
				String sqlCommand = "ALTER TABLE polygons ADD COLUMN opacity DEFAULT '1.0'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			execSQL(conn, "DELETE from polygons WHERE units='-9999' ;");

			// Add the Designer tables if not there
			string sql5 = "";
			// IF NOT EXISTS lets older files gain the designer tables at the current layout while
			// existing ones are left as they are. The whole newline-joined script goes to one
			// execSQL call rather than being split as in createDB.
			sql5 += "CREATE TABLE IF NOT EXISTS irrigators (ID integer primary key, layerID integer, name, easting float, northing float, altitude float, startAngle, endAngle, description, endGunRadius, paddockID, soilID, altitudeID,defAppRate,waterDepth24h,compensateFlowRates,slowMainForCorner);\n";
			sql5 += "CREATE TABLE IF NOT EXISTS spans (ID integer primary key, layerID integer, irrigatorID integer, radius, diameter, isOverhang, cornerAngles, cornerAdjustInside, cornerAdjustEnd, cornerStandardDistance);\n";
			sql5 += "CREATE TABLE IF NOT EXISTS sprinklers (ID integer primary key, layerID integer,irrigatorID integer, nozzleSize, colour, sprayRadius, sprayArray,targetFlow,type);\n";
			sql5 += "CREATE TABLE IF NOT EXISTS nodes (ID integer primary key, layerID integer, irrigatorID integer, spk1ID integer, spk2ID integer, spk3ID integer, MAC, controllerID, isController, netID, spk4ID integer);\n";
			sql5 += "CREATE TABLE IF NOT EXISTS vriLayerExtra (layerID integer, paddockID, soilID, altitudeID, soilMaxAdj, soilMinAdj, altMaxAdj, altMinAdj,maskID);\n";
			execSQL(conn, sql5);

			execSQL(conn, "INSERT into vriLayerExtra (paddockID) values ('-9999');");
			DataTable table3 = getSQL(conn, "SELECT * from vriLayerExtra where paddockID='-9999';");
			// 8 columns is vriLayerExtra before maskID. The new default is -2.
			if (table3.Columns.Count == 8)
			{
				string sqlCommand = "ALTER TABLE vriLayerExtra ADD COLUMN maskID DEFAULT '-2'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			execSQL(conn, "DELETE from vriLayerExtra WHERE paddockID='-9999' ;");

			// Add the 'defAppRate' field to the irrigators table
			execSQL(conn, "INSERT into irrigators (layerID) values ('-9999');");
			DataTable table2 = getSQL(conn, "SELECT * from irrigators where layerID='-9999';");
			// Irrigators go from 13 to 15 (defAppRate, waterDepth24h), then from 15 to 17 (the two
			// flow flags).
			if (table2.Columns.Count == 13)
			{
				string sqlCommand = "ALTER TABLE irrigators ADD COLUMN defAppRate DEFAULT '0.0'";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE irrigators ADD COLUMN waterDepth24h DEFAULT '5.0'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			table2 = getSQL(conn, "SELECT * from irrigators where layerID='-9999';");
			if (table2.Columns.Count == 15)
			{
				// As with show3DArea, the boolean's string form is appended unquoted as the
				// default.
				string sqlCommand = "ALTER TABLE irrigators ADD COLUMN compensateFlowRates DEFAULT " + true.ToString();
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE irrigators ADD COLUMN slowMainForCorner DEFAULT " + false.ToString();
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			execSQL(conn, "DELETE from irrigators WHERE layerID='-9999' ;");
			execSQL(conn, "INSERT into nodes (layerID) values ('-9999');");
			table = getSQL(conn, "SELECT * from nodes where layerID='-9999';");
			// Nodes go from 10 to 11 columns by adding spk4ID with default -2.
			if (table.Columns.Count == 10)
			{
				string sqlCommand = "ALTER TABLE nodes ADD COLUMN spk4ID integer DEFAULT '-2'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			execSQL(conn, "DELETE from nodes WHERE layerID='-9999' ;");
			execSQL(conn, "INSERT into sprinklers (layerID) values ('-9999');");
			table = getSQL(conn, "SELECT * from sprinklers where layerID='-9999';");
			// Sprinklers go from 8 to 9 columns by adding type with default 2.
			if (table.Columns.Count == 8)
			{
				string sqlCommand = "ALTER TABLE sprinklers ADD COLUMN type DEFAULT '2'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}

			execSQL(conn, "DELETE from sprinklers WHERE layerID='-9999' ;");

			execSQL(conn, "INSERT into spans (layerID) values ('-9999');");
			table = getSQL(conn, "SELECT * from spans where layerID='-9999';");
			// Spans go from 6 to 10 columns with the four corner columns added in one step.
			if (table.Columns.Count == 6)
			{
				string sqlCommand = "ALTER TABLE spans ADD COLUMN cornerAngles DEFAULT ''";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE spans ADD COLUMN cornerAdjustInside DEFAULT ''";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE spans ADD COLUMN cornerAdjustEnd DEFAULT ''";
				execSQL(conn, sqlCommand);
				sqlCommand = "ALTER TABLE spans ADD COLUMN cornerStandardDistance DEFAULT '2.7'";
				execSQL(conn, sqlCommand);
				sqlCommand = "VACUUM";		// defrag database after table modification
				execSQL(conn, sqlCommand);
			}
			execSQL(conn, "DELETE from spans WHERE layerID='-9999' ;");

			return true;
		}
		#endregion

		#region RemoveUnusedDatabase
		/// <summary>
		/// Builds a quoted, comma-separated list from layerIDs and deletes rows whose layerID is
		/// not in it from points, polygons and polylines. For example, IDs 3 and 7 give "'3','7'".
		/// Each element must be a boxed decimal, or the foreach cast throws InvalidCastException.
		/// Always returns true, and statement errors are reported by execSQL.
		/// </summary>
		public static bool RemoveUnusedDatabase(SQLiteConnection conn, ArrayList layerIDs)
		{
			String sqlnotIn = "";
			Int32 sqlnotInCount = 0;
			foreach (decimal layerID in layerIDs)
			{
				// A comma goes before every item except the first, so the list has no leading or
				// trailing separator.
				if (sqlnotInCount > 0)
				{
					sqlnotIn += ",";
				}
				sqlnotIn += "'" + layerID.ToString() + "'";
				sqlnotInCount++;
			}
			String sql = "DELETE from points WHERE layerID NOT IN (" + sqlnotIn + ");";
			execSQL(conn, sql);
			sql = "DELETE from polygons WHERE layerID NOT IN (" + sqlnotIn + ");";
			execSQL(conn, sql);
			sql = "DELETE from polylines WHERE layerID NOT IN (" + sqlnotIn + ");";
			execSQL(conn, sql);
			return true;
		}
		#endregion

		#region open database
		/// <summary>
		/// Closes any connection that is not already closed before opening it, so Open is not
		/// called on an open connection. Exceptions from Open are not caught here and reach the
		/// caller, as in createDB's outer catch.
		/// </summary>
		public static bool OpenDatabase(SQLiteConnection conn)
		{
            if (conn.State != System.Data.ConnectionState.Closed)
			{
                conn.Close();
			}
            conn.Open();
            SQLiteCommand newCommand = new SQLiteCommand();
            newCommand.Parameters.Clear();
            newCommand.Connection = conn;
			return true;
		}
		#endregion

		#region open SQL
		/// <summary>
		/// Runs a non-query with optional parameters. On a SQLiteException it closes and reopens
		/// the connection and retries the same command once. A second failure shows a message and
		/// returns false. An InvalidOperationException from the first attempt is written to the
		/// console and returns false. Exceptions other than SQLiteException during the retry are
		/// not caught here.
		/// </summary>
		public static bool execSQL(SQLiteConnection conn, String SQL, params SQLiteParameter[] parameters)
		{
            SQLiteCommand newCommand = new SQLiteCommand();
            newCommand.Parameters.Clear();
            newCommand.Parameters.AddRange(parameters);
			try
			{
                newCommand.Connection = conn;
                newCommand.CommandText = SQL;
                newCommand.ExecuteNonQuery();
				return true;
			}
			catch (System.Data.SQLite.SQLiteException)
			{
				try
				{
                    // Close then Open resets the connection before the single retry, which reuses
                    // the same command and parameters.
                    conn.Close();
                    conn.Open();
					newCommand.Connection = conn;
					newCommand.CommandText = SQL;
					newCommand.ExecuteNonQuery();
				}
				catch (System.Data.SQLite.SQLiteException newException)
				{
					MessageBox.Show(Localisation.mapSQL_Database + newException.Message);
					return false;
				}
				return true;
			}
			catch (System.InvalidOperationException newException)
			{
				Console.WriteLine(newException.Message);
				return false;
			}
		}
		#endregion

		#region open scalar
		/// <summary>
		/// Returns the first column of the first row as a long, e.g. a COUNT(*) or MAX(ID) result.
		/// A null or DBNull result and every caught error all return -1, so a real value of -1
		/// cannot be told apart from failure. The result must be a boxed Int64, because the cast
		/// throws InvalidCastException for other types, and that exception is not caught.
		/// </summary>
		public static long execScalar(SQLiteConnection conn, String SQL, params SQLiteParameter[] parameters)
		{
            SQLiteCommand newCommand = new SQLiteCommand();
            newCommand.Parameters.Clear();
            newCommand.Parameters.AddRange(parameters);
			try
			{
                newCommand.Connection = conn;
                newCommand.CommandText = SQL;
                object result = newCommand.ExecuteScalar();
                if (result == null || result == DBNull.Value)
                {
                    return -1;
                }
                return (long)result;
			}
			catch (System.Data.SQLite.SQLiteException newException)
			{
				MessageBox.Show(Localisation.mapSQL_Database + newException.Message);
				return -1;
			}
			catch (System.InvalidOperationException newException)
			{
				Console.WriteLine(newException.Message);
				return -1;
			}
		}
		#endregion

		#region get SQL
		/// <summary>
		/// Fills a new DataTable through a SQLiteDataAdapter and returns it, with columns present
		/// even when no rows match. On a SQLiteException it shows a message and returns null, so
		/// callers must check for null before reading Columns or Rows. Unlike execSQL and
		/// execScalar, it does not catch InvalidOperationException.
		/// </summary>
		public static DataTable getSQL(SQLiteConnection conn, String SQL, params SQLiteParameter[] parameters)
		{
            SQLiteCommand newCommand = new SQLiteCommand();
            SQLiteDataAdapter da = new SQLiteDataAdapter();
            newCommand.Parameters.Clear();
            newCommand.Parameters.AddRange(parameters);
			System.Data.DataTable dt = new System.Data.DataTable();
			try
			{
                newCommand.Connection = conn;
                newCommand.CommandText = SQL;
				da.SelectCommand = newCommand;
				da.Fill(dt);
				return dt;
			}
			catch (System.Data.SQLite.SQLiteException newException)
			{
				MessageBox.Show(Localisation.mapSQL_Database + newException.Message);
				return null;
			}
		}
		#endregion
	}
}
