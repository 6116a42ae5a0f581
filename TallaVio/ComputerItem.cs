/*
 * Holds one computer's record (two ids, a RAM number, a CPU count and an OS version string) and
 * moves it between memory, the log and a database table. The logging methods build a text dump
 * only when NLog lets the level through. BuildSample and UpdateSample fill the fields with fixed
 * test values. The table and record methods build SQL text and run it through
 * IdLibrary.RunSqlNonQuery, passing the field values as parameters from SqlParameters. Reading
 * takes two steps: SqlOpen runs a SELECT and returns an open reader, then each SqlRead call loads
 * the next row into this object's fields until it returns NOTFOUND.
 */
using System;
using System.Data.SqlClient;
using System.Text;

using NLog;

//============================================================================
namespace TallaVio
{
    using TriResult = IdLibrary.TriResult;

    [Serializable]
    public class ComputerItem
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Ids are kept as strings. SqlRead fills them from GUID columns with Guid.ToString, which
        /// gives the lowercase hyphenated form, so a value read back can differ in letter case from
        /// the one that was inserted.
        /// </summary>
        private string mUpperID;
        public string UpperIDValue
        {
            get { return mUpperID; }
            set { mUpperID = value; }
        }

        private string mLowerID;
        public string LowerIDValue
        {
            get { return mLowerID; }
            set { mLowerID = value; }
        }

        private int mRam;
        public int RamValue
        {
            get { return mRam; }
            set { mRam = value; }
        }

        private int mCpu;
        public int CpuValue
        {
            get { return mCpu; }
            set { mCpu = value; }
        }

        private string mOsVersion;
        public string OsVersionValue
        {
            get { return mOsVersion; }
            set { mOsVersion = value; }
        }

        //------------------------------------------------------------------------
        public ComputerItem()
        {
            // This is the empty record: both ids are the all-zero GUID text, the numbers are 0 and
            // the OS is "unused". BuildSample returns exactly this for a value it does not know.
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mRam = 0;
            mCpu = 0;
            mOsVersion = "unused";
        }

        //------------------------------------------------------------------------
        public ComputerItem(ComputerItem aItem)
        {
            // Copies field by field. All five fields are strings or ints, so the copy shares
            // nothing that can change with aItem. A null aItem throws NullReferenceException.
            this.mUpperID = aItem.mUpperID;
            this.mLowerID = aItem.mLowerID;
            this.mRam = aItem.mRam;
            this.mCpu = aItem.mCpu;
            this.mOsVersion = aItem.mOsVersion;
        }

        //------------------------------------------------------------------------
        public void Logit( LogLevel aLevel, string aIndent, string aHeader)
        {
            // When the level is disabled, LogitToString returns an empty string, and the logger
            // drops it for that same level.
            string myString = this.LogitToString(aLevel, aIndent, aHeader);
            logger.Log( aLevel, myString);
        }

        //------------------------------------------------------------------------
        public string LogitToString( LogLevel aLevel, string aIndent, string aHeader)
        {
            // Returning early skips building the string for levels that would not be written. A
            // caller that nests this dump in a larger one gets nothing added.
            if ( ! IdLibrary.WithinLoggerLevel( aLevel))
                return "";

            StringBuilder sb = new StringBuilder();

            // Every line starts with aIndent; the body lines add 4 or 8 more spaces. With aIndent
            // "  " the field lines begin with ten spaces.
            sb.AppendLine( aIndent + aHeader);
            sb.AppendLine( aIndent + "    ComputerItem:");
            sb.AppendLine( aIndent + "        mUpperID=" + mUpperID +
                   ", mLowerID=" + mLowerID +
                   ", mRam=" + mRam);
            sb.AppendLine( aIndent + "        mCpu=" + mCpu + ", mOsVersion='" + mOsVersion + "'");
            // Append rather than AppendLine, so the dump ends without a newline and an enclosing
            // dump can AppendLine it as one block.
            sb.Append( aIndent + "    End of ComputerItem");
            return sb.ToString();
        }

        //------------------------------------------------------------------------
        public string LogitLToString( LogLevel aLevel, string aIndent, string aHeader)
        {
            // This is the short form: only the upper id, no lower id or values.
            if ( ! IdLibrary.WithinLoggerLevel( aLevel))
                return "";

            StringBuilder sb = new StringBuilder();

            sb.AppendLine( aIndent + aHeader);
            sb.AppendLine( aIndent + "    ComputerItem:");
            sb.AppendLine( aIndent + "        mUpperID=" + mUpperID);
            sb.Append( aIndent + "    End of ComputerItem");
            return sb.ToString();
        }

        /*****************************************************************************/
        public static ComputerItem BuildSample( string aUpperValue, int aValue)
        {
            logger.Info( "BuildSample: aUpperValue='" + aUpperValue + "'");

            ComputerItem FI = new ComputerItem();

            // aValue picks a preset. 1 gives RAM 1024, 1 CPU, "aaa"; 2 gives 2048, 2, "bbb"; 3
            // gives 4096, 4, "ccc". Any other value returns the empty record and ignores
            // aUpperValue.
            if ( aValue == 1)
            {
                FI.mRam = 1024;
                FI.mCpu = 1;
                FI.mOsVersion = "aaa";
            }
            else if ( aValue == 2)
            {
                FI.mRam = 2048;
                FI.mCpu = 2;
                FI.mOsVersion = "bbb";
            }
            else if ( aValue == 3)
            {
                FI.mRam = 4096;
                FI.mCpu = 4;
                FI.mOsVersion = "ccc";
            }
            else
                return FI;

            // Ids are set only for the three presets. LowerID is a fresh random GUID on each call,
            // so two samples get different row keys.
            FI.UpperIDValue = aUpperValue;
            FI.LowerIDValue = Guid.NewGuid().ToString();
            return FI;
        }

        /*****************************************************************************/
        public bool UpdateSample()
        {
            // Sets the OS to "bbb" whatever preset the item came from, and always returns true. A
            // later UpdateRecordByLowerId then stores the change.
            logger.Info( "UpdateSample:1: mOsVersion = bbb");
            this.mOsVersion = "bbb";
            return true;
        }

        /*****************************************************************************/
        /* Booware for ad-hoc tests: puts Windows on this computer */
        public void BooWindows()
        {
            // Changes only this object's field. Nothing is written to the database until an update
            // is run.
            logger.Info( "BooWindows:1: mLowerID=" + mLowerID + ", mOsVersion = Windows");
            this.mOsVersion = "Windows";
        }

        //------------------------------------------------------------------------
        private SqlParameter[] SqlParameters()
        {
            // The names match the @ placeholders in InsertRecord and UpdateRecordByLowerId. A new
            // array is built on each call because SqlClient refuses a SqlParameter that already
            // belongs to another command's parameter collection.
            return new SqlParameter[] {
                new SqlParameter( "@UpperID", mUpperID),
                new SqlParameter( "@LowerID", mLowerID),
                new SqlParameter( "@Ram", mRam),
                new SqlParameter( "@Cpu", mCpu),
                new SqlParameter( "@OsVersion", mOsVersion) };
        }

        //************************************************************************
        //* Table stuff
        //************************************************************************

        //************************************************************************
        public static TriResult CreateTable( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // aTableName is pasted into the SQL text. The id columns default to NEWID(), so a row
            // inserted without ids still gets them. Ram and Cpu are int to match the GetInt32
            // calls in SqlRead.
            string myCmd = "CREATE TABLE " + aTableName + "(" +
                    "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), " +
                    "LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), " +
                    "Ram int, " +
                    "Cpu int, " +
                    "OsVersion varchar(255)" +
                    ")";

            // With a null aConnection, RunSqlNonQuery opens its own connection from aDbName and
            // the credentials, then closes it. Otherwise it runs inside aTrans on the connection
            // given.
            TriResult result = IdLibrary.RunSqlNonQuery( myCmd, aConnection, aTrans, aDbName, aUserID, aPassword);
            logger.Trace( "CreateTable: RunSql returned " + result);
            return result;
        }

        //************************************************************************
        public static TriResult DropTable( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // The table is named with the dbo schema prefix. Dropping a table that does not exist
            // gives FAIL.
            string myCmd = "DROP TABLE dbo." + aTableName;

            TriResult result = IdLibrary.RunSqlNonQuery( myCmd, aConnection, aTrans, aDbName, aUserID, aPassword);
            logger.Trace( "DropTable: RunSql returned " + result);
            return result;
        }

        /*****************************************************************************/
        /* Record stuff */

        public TriResult InsertRecord( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // Only the table name is pasted into the text. The field values travel as parameters
            // built from the current fields.
            string myCmd = "INSERT INTO " + aTableName +
                    " (UpperID, LowerID, Ram, Cpu, OsVersion)" +
                    " Values (@UpperID, @LowerID, @Ram, @Cpu, @OsVersion);";

            TriResult result = IdLibrary.RunSqlNonQuery( myCmd, aConnection, aTrans, aDbName, aUserID, aPassword,
                SqlParameters());
            logger.Info( "InsertRecord:2: RunSqlNonQuery returned " + result);
            // RunSqlNonQuery as shown returns only SUCCESS or FAIL, so NOTFOUND does not reach
            // this point.
            if ( result == TriResult.FAIL)
                logger.Error( "InsertRecord: SQL INSERT command failed");
            return result;
        }

        /*****************************************************************************/
        public TriResult UpdateRecordByLowerId( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // @LowerID serves both the SET and the WHERE, so the key is written back unchanged.
            // Since the affected-row count is not checked, a LowerID that matches no row still
            // returns SUCCESS.
            string myCmd = "UPDATE " + aTableName + " SET " +
                    "UpperID = @UpperID, LowerID = @LowerID, Ram = @Ram, Cpu = @Cpu, OsVersion = @OsVersion" +
                    " WHERE LowerID = @LowerID;";

            TriResult result = IdLibrary.RunSqlNonQuery( myCmd, aConnection, aTrans, aDbName, aUserID, aPassword,
                SqlParameters());
            logger.Trace( "UpdateRecordByLowerId: RunSqlNonQuery returned " + result);
            if ( result == TriResult.FAIL)
                logger.Error( "UpdateRecordByLowerId: SQL UPDATE command failed");
            return result;
        }

        /*****************************************************************************/
        public TriResult DeleteRecordByWhere( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword,
            string aWhereClause)
        {
            // aWhereClause is pasted in as raw text, so the caller quotes values itself, as in
            // "LowerID = '…'". Every matching row is deleted; matching none still returns SUCCESS.
            string myCmd = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";

            TriResult result = IdLibrary.RunSqlNonQuery( myCmd, aConnection, aTrans, aDbName, aUserID, aPassword);
            if ( result == TriResult.FAIL)
                logger.Error( "DeleteRecordByWhere: RunSqlNonQuery failed");
            logger.Trace( "DeleteRecordByWhere: RunSql returned " + result);
            return result;
        }

        /*****************************************************************************/
        /* This is where we get our record(s), one at a time. */

        public SqlDataReader SqlOpen(
            String aTableName,
            SqlConnection aConnection,
            String aWhereClause)
        {
            // Starts as null so the catch can tell whether a reader was opened.
            SqlDataReader myReader = null;

            try
            {
                String myCmd = "SELECT UpperID, LowerID, Ram, Cpu, OsVersion" +
                        " FROM " + aTableName + " WHERE " + aWhereClause + ";";

                logger.Info( "SqlOpen: command=[" + myCmd + "]");

                // The command is created without a transaction. SqlClient rejects it while the
                // connection has a local transaction pending, so call this only after that
                // transaction is committed or rolled back.
                SqlCommand SQLcmd = new SqlCommand( myCmd, aConnection);
                // On success the reader is returned open and the caller must close it. On any
                // failure the error is logged and null is returned.
                myReader = SQLcmd.ExecuteReader();
                return myReader;
            }
            catch( Exception ex)
            {
                logger.Error( "SqlOpen: Got ex: " + ex);
                if ( myReader != null && ! myReader.IsClosed)
                    myReader.Close();
                return null;
            }
        }

        /// <summary>
        /// Advances the reader by one row. At the end it returns NOTFOUND and leaves the reader
        /// open. On SUCCESS, ordinals 0 to 4 follow the column order of SqlOpen's SELECT. A NULL in
        /// any column throws, which closes the reader and returns FAIL.
        /// </summary>
        public TriResult SqlRead( SqlDataReader myReader)
        {
            try
            {
                if ( ! myReader.Read())
                    return TriResult.NOTFOUND;

                mUpperID = myReader.GetGuid( 0).ToString();
                mLowerID = myReader.GetGuid( 1).ToString();
                mRam = myReader.GetInt32( 2);
                mCpu = myReader.GetInt32( 3);
                mOsVersion = myReader.GetString( 4);
                return TriResult.SUCCESS;
            }
            catch( Exception ex)
            {
                logger.Error( "SqlRead: Got ex: " + ex);
                if ( myReader != null && ! myReader.IsClosed)
                    myReader.Close();
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// There are no child records, so this returns SUCCESS without touching aConnection.
        /// Callers can still handle it like records that do have children.
        /// </summary>
        public TriResult SqlSelectSubrecords( SqlConnection aConnection)
        {
            /* Since there are no subrecords, we just return */
            return TriResult.SUCCESS;
        }
    }
}
