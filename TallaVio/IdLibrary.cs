using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using NLog;

namespace TallaVio
{
    /// <summary>
    /// Helpers shared by the record classes and the program: the result type, the UTF-8 XML
    /// writer, the log level check and the database calls.
    /// </summary>
    public class IdLibrary
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Return TriResult: SUCCESS, NOTFOUND, FAIL
        public enum TriResult
        {
            SUCCESS,
            NOTFOUND,
            FAIL
        }

        /// <summary>
        /// A StringWriter that says utf-8, so the XML declaration written through it does too.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        /// <summary>
        /// True when the NLog configuration lets a message of aLevel through.
        /// </summary>
        public static bool WithinLoggerLevel(LogLevel aLevel)
        {
            return logger.IsEnabled(aLevel);
        }

        public static bool AnyIdError(TriResult aResult)
        {
            return aResult != TriResult.SUCCESS;
        }

        public static String BoolToBit(bool aValue)
        {
            return aValue ? "1" : "0";
        }

        /// <summary>
        /// Opens a connection to aDbName on aServer ("localhost" when null).
        /// Returns null, logged, when the connection cannot be opened.
        /// </summary>
        public static SqlConnection OpenDbConnection(String aServer, String aDbName, String aUserID, String aPassword)
        {
            try
            {
                String server = (aServer == null) ? "localhost" : aServer;
                SqlConnection connection = new SqlConnection("Data Source=" + server +
                    ";Initial Catalog=" + aDbName +
                    ";User ID=" + aUserID +
                    ";Password=" + aPassword);
                connection.Open();
                return connection;
            }
            catch (Exception ex)
            {
                logger.Error("OpenDbConnection: Can't open database '" + aDbName + "', got ex: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Runs aCommand on aConnection inside aTrans. With a null aConnection it opens its own
        /// connection from the database name and credentials, runs the command and closes it.
        /// </summary>
        public static TriResult RunSqlNonQuery(String aCommand, SqlConnection aConnection, SqlTransaction aTrans,
            String aDbName, String aUserID, String aPassword, params SqlParameter[] aParameters)
        {
            SqlConnection connection = aConnection;
            try
            {
                if (connection == null)
                    connection = OpenDbConnection(null, aDbName, aUserID, aPassword);
                if (connection == null)
                {
                    logger.Error("RunSqlNonQuery: No connection for command=[" + aCommand + "]");
                    return TriResult.FAIL;
                }

                SqlCommand command = new SqlCommand(aCommand, connection, aTrans);
                command.Parameters.AddRange(aParameters);
                command.ExecuteNonQuery();
                return TriResult.SUCCESS;
            }
            catch (Exception ex)
            {
                logger.Error("RunSqlNonQuery: command=[" + aCommand + "] got ex: " + ex);
                return TriResult.FAIL;
            }
            finally
            {
                if (aConnection == null && connection != null)
                    connection.Close();
            }
        }
    }
}
