/*
 * Holds one person record of four string fields (two IDs in GUID text form, a name and an employee
 * ID) and moves it between memory, log text, an XML file and a SQL Server table. Constructors,
 * Reset and the two Set overloads fill the private fields. ToXML/FromXML and WriteFile/ReadFile
 * round-trip the record through XmlSerializer using the four public *Value properties. The SQL
 * methods build statement text from the fields and pass it to IdLibrary.RunSqlNonQuery, or read
 * rows back into the current instance through SqlOpen, SqlRead and SqlSelectByWhere; each
 * operation has a chain of overloads that supplies the built-in database name and credentials, or
 * checks the connection and transaction, before reaching the form that does the work. Tester and
 * TestDatabase run these paths in a fixed order and report the outcome as a bool.
 */
using System;
using System.IO;
using System.Text;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace TallaVio
{
    /// <summary>
    /// XmlSerializer does not rely on this attribute; it needs the public parameterless constructor
    /// and works only from the public read/write properties.
    /// </summary>
    [Serializable]
    public class PersonItem
    {
        // type PersonItem
        public static string CLASS_NAME = typeof(PersonItem).ToString(); 
        /// <summary>
        /// One NLog logger, named after this class by GetCurrentClassLogger, shared by every
        /// instance and by the static methods.
        /// </summary>
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The IDs are kept as strings. SqlRead fills them from UNIQUEIDENTIFIER columns with
        /// Guid.ToString, which gives lowercase 36-character text with hyphens, so text typed in
        /// another case stays as typed until it is read back from the database.
        /// </summary>
        private string mUpperID;
        private string mLowerID;
        private string mName;
        private string mEmployeeID;

        // ************************************************** Value Properties
        public string UpperIDValue { get { return mUpperID; } set { mUpperID = value; } }
        public string LowerIDValue { get { return mLowerID; } set { mLowerID = value; } }
        public string NameValue { get { return mName; } set { mName = value; } }
        public string EmployeeIDValue { get { return mEmployeeID; } set { mEmployeeID = value; } }

        // ************************************************** public Constructors

        public PersonItem()
        {
        // Starting from the Reset values means a new instance has no null fields. XmlSerializer
        // also uses this constructor during FromXML, so any element absent from the XML keeps
        // these values.
        Reset();
        } // PersonItem

        public PersonItem(string aUpperID, string aLowerID, string aName, string aEmployeeID)
        {
        // Stores the arguments exactly as given, nulls included. There is no validation here.
        Set(aUpperID, aLowerID, aName, aEmployeeID);
        } // PersonItem

        public PersonItem(PersonItem aItem)
        {
        // Copy constructor. Strings are immutable, so the copy shares no changeable state with
        // aItem. A null aItem makes Set throw NullReferenceException.
        Set(aItem);
        } // PersonItem

        /// <summary>
        /// BuildSample's fallback record is built from the same four placeholder values used here.
        /// </summary>
        public void Reset()
        {
        mUpperID = "00000000-0000-0000-0000-000000000000";
        mLowerID = "00000000-0000-0000-0000-000000000000";
        mName = "unused";
        mEmployeeID = "unused";
        } // Reset

        // ************************************************** public Set/Get

        public void Set(string aUpperID, string aLowerID, string aName, string aEmployeeID)
        {
        // An ID that is not GUID text is accepted here. It only fails later, when SQL Server
        // converts it for a UNIQUEIDENTIFIER column during InsertRecord or UpdateRecordByLowerId.
        mUpperID = aUpperID;
        mLowerID = aLowerID;
        mName = aName;
        mEmployeeID = aEmployeeID;
        } // Set

        public void Set(PersonItem aFrom)
        {
        // Reads aFrom's private fields directly, which C# allows inside the same class; aFrom must
        // not be null. ReadFile depends on this overload to copy a freshly deserialized object
        // into the current instance.
        mUpperID = aFrom.mUpperID;
        mLowerID = aFrom.mLowerID;
        mName = aFrom.mName;
        mEmployeeID = aFrom.mEmployeeID;
        } // Set

        // ************************************************** public Utilities

        public static string ToStringP(PersonItem aValue)
        {
        // Null-tolerant wrapper: returns the literal text "null" instead of throwing, so a
        // possibly missing item can be placed in a log line.
        if (aValue == null)
            return "null";
        return aValue.ToString();
        } // ToStringP

        public override string ToString()
        {
        // Single-line form, for example mUpperID=<guid>, mLowerID=<guid>, mName='aaa',
        // mEmployeeID='aaa'. The two text fields are quoted so leading or trailing spaces are
        // visible; the IDs are not quoted.
        string s = "" +
        "mUpperID=" + mUpperID +
        ", mLowerID=" + mLowerID +
        ", mName='" + mName + "'" +
        ", mEmployeeID='" + mEmployeeID + "'"
        ;
        return s;
        } // ToString

        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
        // The text is built only when IdLibrary.WithinLoggerLevel accepts the level. Otherwise an
        // empty string comes back and is still handed to logger.Log at that level.
        string s = LogitToString(aLevel, aIndent, aHeader);
        logger.Log(aLevel, s);
        } // Logit

        public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
        // Same as Logit, but uses the shorter block from LogitLToString, which shows only
        // mUpperID.
        string s = LogitLToString(aLevel, aIndent, aHeader);
        logger.Log(aLevel, s);
        } // LogitL

        public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
        // Returning early skips the StringBuilder work when the level is filtered out.
        if (!IdLibrary.WithinLoggerLevel(aLevel))
            return "";

        // Builds five lines: the header, an opening marker, the IDs with the name, the employee
        // ID, and a closing marker. Each line starts with aIndent and the body lines add four or
        // eight spaces. The last line uses Append, so the result does not end in a newline.
        StringBuilder s = new StringBuilder();
        s.AppendLine(aIndent + aHeader);
        s.AppendLine(aIndent + "    PersonItem:");
        s.AppendLine(aIndent + "        mUpperID=" + mUpperID +
        ", mLowerID=" + mLowerID +
        ", mName='" + mName + "'");
        s.AppendLine(aIndent + "        mEmployeeID='" + mEmployeeID + "'");
        s.Append(aIndent + "    End of PersonItem");
        return s.ToString();
        } // LogitToString

        public string LogitLToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
        // Same level gate as LogitToString, returning an empty string when the level is not
        // accepted.
        if (!IdLibrary.WithinLoggerLevel(aLevel))
            return "";

        // Three-line variant that lists mUpperID only and leaves out the lower ID, name and
        // employee ID.
        StringBuilder s = new StringBuilder();
        s.AppendLine(aIndent + aHeader);
        s.AppendLine(aIndent + "    PersonItem:");
        s.AppendLine(aIndent + "        mUpperID=" + mUpperID);
        s.Append(aIndent + "    End of PersonItem");
        return s.ToString();
        } // LogitLToString

        /// <summary>
        /// Serializes this instance through its four public properties into a string. Any failure
        /// is logged and rethrown as an Exception with the message "ToXML" and the original as
        /// InnerException.
        /// </summary>
        public string ToXML()
        {
        try
        {
        XmlSerializer xmlSer = new XmlSerializer(typeof(PersonItem));
        // IdLibrary.Utf8StringWriter is the target. The encoding in the XML declaration that
        // XmlSerializer writes is taken from the writer's Encoding property.
        using(var sw = new IdLibrary.Utf8StringWriter())
            {
            xmlSer.Serialize(sw, this);
            return sw.ToString();
            }
        }
        catch(Exception ex)
        {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception ("ToXML", ex);
        }
        } // ToXML

        /// <summary>
        /// Parses XML into a new PersonItem and returns it; the instance this is called on is not
        /// changed. Null or empty input returns null without an exception. Malformed XML is logged
        /// and rethrown, wrapped with the message "FromXML".
        /// </summary>
        public PersonItem FromXML(string xml)
        {
        PersonItem myobj = null;
        if (xml != null && xml.Length > 0)
        {
        try
        {
        XmlSerializer serializer = new XmlSerializer(typeof(PersonItem));
        // Deserialize builds the object through the parameterless constructor, which runs Reset,
        // and then assigns each element it finds. For example, XML holding only
        // <NameValue>x</NameValue> comes back with Name x and the other three fields at their
        // Reset values.
        myobj = (PersonItem)serializer.Deserialize(new StringReader(xml));
        }
        catch(Exception ex)
        {
        logger.Error("FromXML: Got exception '" + ex + "'");
        throw new Exception ("FromXML", ex);
        }
        } // xml
        return myobj;
        } // FromXML

        /// <summary>
        /// Writes the ToXML output to fileName, replacing any existing file, and reports the
        /// outcome as a bool instead of throwing. Failures, including the wrapped ToXML exception,
        /// are logged at Info level.
        /// </summary>
        public bool WriteFile(string fileName)
        {
        try
        {
        using StreamWriter sw = new StreamWriter(fileName);
        // The using declaration disposes the writer when the try block ends; Close flushes it to
        // disk before that point.
        sw.Write(ToXML());
        sw.Close();
        }
        catch(Exception ex)
        {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
        }
        return true;
        } // WriteFile

        /// <summary>
        /// Loads fileName and overwrites all four fields of this instance with the parsed values.
        /// Returns true on success; on any exception it returns false with the fields unchanged,
        /// because Set is the last step.
        /// </summary>
        public bool ReadFile(string fileName)
        {
        try
        {
        StreamReader sr = new StreamReader(fileName);
        string s = sr.ReadToEnd();
        sr.Close();
        // An empty file makes FromXML return null. Set then throws NullReferenceException on its
        // first field access, before any field is assigned, and the method returns false.
        PersonItem myObj = FromXML(s);
        Set(myObj);
        }
        catch(Exception ex)
        {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
        }
        return true;
        } // ReadFile

        /// <summary>
        /// Self-test of the in-memory and file paths. It constructs three instances, logs them,
        /// then writes one to testPerson.xml and reads it into another. Each stage has its own try
        /// block, so the log shows which stage threw. Returns true only when every stage passes.
        /// </summary>
        public static bool Tester()
        {
        // This is a relative path, so the file is created in the process's current working
        // directory. The method does not remove it afterwards.
        string xmlFile = "testPerson.xml";

        logger.Info("");
        logger.Info("Tester:1:");
        // A fresh GUID on each run, so the file written below differs from run to run.
        string upperValue = System.Guid.NewGuid().ToString();
        PersonItem fi0; 
        PersonItem fi1;
        PersonItem fi2;
        try
        {
        fi0 = new PersonItem();
        fi1 = BuildSample(upperValue,1);
        // fi2 starts as a copy of fi1 and then gets a fixed UpperID, so the two differ only in
        // that field.
        fi2 = new PersonItem(fi1);
        fi2.UpperIDValue = "152b232f-06d5-4d95-a0ba-dee335da9212";
        }
        catch(Exception ex)
        {
        logger.Error("Tester: Constructor test got ex: " + ex);
        return false;
        }

        try
        {
        logger.Info("Tester: ToStringP(fi2)=[" + PersonItem.ToStringP(fi1) + "]");
        logger.Info("");
        fi1.Logit(NLog.LogLevel.Info, "", "Tester: Logit without indent:");
        // Logging fi1 with Logit and fi2 with LogitL at a three-space indent exercises both text
        // layouts.
        fi2.LogitL(NLog.LogLevel.Info, "   ", "Tester: LogitL with indent:");
        }
        catch(Exception ex)
        {
        logger.Error("Tester: Logit test got ex: " + ex);
        return false;
        }

        try
        {
        logger.Info("");
        // fi1 is written and then read back into fi0, whose Reset values are replaced by fi1's
        // values when ReadFile succeeds. The Logit call below shows what was loaded from the file.
        bool result = fi1.WriteFile(xmlFile);
        if (result != true)
            {
            logger.Info("Tester: WriteFile(" + xmlFile + ") failed, returning false");
            return false;
            }
        result = fi0.ReadFile(xmlFile);
        if (result != true)
            {
            logger.Info("Tester: Read " + xmlFile + " failed, returning false");
            return false;
            }
        fi0.Logit(NLog.LogLevel.Info, "", "Tester: Read " + xmlFile + ":");
        }
        catch(Exception ex)
        {
        logger.Error("Tester: Read/Write test got ex: " + ex);
        return false;
        }

        // Reached only after all three stages returned without failure.
        logger.Info("Tester: tests completed successfully");
        return true;
        } // Tester

        // ************************************************** Database Utilities

        public static PersonItem BuildSample(string aUpperValue, int aValue)
        {
        // Returns one of three sample records chosen by aValue: 1, 2 or 3 give names and employee
        // IDs aaa, bbb or ccc. In each case the IDs given to the constructor are then replaced,
        // UpperID by aUpperValue and LowerID by a GUID generated on this call, so each call yields
        // a new LowerID. Any other aValue returns the placeholder record and ignores aUpperValue.
        logger.Info("BuildSample: aUpperValue='" + aUpperValue + "'");
        string lowerValue = System.Guid.NewGuid().ToString();
        string lUpperID;
        string lLowerID;
        string lName;
        string lEmployeeID;
        if (aValue == 1)
            {
            lUpperID = "08ac8349-808b-4afd-bacc-b02a20b65018";
            lLowerID = "726794d1-b9dc-4093-b7af-2423ecb29475";
            lName = "aaa";
            lEmployeeID = "aaa";
            PersonItem fi1 = new PersonItem(lUpperID, lLowerID, lName, lEmployeeID);
            fi1.UpperIDValue = aUpperValue;
            fi1.LowerIDValue = lowerValue;
            return fi1;
            }
        if (aValue == 2)
            {
            lUpperID = "124b3cb8-c48b-43ca-9583-9f65e5038598";
            lLowerID = "4a1fe944-3b33-48c9-addd-8b2ab71b88d6";
            lName = "bbb";
            lEmployeeID = "bbb";
            PersonItem fi1 = new PersonItem(lUpperID, lLowerID, lName, lEmployeeID);
            fi1.UpperIDValue = aUpperValue;
            fi1.LowerIDValue = lowerValue;
            return fi1;
            }
        if (aValue == 3)
            {
            lUpperID = "02b4dabb-72c8-4bbc-abfe-004db92768b4";
            lLowerID = "15061e22-7920-4cc1-9cd4-6076f9626e5f";
            lName = "ccc";
            lEmployeeID = "ccc";
            PersonItem fi1 = new PersonItem(lUpperID, lLowerID, lName, lEmployeeID);
            fi1.UpperIDValue = aUpperValue;
            fi1.LowerIDValue = lowerValue;
            return fi1;
            }
        // Fallback for aValue outside 1 to 3, including zero and negative numbers.
        PersonItem fi2 = new PersonItem("00000000-0000-0000-0000-000000000000","00000000-0000-0000-0000-000000000000","unused","unused");
        return fi2;
        } // BuildSample

        public bool UpdateSample()
        {
        // Changes only the in-memory name and always returns true; TestDatabase then writes the
        // change with UpdateRecordByLowerId. For sample 1 this turns Name from aaa into bbb while
        // EmployeeID stays aaa.
        logger.Info("UpdateSample:1: mName = bbb");
        mName = "bbb";
        return true;
        } // UpdateSample

        // ************************************************** SQL Utilities

        private static string SqlQuote(string aValue)
        {
        // Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
        // O'Neil becomes O''Neil. Null is returned as is, and when concatenated between two quotes
        // it produces the empty literal ''.
        if (aValue == null)
            return aValue;
        return aValue.Replace("'", "''");
        } // SqlQuote

        public static IdLibrary.TriResult CreateTable(string aTableName)
        {
        // Passes no connection and no transaction, together with the built-in database name and
        // credentials, and leaves opening the connection to IdLibrary.RunSqlNonQuery.
        return CreateTable(aTableName,null,null,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // CreateTable

        public static IdLibrary.TriResult CreateTable(string aTableName, SqlConnection aConnection)
        {
        // Overloads that take only a connection reject a null one with FAIL before reaching the
        // worker, and pass on a null transaction.
        if (aConnection == null) // never
            {
            logger.Error("CreateTable: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return CreateTable(aTableName,aConnection,null,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // CreateTable

        public static IdLibrary.TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
        if (aConnection == null) // never
            {
            logger.Error("CreateTable: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        // This overload requires both a connection and a transaction. TestDatabase uses it so each
        // table change can be committed or rolled back on its own.
        if (aTrans == null) // never
            {
            logger.Error("CreateTable: Null transaction not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return CreateTable(aTableName,aConnection,aTrans,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // CreateTable

        public static IdLibrary.TriResult CreateTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
        // Caller-supplied database name and credentials, with no connection or transaction.
        return CreateTable(aTableName,null,null,aDbName,aUserID, aPassword);
        } // CreateTable

        public static IdLibrary.TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
        try
        {
        // Worker for all CreateTable overloads. UpperID and LowerID are UNIQUEIDENTIFIER columns
        // with a NEWID() default, and Name and EmployeeID are varchar(255). InsertRecord always
        // supplies all four columns, so the defaults only apply to rows inserted some other way.
        // For example, CreateTable("PersonItem") runs CREATE TABLE PersonItem(UpperID
        // UNIQUEIDENTIFIER DEFAULT NEWID(), ...).
        string head = "CREATE TABLE " + aTableName + "(";
        string fields = "" +
        "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), Name varchar(255), EmployeeID varchar(255)";
        string tail = ")";

        string query = head + fields + tail;
        // Returns exactly what RunSqlNonQuery reports. An exception thrown while building or
        // running the statement is logged and turned into FAIL.
        IdLibrary.TriResult result = IdLibrary.RunSqlNonQuery(query,aConnection,aTrans,aDbName,aUserID,aPassword);
        logger.Trace("CreateTable: RunSql returned " + result);
        if (result == IdLibrary.TriResult.FAIL)
            return result;

        return result; // already SUCCESS
        }
        catch(Exception ex)
        {
        logger.Error("CreateTable: Got ex: " + ex);
        return IdLibrary.TriResult.FAIL;
        }
        } // CreateTable

        public static IdLibrary.TriResult DropTable(string aTableName)
        {
        // Same defaults as the one-argument CreateTable: no connection, no transaction, built-in
        // database name and credentials.
        return DropTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        } // DropTable

        public static IdLibrary.TriResult DropTable(string aTableName, SqlConnection aConnection)
        {
        if (aConnection == null) // never
            {
            logger.Error("CreateTable: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return DropTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        } // DropTable

        public static IdLibrary.TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
        // Requires both a connection and a transaction, as the matching CreateTable overload does.
        if (aConnection == null) // never
            {
            logger.Error("DropTable: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        if (aTrans == null) // never
            {
            logger.Error("DropTable: Null transaction not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return DropTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        } // DropTable


        public static IdLibrary.TriResult DropTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
        // Caller-supplied database name and credentials, with no connection or transaction.
        return DropTable(aTableName,null,null,aDbName,aUserID, aPassword);
        } // DropTable


        public static IdLibrary.TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
        try
        {
        // Unlike CreateTable, this qualifies the name with the dbo schema; for example,
        // DropTable("PersonItem") runs DROP TABLE dbo.PersonItem. TestDatabase's first drop logs
        // the result and carries on, whatever it is.
        string query = "DROP TABLE dbo." + aTableName;

        IdLibrary.TriResult result = IdLibrary.RunSqlNonQuery(query,aConnection,aTrans,aDbName,aUserID,aPassword);
        logger.Trace("DropTable: RunSql returned " + result);
        if (result == IdLibrary.TriResult.FAIL)
            return result;

        return result; // already SUCCESS
        }
        catch(Exception ex)
        {
        logger.Error("DropTable: Got ex: " + ex);
        return IdLibrary.TriResult.FAIL;
        }
        } // DropTable

        public IdLibrary.TriResult InsertRecord(string aTableName)
        {
        // Inserts this instance's fields using the built-in database name and credentials, with no
        // connection or transaction.
        return InsertRecord(aTableName,null,null,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // InsertRecord

        public IdLibrary.TriResult InsertRecord(string aTableName, SqlConnection aConnection)
        {
        if (aConnection == null) // never
            {
            logger.Error("InsertRecord: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return InsertRecord(aTableName,aConnection,null,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // InsertRecord

        public IdLibrary.TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
        // The connection-and-transaction form used by TestDatabase, so the insert can be committed
        // or rolled back.
        if (aConnection == null) // never
            {
            logger.Error("InsertRecord: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        if (aTrans == null) // never
            {
            logger.Error("InsertRecord: Null transaction not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return InsertRecord(aTableName,aConnection,aTrans,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // InsertRecord

        public IdLibrary.TriResult InsertRecord(string aTableName, string aDbName, string aUserID, string aPassword)
        {
        return InsertRecord(aTableName,null,null,aDbName,aUserID, aPassword);
        } // InsertRecord


        public IdLibrary.TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
        try
        {
        // Builds INSERT INTO <table> (UpperID, LowerID, Name, EmployeeID) Values ('...', '...',
        // '...', '...'); with each field passed through SqlQuote. The IDs go in as quoted text
        // that SQL Server converts to UNIQUEIDENTIFIER. The table defines no key, so keeping
        // LowerID unique is up to callers; TestDatabase checks with a select before inserting.
        string head = "INSERT INTO " + aTableName + " (";
        string fields = "UpperID, LowerID, Name, EmployeeID";
        string mid = ") Values (";
        string values = "" +
        "'" + SqlQuote(mUpperID) + "', " +
        "'" + SqlQuote(mLowerID) + "', " +
        "'" + SqlQuote(mName) + "', " +
        "'" + SqlQuote(mEmployeeID) + "'";
        string tail = ");";

        string query = head + fields + mid + values + tail;

        IdLibrary.TriResult result = IdLibrary.RunSqlNonQuery(query,aConnection,aTrans,aDbName,aUserID,aPassword);
        logger.Info("InsertRecord:2: RunSqlNonQuery returned " + result);
        // FAIL is logged and returned; any other result is passed through unchanged.
        if (result == IdLibrary.TriResult.FAIL)
            {
            logger.Error("InsertRecord: SQL INSERT command failed");
            return IdLibrary.TriResult.FAIL;
            }

        return result; // already SUCCESS
        }
        catch(Exception ex)
        {
        logger.Error("InsertRecord: Got ex: " + ex);
        return IdLibrary.TriResult.FAIL;
        }
        } // InsertRecord

        public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName)
        {
        // Updates by this instance's LowerID, using the built-in database name and credentials and
        // no connection or transaction.
        return UpdateRecordByLowerId(aTableName,null,null,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // UpdateRecordByLowerId

        public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
        if (aConnection == null) // never
            {
            logger.Error("UpdateRecordByLowerId: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return UpdateRecordByLowerId(aTableName,aConnection,null,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // UpdateRecordByLowerId

        public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
        if (aConnection == null) // never
            {
            logger.Error("UpdateRecordByLowerId: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        // Requires both a connection and a transaction, as TestDatabase supplies.
        if (aTrans == null) // never
            {
            logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return UpdateRecordByLowerId(aTableName,aConnection,aTrans,"OfficeDemo","OfficeDemoUser","<db-password>");
        } // UpdateRecordByLowerId

        public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
        {
        return UpdateRecordByLowerId(aTableName,null,null,aDbName,aUserID, aPassword);
        } // UpdateRecordByLowerId

        public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
        try
        {
        // Rewrites every column of each row whose LowerID equals this instance's mLowerID. LowerID
        // is set to the same value it is matched on, so matched rows keep their key, and this
        // method cannot move a record to a new LowerID because the WHERE clause would then search
        // for the new value. After UpdateSample, the statement reads SET ... Name = 'bbb' ...
        // WHERE LowerID ='<lower id>';.
        string head = "UPDATE " + aTableName + " SET ";
        string fields = "" +
        "UpperID = '" + SqlQuote(mUpperID) + "', " +
        "LowerID = '" + SqlQuote(mLowerID) + "', " +
        "Name = '" + SqlQuote(mName) + "', " +
        "EmployeeID = '" + SqlQuote(mEmployeeID) + "'"
        ;
        string mid = " WHERE LowerID =";
        string clause = "'" + SqlQuote(mLowerID) + "'";
        string tail = ";";

        string query = head + fields + mid + clause + tail;

        IdLibrary.TriResult result = IdLibrary.RunSqlNonQuery(query,aConnection,aTrans,aDbName,aUserID,aPassword);
        logger.Trace("UpdateRecordByLowerId: RunSqlNonQuery returned " + result);
        // FAIL is logged and returned. Any other result, including the one reported when no row
        // matched, is returned as RunSqlNonQuery gave it.
        if (result == IdLibrary.TriResult.FAIL)
            {
            logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
            return IdLibrary.TriResult.FAIL;
            }

        return result; // already SUCCESS
        }
        catch(Exception ex)
        {
        logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
        return IdLibrary.TriResult.FAIL;
        }
        } // UpdateRecordByLowerId

        public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, string aWhereClause)
        {
        // Deletes by a condition the caller builds, using the built-in database name and
        // credentials.
        return DeleteRecordByWhere(aTableName,null,null,"OfficeDemo","OfficeDemoUser","<db-password>", aWhereClause);
        } // DeleteRecordByWhere

        public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
        if (aConnection == null) // never
            {
            logger.Error("DeleteRecordByWhere: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return DeleteRecordByWhere(aTableName,aConnection,null,"OfficeDemo","OfficeDemoUser","<db-password>", aWhereClause);
        } // DeleteRecordByWhere

        public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aWhereClause)
        {
        if (aConnection == null) // never
            {
            logger.Error("DeleteRecordByWhere: Null connection not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        // Requires both a connection and a transaction, so TestDatabaseFinalRecordDelete can
        // commit the delete before checking it.
        if (aTrans == null) // never
            {
            logger.Error("DeleteRecordByWhere: Null transaction not allowed");
            return IdLibrary.TriResult.FAIL;
            }
        return DeleteRecordByWhere(aTableName,aConnection,aTrans,"OfficeDemo","OfficeDemoUser","<db-password>", aWhereClause);
        } // DeleteRecordByWhere

        public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, string aDbName, string aUserID, string aPassword, string aWhereClause)
        {
        return DeleteRecordByWhere(aTableName,null,null,aDbName,aUserID, aPassword, aWhereClause);
        } // DeleteRecordByWhere


        public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword, string aWhereClause)
        {
        try
        {
        // Worker for every delete overload. It produces DELETE FROM <table> WHERE <clause>; with
        // aWhereClause inserted verbatim, so the clause must be complete SQL with its own literals
        // quoted; the LowerId overloads build theirs with SqlQuote. A null or empty clause leaves
        // nothing after WHERE, and the statement fails.
        string head = "DELETE FROM " + aTableName + " WHERE ";
        string clause = aWhereClause;
        string tail = ";";

        string query = head + clause + tail;

        IdLibrary.TriResult result = IdLibrary.RunSqlNonQuery(query,aConnection,aTrans,aDbName,aUserID,aPassword);
        if (result == IdLibrary.TriResult.FAIL)
            {
            logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
            return IdLibrary.TriResult.FAIL;
            }
        logger.Trace("DeleteRecordByWhere: RunSql returned " + result);
        return result; // already SUCCESS
        }
        catch(Exception ex)
        {
        logger.Error("DeleteRecordByWhere: Got ex: " + ex);
        return IdLibrary.TriResult.FAIL;
        }
        } // DeleteRecordByWhere

        public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName)
        {
        // Builds LowerID = '<this mLowerID>' and calls the DeleteRecordByWhere overload with the
        // same parameters. Its connection and transaction checks therefore apply unchanged, and
        // the same pattern repeats in the overloads below.
        string clause = "LowerID = '" + SqlQuote(mLowerID) + "'";
        return DeleteRecordByWhere(aTableName,clause);
        } // DeleteRecordByLowerId

        public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
        string clause = "LowerID = '" + SqlQuote(mLowerID) + "'";
        return DeleteRecordByWhere(aTableName, aConnection, clause);
        } // DeleteRecordByLowerId

        public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
        string clause = "LowerID = '" + SqlQuote(mLowerID) + "'";
        return DeleteRecordByWhere(aTableName, aConnection, aTrans, clause);
        } // DeleteRecordByLowerId

        public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
        {
        string clause = "LowerID = '" + SqlQuote(mLowerID) + "'";
        return DeleteRecordByWhere(aTableName, aDbName, aUserID, aPassword, clause);
        } // DeleteRecordByLowerId

        public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
        string clause = "LowerID = '" + SqlQuote(mLowerID) + "'";
        return DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, clause);
        } // DeleteRecordByLowerId


        /// <summary>
        /// Runs SELECT UpperID, LowerID, Name, EmployeeID FROM &lt;table&gt; WHERE &lt;clause&gt;;
        /// and returns the open reader, which the caller must close. Returns null on any exception.
        /// The command carries no transaction, and TestDatabase calls it only after the previous
        /// transaction has been committed. The column order here fixes the ordinals that SqlRead
        /// uses.
        /// </summary>
        public SqlDataReader SqlOpen(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
        SqlDataReader myReader = null;
        try
        {
        string head = "SELECT ";
        string fields = "UpperID, LowerID, Name, EmployeeID";
        string clause = " FROM " + aTableName + " WHERE " + aWhereClause + ";";
        string query = head + fields + clause;
        // The full statement text is logged at Info level on every call.
        logger.Info("SqlOpen: command=[" + query + "]");

        SqlCommand myCommand = new SqlCommand(query, aConnection);
        myReader = myCommand.ExecuteReader();
        return myReader;
        }
        catch(Exception ex)
        {
        logger.Error("SqlOpen: Got ex: " + ex);
        // myReader is still null if ExecuteReader itself threw, so this close only runs when the
        // failure happened after the reader was created.
        if (myReader != null && myReader.IsClosed != true)
            myReader.Close();
        return null;
        }
        } // SqlOpen

        /// <summary>
        /// Advances the reader by one row and copies that row into this instance. Returns SUCCESS
        /// with the fields replaced, NOTFOUND with the fields untouched when no row is left, or
        /// FAIL on an exception such as a NULL Name or EmployeeID, which GetString rejects. On FAIL
        /// the reader is closed here; on the other results it is left open for the caller.
        /// </summary>
        public IdLibrary.TriResult SqlRead(SqlDataReader myReader)
        {
        IdLibrary.TriResult result = IdLibrary.TriResult.SUCCESS;

        try
        {
        bool rc = myReader.Read();
        if (rc != true)
            return IdLibrary.TriResult.NOTFOUND;

        // Ordinals 0 to 3 follow the SELECT list in SqlOpen. The fields are assigned one at a
        // time, so a failure on a later column leaves the earlier fields already overwritten.
        mUpperID = myReader.GetGuid(0).ToString();
        mLowerID = myReader.GetGuid(1).ToString();
        mName = myReader.GetString(2);
        mEmployeeID = myReader.GetString(3);
        return result;
        }
        catch(Exception ex)
        {
        logger.Error("SqlRead: Got ex: " + ex);
	if (myReader != null && myReader.IsClosed != true)
	    myReader.Close();

        return IdLibrary.TriResult.FAIL;
        }
        } // SqlRead

        public IdLibrary.TriResult SqlSelectByLowerId(string aTableName, SqlConnection aConnection)
        {
        // Looks up the row whose LowerID equals this instance's mLowerID and, if one is found,
        // overwrites all four fields with it. TestDatabase sets only mLowerID on a fresh instance
        // before calling this.
        string clause = "LowerID = '" + SqlQuote(mLowerID) + "'";
        return SqlSelectByWhere(aTableName, aConnection, clause);
        } // SqlSelectByLowerId

        public IdLibrary.TriResult SqlSelectByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
        SqlDataReader myReader = null;
        try
        {
        // Loads the first row that matches aWhereClause into this instance. When several rows
        // match, only the first is read and the rest are discarded when the reader closes. The
        // query has no ORDER BY, so SQL Server decides which row comes first.
        myReader = SqlOpen(aTableName, aConnection, aWhereClause);
        if (myReader == null)
            return IdLibrary.TriResult.FAIL;
        IdLibrary.TriResult result = SqlRead(myReader);

        // Close as soon as we can.
        if (myReader != null && myReader.IsClosed != true)
            myReader.Close();

        // NOTFOUND and FAIL from SqlRead are returned as they are; only SUCCESS goes on to
        // SqlSelectSubrecords.
        if (result != IdLibrary.TriResult.SUCCESS)
            return result;

        return SqlSelectSubrecords(aConnection);
        }
        catch(Exception ex)
        {
        logger.Error("SqlSelectByWhere: Got ex: " + ex);
        if (myReader != null && myReader.IsClosed != true)
            myReader.Close();

        return IdLibrary.TriResult.FAIL;
        }
        } // SqlSelectByWhere


        public IdLibrary.TriResult SqlSelectSubrecords(SqlConnection aConnection)
        {
        try
        {
        // Returns SUCCESS. SqlSelectByWhere passes this value on as the final outcome of a
        // successful select.
        IdLibrary.TriResult result = IdLibrary.TriResult.SUCCESS;
        return result;
        }
        catch(Exception ex)
        {
        logger.Error("SqlSelectSubrecords: Got ex: " + ex);
        // No need to close myReader since our caller will do it: SqlSelectByWhere.
        return IdLibrary.TriResult.FAIL;
        }
        } // SqlSelectSubrecords

        // ************************************************** (Statics) Database Tests

        public static bool TestDatabase(bool aDeleteAtEnd, string aDbName, string aUserID, string aPassword)
        {
        // Runs the full database cycle on one connection. It builds sample 1, drops any old
        // PersonItem table, creates a new one, checks that the LowerID is absent, inserts, reads
        // back, updates the name, reads back, and then, when aDeleteAtEnd is true, deletes the row
        // and drops the table. Each change runs in its own transaction, which is committed before
        // the following read. Any failure closes the connection and returns false.
        SqlConnection myConnection = null;
        SqlTransaction myTrans = null;
        IdLibrary.TriResult testResult;

        logger.Info("");
        logger.Info("TestDatabase:1:");
        string upperValue = System.Guid.NewGuid().ToString();
        PersonItem fi1;

        try
        {
        fi1 = BuildSample(upperValue,1);
        fi1.Logit(NLog.LogLevel.Info, "", "TestDatabase: Sample record:");
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabase: Build sample record test got ex: " + ex);
        return false;
        }

        bool rc;
        logger.Info("TestDatabase:2: Testing OpenDb");
        try
        {
        // The first argument to IdLibrary.OpenDbConnection is null. A null result means no
        // connection and ends the test before any transaction is opened.
        myConnection = IdLibrary.OpenDbConnection(null,aDbName,aUserID, aPassword);
        if (myConnection == null)
            {
            logger.Error("TestDatabase: Can't open connection to database '" + aDbName + "'");
            return false;
            }
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabase: Open test got ex: " + ex);
        return false;
        }

        logger.Info("TestDatabase:3: Testing initial DropTable");
        try
        {
        // The first drop clears a table left by an earlier run. Its result only changes the log
        // wording chosen through IdLibrary.AnyIdError, because the table may not exist, and the
        // transaction is committed either way.
        myTrans = myConnection.BeginTransaction();
        testResult = DropTable("PersonItem", myConnection, myTrans);
        rc = IdLibrary.AnyIdError(testResult);
        if (rc == true)
            logger.Info("TestDatabase: Initial drop of 'PersonItem' returned " + testResult + ", ignore" );
        else
            logger.Info("TestDatabase: Initial drop of 'PersonItem' returned " + testResult );
        myTrans.Commit();
        myTrans = null;
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabase: DropTable test got ex: " + ex);
        if (myTrans != null)
            {
            myTrans.Rollback();
            myTrans = null;
            }
        myConnection.Close();
        return false;
        }

        logger.Info("TestDatabase:4: Testing CreateTable");
        try
        {
        myTrans = myConnection.BeginTransaction();
        // A create error rolls back, closes the connection and stops the test, because every later
        // step needs the table.
        testResult = CreateTable("PersonItem", myConnection, myTrans);
        logger.Info("TestDatabase: CreateTable test returned " + testResult);
        rc = IdLibrary.AnyIdError(testResult);
        if (rc == true)
            {
            logger.Info("TestDatabase: Create of 'PersonItem' failed (Cnt=" + testResult + ")");
            myTrans.Rollback();
            myTrans = null;
            myConnection.Close();
            return false;
            }
        logger.Info("TestDatabase: Create of 'PersonItem' success");
        myTrans.Commit();
        myTrans = null;
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabase: CreateTable test got ex: " + ex);
        if (myTrans != null)
            {
            myTrans.Rollback();
            myTrans = null;
            }
        myConnection.Close();
        return false;
        }

        logger.Info("TestDatabase:5: Testing InsertRecord");
        try
        {
        // check first!
        PersonItem fi2 = new PersonItem();
        // Pre-check: a fresh instance carrying only fi1's LowerID must come back NOTFOUND. SUCCESS
        // or FAIL both stop the test before any insert.
        fi2.mLowerID = fi1.mLowerID;
        testResult = fi2.SqlSelectByLowerId("PersonItem",myConnection);
        logger.Info("TestDatabase:5.1: SqlSelectByLowerId returned " + testResult);
        if (testResult != IdLibrary.TriResult.NOTFOUND)
            {
            logger.Info("TestDatabase:5.2: Already a " + (fi1.mLowerID) + " record in db. Insert will fail");
            myConnection.Close();
            return false;
            }

        myTrans = myConnection.BeginTransaction();
        testResult = fi1.InsertRecord("PersonItem",myConnection, myTrans);
        rc = IdLibrary.AnyIdError(testResult);
        if (rc == true)
            {
            logger.Info("TestDatabase: Insert record 1 for 'PersonItem' failed (Cnt=" + testResult + ")");
            myTrans.Rollback();
            myTrans = null;
            myConnection.Close();
            return false;
            }

        myTrans.Commit();
        myTrans = null;

	// read it to make sure data went in match.
        fi2 = new PersonItem();
        // Reads back into a new instance, so the logged values come from the database rather than
        // from fi1, with the IDs in Guid.ToString form.
        fi2.mLowerID = fi1.mLowerID;
        testResult = fi2.SqlSelectByLowerId("PersonItem",myConnection);
        if (testResult != IdLibrary.TriResult.SUCCESS)
            {
            logger.Info("TestDatabase:5.4: Failed to get " + fi1.mLowerID + " record from db.");
            myConnection.Close();
            return false;
            }
        fi2.Logit(NLog.LogLevel.Info, "", "TestDatabase: After insert:");
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabase: InsertRecord test got ex: " + ex);
        if (myTrans != null)
            {
            myTrans.Rollback();
            myTrans = null;
            }
        myConnection.Close();
        return false;
        }

        logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
        try
        {
	// The condition is built from the unquoted LowerID. A GUID string contains no quote
	// characters, so the text is the same as SqlQuote would produce.
	string testWhere = "LowerID = '" + fi1.mLowerID + "'";
        rc = fi1.UpdateSample();
        if (rc != true)
            {
            logger.Info("TestDatabase: Update Sample for 'PersonItem' failed ");
            myConnection.Close();
            return false;
            }
        fi1.Logit(NLog.LogLevel.Info, "", "TestDatabase: After update sample:");

        myTrans = myConnection.BeginTransaction();
        testResult = fi1.UpdateRecordByLowerId("PersonItem",myConnection, myTrans);
        // Unlike the insert step, which tests with AnyIdError, this step treats any result other
        // than SUCCESS as a failure.
        if (testResult != IdLibrary.TriResult.SUCCESS)
            {
            logger.Info("TestDatabase: Update record 1 for 'PersonItem' failed (Cnt=" + testResult + ")");
            myTrans.Rollback();
            myConnection.Close();
            return false;
            }
        myTrans.Commit();
        myTrans = null;

	// read it to make sure data went in match.
        PersonItem fi2 = new PersonItem();
        fi2.mLowerID = fi1.mLowerID;
        // Reads back with the explicit WHERE text instead of SqlSelectByLowerId. The same row
        // should come back, now with Name bbb.
        testResult = fi2.SqlSelectByWhere("PersonItem", myConnection, testWhere);
        if (testResult != IdLibrary.TriResult.SUCCESS)
            {
            logger.Info("TestDatabase:6.4: Failed to get " + fi1.mLowerID + " record from db.");
            myConnection.Close();
            return false;
            }
        fi2.Logit(NLog.LogLevel.Info, "", "TestDatabase: After update:");
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabase: UpdateRecord test got ex: " + ex);
        if (myTrans != null)
            {
            myTrans.Rollback();
            myTrans = null;
            }
        myConnection.Close();
        return false;
        }
        // wrap up by deleting record and table

        if (aDeleteAtEnd == true)
            {
            // Runs only when aDeleteAtEnd is true; otherwise the row and the table remain in the
            // database after the test.
            rc = TestDatabaseFinalRecordDelete(myConnection, fi1, "LowerID = '" + fi1.mLowerID + "'");
            if (rc == false)
                {
                logger.Info("TestDatabase: TestDatabaseFinalRecordDelete() failed");
                myConnection.Close();
                return false;
                }

            // The table is dropped only after the row delete and its check have both succeeded.
            rc = TestDatabaseDropTable(myConnection);
            if (rc == false)
                {
                logger.Info("TestDatabase: TestDatabaseDropTable() failed");
                myConnection.Close();
                return false;
                }
            }
        logger.Info("TestDatabase: tests completed successfully");
        // Success path: the connection is closed here, as it is on every failure return above.
        myConnection.Close();
        return true;
        } // TestDatabase


        /// <summary>
        /// Deletes rows matching whereClause in its own transaction on the caller's connection,
        /// commits, and then confirms with a select that nothing matches. Returns true only when
        /// the delete reports SUCCESS and the select reports NOTFOUND. The connection is not closed
        /// here; that is left to the caller.
        /// </summary>
        public static bool TestDatabaseFinalRecordDelete(SqlConnection myConnection, PersonItem fi1, string whereClause)
        {
        IdLibrary.TriResult testResult;
        SqlTransaction myTrans = null;

        logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByWhere");
        try
        {
        myTrans = myConnection.BeginTransaction();
        testResult = fi1.DeleteRecordByWhere("PersonItem", myConnection, myTrans, whereClause);
        if (testResult != IdLibrary.TriResult.SUCCESS)
            {
            logger.Info("TestDatabaseFinalTableDelete: Delete record for 'PersonItem' failed (Cnt=" + testResult + ")");
            if (myTrans != null)
                {
                myTrans.Rollback();
                myTrans = null;
                }
            return false;
            }
        myTrans.Commit();
        myTrans = null;

        // Verify that it's not there anymore

        PersonItem fi2 = new PersonItem();
        // The lookup below uses whereClause, not mLowerID. If a row is still found, fi2 holds it
        // and it is logged at Error level.
        fi2.mLowerID = fi1.mLowerID;

        testResult = fi2.SqlSelectByWhere("PersonItem", myConnection, whereClause);
        if (testResult != IdLibrary.TriResult.NOTFOUND)
            {
            fi2.Logit(NLog.LogLevel.Error, "", "TestDatabaseFinalRecordDelete: Record was supposed to be deleted:");
            return false;
            }
        return true;
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByWhere test got ex: " + ex);
        if (myTrans != null)
            {
            myTrans.Rollback();
            myTrans = null;
            }
        return false;
        }
        } // TestDatabaseFinalRecordDelete


        /// <summary>
        /// Drops the PersonItem table in a transaction on the caller's connection; any result other
        /// than SUCCESS rolls back and returns false. The connection stays open for the caller to
        /// close.
        /// </summary>
        public static bool TestDatabaseDropTable(SqlConnection myConnection)
        {
        IdLibrary.TriResult testResult;
        SqlTransaction myTrans = null;

        logger.Info("TestDatabaseDropTable:1: Testing final DropTable");
        try
        {
        // and get rid of the used table.
        myTrans = myConnection.BeginTransaction();
        testResult = DropTable("PersonItem",myConnection, myTrans);
        if (testResult != IdLibrary.TriResult.SUCCESS)
            {
            logger.Info("TestDatabaseDropTable: Final drop of 'PersonItem' returned " + testResult + ", returning false");
            if (myTrans != null)
                {
                myTrans.Rollback();
                myTrans = null;
                }
            return false;
            }
        logger.Info("TestDatabaseDropTable: test completed successfully");
        myTrans.Commit();
        myTrans = null;
        return true;
        }
        catch(Exception ex)
        {
        logger.Error("TestDatabaseDropTable: got ex: " + ex);
        if (myTrans != null)
            {
            myTrans.Rollback();
            myTrans = null;
            return false;
            }
        return false;
        }
        } // TestDatabaseDropTable

    } // class PersonItem
} // namespace TallaVio
