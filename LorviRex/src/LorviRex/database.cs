/*
 * Runs SQL text against a MySQL server using the shared connection string, opening and closing a
 * new connection for each call. runSQL returns the result rows in a DataTable, and execSQL runs a
 * statement that returns none. Database errors are shown to the user in a localized message box
 * instead of being thrown.
 */
using System;
using System.Data;

namespace LorviRex
{
    
	
	class database
	{
        /// <summary>
        /// Read by both methods on every call.
        /// </summary>
        public static string connect = "server=db.example;user id=<DB_USER>;password=<DB_PASSWORD>;database=<DB_NAME>;";
        /// <summary>
        /// On an error the message box is shown and the table is still returned instead of an
        /// exception being thrown; a connection failure leaves it empty, which
        /// Customer.loadFromDataTable treats as no row.
        /// </summary>
        public static DataTable runSQL(string SQL)
        {
            MySql.Data.MySqlClient.MySqlConnection myConnection = null;
            
            DataTable dt = new DataTable();
            try
            {
                
                myConnection = new MySql.Data.MySqlClient.MySqlConnection();
                MySql.Data.MySqlClient.MySqlCommand myCommand = new MySql.Data.MySqlClient.MySqlCommand();
                MySql.Data.MySqlClient.MySqlDataAdapter myDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter();
                
                myConnection.ConnectionString = connect;
                myConnection.Open();
                myCommand.Connection = myConnection;
                myCommand.CommandText = SQL;
                myDataAdapter.SelectCommand = myCommand;
                myCommand.Parameters.Clear();
                myDataAdapter.Fill(dt);
                myConnection.Close();
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
                // MySQL errors get one localized message; any other exception gets a different
                // one.
                System.Windows.Forms.MessageBox.Show(TALVIDEX.Common.Localiser.Localisation.database_Phone);
                if (myConnection != null)
                    myConnection.Dispose();
            }
            catch ( Exception  )
            {
                System.Windows.Forms.MessageBox.Show(TALVIDEX.Common.Localiser.Localisation.database_ThePhone);
                if (myConnection != null)
                    myConnection.Dispose();
            }
            return dt;
        }

        /// <summary>
        /// Returns true once the statement has run and false after a MySQL error; other exception
        /// types are not caught here and reach the caller.
        /// </summary>
        public static bool execSQL(string SQL)
        {
            MySql.Data.MySqlClient.MySqlConnection myConnection = null;
            MySql.Data.MySqlClient.MySqlCommand myCommand = null;
            try
            {
                myConnection = new MySql.Data.MySqlClient.MySqlConnection();
                myCommand = new MySql.Data.MySqlClient.MySqlCommand();
                MySql.Data.MySqlClient.MySqlDataAdapter myDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter();
                System.Data.DataTable dt = new System.Data.DataTable();
                myConnection.ConnectionString = connect;
                myConnection.Open();
                myCommand.Connection = myConnection;
                myCommand.CommandText = SQL;
                myCommand.ExecuteNonQuery();
                myConnection.Close();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException )
            {
                System.Windows.Forms.MessageBox.Show(TALVIDEX.Common.Localiser.Localisation.database_Again);
                myConnection.Dispose();
                return false;
            }
        }
	}
}
