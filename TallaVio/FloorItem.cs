/*
 * Holds one floor record made of two GUID strings and a list of child offices, and moves it
 * between memory, XML text or files, log output and a SQL Server table. The two levels are linked
 * by key: the offices of a floor are the OfficeList rows whose UpperID equals the floor's LowerID,
 * which is how select and delete reach the children. Each database write first runs SQL on this
 * class's own table and then hands the same connection, transaction, database name and credentials
 * to the matching OfficeList method for a table always named OfficeList. The create, drop, insert,
 * update and delete methods come in overloads that either fill in a fixed default database and
 * credentials or check that a passed connection and transaction exist before calling the full
 * form. Tester and TestDatabase drive these paths end to end in a fixed order.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;
using NLog;

namespace TallaVio
{
	/// <summary>
	/// XmlSerializer in ToXML and FromXML works through the public parameterless constructor and
	/// the three read/write Value properties, not through the private fields.
	/// </summary>
	[Serializable]
	public class FloorItem
	{
		/// <summary>
		/// Full type name including the namespace, as Type.ToString gives it.
		/// </summary>
		public static String CLASS_NAME = typeof(FloorItem).ToString();
		/// <summary>
		/// One NLog logger shared by all instances; every log line in this class goes through it at
		/// the level each call picks.
		/// </summary>
		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// GUID text for the upper key. It is stored, copied, logged, written and read back, but no
		/// select, update match or delete in this class filters on it.
		/// </summary>
		private String mUpperID = null;
		/// <summary>
		/// GUID text that keys this row: the update match, SqlSelectByLowerId and the
		/// DeleteRecordByLowerId overloads all match on it, and child offices are found by their
		/// UpperID equal to it.
		/// </summary>
		private String mLowerID = null;
		/// <summary>
		/// Child offices. Reset, both Set methods and SqlRead give it a new list; ToString, the
		/// Logit methods and every database method dereference it without a null check.
		/// </summary>
		private OfficeList mOffices = null;

		//
		// Properties
		//
		public String UpperIDValue {
			get { return mUpperID; }
			set { mUpperID = value; }
		}
		public String LowerIDValue {
			get { return mLowerID; }
			set { mLowerID = value; }
		}
		/// <summary>
		/// Unlike the Set methods, the setter keeps the caller's list itself, so later changes to
		/// that list show up in this object.
		/// </summary>
		public OfficeList OfficesValue {
			get { return mOffices; }
			set { mOffices = value; }
		}
		
		//
		// Constructors
		//
		public FloorItem()
		{
			// The parameterless path, which XmlSerializer also uses before filling properties,
			// always starts with both IDs set and a non-null empty offices list.
			Reset();
		}

		public FloorItem (String  aUpperID
,String  aLowerID
,OfficeList  aOffices
)
		{
			// Goes through Set, so the offices passed in are copied into a new OfficeList rather
			// than kept by reference.
			Set (aUpperID, aLowerID, aOffices);
		}

		//
		// Copy constructor
		//
		public FloorItem (FloorItem aItem)
		{
			// A null aItem throws NullReferenceException when Set reads its fields.
			Set (aItem);
		}

		//
		// Functions
		//
		public void Reset()
		{
			// The same fixed GUID text that BuildSample returns for an unknown sample number.
			mUpperID = "00000000-0000-0000-0000-000000000000";
			mLowerID = "00000000-0000-0000-0000-000000000000";
			mOffices = new OfficeList();
		}

		public void Set ( String  aUpperID
			    , String  aLowerID
			    , OfficeList  aOffices
			    )
		{
			// The ID strings are taken as given, null included; only the offices get a fresh copy.
			mUpperID = aUpperID;
			mLowerID = aLowerID;
			mOffices = new OfficeList (aOffices);
		}

		//
		// Set using another value
		//
		public void Set (FloorItem aFrom)
		{
			// Reads aFrom's private fields directly; ReadFile uses this to load a freshly
			// deserialized item into the current instance.
			mUpperID = aFrom.mUpperID;
			mLowerID = aFrom.mLowerID;
			mOffices = new OfficeList (aFrom.mOffices);
		}

		//
		// Get the value or return "null" if it is null
		//
		public static String ToStringP(FloorItem aValue)
		{
			if (aValue == null)
				return "null";
			return aValue.ToString();
		}

		//
		// Convert to string for simple types and have "null" for null
		// for convenience for logging.
		//
		public override String ToString()
		{
			// The offices text sits inside single quotes so its own commas can be told apart from
			// this item's fields; mOffices must be non-null here.
			return "mUpperID=" + mUpperID + ", mLowerID=" + mLowerID + ", mOffices='" + mOffices.ToString() + "'";
		}

		//
		// Format all members into a String for logging with indent prefix and header.
		//
		public void Logit (NLog.LogLevel aLevel, String aIndent, String aHeader)
		{
			// LogitToString does the level check and formatting; this only hands the text to the
			// class logger at aLevel.
			String v_String = LogitToString (aLevel, aIndent, aHeader);
			logger.Log (aLevel, v_String);
		}

			//
			// Format all members into a String for logging with indent prefix,
			// header, and linefeed.
			//
			public void LogitL (NLog.LogLevel aLevel, String aIndent, String aHeader)
			{
				// Same as Logit but with the short form, which leaves out LowerID and the offices.
				String v_String = LogitLToString (aLevel, aIndent, aHeader);
				logger.Log (aLevel, v_String);
			}

		//
		// Format all members into a String for logging with indent prefix and header.
		//
		public String LogitToString (NLog.LogLevel aLevel, String aIndent, String aHeader)
		{
            // When IdLibrary reports aLevel as not enabled the method returns at once, so the
            // nested offices formatting never runs.
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

			System.Text.StringBuilder v_Builder = new System.Text.StringBuilder();
			// Example with aIndent of two spaces and header H: gives "  H:", then "
			// FloorItem:", the IDs line at ten spaces, the offices block, and "      End of
			// FloorItem" with no trailing newline, so the caller decides the final line break.
			v_Builder.AppendLine (aIndent + aHeader);
			v_Builder.AppendLine (aIndent + "    FloorItem:");
			v_Builder.AppendLine (aIndent + "        mUpperID=" + mUpperID + ", mLowerID=" + mLowerID);
			// The offices block is indented eight spaces more than aIndent and carries its own
			// header; AppendLine puts the end line on a new line after it.
			v_Builder.AppendLine (mOffices.LogitToString(aLevel, aIndent + "        ", "mOffices:"));
			v_Builder.Append (aIndent + "    End of FloorItem");
			return v_Builder.ToString();
		}

		//
		// Format all members into a String for logging with indent prefix,
		// header, and linefeed.
		//
		public String LogitLToString (NLog.LogLevel aLevel, String aIndent, String aHeader)
		{
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

			System.Text.StringBuilder v_Builder = new System.Text.StringBuilder();
			// Short form: header, type line and UpperID only; LowerID and the offices are not
			// printed.
			v_Builder.AppendLine (aIndent + aHeader);
			v_Builder.AppendLine (aIndent + "    FloorItem:");
			v_Builder.AppendLine (aIndent + "        mUpperID=" + mUpperID);
			v_Builder.Append (aIndent + "    End of FloorItem");
			return v_Builder.ToString();
		}

		//
		// Serialize this object to an XML string
		//
		public String ToXML()
		{
			try
			{
				// Serializes the public Value properties, offices included, through a writer from
				// IdLibrary; sw.ToString returns the whole XML document.
				XmlSerializer xs = new XmlSerializer(typeof(FloorItem));
				using (StringWriter sw = new IdLibrary.Utf8StringWriter())
				{
					xs.Serialize(sw, this);
					return sw.ToString();
				}
			}
			catch (Exception e)
			{
				logger.Error("ToXML: Exception '" + e + "'");
				// Logged at Error and rethrown wrapped with the method name as message, so
				// WriteFile catches it and returns false.
				throw new Exception ("ToXML", e);
			}
		}

		//
		// Deserialize the xml file contents into this object.
		//
		//   Note: Static type can't be a non-static instance.
		//
		public FloorItem FromXML(String xml)
		{
			// Leaves this instance untouched: it returns a new FloorItem, or null when xml is null
			// or empty, and callers such as ReadFile copy the result in with Set.
			FloorItem item = null;

			if (xml != null && xml.Length > 0)
			{
				try
				{
					XmlSerializer xs = new XmlSerializer(typeof(FloorItem));
					// Malformed XML throws here; it is logged and rethrown wrapped rather than
					// turned into a null result.
					item = (FloorItem)xs.Deserialize(new StringReader(xml));
				}
				catch (Exception e)
				{
					logger.Error("FromXML: Got exception '" + e + "'");
					throw new Exception ("FromXML", e);
				}
			}

			//
			// Return the object.
			//
			return item;
		}

		//
		// Serialize this object to a file.
		//
		public Boolean WriteFile (String fileName)
		{
			// Writes ToXML's text to fileName, replacing any existing file; any failure, including
			// one thrown by ToXML, is logged at Info and reported as false instead of thrown.
			try
			{
				using StreamWriter wrFile = new StreamWriter(fileName);
				wrFile.Write (this.ToXML());
				wrFile.Close();
			}

			catch (Exception e)
			{
				logger.Info("WriteFile: Got exception '" + e + "'");
				return false;
			}

			return true;
		}

		//
		// Deserialize the serialized object file to restore it.
		//
		public Boolean ReadFile (String fileName)
		{
			try
			{
					// The whole file is read as one string and parsed by FromXML.
					StreamReader rdFile = new StreamReader(fileName);
					String bufferS = rdFile.ReadToEnd();
					rdFile.Close();

					FloorItem item = FromXML(bufferS);
					// Copies the parsed values into this instance. An empty file makes FromXML
					// return null, Set then throws NullReferenceException, and the catch below
					// turns that into false.
					this.Set (item);
			}

			catch (Exception e)
			{
				// A missing file, bad XML and an empty file all end here as false, logged only at
				// Info.
				logger.Info("ReadFile: Got exception '" + e + "'");
				return false;
			}

			return true;
		}

		//
		// Use-case test mechanism for testing outside any Database
		//
		// ! @return  boolean
		//
		public static Boolean Tester ()
		{
			// Runs construction, logging and an XML file round trip without a database, returning
			// false at the first step that throws or fails. The relative file name puts the file
			// in the process's current directory, overwritten on every run.
			String filename = "testFloor.xml";
			String upperValue = Guid.NewGuid().ToString();

			logger.Info("");
			logger.Info("Tester:1:");

			FloorItem fi2;
			FloorItem fi3;
			FloorItem fi4;
			try
			{
				fi3 = new FloorItem();
				// fi4 starts as a copy of fi2; replacing its UpperID changes only fi4, so the two
				// log outputs below differ in UpperID while each holds its own offices copy.
				fi2 = FloorItem.BuildSample(upperValue, 1);
				fi4 = new FloorItem(fi2);
				fi4.UpperIDValue = "2fb66340-1ef2-45aa-af15-dc0f3ca90afe";
			}
			catch(Exception ex)
			{
				logger.Error("Tester: Constructor test got ex: " + ex);
				return false;
			}

			try
			{
				logger.Info("Tester: ToStringP(fi2)=[" + FloorItem.ToStringP(fi2) + "]");

				logger.Info("");
				fi2.Logit (NLog.LogLevel.Info, "", "Tester: Logit without indent:");
				fi4.LogitL (NLog.LogLevel.Info, "   ", "Tester: LogitL with indent:");
			}
			catch(Exception ex)
			{
				logger.Error("Tester: Logit test got ex: " + ex);
				return false;
			}

			try
			{
				logger.Info("");
				// Round trip: fi2 is written, then read into the default-built fi3. No fields are
				// compared afterwards; true means only that neither step failed, and the logged
				// fi3 is for inspection by eye.
				Boolean isGood = fi2.WriteFile (filename);
				if (isGood == false)
				{
					logger.Info("Tester: WriteFile(" + filename + ") failed, returning false");
					return false;
				}

				isGood = fi3.ReadFile (filename);
				if (isGood == false)
				{
					logger.Info("Tester: Read " + filename + " failed, returning false");
					return false;
				}

				fi3.Logit (NLog.LogLevel.Info, "", "Tester: Read " + filename + ":");
			}
			catch(Exception ex)
			{
				logger.Error("Tester: Read/Write test got ex: " + ex);
				return false;
			}

			logger.Info("Tester: tests completed successfully");
			return true;
		}

		//
		// Building Sample/test record
		//
		public static FloorItem BuildSample (String aUpperValue, Int32 aValue)
		{
			// Sample numbers 1, 2 and 3 each return an item whose UpperID is aUpperValue and whose
			// LowerID is a fresh GUID, with offices from OfficeList.BuildSample; any other number
			// returns an item with the fixed GUID text and no offices.
			logger.Info("BuildSample: aUpperValue='" + aUpperValue + "'");

			Guid idGuid = Guid.NewGuid();
			// This one GUID is both passed to OfficeList.BuildSample and stored as the item's
			// LowerID, so both levels of the sample are built from the same key.
			String levelID = idGuid.ToString();

			if (aValue == 1)
			{
				// This one is used mostly
				String g1 = "028e1818-9a65-4bc5-9cba-d156ace96d69";
				String g2 = "6f060d42-be9b-4972-bdc3-aa129f224085";
				// The list from OfficeList.BuildSample is copied here and copied once more by the
				// constructor's Set.
				OfficeList subrecord1 = new OfficeList (OfficeList.BuildSample(levelID, aValue));

				FloorItem fi2 = new FloorItem (g1, g2, subrecord1);
				// These assignments replace the pair handed to the constructor, so the returned
				// item carries aUpperValue and levelID.
				fi2.UpperIDValue = aUpperValue;
				fi2.LowerIDValue = levelID;

				return fi2;
			}

			if (aValue == 2)
			{
				String g1 = "d5c8fd08-1491-4107-b68c-28357f927721";
				String g2 = "73ab5818-b3a3-4a23-909d-370a508a0ff4";
				OfficeList subrecord1 = new OfficeList (OfficeList.BuildSample(levelID, aValue));

				FloorItem fi2 = new FloorItem (g1, g2, subrecord1);
				fi2.UpperIDValue = aUpperValue;
				fi2.LowerIDValue = levelID;

				return fi2;
			}

			if (aValue == 3)
			{
				String g1 = "857c615b-caab-4373-a2f8-6424e4729fd4";
				String g2 = "e9a66883-c708-4dbe-9ac4-c36c859e15f0";
				OfficeList subrecord1 = new OfficeList (OfficeList.BuildSample(levelID, aValue));

				FloorItem fi2 = new FloorItem (g1, g2, subrecord1);
				fi2.UpperIDValue = aUpperValue;
				fi2.LowerIDValue = levelID;

				return fi2;
			}

			//
			// If we haven't found what we are looking for already, then whoops, this is an invalid arg.
			//
			return new FloorItem ("00000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000000", new OfficeList());
		}

		//
		// Method for modifying an already built test/sample object
		//
		public Boolean UpdateSample()
		{
			// Only the in-memory offices change; both IDs stay, so a later UpdateRecordByLowerId
			// still finds this row by LowerID. The result is whatever OfficeList.UpdateSample
			// reports.
			return mOffices.UpdateSample();
		}

		//
		//  Testing DB queries - Create Table
		//
		public static IdLibrary.TriResult CreateTable(String aTableName)
		{
			// Uses the fixed default database, user and password and passes no connection or
			// transaction.
			return CreateTable (aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public static IdLibrary.TriResult CreateTable(String aTableName, SqlConnection aConnection)
		{
			// A connection is required, but the full form is called with a null transaction.
			if (aConnection == null)
			{
				logger.Error("CreateTable: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return CreateTable (aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public static IdLibrary.TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			// Both a connection and a transaction are required; either one missing returns FAIL
			// before any SQL is built.
			if (aConnection == null)
			{
				logger.Error("CreateTable: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}

			if (aTrans == null)
			{
				logger.Error("CreateTable: Null transaction not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return CreateTable (aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public static IdLibrary.TriResult CreateTable(String aTableName, String aDbName, String aUserID, String aPassword)
		{
			// Explicit database and credentials, with no connection or transaction.
			return CreateTable (aTableName, null, null, aDbName, aUserID, aPassword);
		}

		public static IdLibrary.TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
		{
			try
			{
				IdLibrary.TriResult triResult;

				//
				// Generate the SQL that will install this table into a database.
				//
				String command1 = "CREATE TABLE " + aTableName + "(";
				// Example: aTableName FloorItem gives CREATE TABLE FloorItem(UpperID
				// UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID()),
				// with the name concatenated as is. The columns must stay GUID typed because
				// SqlRead reads them with GetGuid.
				String command2 = "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID()";
				String command3 = ")";
				String command = command1+command2+command3;

				triResult = IdLibrary.RunSqlNonQuery (command, aConnection, aTrans, aDbName, aUserID, aPassword);
				logger.Trace("CreateTable: RunSql returned " + triResult);
				// FAIL here returns before the offices table is touched; any other result is
				// dropped, because the method ends with the offices result.
				if (triResult == IdLibrary.TriResult.FAIL)
					return triResult;

				//
				// Now install an offices table
				//
				logger.Info("CreateTable:3: Calling OfficeList.CreateTable(OfficeList, aConnection, aTrans, aDbName, aUserID, aPassword)");
				// The child table name is always OfficeList whatever aTableName is, and it is
				// created with the same connection, transaction and credentials.
				triResult = OfficeList.CreateTable ("OfficeList", aConnection, aTrans, aDbName, aUserID, aPassword);
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("CreateTable: OfficeList.CreateTable() failed");
					return IdLibrary.TriResult.FAIL;
				}
				logger.Trace("CreateTable: OfficeList.CreateTable() returned " + triResult);

				return triResult;
			}
				
			catch (Exception ex)
			{
				logger.Error("CreateTable: Got ex: " + ex);
				// Exceptions from building or running either statement are logged and reported as
				// FAIL, never thrown to the caller.
				return IdLibrary.TriResult.FAIL;
			}
		}

		//
		//  Testing DB queries - Drop Table
		//
		public static IdLibrary.TriResult DropTable(String aTableName)
		{
			// Default database and credentials, no connection or transaction.
			return DropTable (aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public static IdLibrary.TriResult DropTable(String aTableName, SqlConnection aConnection)
		{
			// A connection is required; the full form gets a null transaction.
			if (aConnection == null)
			{
				logger.Error("CreateTable: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return DropTable (aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public static IdLibrary.TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			// Both a connection and a transaction are required before anything is dropped.
			if (aConnection == null)
			{
				logger.Error("DropTable: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}

			if (aTrans == null)
			{
				logger.Error("DropTable: Null transaction not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return DropTable (aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public static IdLibrary.TriResult DropTable(String aTableName, String aDbName, String aUserID, String aPassword)
		{
			// Explicit database and credentials, no connection or transaction.
			return DropTable (aTableName, null, null, aDbName, aUserID, aPassword);
		}

		public static IdLibrary.TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
		{
			try
			{
				IdLibrary.TriResult triResult;

				//
				// Generate the SQL that will drop this table from a database.
				//
				String command = "DROP TABLE dbo." + aTableName;

				triResult = IdLibrary.RunSqlNonQuery (command, aConnection, aTrans, aDbName, aUserID, aPassword);
				logger.Trace("DropTable: RunSql returned " + triResult);
				// FAIL on this table returns without dropping OfficeList; otherwise the OfficeList
				// drop runs next and its result is the one returned.
				if (triResult == IdLibrary.TriResult.FAIL)
					return triResult;

				//
				// Now drop an offices table
				//
				logger.Info("DropTable:3: Calling OfficeList.DropTable(OfficeList, aConnection, aTrans, aDbName, aUserID, aPassword)");
				triResult = OfficeList.DropTable ("OfficeList", aConnection, aTrans, aDbName, aUserID, aPassword);
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("DropTable: OfficeList.DropTable() failed(" + triResult + ")");
					return IdLibrary.TriResult.FAIL;
				}
				logger.Trace("DropTable: OfficeList.DropTable() returned " + triResult);

				return triResult;
			}
				
			catch (Exception ex)
			{
				logger.Error("DropTable: Got ex: " + ex);
				return IdLibrary.TriResult.FAIL;
			}
		}

		//
		// Escape a value for use inside a quoted SQL string literal
		//
		private static String SqlQuote(String aValue)
		{
			// Doubles each single quote so the value can sit inside a quoted literal in the built
			// SQL; example: ab'c becomes ab''c.
			if (aValue == null)
				return null;
			return aValue.Replace("'", "''");
		}

		//
		//  Testing DB queries - Insert Records
		//
		public IdLibrary.TriResult InsertRecord(String aTableName)
		{
			// Default database and credentials, no connection or transaction.
			return InsertRecord (aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public IdLibrary.TriResult InsertRecord(String aTableName, SqlConnection aConnection)
		{
			// A connection is required; the full form gets a null transaction.
			if (aConnection == null)
			{
				logger.Error("InsertRecord: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return InsertRecord (aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public IdLibrary.TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			// Both a connection and a transaction are required before the insert is built.
			if (aConnection == null)
			{
				logger.Error("InsertRecord: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}

			if (aTrans == null)
			{
				logger.Error("InsertRecord: Null transaction not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return InsertRecord (aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public IdLibrary.TriResult InsertRecord(String aTableName, String aDbName, String aUserID, String aPassword)
		{
			// Explicit database and credentials, no connection or transaction.
			return InsertRecord (aTableName, null, null, aDbName, aUserID, aPassword);
		}

		public IdLibrary.TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
		{
			try
			{
				IdLibrary.TriResult triResult;

				String cmdpart1 = "INSERT INTO " + aTableName + " (";
				String cmdpart2 = "UpperID, LowerID";
				String cmdpart3 = ") Values (";

				// Both IDs go in as quoted text that SQL Server converts to UNIQUEIDENTIFIER, so
				// each must be valid GUID text or the statement fails; example: IDs a and b give
				// Values ('a', 'b');
				String cmdpart4 = "'" + SqlQuote(mUpperID) + "', '" + SqlQuote(mLowerID) + "'";
				String cmdpart5 = ");";
				String command = cmdpart1+cmdpart2+cmdpart3+cmdpart4+cmdpart5;

				triResult = IdLibrary.RunSqlNonQuery (command, aConnection, aTrans, aDbName, aUserID, aPassword);
				logger.Info("InsertRecord:2: RunSqlNonQuery returned " + triResult);
				// The floor row is written before the offices; if the offices insert then fails,
				// the row stays unless the caller rolls back the shared transaction, as
				// TestDatabase does.
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("InsertRecord: SQL INSERT command failed");
					return IdLibrary.TriResult.FAIL;
				}


				logger.Info("InsertRecord:3: Calling mOffices.InsertRecord(OfficeList, aConnection, aTrans, aDbName, aUserID, aPassword)");
				// mOffices writes its own rows into the fixed OfficeList table using the same
				// connection, transaction and credentials.
				triResult = mOffices.InsertRecord("OfficeList", aConnection, aTrans, aDbName, aUserID, aPassword);
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("InsertRecord: " + mOffices + ".InsertRecord() failed");
					return IdLibrary.TriResult.FAIL;
				}
				logger.Trace("InsertRecord: " + mOffices + ".InsertRecord() returned " + triResult);


				return triResult;
			}
				
			catch (Exception ex)
			{
				logger.Error("InsertRecord: Got ex: " + ex);
				return IdLibrary.TriResult.FAIL;
			}
		}

		//
		//  Testing DB queries - Update Records
		//
		public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName)
		{
			// Default database and credentials, no connection or transaction.
			return UpdateRecordByLowerId (aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection)
		{
			// A connection is required; the full form gets a null transaction.
			if (aConnection == null)
			{
				logger.Error("UpdateRecordByLowerId: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return UpdateRecordByLowerId (aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			// Both a connection and a transaction are required before the update is built.
			if (aConnection == null)
			{
				logger.Error("UpdateRecordByLowerId: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}

			if (aTrans == null)
			{
				logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return UpdateRecordByLowerId (aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME");
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
		{
			// Explicit database and credentials, no connection or transaction.
			return UpdateRecordByLowerId (aTableName, null, null, aDbName, aUserID, aPassword);
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
		{
			try
			{
				IdLibrary.TriResult triResult;

				String cmdpart1 = "UPDATE " + aTableName + " SET ";
				// Both columns are set to the current in-memory values and the row is matched on
				// the current LowerID, so LowerID is rewritten to itself; example: LowerID x gives
				// WHERE LowerID ='x'. Changing mLowerID before the call makes it target a
				// different row.
				String cmdpart2 = "UpperID = '" + SqlQuote(mUpperID) + "', LowerID = '" + SqlQuote(mLowerID) + "'";

				String cmdpart3 = " WHERE LowerID =";
				String cmdpart4 = "'" + SqlQuote(mLowerID) + "'";
				String cmdpart5 = ";";
				String command = cmdpart1+cmdpart2+cmdpart3+cmdpart4+cmdpart5;

				triResult = IdLibrary.RunSqlNonQuery (command, aConnection, aTrans, aDbName, aUserID, aPassword);
				logger.Trace("UpdateRecordByLowerId: RunSqlNonQuery returned " + triResult);
				// Only FAIL stops here; any other result goes on to the offices, whose result is
				// returned.
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
					return IdLibrary.TriResult.FAIL;
				}


				logger.Info("UpdateRecordByLowerId:3: Calling mOffices.UpdateRecordByLowerId(OfficeList, aConnection, aTrans, aDbName, aUserID, aPassword)");
				// The offices are updated with the same connection, transaction, database name and
				// credentials as this row.
				triResult = mOffices.UpdateRecordByLowerId("OfficeList", aConnection, aTrans, aDbName, aUserID, aPassword);
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("UpdateRecordByLowerId: " + mOffices + ".UpdateRecord() failed");
					return IdLibrary.TriResult.FAIL;
				}
				logger.Trace("UpdateRecordByLowerId: " + mOffices + ".UpdateRecord() returned " + triResult);


				return triResult;
			}
				
			catch (Exception ex)
			{
				logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
				return IdLibrary.TriResult.FAIL;
			}
		}

		//
		//  Testing DB queries - Delete Records (by arbitrary where clause)
		//
		public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, String aWhereClause)
		{
			// Default database and credentials, no connection or transaction.
			return DeleteRecordByWhere (aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME", aWhereClause);
		}

		public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
		{
			// A connection is required; the full form gets a null transaction.
			if (aConnection == null)
			{
				logger.Error("DeleteRecordByWhere: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return DeleteRecordByWhere (aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME", aWhereClause);
		}

		public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aWhereClause)
		{
			// Both a connection and a transaction are required before anything is deleted.
			if (aConnection == null)
			{
				logger.Error("DeleteRecordByWhere: Null connection not allowed");
				return IdLibrary.TriResult.FAIL;
			}

			if (aTrans == null)
			{
				logger.Error("DeleteRecordByWhere: Null transaction not allowed");
				return IdLibrary.TriResult.FAIL;
			}
			return DeleteRecordByWhere (aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "CHANGE_ME", aWhereClause);
		}

		public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, String aDbName, String aUserID, String aPassword, String aWhereClause)
		{
			// Explicit database and credentials, no connection or transaction.
			return DeleteRecordByWhere (aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause);
		}

		/// <summary>
		/// Offices are deleted before this row runs its DELETE, and a FAIL from them returns before
		/// this row is touched. The offices are those of the rows aWhereClause selects.
		/// </summary>
		public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword, String aWhereClause)
		{
			try
			{
				//
				// Delete subrecords and then this record.
				//   This is important, because the database might not have a relational schema that would
				//   have done this properly, and after the delete we have lost the subrecordIDs and might
				//   never be able to delete them.
				//
				String subWhereClause = "UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ")";
				logger.Info("DeleteRecordByWhere:3: Calling mOffices.DeleteRecordByWhere(OfficeList, aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause)");
				IdLibrary.TriResult triResult = mOffices.DeleteRecordByWhere("OfficeList", aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause);
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("DeleteRecordByWhere: " + mOffices + ".DeleteRecord() failed");
					return IdLibrary.TriResult.FAIL;
				}
				logger.Trace("DeleteRecordByWhere: " + mOffices + ".DeleteRecord() returned " + triResult);


				//
				// Generate the SQL that will delete this record
				//
				String cmdpart1 = "DELETE FROM " + aTableName + " WHERE ";
				// The clause is inserted as raw SQL, so any values in it must already be quoted,
				// as the DeleteRecordByLowerId overloads do with SqlQuote.
				String cmdpart2 = aWhereClause;
				String cmdpart3 = ";";
				String command = cmdpart1+cmdpart2+cmdpart3;

				triResult = IdLibrary.RunSqlNonQuery (command, aConnection, aTrans, aDbName, aUserID, aPassword);
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
					return IdLibrary.TriResult.FAIL;
				}
				logger.Trace("DeleteRecordByWhere: RunSql returned " + triResult);

				return triResult;
			}
				
			catch (Exception ex)
			{
				logger.Error("DeleteRecordByWhere: Got ex: " + ex);
				return IdLibrary.TriResult.FAIL;
			}
		}

		//
		//  Testing DB queries - Delete Records (by Id)
		//
		public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName)
		{
			// Each DeleteRecordByLowerId overload builds a LowerID match from this instance and
			// hands it to the DeleteRecordByWhere overload with the same parameters, so its null
			// checks and defaults apply unchanged.
			return DeleteRecordByWhere (aTableName, "LowerID = '" + SqlQuote(mLowerID) + "'");
		}

		public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection)
		{
			// The connection-only form, so the delete runs with a null transaction.
			return DeleteRecordByWhere (aTableName, aConnection, "LowerID = '" + SqlQuote(mLowerID) + "'");
		}

		public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			// Both a connection and a transaction must be passed, or DeleteRecordByWhere returns
			// FAIL.
			return DeleteRecordByWhere (aTableName, aConnection, aTrans, "LowerID = '" + SqlQuote(mLowerID) + "'");
		}

		public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
		{
			// Explicit database and credentials with no connection or transaction.
			return DeleteRecordByWhere (aTableName, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'");
		}

		public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
		{
			// Full form with every parameter passed through; only the clause is built here.
			return DeleteRecordByWhere (aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'");
		}


		//
		//  Testing DB queries - Select Records
		//
		public SqlDataReader SqlOpen(String aTableName, SqlConnection aConnection, String aWhereClause)
		{
			//
			// Open a connection to the database
			//
			SqlDataReader myReader = null;
			try
			{
				//
				// Start of a SQL command that might be passed
				//   to the DB server. Since the person running
				//   this may not be able to log into the DB
				//   we need to log it so the customer can
				//   cut/paste and execute it remotely.
				//
				String cmdpart1 = "SELECT ";
				// Column order matters: SqlRead reads ordinal 0 as UpperID and ordinal 1 as
				// LowerID.
				String cmdpart2 = "UpperID, LowerID";

				String cmdpart3 = " FROM " + aTableName + " WHERE " + aWhereClause + ";";

				String command = cmdpart1 + cmdpart2 + cmdpart3;
				// The full statement is logged at Info before it runs.
				logger.Info("SqlOpen: command=[" + command + "]");
				// The command carries no transaction, so it can only run while no transaction is
				// open on aConnection; SqlClient rejects a command that lacks the connection's
				// pending transaction. TestDatabase therefore selects only after committing or
				// before beginning one.
				SqlCommand myCommand = new SqlCommand(command, aConnection);
				myReader = myCommand.ExecuteReader();

				// The caller owns the open reader and must close it before running another command
				// on the same connection.
				return myReader;
			}

			catch (Exception ex)
			{
				logger.Error("SqlOpen: Got ex: " + ex);
				if (myReader != null && !myReader.IsClosed)
					myReader.Close();
				// Any failure, such as a closed connection or a bad clause, gives null instead of
				// an exception.
				return null;
			}
		}

		//
		// Read a SQL result set into this object.
		// Return TriResult: SUCCESS, NOTFOUND, FAIL
		//
		public IdLibrary.TriResult SqlRead (SqlDataReader myReader)
		{
			// Reads at most one row into this object and returns SUCCESS, NOTFOUND or FAIL.
			IdLibrary.TriResult triResult = IdLibrary.TriResult.SUCCESS;
			Boolean goodRead;

			try
			{
				//
				// Store result buffer into this object
				//
				goodRead = myReader.Read();
				// No row gives NOTFOUND and leaves this object's fields as they were.
				if (goodRead == false)
					return IdLibrary.TriResult.NOTFOUND;

				// Only the first row is read; further matches are ignored. GetGuid needs
				// UNIQUEIDENTIFIER columns, and a NULL value throws and ends as FAIL.
				mUpperID = myReader.GetGuid(0).ToString();
				mLowerID = myReader.GetGuid(1).ToString();

				// Offices are emptied rather than read; SqlSelectByWhere fills them afterwards
				// through SqlSelectSubrecords.
				mOffices = new OfficeList();
				return triResult;
			}

			catch (Exception ex)
			{
				logger.Error("SqlRead: Got ex: " + ex);
				// The reader is closed here on failure; SqlSelectByWhere checks IsClosed before
				// closing it again.
				if (myReader != null && !myReader.IsClosed)
					myReader.Close();

				return IdLibrary.TriResult.FAIL;
			}

		}

		//
		// Select using a table name and a conn id.
		// This function is level 0, it calls the others.
		//   (probably ovbious) note: the DB name associated with the connection must match the DB name passed in.
		//
		public IdLibrary.TriResult SqlSelectByLowerId(String aTableName, SqlConnection aConnection)
		{
			// Example: mLowerID x gives the clause LowerID = 'x'; no other field is used to
			// search, and the read overwrites them all.
			return SqlSelectByWhere (aTableName, aConnection, "LowerID = '" + SqlQuote(mLowerID) + "'");
		}

		//
		// Select using an arbitrary wherclause.
		//
		public IdLibrary.TriResult SqlSelectByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
		{
			//
			// Open a connection to the database
			//
			SqlDataReader myReader = null;
			IdLibrary.TriResult triResult;

			try
			{
				//
				// Execute our "SQL select where clause" from within SqlOpen()
				//
				myReader = SqlOpen (aTableName, aConnection, aWhereClause);
				if (myReader == null)
					return IdLibrary.TriResult.FAIL;


				//
				// Now take the reader and read use it to process the results of our select via SqlRead()
				//
				triResult = SqlRead (myReader);


				//
				// Clean up the SQL query
				//
				if (myReader != null && !myReader.IsClosed)
					myReader.Close();


				//
				// If our select didn't get a valid result, we are done here right now. Note: Notfound is an error
				// since we are looking for an existing record.
				if (triResult != IdLibrary.TriResult.SUCCESS)
					return triResult;

				// The final result comes from the offices query, not from the floor read.
				return SqlSelectSubrecords (aConnection);
			}

			catch (Exception ex)
			{
				logger.Error("SqlSelectByWhere: Got ex: " + ex);
				if (myReader != null && !myReader.IsClosed)
					myReader.Close();

				return IdLibrary.TriResult.FAIL;
			}
		}

		//
		//  Select using another object's subrecords.
		//
		public IdLibrary.TriResult SqlSelectSubrecords(SqlConnection aConnection)
		{
			try
			{
				IdLibrary.TriResult triResult = IdLibrary.TriResult.SUCCESS;

				//
				// Create a where clause that is restricted
				// to matching subrecords only, the rest
				// are subsubrecords.
				//
				String whereClause2 = "UpperID = '" + SqlQuote(mLowerID) + "'";


				logger.Info("SqlSelectSubrecords:3: Calling mOffices.SqlSelectByWhere(OfficeList, aConnection, whereClause)");
				triResult = mOffices.SqlSelectByWhere ("OfficeList", aConnection, whereClause2);
				// Only FAIL is logged as an error; any other result from the offices is returned
				// unchanged.
				if (triResult == IdLibrary.TriResult.FAIL)
				{
					logger.Error("SqlSelectSubrecords: mOffices.SqlSelectByWhere() failed");
					return IdLibrary.TriResult.FAIL;
				}
				logger.Trace("SqlSelectSubrecords: mOffices.SqlSelectByWhere() returned " + triResult);
				return triResult;
			}
				
			catch (Exception ex)
			{
				logger.Error("SqlSelectSubrecords: Got ex: " + ex);
				return IdLibrary.TriResult.FAIL;
			}
		}


		//
		//  See if we can talk to Database as expected.
		//  Init the DB, create some test records, query the test records,
		//  update the test records, query the recordset again, delete the test records.
		//  This leaves the database back in its original configuration.
		//
		public static Boolean TestDatabase (Boolean aDeleteAtEnd, String aDbName, String aUserID, String aPassword)
		{
			// Runs build, open, drop, create, insert, select, update, select and optional cleanup
			// in that order on one connection. Each write step gets its own transaction, committed
			// before the following select, because SqlOpen's command carries no transaction. Each
			// failure after the connection opens closes it and returns false.
			SqlConnection mySqlConn = null;
			SqlTransaction myTrans = null;

			IdLibrary.TriResult triResult;
			FloorItem fi1;
			String whereClause1;

			//
			// Build/create a sample test record to work with
			//
			Guid idGuid = Guid.NewGuid();
			String guidS = idGuid.ToString();

			logger.Info("");
			logger.Info("TestDatabase:1:");
			try
			{
				fi1 = FloorItem.BuildSample(guidS, 1);
				fi1.Logit (NLog.LogLevel.Info, "", "TestDatabase: Sample record:");
			}

			catch (Exception ex)
			{
				logger.Error("TestDatabase: Build sample record test got ex: " + ex);
				return false;
			}


			//
			// Open DB
			//
			logger.Info("TestDatabase:2: Testing OpenDb");
			try
			{
				// A null connection is handled like an exception: logged and reported as false.
				mySqlConn = IdLibrary.OpenDbConnection (null, aDbName, aUserID, aPassword);

				if (mySqlConn == null)
				{
					logger.Error("TestDatabase: Can't open connection to database '" + aDbName + "'");
					return false;
				}
			}

			catch (Exception ex)
			{
				logger.Error("TestDatabase: Open test got ex: " + ex);
				return false;
			}


			//
			// First, remove the test table if it is already there (remove leftovers from last time)
			//
			logger.Info("TestDatabase:3: Testing initial DropTable");
			try
			{
				myTrans = mySqlConn.BeginTransaction();
				// Tables left over from an earlier run are dropped first; an error here is only
				// logged, and the transaction is still committed so the create step can go on.
				triResult = FloorItem.DropTable ("FloorItem", mySqlConn, myTrans);
				if (IdLibrary.AnyIdError(triResult))
				{
					logger.Info("TestDatabase: Initial drop of 'FloorItem' returned " + triResult + ", ignore");
				}
				else
				{
					logger.Info("TestDatabase: Initial drop of 'FloorItem' returned " + triResult);
				}
				myTrans.Commit();
				myTrans = null;
			}

			catch (Exception ex)
			{
				logger.Error("TestDatabase: DropTable test got ex: " + ex);
				if (myTrans != null)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				mySqlConn.Close();
				return false;
			}


			logger.Info("TestDatabase:4: Testing CreateTable");
			try
			{
				myTrans = mySqlConn.BeginTransaction();
				// Creates this table and then the OfficeList table; any error rolls the
				// transaction back and ends the test.
				triResult = FloorItem.CreateTable ("FloorItem", mySqlConn, myTrans);
				logger.Info("TestDatabase: CreateTable test returned " + triResult);

				if (IdLibrary.AnyIdError(triResult))
				{
					logger.Info("TestDatabase: Create of 'FloorItem' failed (Cnt=" + triResult + ")");
					myTrans.Rollback();
					myTrans = null;
					mySqlConn.Close();
					return false;
				}

				logger.Info("TestDatabase: Create of 'FloorItem' success");
				myTrans.Commit();
				myTrans = null;
			}

			catch (Exception ex)
			{
				logger.Error("TestDatabase: CreateTable test got ex: " + ex);
				if (myTrans != null)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				mySqlConn.Close();
				return false;
			}


			//
			// Insert the sample test record into the built table
			//
			logger.Info("TestDatabase:5: Testing InsertRecord");
			try
			{
				//
				// Test SelectRecord to verify no record labelled with this id exits yet.
				//
				FloorItem fi2 = new FloorItem();
				// Only LowerID is set, which is all SqlSelectByLowerId searches on.
				fi2.mLowerID = fi1.mLowerID;
				triResult = fi2.SqlSelectByLowerId ("FloorItem", mySqlConn);
				logger.Info("TestDatabase:5.1: SqlSelectByLowerId returned " + triResult);
				// Any result other than NOTFOUND, FAIL included, ends the test before the insert
				// is tried.
				if (triResult != IdLibrary.TriResult.NOTFOUND)
				{
					logger.Info("TestDatabase:5.2: Already a " + fi1.mLowerID + " record in db. Insert will fail");
					mySqlConn.Close();
					return false;
				}


				myTrans = mySqlConn.BeginTransaction();
				// Inserts the floor row and its sample offices in one transaction, committed only
				// when no error is reported.
				triResult = fi1.InsertRecord ("FloorItem", mySqlConn, myTrans);
				if (IdLibrary.AnyIdError(triResult))
				{
					logger.Info("TestDatabase: Insert record 1 for 'FloorItem' failed (Cnt=" + triResult + ")");
					myTrans.Rollback();
					myTrans = null;
					mySqlConn.Close();
					return false;
				}
				myTrans.Commit();
				myTrans = null;

				//
				// Test SelectRecord to verify the insert is working
				//
				fi2 = new FloorItem();
				fi2.mLowerID = fi1.mLowerID;
				// Reading back into a fresh object checks that the row and its offices can be
				// loaded; SUCCESS is required.
				triResult = fi2.SqlSelectByLowerId ("FloorItem", mySqlConn);
				if (triResult != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabase:5.4: Failed to get " + fi1.mLowerID + " record from db.");
					mySqlConn.Close();
					return false;
				}

				// Log it
				fi2.Logit (NLog.LogLevel.Info, "", "TestDatabase: After insert:");

			}

			catch (Exception ex)
			{
				logger.Error("TestDatabase: InsertRecord test got ex: " + ex);
				if (myTrans != null)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				mySqlConn.Close();
				return false;
			}


			//
			// Modify it and update
			//
			logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
			try
			{
				// Built from LowerID without SqlQuote; BuildSample fills it with GUID text, which
				// holds no quotes.
				whereClause1 = "LowerID = '" + fi1.mLowerID + "'";
				// Changes only the in-memory offices; the IDs stay, so the update below still
				// targets the inserted row.
				Boolean goodTest = fi1.UpdateSample();
				if (goodTest == false)
				{
					logger.Info("TestDatabase: Update Sample for 'FloorItem' failed ");
					mySqlConn.Close();
					return false;
				}

				// Log it - compare with what it should be after this update
				fi1.Logit (NLog.LogLevel.Info, "", "TestDatabase: After update sample:");


				myTrans = mySqlConn.BeginTransaction();
				triResult = fi1.UpdateRecordByLowerId ("FloorItem", mySqlConn, myTrans);
				// Any result but SUCCESS fails this step.
				if (triResult != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabase: Update record 1 for 'FloorItem' failed (Cnt=" + triResult + ")");
					myTrans.Rollback();
					mySqlConn.Close();
					return false;
				}
				myTrans.Commit();
				myTrans = null;

				//
				// Test select to verify the update is working
				//
				FloorItem fi2 = new FloorItem();
				fi2.mLowerID = fi1.mLowerID;
				// A fresh object is loaded with the same clause so its logged offices can be
				// compared with fi1's updated ones.
				triResult = fi2.SqlSelectByWhere ("FloorItem", mySqlConn, whereClause1);
				if (triResult != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabase:6.4: Failed to get " + fi1.mLowerID + " record from db.");
					mySqlConn.Close();
					return false;
				}

				// Log it - compare with what it should be after this update
				fi2.Logit (NLog.LogLevel.Info, "", "TestDatabase: After update:");

			}

			catch (Exception ex)
			{
				logger.Error("TestDatabase: UpdateRecord test got ex: " + ex);
				if (myTrans != null)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				mySqlConn.Close();
				return false;
			}


			//
			// Clean up the test record and table if requested
			//
			if (aDeleteAtEnd == true)
			{
				// Cleanup runs only when asked: first the record and its offices, then both
				// tables. Each helper handles its own transaction and leaves closing the
				// connection to this method.
				Boolean goodDelete = TestDatabaseFinalRecordDelete(mySqlConn, fi1, whereClause1);

				if (goodDelete == false)
				{
					logger.Info("TestDatabase: TestDatabaseFinalRecordDelete() failed");
					mySqlConn.Close();
					return false;
				}

				goodDelete = TestDatabaseDropTable(mySqlConn);
				if (goodDelete == false)
				{
					logger.Info("TestDatabase: TestDatabaseDropTable() failed");
					mySqlConn.Close();
					return false;
				}
				
			}

			logger.Info("TestDatabase: tests completed successfully");
			mySqlConn.Close();
			return true;
		}

		//
		//  Delete a test record if requested to clean up behind ourselves
		//
		public static Boolean TestDatabaseFinalRecordDelete(SqlConnection myConnection, FloorItem fi1, String whereClause)
		{
			IdLibrary.TriResult triResult;
			FloorItem fi2;
			SqlTransaction myTrans = null;

			logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByWhere");
			try
			{
				myTrans = myConnection.BeginTransaction();
				// Deletes the offices of the matched rows, then the rows, in one transaction
				// committed only on SUCCESS.
				triResult = fi1.DeleteRecordByWhere ("FloorItem", myConnection, myTrans, whereClause);
				if (triResult != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabaseFinalTableDelete: Delete record for 'FloorItem' failed (Cnt=" + triResult + ")");
					if (myTrans != null)
					{
						myTrans.Rollback();
						myTrans = null;
					}
				return false;
				}
				myTrans.Commit();
				myTrans = null;

				//
				// Verify this is deleted
				//
				fi2 = new FloorItem();
				fi2.mLowerID = fi1.mLowerID;
				// After the commit, a select with the same clause must report NOTFOUND; a found
				// row is logged at Error and the result is false.
				triResult = fi2.SqlSelectByWhere ("FloorItem", myConnection, whereClause);
				if (triResult != IdLibrary.TriResult.NOTFOUND)
				{
					fi2.Logit (NLog.LogLevel.Error, "", "TestDatabaseFinalRecordDelete: Record was supposed to be deleted:");
					return false;
				}

				return true;
			}

			catch (Exception ex)
			{
				logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByWhere test got ex: " + ex);
				if (myTrans != null)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				return false;
			}
		}

		//
		//  Drop the test table if requested to clean up behind ourselves
		//
		public static Boolean TestDatabaseDropTable(SqlConnection myConnection)
		{
			IdLibrary.TriResult triResult;
			SqlTransaction myTrans = null;

			logger.Info("TestDatabaseDropTable:1: Testing final DropTable");
			try
			{
				myTrans = myConnection.BeginTransaction();
				// Unlike the initial drop in TestDatabase, anything but SUCCESS here rolls back
				// and returns false.
				triResult = FloorItem.DropTable ("FloorItem", myConnection, myTrans);
				if (triResult != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabaseDropTable: Final drop of 'FloorItem' returned " + triResult + ", returning false");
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

			catch (Exception ex)
			{
				logger.Error("TestDatabaseDropTable: got ex: " + ex);
				if (myTrans != null)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				return false;
			}
		}

	}
}
