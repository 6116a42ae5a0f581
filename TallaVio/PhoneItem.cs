/*
 * Holds one phone record (two GUID strings, a manufacturer, a serial number, a digital flag and a
 * last-change time) and moves it between memory, log text, XML files and a SQL Server table. XML
 * round trips go through XmlSerializer over the public properties, and WriteFile and ReadFile wrap
 * ToXML and FromXML. Table and row operations build T-SQL text from the fields and hand it to
 * IdLibrary.RunSqlNonQuery. Each comes in overloads that fill in a built-in database name, user
 * and password, or reject a null connection or transaction, before reaching the full form that
 * does the work. Reads chain SqlOpen, SqlRead and SqlSelectSubrecords through SqlSelectByWhere and
 * load the row into the calling instance. Tester and TestDatabase drive these paths end to end,
 * and TestDatabase commits each step's transaction before it reads back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;
using System.Text;

using NLog;

//============================================================================
namespace TallaVio
{
    using TriResult = IdLibrary.TriResult;

    /// <summary>
    /// XmlSerializer, used by ToXML and FromXML, reads and writes the public get/set properties and
    /// needs the public parameterless constructor, so both must stay for the XML round trip to
    /// work.
    /// </summary>
    [Serializable]
    public class PhoneItem
    {
        /// <summary>
        /// Holds the full type name, "TallaVio.PhoneItem", taken from Type.ToString.
        /// </summary>
        public static string CLASS_NAME = typeof( PhoneItem).ToString();
        /// <summary>
        /// One NLog logger is shared by every instance and static method, named after this class by
        /// GetCurrentClassLogger.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The GUID is kept as text rather than as a Guid, so any string is accepted here; the
        /// database column is UNIQUEIDENTIFIER, so text that is not a GUID is rejected by the
        /// server on INSERT or UPDATE.
        /// </summary>
        private string mUpperID;
        public string UpperIDValue
        {
            get { return mUpperID; }
            set { mUpperID = value; }
        }

        /// <summary>
        /// This is the row key: UpdateRecordByLowerId, DeleteRecordByLowerId and SqlSelectByLowerId
        /// all match the LowerID column against this value.
        /// </summary>
        private string mLowerID;
        public string LowerIDValue
        {
            get { return mLowerID; }
            set { mLowerID = value; }
        }

        /// <summary>
        /// Written to a varchar(255) column and read back with GetString.
        /// </summary>
        private string mManufacturer;
        public string ManufacturerValue
        {
            get { return mManufacturer; }
            set { mManufacturer = value; }
        }

        private string mSerialNumber;
        public string SerialNumberValue
        {
            get { return mSerialNumber; }
            set { mSerialNumber = value; }
        }

        /// <summary>
        /// Stored in the BIT column through IdLibrary.BoolToBit and read back with GetBoolean.
        /// </summary>
        private bool mIsDigital;
        public bool IsDigitalValue
        {
            get { return mIsDigital; }
            set { mIsDigital = value; }
        }

        /// <summary>
        /// The database path keeps whole seconds only (format yyyyMMdd HH:mm:ss), so fractional
        /// seconds are lost through the table; the XML path writes the full value.
        /// </summary>
        private DateTime mLastChange;
        public DateTime LastChangeValue
        {
            get { return mLastChange; }
            set { mLastChange = value; }
        }

        //------------------------------------------------------------------------
        public PhoneItem()
        {
            // Every parameterless instance starts from the Reset placeholders. XmlSerializer also
            // uses this constructor and then overwrites only the properties present in the XML, so
            // an element missing from a file keeps its Reset value.
            Reset();
        }

        //------------------------------------------------------------------------
        public PhoneItem( string aUpperID, string aLowerID, string aManufacturer, string aSerialNumber, bool aIsDigital, DateTime aLastChange)
        {
            // Stores the arguments as given with no checks; a null string later becomes an empty
            // quoted literal in SQL, because SqlEscape passes null through and concatenation turns
            // it into nothing.
            Set( aUpperID, aLowerID, aManufacturer, aSerialNumber, aIsDigital, aLastChange);
        }
        //------------------------------------------------------------------------
        public PhoneItem(PhoneItem aItem)
        {
            // Copies field by field through Set(PhoneItem), so a null argument throws
            // NullReferenceException there; the strings are immutable, so sharing them between the
            // two instances cannot link their later changes.
            Set(aItem);
        }

        //------------------------------------------------------------------------
        public void Reset()
        {
            // These are the placeholder values of an unused record; BuildSample returns the same
            // values for an unrecognized sample number, so the two lists need to stay alike.
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mManufacturer = "unused";
            mSerialNumber = "unused";
            mIsDigital = false;
            mLastChange = new DateTime( 1999, 1, 9, 0, 0, 1, 0);
   
        }

        //------------------------------------------------------------------------
        public void Set( string aUpperID, string aLowerID, string aManufacturer, string aSerialNumber, bool aIsDigital, DateTime aLastChange)
        {
            mUpperID = aUpperID;
            mLowerID = aLowerID;
            mManufacturer = aManufacturer;
            mSerialNumber = aSerialNumber;
            mIsDigital = aIsDigital;
            mLastChange = aLastChange;
        }

        //------------------------------------------------------------------------
        public void Set( PhoneItem aFrom)
        {
            // Reads the private fields of aFrom directly, which C# allows within the same class;
            // ReadFile relies on this to load a freshly deserialized instance into the current
            // one.
            this.mUpperID = aFrom.mUpperID;
            this.mLowerID = aFrom.mLowerID;
            this.mManufacturer = aFrom.mManufacturer;
            this.mSerialNumber = aFrom.mSerialNumber;
            this.mIsDigital = aFrom.mIsDigital;
            this.mLastChange = aFrom.mLastChange;
        }
        //------------------------------------------------------------------------
        public static string ToStringP( PhoneItem aValue)
        {
            // Lets callers log a possibly null reference without checking it first; null yields
            // the literal text null.
            if ( aValue == null)
                return "null";
            return aValue.ToString();
        }

        //------------------------------------------------------------------------
        public override string ToString()
        {
            // Single-line form; manufacturer and serial number are wrapped in single quotes so
            // empty or space-padded values show, and the DateTime uses the current culture's
            // default format.
            string rtnString =
                   "mUpperID=" + mUpperID +
                   ", mLowerID=" + mLowerID +
                   ", mManufacturer='" + mManufacturer + '\'' +
                   ", mSerialNumber='" + mSerialNumber + '\'' +
                   ", mIsDigital=" + mIsDigital +
                   ", mLastChange=" + mLastChange;
            return rtnString;
        }

        //------------------------------------------------------------------------
        public void Logit( LogLevel aLevel, string aIndent, string aHeader)
        {   
            // Builds the text first and logs it at the same level; when
            // IdLibrary.WithinLoggerLevel rejects the level, the text is empty and that empty
            // string is what is logged.
            string myString = this.LogitToString(aLevel, aIndent, aHeader);
            logger.Log( aLevel, myString);
        }

        //------------------------------------------------------------------------
        public void LogitL( LogLevel aLevel, string aIndent, string aHeader)
        {   
            // Same as Logit but goes through the short form, which shows only mUpperID.
            string myString = this.LogitLToString(aLevel, aIndent, aHeader);
            logger.Log( aLevel, myString);
        }

        //------------------------------------------------------------------------
        public string LogitToString( LogLevel aLevel, string aIndent, string aHeader)
        {
            // When IdLibrary.WithinLoggerLevel returns false, no StringBuilder text is built and
            // an empty string comes back.
            if ( ! IdLibrary.WithinLoggerLevel( aLevel))
                return "";

            StringBuilder sb = new StringBuilder();

            // Layout is the header, a PhoneItem: line four spaces deeper, two field lines eight
            // spaces deeper, then End of PhoneItem with no trailing newline. aIndent prefixes
            // every line, so with aIndent of three spaces the field lines start with eleven
            // spaces.
            sb.AppendLine( aIndent + aHeader);
            sb.AppendLine( aIndent + "    PhoneItem:");
            sb.AppendLine( aIndent + "        mUpperID=" + mUpperID +
                   ", mLowerID=" + mLowerID +
                   ", mManufacturer='" + mManufacturer + "'");
            sb.AppendLine( aIndent + "        mSerialNumber='" + mSerialNumber + "', mIsDigital=" + mIsDigital + 
                           ", mLastChange=" + mLastChange);
            sb.Append( aIndent + "    End of PhoneItem");
            return sb.ToString();
        }

        //------------------------------------------------------------------------
        public string LogitLToString( LogLevel aLevel, string aIndent, string aHeader)
        {
            if ( ! IdLibrary.WithinLoggerLevel( aLevel))
                return "";

            StringBuilder sb = new StringBuilder();

            sb.AppendLine( aIndent + aHeader);
            sb.AppendLine( aIndent + "    PhoneItem:");
            // This variant shows only the upper ID between the header and the end line.
            sb.AppendLine( aIndent + "        mUpperID=" + mUpperID);
            sb.Append( aIndent + "    End of PhoneItem");
            return sb.ToString();
        }

        //------------------------------------------------------------------------
        public string ToXML()
        {
            try 
            {
                // Writes the six public properties as elements named after them, such as
                // UpperIDValue, so renaming a property changes the XML and stops earlier files
                // from loading that value.
                XmlSerializer s = new XmlSerializer( typeof( PhoneItem));

                // The writer type comes from IdLibrary; the using block disposes it after its text
                // is taken.
                using( StringWriter w = new IdLibrary.Utf8StringWriter())
                {
                    s.Serialize( w, this);
                    return w.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error( "ToXML: Exception '" + ex + "'");
                // Logs the cause and rethrows it wrapped, so callers see an Exception with message
                // ToXML and the cause in InnerException; WriteFile catches this and returns false.
                throw new Exception( "ToXML", ex);
            }
        }

        //------------------------------------------------------------------------
        public PhoneItem FromXML(string xml)
        {
            PhoneItem item = null;
            // Null or empty input skips deserializing and returns null. ReadFile passes that null
            // on to Set, which throws, so an empty file ends as a false result.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(PhoneItem));
                    // Returns a new instance and leaves the instance it was called on unchanged,
                    // which is why ReadFile copies the result back with Set.
                    item = (PhoneItem) serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error( "FromXML: Got exception '" + ex + "'");
                    // Malformed XML surfaces here as an exception, which is logged and rethrown
                    // wrapped with the message FromXML.
                    throw new Exception( "FromXML", ex);

                }
            }
            return item;
        }

        /*****************************************************************************/
        public bool WriteFile( string fileName)
        {
            try
            {
                using StreamWriter myWriter = new StreamWriter( fileName);
                // StreamWriter on a path creates the file or overwrites it with UTF-8 text; the
                // handle is released by Close and again by the using disposal.
                myWriter.Write( this.ToXML());
                myWriter.Close();
            }
            catch( Exception ex)
            {
                // Any failure, including an exception thrown from ToXML, is logged at Info and
                // reported only as false.
                logger.Info( "WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /*****************************************************************************/
        public bool ReadFile( string fileName)
        {
            try
            {
                // Reads the whole file as one string and closes the reader before deserializing
                // it.
                StreamReader myReader = new StreamReader( fileName);
                string xml = myReader.ReadToEnd();
                myReader.Close();
                PhoneItem localSet = this.FromXML( xml);
                // Copying into this instance means existing references to it see the loaded
                // values; when FromXML returned null, Set throws and the catch turns that into
                // false.
                this.Set( localSet);
            }
            catch( Exception ex)
            {
                logger.Info( "ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /*****************************************************************************/
        public static bool Tester()
        {
            // This is a relative path, so the file is created in the process working directory and
            // left there after the test.
            string fileName = "testPhone.xml";
            bool success;

            PhoneItem fi1, fi2, fi3;
            // A fresh GUID is passed to BuildSample as the upper ID, so each run writes different
            // data.
            string defaultGuid = Guid.NewGuid().ToString();
            logger.Info( "");
            logger.Info( "Tester:1:");

            try 
            {
                // fi1 holds the Reset placeholders until ReadFile overwrites it. fi3 starts as a
                // copy of fi2 and then gets its own upper ID, so logging both shows that the copy
                // is independent.
                fi1 = new PhoneItem();
                fi2 = BuildSample( defaultGuid, 1);
                fi3 = new PhoneItem( fi2);
                fi3.UpperIDValue = "0175f979-ef34-4497-a6a7-b9871dbe548a";
            }
            catch( Exception ex           )
            {
                logger.Error( "Tester: Constructor test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info( "Tester: ToStringP(fi2)=[" + ToStringP( fi2) + "]");
                logger.Info( "");
                fi2.Logit( LogLevel.Info, "", "Tester: Logit without indent:");
                fi3.LogitL( LogLevel.Info, "   ", "Tester: LogitL with indent:");
            }
            catch( Exception ex)
            {
                logger.Error( "Tester: Logit test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info( "");

                // Round trip: fi2 is written as XML and read back into fi1, so the final Logit of
                // fi1 should show fi2's values if every property survives serialization.
                success = fi2.WriteFile( fileName);
                if ( ! success)
                {
                     logger.Info( "Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }

                success = fi1.ReadFile( fileName);
                if ( ! success)
                {
                    logger.Info( "Tester: Read " + fileName + " failed, returning false");
                    return false;
                }

                fi1.Logit( NLog.LogLevel.Info, "", "Tester: Read " + fileName + ":");
            } 
            catch ( Exception ex                   )
            {
                logger.Error( "Tester: Read/Write test got ex: " + ex);
                return false;
            }
            logger.Info( "Tester: tests completed successfully");
            return true;
        }

        /*****************************************************************************/
        public static PhoneItem BuildSample( string aUpperValue, int aValue)
        {
            logger.Info( "BuildSample: aUpperValue='" + aUpperValue + "'");
            string UpperValue;
            string LowerValue;
            string Manufacturer;
            string SerialNumber;
            bool IsDigital;
            DateTime LastChange;

            string myGuid = Guid.NewGuid().ToString();

            PhoneItem FI;

            // Sample 1 sets IsDigital true with LastChange 2001-01-03 00:00:01. Samples 2 and 3
            // set it false, use manufacturer and serial bbb or ccc, and use the years 2002 and
            // 2003.
            if ( aValue == 1)
            {
                UpperValue = "9dfe05fe-cf05-4d3d-94f7-c87c1145c834";
                LowerValue = "6ae4f899-be36-4a8e-9462-4455ab31315c";
                Manufacturer = "aaa";
                SerialNumber = "aaa";
                IsDigital = true;
                LastChange = new DateTime( 2001, 1, 3, 0, 0, 1, 0);

                FI = new PhoneItem( UpperValue, LowerValue, Manufacturer, SerialNumber, 
                                         IsDigital, LastChange);
                // The fixed GUIDs passed to the constructor are replaced: the upper ID becomes
                // aUpperValue and the lower ID a GUID made in this call. For example,
                // BuildSample(g, 2) gives UpperID g, a new LowerID, bbb, bbb, false and 2002-01-03
                // 00:00:01.
                FI.UpperIDValue = aUpperValue;
                FI.LowerIDValue = myGuid;
                return FI;
            }
            if ( aValue == 2)
            {
                UpperValue = "6bedbdc1-0b60-4e1a-835b-23b6e3c29426";
                LowerValue = "1e16d40d-ca4e-417f-9976-2ca37f974f3a";
                Manufacturer = "bbb";
                SerialNumber = "bbb";
                IsDigital = false;
                LastChange = new DateTime(2002, 1, 3, 0, 0, 1, 0);

                FI = new PhoneItem( UpperValue, LowerValue, Manufacturer, SerialNumber, 
                                         IsDigital, LastChange);
                // As in the first branch, the caller's upper ID and a new lower ID replace the
                // fixed GUIDs.
                FI.UpperIDValue = aUpperValue;
                FI.LowerIDValue = myGuid;
                return FI;
            }

            if ( aValue == 3)
            {
                UpperValue = "6db76e72-3105-4724-affa-4d780717819e";
                LowerValue = "a36f3089-9b88-4c27-a31b-636ac8d9d155";
                Manufacturer = "ccc";
                SerialNumber = "ccc";
                IsDigital = false;
                LastChange = new DateTime( 2003, 1, 3, 0, 0, 1, 0);

                FI = new PhoneItem( UpperValue, LowerValue, Manufacturer, SerialNumber, 
                                         IsDigital, LastChange);
                FI.UpperIDValue = aUpperValue;
                FI.LowerIDValue = myGuid;
                return FI;
            }

            // Any other aValue, such as 0 or 4, falls through to the Reset placeholder values;
            // aUpperValue is ignored and no fresh LowerID is made.
            FI = new PhoneItem( "00000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000000", "unused", "unused", false, new DateTime( 1999, 1, 9, 0, 0, 1, 0));
            return FI;
        }

        /*****************************************************************************/
        public bool UpdateSample()
        {
            // Changes only the manufacturer in memory and always returns true; TestDatabase then
            // writes this with UpdateRecordByLowerId and reads it back to see the change.
            logger.Info( "UpdateSample:1: mManufacturer = bbb");
            this.mManufacturer = "bbb";
            return true;
        }

        //------------------------------------------------------------------------
        private static string SqlEscape( string aValue)
        {
            // Doubles each single quote so the value can sit inside a quoted T-SQL literal,
            // turning it's into it''s. Null passes through unchanged.
            if ( aValue == null)
                return aValue;
            return aValue.Replace( "'", "''");
        }

        //************************************************************************
        //* Table stuff
        //************************************************************************

        //************************************************************************
        public static TriResult CreateTable( string aTableName)
        {
            // The shortest form passes a null connection and transaction with the built-in
            // database name, user and password to the six-argument form.
            return CreateTable( aTableName,
                null,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public static TriResult CreateTable( string aTableName,
            SqlConnection aConnection)
        {
            // The connection-only form returns FAIL for a null connection without running SQL, and
            // otherwise delegates with a null transaction and the built-in credentials.
            if ( aConnection == null)
            {
                logger.Error( "CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            return CreateTable( aTableName,
                aConnection,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public static TriResult CreateTable( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans)
        {
            
            // Both a connection and a transaction are required here; either one null gives FAIL
            // without running any SQL.
            if ( aConnection == null)
            {
                logger.Error( "CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null)
            {
                logger.Error( "CreateTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return CreateTable( aTableName,
                aConnection,
                aTrans,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        //************************************************************************
        public static TriResult CreateTable( string aTableName,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // The credential form passes a null connection and transaction with the caller's
            // database name, user and password.
            return CreateTable( aTableName,
                null,
                null,
                aDbName,
                aUserID,
                aPassword);
        }

        //************************************************************************
        public static TriResult CreateTable( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            try
            {
                TriResult result;
                string line1;
                string dbFields = "";
                string line2;
                string myCmd;

                // The table name is inserted as given, with no schema prefix. The columns follow
                // the field order, and DEFAULT NEWID() fills UpperID or LowerID only when an
                // INSERT leaves that column out, which InsertRecord never does.
                line1 = "CREATE TABLE " + aTableName + "(";
                dbFields = "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), " +
                        "LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), " +
                        "Manufacturer varchar(255), " +
                        "SerialNumber varchar(255), " +
                        "IsDigital BIT, " +
                        "LastChange datetime";
                        
                line2 = ")";

                myCmd = line1 + dbFields + line2;
                // Runs through IdLibrary.RunSqlNonQuery with whichever connection, transaction and
                // credentials the overload chain passed down. Its result comes back unchanged;
                // only a thrown exception is turned into FAIL here.
                result = IdLibrary.RunSqlNonQuery( myCmd,
                    aConnection,
                    aTrans,
                    aDbName,
                    aUserID,
                    aPassword);
                logger.Trace( "CreateTable: RunSql returned " + result);
                if ( result == TriResult.FAIL)
                    return result;
                return result;
            }
            catch ( Exception ex            )
            {
                logger.Error( "CreateTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        //************************************************************************
        public static TriResult DropTable( string aTableName)
        {
            // The shortest drop form passes a null connection and transaction with the built-in
            // credentials.
            return DropTable(
                aTableName,
                null,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        //************************************************************************
        public static TriResult DropTable( string aTableName,
            SqlConnection aConnection)
        {
            // A null connection gives FAIL; otherwise the drop runs with a null transaction and
            // the built-in credentials.
            if ( aConnection == null)
            {
                logger.Error( "DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DropTable(
                aTableName,
                aConnection,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        //************************************************************************
        public static TriResult DropTable( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans)
        {
            // Requires both a connection and a transaction; TestDatabase and TestDatabaseDropTable
            // call this form inside their own transactions.
            if ( aConnection == null)
            {
                logger.Error( "DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null)
            {
                logger.Error( "DropTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DropTable(
                aTableName,
                aConnection,
                aTrans,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        

        //************************************************************************
        public static TriResult DropTable( string aTableName,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // The credential form passes a null connection and transaction with the caller's
            // database name, user and password.
            return DropTable(
                aTableName,
                null,
                null,
                aDbName,
                aUserID,
                aPassword);
        }
        
        //************************************************************************
        public static TriResult DropTable( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            try
            {
                TriResult result;
                string myCmd;

                // The name gets a dbo. prefix, so callers pass the bare table name, as
                // TestDatabase does with PhoneItem.
                myCmd = "DROP TABLE dbo." + aTableName;
                
                result = IdLibrary.RunSqlNonQuery( myCmd,
                    aConnection,
                    aTrans,
                    aDbName,
                    aUserID,
                    aPassword);
                // The result comes back unchanged. TestDatabase logs and ignores an error on its
                // first drop but requires SUCCESS on the final drop.
                logger.Trace( "DropTable: RunSql returned " + result);
                if ( result == TriResult.FAIL)
                    return result;
                return result;
            }
            catch ( Exception ex            )
            {
                logger.Error( "DropTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }


        /*****************************************************************************/
        /* Record stuff */

        public TriResult InsertRecord( string aTableName)
        {
            // Writes this instance's fields as a new row, using the built-in credentials and no
            // connection or transaction.
            return InsertRecord (
                aTableName,
                null,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public TriResult InsertRecord( string aTableName,
            SqlConnection aConnection)
        {
            // A null connection gives FAIL; otherwise the insert runs with a null transaction and
            // the built-in credentials.
            if ( aConnection == null)
            {
                logger.Error( "InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord (
                aTableName,
                aConnection,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public TriResult InsertRecord( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans)
        {
            // Requires both a connection and a transaction; TestDatabase inserts through this form
            // and commits or rolls back itself.
            if ( aConnection == null)
            {
                logger.Error( "InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null)
            {
                logger.Error( "InsertRecord: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord (
                aTableName,
                aConnection,
                aTrans,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public TriResult InsertRecord( string aTableName,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // The credential form passes a null connection and transaction with the caller's
            // database name, user and password.
            return InsertRecord( aTableName,
                null,
                null,
                aDbName,
                aUserID,
                aPassword);
        }

        public TriResult InsertRecord( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            try
            {
                TriResult result;
                string line1;
                string dbFields = "";
                string line2;
                string dbFieldValues;
                string line3;
                string myCmd;

                // The column list names every column explicitly in table order, so the values
                // below must keep the same order.
                line1 = "INSERT INTO " + aTableName + " (";
                dbFields = "UpperID, " +
                        "LowerID, " +
                        "Manufacturer, " +
                        "SerialNumber, " +
                        "IsDigital, " +
                        "LastChange";

                line2 = ") Values (";
                 // The GUIDs and strings go in as quoted literals, and SQL Server converts the
                 // GUID text to UNIQUEIDENTIFIER. The time is written unseparated: 2001-01-03
                 // 00:00:01 becomes '20010103 00:00:01', a form SQL Server reads the same under
                 // any date-format setting.
                 dbFieldValues =
                        "'" + SqlEscape( mUpperID) + "', " +
                        "'" + SqlEscape( mLowerID) + "', " +
                        "'" + SqlEscape( mManufacturer) + "', " +
                        "'" + SqlEscape( mSerialNumber) + "', " +
                        IdLibrary.BoolToBit( mIsDigital) + ", " +
                        "'" + mLastChange.ToString( "yyyyMMdd HH:mm:ss") + "'";
                line3 = ");";

                myCmd = line1 + dbFields + line2 + dbFieldValues + line3;

                result = IdLibrary.RunSqlNonQuery( myCmd,
                    aConnection,
                    aTrans,
                    aDbName,
                    aUserID,
                    aPassword);
                // Logged at Info, unlike the Trace used by the table methods; a FAIL also adds an
                // Error entry.
                logger.Info( "InsertRecord:2: RunSqlNonQuery returned " + result);
                if ( result == TriResult.FAIL)
                {
                    logger.Error( "InsertRecord: SQL INSERT command failed");
                    return TriResult.FAIL;
                }
                return result;
            }
            catch ( Exception ex)
            {
                logger.Error( "InsertRecord: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }


        /*****************************************************************************/
        public TriResult UpdateRecordByLowerId( string aTableName)
        {
            // Rewrites the stored row whose LowerID matches this instance, using the built-in
            // credentials and no connection or transaction.
            return UpdateRecordByLowerId ( aTableName,
                null,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public TriResult UpdateRecordByLowerId( string aTableName,
            SqlConnection aConnection)
        {
            // A null connection gives FAIL; otherwise the update runs with a null transaction and
            // the built-in credentials.
            if ( aConnection == null)
            {
                logger.Error( "UpdateRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId ( aTableName,
                aConnection,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public TriResult UpdateRecordByLowerId( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans)
        {
            // Requires both a connection and a transaction; TestDatabase updates through this
            // form.
            if ( aConnection == null)
            {
                logger.Error( "UpdateRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null)
            {
                logger.Error( "UpdateRecordByLowerId: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId ( aTableName,
                aConnection,
                aTrans,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>");
        }

        public TriResult UpdateRecordByLowerId( string aTableName,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            // The credential form passes a null connection and transaction with the caller's
            // database name, user and password.
            return UpdateRecordByLowerId( aTableName,
                null,
                null,
                aDbName,
                aUserID,
                aPassword);
        }

        public TriResult UpdateRecordByLowerId( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            try
            {
                TriResult result;
                string Line1;
                string dbFields;
                string Line2;
                string whereClause;
                string Line3;
                string myCmd;

                // Every column is rewritten from the fields, including LowerID with the same value
                // it is matched on, so the key of the row does not change.
                Line1 = "UPDATE " + aTableName + " SET ";
                dbFields =
                        "UpperID = '" + SqlEscape( mUpperID) + "', " +
                        "LowerID = '" + SqlEscape( mLowerID) + "', " +
                        "Manufacturer = '" + SqlEscape( mManufacturer) + "', " +
                        "SerialNumber = '" + SqlEscape( mSerialNumber) + "', " +
                        "IsDigital = " + IdLibrary.BoolToBit( mIsDigital) + ", " +
                        "LastChange = '" + mLastChange.ToString( "yyyyMMdd HH:mm:ss") + "'";
                // Matches on LowerID alone: every row that holds this value is updated, and no row
                // is updated when the value is absent.
                Line2 = " WHERE LowerID =";
                whereClause = "'" + SqlEscape( mLowerID) + "'";
                Line3 = ";";

                myCmd = Line1 + dbFields + Line2 + whereClause + Line3;

                result = IdLibrary.RunSqlNonQuery( myCmd,
                    aConnection,
                    aTrans,
                    aDbName,
                    aUserID,
                    aPassword);
                logger.Trace( "UpdateRecordByLowerId: RunSqlNonQuery returned " + result);
                if ( result == TriResult.FAIL)
                {
                    logger.Error( "UpdateRecordByLowerId: SQL UPDATE command failed");
                    return TriResult.FAIL;
                }
                return result;
            }
            catch ( Exception ex)
            {
                logger.Error( "UpdateRecordByLowerId: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }


        /*****************************************************************************/
        public TriResult DeleteRecordByWhere( string aTableName,
            string aWhereClause)
        {
            // Deletes the rows matching the caller's clause, using the built-in credentials and no
            // connection or transaction.
            return DeleteRecordByWhere( aTableName,
                null,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>",
                aWhereClause);
        }

        public TriResult DeleteRecordByWhere( string aTableName,
            SqlConnection aConnection,
            string aWhereClause)
        {
            // A null connection gives FAIL; otherwise the delete runs with a null transaction and
            // the built-in credentials.
            if ( aConnection == null)
            {
                logger.Error( "DeleteRecordByWhere: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere( aTableName,
                aConnection,
                null,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>",
                aWhereClause);
        }

        public TriResult DeleteRecordByWhere( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aWhereClause)
        {
            // Requires both a connection and a transaction; TestDatabaseFinalRecordDelete deletes
            // through this form.
            if ( aConnection == null)
            {
                logger.Error( "DeleteRecordByWhere: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null)
            {
                logger.Error( "DeleteRecordByWhere: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere( aTableName,
                aConnection,
                aTrans,
                "OfficeDemo",
                "OfficeDemoUser",
                "<db-password>",
                aWhereClause);
        }

        public TriResult DeleteRecordByWhere( string aTableName,
            string aDbName,
            string aUserID,
            string aPassword,
            string aWhereClause)
        {
            return DeleteRecordByWhere( aTableName,
                null,
                null,
                aDbName,
                aUserID,
                aPassword,
                aWhereClause);
        }

        public TriResult DeleteRecordByWhere( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword,
            string aWhereClause)
        {
            try
            {
                TriResult result;
                string line1;
                string line2;
                string line3;
                string myCmd;

                // aWhereClause is appended verbatim after WHERE, so it must be complete T-SQL with
                // its own quoting; DeleteRecordByLowerId builds one with SqlEscape. For example,
                // table PhoneItem and clause LowerID = 'x' give DELETE FROM PhoneItem WHERE
                // LowerID = 'x';
                line1 = "DELETE FROM " + aTableName + " WHERE ";
                line2 = aWhereClause;
                line3 = ";";

                myCmd = line1 + line2 + line3;

                result = IdLibrary.RunSqlNonQuery( myCmd,
                    aConnection,
                    aTrans,
                    aDbName,
                    aUserID,
                    aPassword);
                // Unlike the other row methods, the Trace line is written only when the delete did
                // not return FAIL.
                if ( result == TriResult.FAIL)
                {
                    logger.Error( "DeleteRecordByWhere: RunSqlNonQuery failed");
                    return TriResult.FAIL;
                }

                logger.Trace( "DeleteRecordByWhere: RunSql returned " + result);

                return result;
            }
            catch ( Exception ex)
            {
                logger.Error( "DeleteRecordByWhere: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }


        /*****************************************************************************/
        public TriResult DeleteRecordByLowerId( string aTableName )
        {
            // Builds the clause from this instance's LowerID, escaped and quoted, and hands it to
            // the matching DeleteRecordByWhere overload, so that overload's null-connection and
            // null-transaction checks still apply.
            return DeleteRecordByWhere( aTableName,
                                        "LowerID = '" + SqlEscape( mLowerID) + "'");
        }
        public TriResult DeleteRecordByLowerId( string aTableName ,
            SqlConnection aConnection)
        {
            return DeleteRecordByWhere( aTableName,
                aConnection,
                "LowerID = '" + SqlEscape( mLowerID) + "'");
        }
        public TriResult DeleteRecordByLowerId( string aTableName ,
            SqlConnection aConnection,
            SqlTransaction aTrans)
        {
            return DeleteRecordByWhere( aTableName,
                aConnection,
                aTrans,
                "LowerID = '" + SqlEscape( mLowerID) + "'");
        }

        /// <summary>
        /// The credential form builds the same LowerID clause and goes through the four-argument
        /// DeleteRecordByWhere.
        /// </summary>
        public TriResult DeleteRecordByLowerId( string aTableName,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            return DeleteRecordByWhere( aTableName,
                aDbName,
                aUserID,
                aPassword,
                "LowerID = '" + SqlEscape( mLowerID) + "'");
        }
        public TriResult DeleteRecordByLowerId( string aTableName,
            SqlConnection aConnection,
            SqlTransaction aTrans,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            return DeleteRecordByWhere( aTableName,
                aConnection,
                aTrans,
                aDbName,
                aUserID,
                aPassword,
                "LowerID = '" + SqlEscape( mLowerID) + "'");
        }

        /*****************************************************************************/
        /* This is where we get our record(s), one at a time. */

        public SqlDataReader SqlOpen(
            String aTableName,
            SqlConnection aConnection,
            String aWhereClause)
        {
            SqlDataReader myReader = null;

            try
            {
                String Line1 = "SELECT ";
                String dbFields = "UpperID, LowerID, Manufacturer, SerialNumber, IsDigital, LastChange";
                // The SELECT lists the columns in the order SqlRead reads them by index, 0 to 5.
                // WHERE is always present, so an empty clause produces invalid SQL, and that
                // failure ends in the catch with a null return.
                String Line2 = " FROM " + aTableName + " WHERE " + aWhereClause + ";";
                String myCmd = Line1 + dbFields + Line2;

                logger.Info( "SqlOpen: command=[" + myCmd + "]");

                // The command carries no transaction, so SqlClient will not run it while the
                // connection has a pending local transaction; TestDatabase commits before each
                // read for that reason. The caller owns the returned reader and must close it.
                SqlCommand SQLcmd = new SqlCommand( myCmd, aConnection);
                myReader = SQLcmd.ExecuteReader();
                return myReader;
            }
            catch( Exception ex)
            {
                logger.Error( "SqlOpen: Got ex: " + ex);
                // On failure, any reader that was opened is closed and null comes back, so callers
                // test for null instead of catching.
                if ( myReader != null && ! myReader.IsClosed)
                    myReader.Close();
                return null;
            }
        }

        public TriResult SqlRead( SqlDataReader myReader)
        {
            TriResult result = TriResult.SUCCESS;
            try
            {
                // Advances one row; false means no row matched, and the method returns NOTFOUND
                // with the fields untouched.
                bool s = myReader.Read();
                if ( ! s)
                    return TriResult.NOTFOUND;

       
                // Columns are read by position to match the SqlOpen list. A database NULL makes
                // the typed getter throw, so the catch returns FAIL, and fields assigned before
                // the failing column keep their new values.
                mUpperID = myReader.GetGuid( 0).ToString();
                mLowerID = myReader.GetGuid( 1).ToString();
                mManufacturer = myReader.GetString( 2);
                mSerialNumber = myReader.GetString( 3);
                mIsDigital = myReader.GetBoolean( 4);
                mLastChange = myReader.GetDateTime( 5);
                    return result;
            }
            catch( Exception ex)
            {
                logger.Error( "SqlRead: Got ex: " + ex);
                // Failure closes the reader here; on success the reader stays open for the caller,
                // as SqlSelectByWhere expects.
                if ( myReader != null && ! myReader.IsClosed)
                    myReader.Close();
                return TriResult.FAIL;
            }
        }
        public TriResult SqlSelectByLowerId( String aTableName,
            SqlConnection aConnection)
        {
            // Loads the row whose LowerID equals this instance's mLowerID into this instance;
            // TestDatabase sets mLowerID on a fresh PhoneItem first.
            return SqlSelectByWhere( aTableName, aConnection, "LowerID = '" + SqlEscape( mLowerID) + "'");
        }

        public TriResult SqlSelectByWhere(
            String aTableName,
        SqlConnection aConnection,
        String aWhereClause)
        {
            SqlDataReader myReader = null;
            TriResult result;
            try
            {

                // Returns FAIL when SqlOpen could not run the query, NOTFOUND when no row matched,
                // and otherwise the result of SqlSelectSubrecords. Only the first matching row is
                // loaded, even when the clause matches several.
                myReader = this.SqlOpen( aTableName, aConnection, aWhereClause);
                if ( myReader == null)
                    return TriResult.FAIL;

                result = this.SqlRead( myReader);

                // The reader is closed before SqlSelectSubrecords so no reader is still open on
                // the connection when that step uses it.
                if ( myReader != null && ! myReader.IsClosed)
                    myReader.Close();

                if ( result != TriResult.SUCCESS)
                    return result;

                /* Now read the subrecords, if need be */
                return SqlSelectSubrecords( aConnection);
            }
            catch( Exception ex)
            {
                logger.Error( "SqlSelectByWhere: Got ex: " + ex);
                if ( myReader != null && ! myReader.IsClosed)
                    myReader.Close();
                return TriResult.FAIL;
            }
        }

        public TriResult SqlSelectSubrecords( SqlConnection aConnection)
        {
            try
            {
                // Returns SUCCESS without touching the connection; as the last step of
                // SqlSelectByWhere, its result becomes that method's result.
                TriResult result = TriResult.SUCCESS;

                /* Since there are no subrecords, we just return */

                return result;
            }
            catch( Exception ex)
            {
                logger.Error( "SqlSelectSubrecords: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }


        /*****************************************************************************/
        //**********************************************
        //* The following are here to test the database
        //**********************************************
        public static bool TestDatabase( bool aDeleteAtEnd,
            string aDbName,
            string aUserID,
            string aPassword)
        {
            TriResult result;

            SqlConnection myConnection = null;
            SqlTransaction myTransaction = null;

            PhoneItem fi1, fi2;
            string myWhereClause;

            // The fresh GUID becomes the sample's upper ID, so separate runs produce different
            // rows.
            string defaultGuid = Guid.NewGuid().ToString();
            logger.Info( "");
            logger.Info( "TestDatabase:1:");
            try
            {
                // Builds sample 1, whose lower ID is also new in this run; that lower ID keys the
                // select, insert, update and delete steps below.
                fi1 = BuildSample( defaultGuid, 1);
                fi1.Logit( LogLevel.Info, "", "TestDatabase: Sample record:");
            }
            catch( Exception ex)
            {
                logger.Error( "TestDatabase: Build sample record test got ex: " + ex);
                return false;
            }

            logger.Info( "TestDatabase:2: Testing OpenDb");
            try
            {
                // Opened through IdLibrary.OpenDbConnection with the caller's credentials; every
                // later step reuses this connection, and each failure path closes it before
                // returning false.
                myConnection = IdLibrary.OpenDbConnection( null, aDbName, aUserID, aPassword);
                if ( myConnection == null)
                {
                    logger.Error( "TestDatabase: Can't open connection to database '" +
                        aDbName + "'");
                    return false;
                }
            }
            catch( Exception ex           )
            {
                logger.Error( "TestDatabase: Open test got ex: " + ex);
                return false;
            }

            logger.Info( "TestDatabase:3: Testing initial DropTable");

            try
            {
                // Each step runs in its own transaction, committed or rolled back before the next
                // step, because the select helpers issue commands with no transaction and cannot
                // run while one is pending.
                myTransaction = myConnection.BeginTransaction();
                result = DropTable( "PhoneItem", myConnection, myTransaction);
                // An error from this first drop is logged and ignored, so a run can start on a
                // database that has no PhoneItem table; the transaction is committed either way.
                if ( IdLibrary.AnyIdError( result))
                    logger.Info( "TestDatabase: Initial drop of 'PhoneItem' returned " + result + ", ignore");
                else
                    logger.Info( "TestDatabase: Initial drop of 'PhoneItem' returned " + result);
                    
                myTransaction.Commit();
                myTransaction = null;

            }
            catch( Exception ex                    )
            {
                logger.Error( "TestDatabase: DropTable test got ex: " + ex);
                if ( myTransaction != null)
                {
                    myTransaction.Rollback();
                    myTransaction = null;
                }
                myConnection.Close();
                return false;
            }

            logger.Info( "TestDatabase:4: Testing CreateTable");
            try
            {
                myTransaction = myConnection.BeginTransaction();
                result = CreateTable( "PhoneItem", myConnection, myTransaction);

                logger.Info( "TestDatabase: CreateTable test returned " + result);

                // Any error result from CreateTable rolls back, closes the connection and ends the
                // test.
                if ( IdLibrary.AnyIdError( result))
                {
                    logger.Info( "TestDatabase: Create of 'PhoneItem' failed (Cnt=" + result + ")");
                    myTransaction.Rollback();
                    myTransaction = null;
                    myConnection.Close();
                    return false;
                }
                logger.Info( "TestDatabase: Create of 'PhoneItem' success");
                myTransaction.Commit();
                myTransaction = null;
            }
            catch( Exception ex                    )
            {
                logger.Error( "TestDatabase: CreateTable test got ex: " + ex);
                if ( myTransaction != null)
                {
                    myTransaction.Rollback();
                    myTransaction = null;
                }
                myConnection.Close();
                return false;
            }

            logger.Info( "TestDatabase:5: Testing InsertRecord");

            try
            {
                fi2 = new PhoneItem();
 

                // Only LowerID is set before the select, so a match would fill fi2 from the stored
                // row. Any result other than NOTFOUND, including FAIL, stops the test before the
                // insert.
                fi2.mLowerID = fi1.mLowerID;
                result = fi2.SqlSelectByLowerId( "PhoneItem", myConnection);
                logger.Info( "TestDatabase:5.1: SqlSelectByLowerId returned " + result);
                if ( result != TriResult.NOTFOUND)
                {
                    logger.Info( "TestDatabase:5.2: Already a " + fi1.mLowerID +
                        " record in db. Insert will fail");
                    myConnection.Close();
                    return false;
                }

                myTransaction = myConnection.BeginTransaction();
                result = fi1.InsertRecord( "PhoneItem", myConnection, myTransaction);

                if ( IdLibrary.AnyIdError( result))
                {
                    logger.Info( "TestDatabase: Insert record 1 for 'PhoneItem' failed (Cnt=" + result + ")");
                    myTransaction.Rollback();
                    myTransaction = null;
                    myConnection.Close();
                    return false;
                }
                myTransaction.Commit();
                myTransaction = null;
                // Reads the inserted row into a fresh instance to confirm that it exists; fi2 is
                // then logged for comparison with fi1.
                fi2 = new PhoneItem();
                fi2.mLowerID = fi1.mLowerID;
                result = fi2.SqlSelectByLowerId( "PhoneItem", myConnection);
                if ( result != TriResult.SUCCESS)
                {
                    logger.Info( "TestDatabase:5.4: Failed to get " +
                        fi1.mLowerID + " record from db.");
                    myConnection.Close();
                    return false;
                }
                fi2.Logit( NLog.LogLevel.Info, "", "TestDatabase: After insert:");
            }
            catch( Exception ex                    )
            {
                logger.Error( "TestDatabase: InsertRecord test got ex: " + ex);
                if ( myTransaction != null)
                {
                    myTransaction.Rollback();
                    myTransaction = null;
                }
                myConnection.Close();
                return false;
            }

            logger.Info( "TestDatabase:6: Testing UpdateRecordbyLowerId");
            try
            {
                // The clause is built from fi1's key before the update and reused for the
                // read-back below and for the final delete.
                myWhereClause = "LowerID = '" + fi1.mLowerID + "'";

                if ( ! fi1.UpdateSample())
                {
                    logger.Info( "TestDatabase: Update Sample for 'PhoneItem' failed ");
                    myConnection.Close();
                    return false;
                }
                fi1.Logit( NLog.LogLevel.Info, "", "TestDatabase: After update sample:");


                myTransaction = myConnection.BeginTransaction();
                result = fi1.UpdateRecordByLowerId( "PhoneItem", myConnection, myTransaction);
                // Only SUCCESS is accepted here, a stricter test than the AnyIdError check used
                // for create and insert.
                if ( result != TriResult.SUCCESS)
                {
                    logger.Info( "TestDatabase: Update record 1 for 'PhoneItem' failed (Cnt=" + result + ")");
                    myTransaction.Rollback();
                    myConnection.Close();
                    return false;
                }
                myTransaction.Commit();
                myTransaction = null;

                fi2 = new PhoneItem();
                fi2.mLowerID = fi1.mLowerID;
                // The read-back uses the caller-built clause rather than SqlSelectByLowerId; after
                // the update its manufacturer should read bbb.
                result = fi2.SqlSelectByWhere( "PhoneItem", myConnection, myWhereClause);
                if ( result != TriResult.SUCCESS)
                {
                    logger.Info( "TestDatabase:6.4: Failed to get " +
                        fi1.mLowerID + " record from db.");
                    myConnection.Close();
                    return false;
                }
                fi2.Logit( NLog.LogLevel.Info, "", "TestDatabase: After update:");
            }
            catch( Exception ex                    )
            {
                logger.Error( "TestDatabase: UpdateRecord test got ex: " + ex);
                if ( myTransaction != null)
                {
                    myTransaction.Rollback();
                    myTransaction = null;
                }
                myConnection.Close();
                return false;
            }

            // When aDeleteAtEnd is false, the row and the table stay in the database; the
            // connection is closed in both cases.
            if ( aDeleteAtEnd)
            {
                if ( ! TestDatabaseFinalRecordDelete( myConnection, fi1, myWhereClause))
                {
                    logger.Info("TestDatabase: TestDatabaseFinalRecordDelete() failed");
                    myConnection.Close();
                    return false;
                }

                if ( ! TestDatabaseDropTable( myConnection))
                {
                    logger.Info("TestDatabase: TestDatabaseDropTable() failed");
                    myConnection.Close();
                    return false;
                }
            }
            logger.Info( "TestDatabase: tests completed successfully");
            myConnection.Close();
            return true;
        }

        //*********************************************************************
        public static bool TestDatabaseFinalRecordDelete( SqlConnection myConnection, PhoneItem fi1,
            string whereClause)
        {
            TriResult result;
            PhoneItem fi2;

            SqlTransaction myTransaction = null;

            logger.Info( "TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByWhere");
            try
            {
                myTransaction = myConnection.BeginTransaction();
                // Deletes with the clause built in TestDatabase; any result other than SUCCESS
                // rolls back and returns false.
                result = fi1.DeleteRecordByWhere( "PhoneItem", myConnection, myTransaction, whereClause);
                if ( result != TriResult.SUCCESS)
                {
                    logger.Info( "TestDatabaseFinalTableDelete: Delete record for 'PhoneItem' failed (Cnt=" + result + ")");
                    if ( myTransaction != null)
                    {
                        myTransaction.Rollback();
                        myTransaction = null;
                    }
                    return false;
                }
                myTransaction.Commit();
                myTransaction = null;
                fi2 = new PhoneItem();
                fi2.mLowerID = fi1.mLowerID;
                // After the commit, the same clause must find nothing. A found row is logged at
                // Error, and a FAIL from the select also returns false.
                result = fi2.SqlSelectByWhere( "PhoneItem", myConnection, whereClause);
                if ( result != TriResult.NOTFOUND)
                {
                    fi2.Logit( NLog.LogLevel.Error, "", "TestDatabaseFinalRecordDelete: Record was supposed to be deleted:");
                    return false;
                }

                return true;
            }
            catch( Exception ex                    )
            {
                logger.Error( "TestDatabaseFinalRecordDelete: DeleteRecordByWhere test got ex: " + ex);
                if ( myTransaction != null)
                {
                    myTransaction.Rollback();
                    myTransaction = null;
                }
                return false;
            }
        }

        //*********************************************************************
        public static bool TestDatabaseDropTable( SqlConnection myConnection)
        {
            TriResult result;
            SqlTransaction myTransaction = null;

            logger.Info( "TestDatabaseDropTable:1: Testing final DropTable");

            try
            {
                myTransaction = myConnection.BeginTransaction();
                // The final drop must return SUCCESS; unlike the first drop in TestDatabase, an
                // error here is not ignored and rolls back.
                result = DropTable( "PhoneItem", myConnection, myTransaction);

                if ( result != TriResult.SUCCESS)
                {
                    logger.Info( "TestDatabaseDropTable: Final drop of 'PhoneItem' returned " + result + ", returning false");
                    if ( myTransaction != null)
                    {
                        myTransaction.Rollback();
                        myTransaction = null;
                    }
                    return false;
                }
                logger.Info( "TestDatabaseDropTable: test completed successfully");
                myTransaction.Commit();
                myTransaction = null;
                return true;
            }
            catch( Exception ex)
            {
                logger.Error( "TestDatabaseDropTable: got ex: " + ex);
                if ( myTransaction != null)
                {
                    myTransaction.Rollback();
                    myTransaction = null;
                }
                return false;
            }
        }
    }
}
