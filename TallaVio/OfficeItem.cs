/*
 * Holds one office record (two identifier strings, a room number, and nested computer, phone and
 * occupant subrecords) and moves it between memory, XML text and files, log text and SQL Server
 * tables. Constructors, Reset and Set fill the six fields; Set builds new container objects from
 * the ones it is given. XML goes through XmlSerializer over the public ...Value properties, and
 * ReadFile parses a file into a temporary item before copying it into this one. The SQL methods
 * build statement text by concatenation, act on the OfficeItem row, then cascade to the fixed
 * child tables ComputerList, PhoneList and PersonItem, whose rows are matched by their UpperID
 * against this row's LowerID. Deletes run children first. Tester and TestDatabase drive these
 * paths end to end and report through the log.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Data.SqlClient;
using NLog;
namespace TallaVio
{
  using TriResult = IdLibrary.TriResult;

  /// <summary>
  /// The attribute marks the class for runtime serialization. The XML methods use XmlSerializer
  /// instead, which needs the public parameterless constructor and the public read/write properties
  /// below.
  /// </summary>
  [Serializable()]
    public class OfficeItem
    {
        /// <summary>
        /// Type.ToString returns the namespace-qualified name, so this holds "TallaVio.OfficeItem".
        /// XmlSerializer skips static fields, so it never appears in the XML.
        /// </summary>
        public static string CLASS_NAME = typeof(OfficeItem).ToString();

        /// <summary>
        /// One NLog logger, named after this class, shared by every instance and by the static
        /// table and test methods.
        /// </summary>
        static private NLog.Logger logger = LogManager.GetCurrentClassLogger();

        //Instance Data:
        private string mUpperID;
        /// <summary>
        /// LowerID identifies this row. Update, single-row delete and select all match on it, and
        /// child rows are found by their UpperID being equal to it. The UpperID field above is
        /// stored, copied and written to SQL, but no statement in this class matches on it.
        /// </summary>
        private string mLowerID;
        /// <summary>
        /// The three container fields are set to fresh objects by Reset, Set and SqlRead. ToString,
        /// Logit and the SQL cascades dereference them without null checks, so assigning null
        /// through a property makes those calls throw.
        /// </summary>
        private ComputerList mComputers;
        private PhoneList mPhones;
        private PersonItem mOccupant;
        private string mRoomNumber;

        //Accessors:
        public string UpperIDValue
        {
            // XmlSerializer reads and writes these public properties, not the private fields, and
            // uses each property name as the XML element name. Renaming a property means XML
            // written under the old name no longer fills that field on FromXML.
            get { return mUpperID; }
            set { mUpperID = value; }
        }
        public string LowerIDValue
        {
            get { return mLowerID; }
            set { mLowerID = value; }
        }
        public ComputerList ComputersValue
        {
            get { return mComputers; }
            set { mComputers = value; }
        }
        public PhoneList PhonesValue
        {
            get { return mPhones; }
            set { mPhones = value; }
        }
        public PersonItem OccupantValue
        {
            get { return mOccupant; }
            set { mOccupant = value; }
        }
        public string RoomNumberValue
        {
            get { return mRoomNumber; }
            set { mRoomNumber = value; }
        }

        //OfficeItem: Constructors:
        public OfficeItem()
        {
            // XmlSerializer calls this constructor before applying the elements it finds. Any
            // property missing from the XML therefore keeps the Reset value instead of null.
            Reset();
        } //OfficeItem: Default constructor

        public OfficeItem(string aUpperID, string aLowerID, ComputerList aComputers, PhoneList aPhones, PersonItem aOccupant, string aRoomNumber)
        {
            // Goes through Set, so the containers stored are new objects built from the arguments,
            // not the caller's own instances.
            Set(aUpperID, aLowerID, aComputers, aPhones, aOccupant, aRoomNumber);
        } //OfficeItem: Class constructor from field values

        public OfficeItem(OfficeItem aItem)
        {
            // Reads aItem's fields directly, so a null aItem throws NullReferenceException.
            Set(aItem);
        } //OfficeItem: Class constructor from another object


        //OfficeItem: Methods:
        public void Reset()
        {
            // Fixed default identifier text and room text. BuildSample's fallback branch passes
            // the same literals, so its scalar fields match a Reset item.
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            // Empty containers are created so that ToString, Logit and the SQL cascades have an
            // object to call on a freshly constructed item.
            mComputers = new ComputerList();
            mPhones = new PhoneList();
            mOccupant = new PersonItem();
            mRoomNumber = "unused";
        } //OfficeItem: Reset:

        public void Set(string aUpperID, string aLowerID, ComputerList aComputers, PhoneList aPhones, PersonItem aOccupant, string aRoomNumber)
        {
            // Strings are assigned directly because they are immutable. Each container is rebuilt
            // through its copy constructor, so later edits to the caller's container object do not
            // replace the one held here.
            mUpperID = aUpperID;
            mLowerID = aLowerID;
            mComputers = new ComputerList(aComputers);
            mPhones = new PhoneList(aPhones);
            mOccupant = new PersonItem(aOccupant);
            mRoomNumber = aRoomNumber;
        } //OfficeItem: Set from field values:

        public void Set(OfficeItem aFrom)
        {
            // Reads another instance's private fields, which C# allows inside the same class. A
            // null aFrom throws NullReferenceException, and ReadFile relies on this to report a
            // failed parse as false.
            mUpperID = aFrom.mUpperID;
            mLowerID = aFrom.mLowerID;
            mComputers = new ComputerList(aFrom.mComputers);
            mPhones = new PhoneList(aFrom.mPhones);
            mOccupant = new PersonItem(aFrom.mOccupant);
            mRoomNumber = aFrom.mRoomNumber;
        } //OfficeItem.Set();

        /// <summary>
        /// Null-tolerant wrapper: a null item prints as "null" instead of throwing, which is why
        /// the test logging calls this and not ToString.
        /// </summary>
        public static string ToStringP(OfficeItem aValue)
        {
            if (aValue == null)
                return ("null");
            return (aValue.ToString());
        } //OfficeItem: ToStringP:

        public override string ToString()
        {
            // Produces one line, for example "mUpperID=U, mLowerID=L, mComputers='...',
            // mPhones='...', mOccupant='...', mRoomNumber='aaa'". The container text comes from
            // each container's own ToString.
            return ("mUpperID=" + mUpperID +
              ", mLowerID=" + mLowerID +
              ", mComputers='" + mComputers.ToString() + "'" +
              ", mPhones='" + mPhones.ToString() + "'" +
              ", mOccupant='" + mOccupant.ToString() + "'" +
              ", mRoomNumber='" + mRoomNumber + "'");
        } //OfficeItem: ToString:

        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Builds the full multi-line block and hands it to NLog at the same level. When the
            // level gate in LogitToString fails, the text passed on is empty.
            String outStr = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, outStr);
        }


        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Same as Logit but uses the short form, which shows only the header and UpperID.
            String outStr = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, outStr);

        } //OfficeItem:LogitL()

        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            // IdLibrary.WithinLoggerLevel decides whether the level is active. When it is not, no
            // text is built, which avoids walking the child containers for output that would be
            // discarded.
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return ("");

            System.Text.StringBuilder retStr = new System.Text.StringBuilder();
            // Layout for aIndent "  ": the header at two spaces, "OfficeItem:" at six, field lines
            // at ten, and "End of OfficeItem" at six with no trailing newline.
            retStr.AppendLine(aIndent + aHeader);

            retStr.AppendLine(aIndent + "    OfficeItem:");
            retStr.AppendLine(aIndent + "        mUpperID=" + mUpperID +
              ", mLowerID=" + mLowerID);
            // Each child renders its own block with the indent deepened by eight spaces and a
            // header naming the field, so nested records line up under this item.
            retStr.AppendLine(mComputers.LogitToString(aLevel, aIndent + "        ", "mComputers:"));
            retStr.AppendLine(mPhones.LogitToString(aLevel, aIndent + "        ", "mPhones:"));
            retStr.AppendLine(mOccupant.LogitToString(aLevel, aIndent + "        ", "mOccupant:"));
            retStr.AppendLine(aIndent + "        mRoomNumber='" + mRoomNumber + "'");

            retStr.Append(aIndent + "    End of OfficeItem");
            return (retStr.ToString());
        } //OfficeItem:LogitToString()

        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return ("");

            System.Text.StringBuilder retStr = new System.Text.StringBuilder();
            retStr.AppendLine(aIndent + aHeader);

            retStr.AppendLine(aIndent + "    OfficeItem:");
            // The short form writes only UpperID. The children and the other scalars are left out,
            // which keeps LogitL to a single identifying line.
            retStr.AppendLine(aIndent + "        mUpperID=" + mUpperID);

            retStr.Append(aIndent + "    End of OfficeItem");
            return (retStr.ToString());
        } //OfficeItem:LogitLToString()


        //OfficeItem: toXML:
        public string ToXML()
        {
            try
            {
                // A new serializer is built for each call from typeof(OfficeItem). It covers the
                // public properties, including the nested container types.
                XmlSerializer classSerializer = new XmlSerializer(typeof(OfficeItem));
                // The StringWriter type comes from IdLibrary. The encoding named in the emitted
                // XML declaration is taken from this writer's Encoding property.
                using (StringWriter sww = new IdLibrary.Utf8StringWriter())
                {
                    classSerializer.Serialize(sww, this);
                    return sww.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any serializer failure is logged with its full text and rethrown wrapped under
                // the message "ToXML". Callers such as WriteFile must catch it.
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        } //OfficeItem: toXML

        //OfficeItem: fromXML:
        public OfficeItem FromXML(string xml)
        {
            // Does not touch this instance; it returns a separate new object. A null or empty xml
            // skips parsing and returns null without throwing.
            OfficeItem newObj = null;
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer classSerializer = new XmlSerializer(typeof(OfficeItem));
                    StringReader sr = new StringReader(xml);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Prohibiting DTDs makes the reader throw an XmlException on any document
                    // containing one. That exception is caught below and rethrown as "FromXML".
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader xr = XmlReader.Create(sr, settings))
                    {
                        // Deserialize runs the parameterless constructor (so Reset defaults apply)
                        // and then sets each property found in the XML.
                        newObj = (OfficeItem)classSerializer.Deserialize(xr);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return (newObj);
        } //OfficeItem: fromXML

        public bool WriteFile(string fileName)
        {
            try
            {
                // throws IOException
                using StreamWriter outp = new StreamWriter(fileName);
                // The StreamWriter constructor has already created or truncated the file when
                // ToXML runs. If serialization throws, the file is left empty and the method
                // returns false.
                outp.Write(this.ToXML());
                outp.Close();
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level and reported as false rather than thrown, so
                // callers must check the return value.
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return (false);
            } //try
            return (true);
        } //OfficeItem: WriteFile:

        public bool ReadFile(string fileName)
        {
            try
            {
                // throws IOException
                StreamReader inp = new StreamReader(fileName);
                // Reads the whole file as one string before parsing.
                String xmlTxt = inp.ReadToEnd();
                inp.Close();
                // An empty file makes FromXML return null, and Set(null) then throws. The catch
                // turns that into false, and this instance keeps its earlier values.
                OfficeItem classItem = this.FromXML(xmlTxt);
                // Copies the parsed values into this instance through Set, so the object reference
                // held by callers stays the same.
                this.Set(classItem);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return (false);
            } //try
            return (true);
        } //OfficeItem: ReadFile:

        public static bool Tester()
        {
            // Relative name, so the file is written in the process's current directory and
            // overwritten on each run.
            String fileName = "testOffice.xml";
            bool isGood;
            OfficeItem fi1, fi2, fi3;
            String upperValue = Guid.NewGuid().ToString();
            logger.Info("");
            logger.Info("Tester:1:");
            // Test constructors:
            try
            {
                fi1 = new OfficeItem();
                // fi2 is a filled sample. fi3 is a copy of it that differs in UpperID, giving the
                // logging calls below two distinct records to show.
                fi2 = BuildSample(upperValue, 1);
                fi3 = new OfficeItem(fi2);
                fi3.UpperIDValue = "a1cc738f-5251-4017-b0d4-48c2c5070d18";
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return (false);
            } //try

            // Test methods:
            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
                logger.Info("");
                // Exercises both log formats: fi2 in full with no indent, and fi3 in the short
                // form indented three spaces.
                fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:");
                fi3.LogitL(LogLevel.Info, "   ", "Tester: LogitL with indent:");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return (false);
            } //try


            // Test read/write:
            try
            {
                logger.Info("");
                // Round trip: fi2 is written as XML, then read back into the default-constructed
                // fi1.
                isGood = fi2.WriteFile(fileName);
                if (isGood == false)
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return (false);
                }
                isGood = fi1.ReadFile(fileName);
                if (isGood == false)
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return (false);
                }
                // The read-back record is only logged, not compared with fi2. True therefore means
                // the write and read calls succeeded, not that the values matched.
                fi1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return (false);
            } //try
            logger.Info("Tester: tests completed successfully");
            return (true);
        } //OfficeItem: Tester:


        public static OfficeItem BuildSample(string aUpperValue, int aValue)
        {
            // aValue picks one of three fixed sample sets; any other number yields a default-like
            // item.
            logger.Info("BuildSample: aUpperValue='" + aUpperValue + "'");
            // A fresh identifier for each call. It becomes the item's LowerID and is also the
            // value passed to every child's BuildSample.
            String lowerValue = Guid.NewGuid().ToString();
            if (aValue == 1)
            {
                // These literal IDs reach the constructor but are replaced right after
                // construction by aUpperValue and lowerValue.
                String lUpperID = "07e538a6-3f11-4216-b67f-952a41fdfab0";
                String lLowerID = "681f3cea-dc7c-4926-8d97-4c39d668c5be";
                // Each child sample is built by its own class and then copied twice: once by the
                // copy constructor here and again inside this class's Set.
                ComputerList lComputers = new ComputerList(ComputerList.BuildSample(lowerValue, aValue));
                PhoneList lPhones = new PhoneList(PhoneList.BuildSample(lowerValue, aValue));
                PersonItem lOccupant = new PersonItem(PersonItem.BuildSample(lowerValue, aValue));
                String lRoomNumber = "aaa";

                OfficeItem newItem = new OfficeItem(lUpperID, lLowerID, lComputers, lPhones, lOccupant, lRoomNumber);
                newItem.UpperIDValue = aUpperValue;
                newItem.LowerIDValue = lowerValue;
                return (newItem);
            }
            if (aValue == 2)
            {
                String lUpperID = "faf7d4fa-21ec-42f4-a734-02c6df479a6a";
                String lLowerID = "33a16121-37a8-46db-a6e8-3da9403910c9";
                ComputerList lComputers = new ComputerList(ComputerList.BuildSample(lowerValue, aValue));
                PhoneList lPhones = new PhoneList(PhoneList.BuildSample(lowerValue, aValue));
                PersonItem lOccupant = new PersonItem(PersonItem.BuildSample(lowerValue, aValue));
                String lRoomNumber = "bbb";

                OfficeItem newItem = new OfficeItem(lUpperID, lLowerID, lComputers, lPhones, lOccupant, lRoomNumber);
                newItem.UpperIDValue = aUpperValue;
                newItem.LowerIDValue = lowerValue;
                return (newItem);
            }
            if (aValue == 3)
            {
                String lUpperID = "aff7f2f9-8716-4576-9c2c-2c2ed04260ed";
                String lLowerID = "def098f7-af00-484c-94b2-10ce9c47a2ef";
                ComputerList lComputers = new ComputerList(ComputerList.BuildSample(lowerValue, aValue));
                PhoneList lPhones = new PhoneList(PhoneList.BuildSample(lowerValue, aValue));
                PersonItem lOccupant = new PersonItem(PersonItem.BuildSample(lowerValue, aValue));
                String lRoomNumber = "ccc";

                OfficeItem newItem = new OfficeItem(lUpperID, lLowerID, lComputers, lPhones, lOccupant, lRoomNumber);
                newItem.UpperIDValue = aUpperValue;
                newItem.LowerIDValue = lowerValue;
                return (newItem);
            }
            // Fallback for aValue outside 1 to 3: empty containers with the same scalar values
            // that Reset uses.
            return (new OfficeItem("00000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000000", 
            new ComputerList(), new PhoneList(), new PersonItem(), "unused"));
        } //OfficeItem:BuildSample():

        public bool UpdateSample()
        {
            // Only the computer list is changed. TestDatabase depends on this for the update step,
            // and its result is the value returned here.
            return (mComputers.UpdateSample());
        } //OfficeItem:UpdateSample()

        public static TriResult CreateTable(string aTableName)
        {
            // First of five overloads. It passes no connection or transaction and uses the default
            // database name and credentials.
            return (CreateTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:CreateTable:1:

        public static TriResult CreateTable(string aTableName, SqlConnection aConnection)
        {
            // With a connection but no transaction, a null connection is refused here before any
            // SQL is built.
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return (TriResult.FAIL);
            }
            return (CreateTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:CreateTable:2:

        public static TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return (TriResult.FAIL);
            }
            // Both objects are required here, so commands issued through this overload run inside
            // the caller's transaction.
            if (aTrans == null)
            {
                logger.Error("CreateTable: Null transaction not allowed");
                return (TriResult.FAIL);
            }
            return (CreateTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:CreateTable:3:

        public static TriResult CreateTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            // Explicit database name and credentials, with no connection or transaction.
            return (CreateTable(aTableName, null, null, aDbName, aUserID, aPassword));
        } //OfficeItem:CreateTable:4:

        public static TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult lRes;
                // Create command:
                string comTableCreateB = ("CREATE TABLE " + aTableName + "(");
                // Defines the parent table's columns. For aTableName "OfficeItem" the full
                // statement is "CREATE TABLE OfficeItem(UpperID UNIQUEIDENTIFIER DEFAULT NEWID(),
                // LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), RoomNumber varchar(255))".
                string comTableCreateM = ("UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), RoomNumber varchar(255)");
                string comTableCreateE = (")");
                string comTableCreateComplete = comTableCreateB + comTableCreateM + comTableCreateE;

                // Only FAIL stops the sequence. Any other TriResult lets the child tables be
                // created, and then only their own results are checked.
                lRes = IdLibrary.RunSqlNonQuery(comTableCreateComplete, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("CreateTable: RunSql returned " + lRes);
                if (lRes == TriResult.FAIL)
                    return (lRes);

                // Create subrecord tables:
                logger.Info("CreateTable:3: Calling ComputerList.CreateTable(ComputerList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                // Child table names are fixed, whatever aTableName is. Creating two OfficeItem
                // tables under different names would attempt to create ComputerList, PhoneList and
                // PersonItem twice.
                lRes = ComputerList.CreateTable("ComputerList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("CreateTable: ComputerList.CreateTable() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("CreateTable: ComputerList.CreateTable() returned " + lRes);
                logger.Info("CreateTable:3: Calling PhoneList.CreateTable(PhoneList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = PhoneList.CreateTable("PhoneList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("CreateTable: PhoneList.CreateTable() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("CreateTable: PhoneList.CreateTable() returned " + lRes);
                logger.Info("CreateTable:3: Calling PersonItem.CreateTable(PersonItem, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = PersonItem.CreateTable("PersonItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("CreateTable: PersonItem.CreateTable() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("CreateTable: PersonItem.CreateTable() returned " + lRes);
                // On success the result is whatever PersonItem.CreateTable returned. Tables
                // created before a failure stay in place unless the caller rolls back the
                // transaction they share.
                return (lRes);
            }
            catch (Exception ex)
            {
                // Exceptions from building or running the SQL become FAIL and are not rethrown.
                logger.Error("CreateTable: Got ex: " + ex);
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:CreateTable:5:

        public static TriResult DropTable(string aTableName)
        {
            // Same five-overload pattern as CreateTable, ending in the full version below.
            return (DropTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:DropTable:1:

        public static TriResult DropTable(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return (TriResult.FAIL);
            }
            return (DropTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:DropTable:2:

        public static TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("DropTable: Null connection not allowed");
                return (TriResult.FAIL);
            }
            if (aTrans == null)
            {
                logger.Error("DropTable: Null transaction not allowed");
                return (TriResult.FAIL);
            }
            return (DropTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:DropTable:3:

        public static TriResult DropTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            return (DropTable(aTableName, null, null, aDbName, aUserID, aPassword));
        } //OfficeItem:DropTable:4:

        public static TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult lRes;
                // Delete command:
                String comTableDelete = "DROP TABLE dbo." + aTableName;

                // The statement is "DROP TABLE dbo." plus the name, for example "DROP TABLE
                // dbo.OfficeItem". The parent goes first, and if it returns FAIL the child tables
                // are not dropped.
                lRes = IdLibrary.RunSqlNonQuery(comTableDelete, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("DropTable: RunSql returned " + lRes);
                if (lRes == TriResult.FAIL)
                    return (lRes);

                // Drop subrecord tables:
                logger.Info("DropTable:3: Calling ComputerList.DropTable(ComputerList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                // Child tables are dropped by their fixed names, in the same order they were
                // created.
                lRes = ComputerList.DropTable("ComputerList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("DropTable: ComputerList.DropTable() failed(" + lRes + ")");
                    return (TriResult.FAIL);
                }
                logger.Trace("DropTable: ComputerList.DropTable() returned " + lRes);
                logger.Info("DropTable:3: Calling PhoneList.DropTable(PhoneList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = PhoneList.DropTable("PhoneList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("DropTable: PhoneList.DropTable() failed(" + lRes + ")");
                    return (TriResult.FAIL);
                }
                logger.Trace("DropTable: PhoneList.DropTable() returned " + lRes);
                logger.Info("DropTable:3: Calling PersonItem.DropTable(PersonItem, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = PersonItem.DropTable("PersonItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("DropTable: PersonItem.DropTable() failed(" + lRes + ")");
                    return (TriResult.FAIL);
                }
                logger.Trace("DropTable: PersonItem.DropTable() returned " + lRes);
                // The overall result is PersonItem.DropTable's result once no earlier step has
                // returned FAIL.
                return (lRes);

            }
            catch (Exception ex)
            {
                logger.Error("DropTable: Got ex: " + ex);
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:DropTable:5:

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal, for example O'Neil
        /// becomes O''Neil. A null input returns null.
        /// </summary>
        private static string SqlQuote(string aValue)
        {
            if (aValue == null)
                return (null);
            return (aValue.Replace("'", "''"));
        } //OfficeItem:SqlQuote:

        public TriResult InsertRecord(String aTableName)
        {
            // Defaults overload. The other overloads follow the same null-check and
            // default-filling pattern as CreateTable.
            return (InsertRecord(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:InsertRecord:1:

        public TriResult InsertRecord(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return (TriResult.FAIL);
            }
            return (InsertRecord(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:InsertRecord:2:

        public TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return (TriResult.FAIL);
            }
            if (aTrans == null)
            {
                logger.Error("InsertRecord: Null transaction not allowed");
                return (TriResult.FAIL);
            }
            return (InsertRecord(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:InsertRecord:3:

        public TriResult InsertRecord(String aTableName, string aDbName, string aUserID, string aPassword)
        {
            return (InsertRecord(aTableName, null, null, aDbName, aUserID, aPassword));
        } //OfficeItem:InsertRecord:4:

        public TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult lRes;
                // Builds, for example, "INSERT INTO OfficeItem (UpperID, LowerID, RoomNumber)
                // Values ('U', 'L', '101');". The IDs are written explicitly, so the NEWID()
                // column defaults are not used. A null field concatenates as empty text and is
                // stored as ''.
                String insertFormat = "INSERT INTO " + aTableName + " (" +
                  "UpperID, LowerID, RoomNumber" + ") Values (" +
                  "'" + SqlQuote(this.mUpperID) + "', '" + SqlQuote(this.mLowerID) + "', '" + SqlQuote(this.mRoomNumber) + "'" + ");";

                // The parent row is inserted before any child. A FAIL here means no subrecords are
                // attempted.
                lRes = IdLibrary.RunSqlNonQuery(insertFormat, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("InsertRecord:2: RunSqlNonQuery returned " + lRes);

                if (lRes == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: SQL INSERT command failed");
                    return (TriResult.FAIL);
                }

                // Insert subrecords:
                logger.Info("InsertRecord:3: Calling mComputers.InsertRecord(ComputerList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                // Each child container inserts its own rows into its fixed table, using the same
                // connection and transaction. If a later child fails, the rows already inserted
                // stay unless the caller rolls back.
                lRes = mComputers.InsertRecord("ComputerList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: " + mComputers + ".InsertRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("InsertRecord: " + mComputers + ".InsertRecord() returned " + lRes);
                logger.Info("InsertRecord:3: Calling mPhones.InsertRecord(PhoneList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = mPhones.InsertRecord("PhoneList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: " + mPhones + ".InsertRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("InsertRecord: " + mPhones + ".InsertRecord() returned " + lRes);
                logger.Info("InsertRecord:3: Calling mOccupant.InsertRecord(PersonItem, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = mOccupant.InsertRecord("PersonItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: " + mOccupant + ".InsertRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("InsertRecord: " + mOccupant + ".InsertRecord() returned " + lRes);
                // On success this is mOccupant's insert result.
                return (lRes);
            }
            catch (Exception ex)
            {
                logger.Error("InsertRecord: Got ex: " + ex);
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:InsertRecord:5:

        public TriResult UpdateRecordByLowerId(String aTableName)
        {
            return (UpdateRecordByLowerId(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:UpdateRecordByLowerId:1:

        public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecordByLowerId: Null connection not allowed");
                return (TriResult.FAIL);
            }
            return (UpdateRecordByLowerId(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:UpdateRecordByLowerId:2:

        public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecordByLowerId: Null connection not allowed");
                return (TriResult.FAIL);
            }
            if (aTrans == null)
            {
                logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
                return (TriResult.FAIL);
            }
            return (UpdateRecordByLowerId(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER"));
        } //OfficeItem:UpdateRecordByLowerId:3:

        public TriResult UpdateRecordByLowerId(String aTableName, string aDbName, string aUserID, string aPassword)
        {
            return (UpdateRecordByLowerId(aTableName, null, null, aDbName, aUserID, aPassword));
        } //OfficeItem:UpdateRecordByLowerId:4:

        public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult lRes;
                // Builds, for example, "UPDATE OfficeItem SET UpperID = 'U', LowerID = 'L',
                // RoomNumber = '101' WHERE LowerID ='L';". LowerID is set to the same value it is
                // matched on, so a row's key never changes here, and every row with that LowerID
                // is updated.
                String updateFormat = "UPDATE " + aTableName + " SET " +
                  "UpperID = '" + SqlQuote(this.mUpperID) +
                  "', LowerID = '" + SqlQuote(this.mLowerID) +
                  "', RoomNumber = '" + SqlQuote(this.mRoomNumber) + "'" +
                  " WHERE LowerID =" + "'" + SqlQuote(this.mLowerID) + "'" + ";";
                // Parent row first; on FAIL the child updates are skipped.
                lRes = IdLibrary.RunSqlNonQuery(updateFormat, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("UpdateRecordByLowerId: RunSqlNonQuery returned " + lRes);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
                    return (TriResult.FAIL);
                }

                // Update subrecords:
                logger.Info("UpdateRecordByLowerId:3: Calling mComputers.UpdateRecordByLowerId(ComputerList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                // Each child container runs its own update into its fixed table with the same
                // connection and transaction.
                lRes = mComputers.UpdateRecordByLowerId("ComputerList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: " + mComputers + ".UpdateRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("UpdateRecordByLowerId: " + mComputers + ".UpdateRecord() returned " + lRes);
                logger.Info("UpdateRecordByLowerId:3: Calling mPhones.UpdateRecordByLowerId(PhoneList, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = mPhones.UpdateRecordByLowerId("PhoneList", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: " + mPhones + ".UpdateRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("UpdateRecordByLowerId: " + mPhones + ".UpdateRecord() returned " + lRes);
                logger.Info("UpdateRecordByLowerId:3: Calling mOccupant.UpdateRecordByLowerId(PersonItem, aConnection, aTrans, aDbName, aUserID, aPassword)");
                lRes = mOccupant.UpdateRecordByLowerId("PersonItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: " + mOccupant + ".UpdateRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("UpdateRecordByLowerId: " + mOccupant + ".UpdateRecord() returned " + lRes);
                // On success this is the occupant update's result.
                return (lRes);
            }
            catch (Exception ex)
            {
                logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:UpdateRecordByLowerId:5:

        public TriResult DeleteRecordByWhere(String aTableName, String aWhereClause)
        {
            // The where clause is the last parameter in every overload. It is placed into the SQL
            // as-is, so it must be valid for this table, and any literal in it must already be
            // quoted.
            return (DeleteRecordByWhere(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER", aWhereClause));
        } //OfficeItem:DeleteRecordByWhere:1:

        public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByWhere: Null connection not allowed");
                return (TriResult.FAIL);
            }
            return (DeleteRecordByWhere(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER", aWhereClause));
        } //OfficeItem:DeleteRecordByWhere:2:

        public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByWhere: Null connection not allowed");
                return (TriResult.FAIL);
            }
            if (aTrans == null)
            {
                logger.Error("DeleteRecordByWhere: Null transaction not allowed");
                return (TriResult.FAIL);
            }
            return (DeleteRecordByWhere(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "DB_PASSWORD_PLACEHOLDER", aWhereClause));
        } //OfficeItem:DeleteRecordByWhere:3:

        public TriResult DeleteRecordByWhere(String aTableName, string aDbName, string aUserID, string aPassword, String aWhereClause)
        {
            return (DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause));
        } //OfficeItem:DeleteRecordByWhere:4:

        public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword, String aWhereClause)
        {
            try
            {
                // The children are removed first, through a subquery on the parent rows. For
                // aWhereClause "LowerID = 'L'" the child clause is "UpperID IN (SELECT LowerID
                // FROM OfficeItem WHERE LowerID = 'L')". If the parent rows were deleted first,
                // the subquery would match nothing and the child rows would remain.
                TriResult lRes;

                // Delete subrecords of the rows the clause selects:
                String subWhereClause = "UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ")";
                logger.Info("DeleteRecordByWhere:3: Calling mComputers.DeleteRecordByWhere(ComputerList, aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause)");
                // The child rows removed are chosen by the clause, not by what this instance's
                // containers hold. This item only supplies the objects on which the delete methods
                // are called.
                lRes = mComputers.DeleteRecordByWhere("ComputerList", aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: " + mComputers + ".DeleteRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("DeleteRecordByWhere: " + mComputers + ".DeleteRecord() returned " + lRes);
                logger.Info("DeleteRecordByWhere:3: Calling mPhones.DeleteRecordByWhere(PhoneList, aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause)");
                lRes = mPhones.DeleteRecordByWhere("PhoneList", aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: " + mPhones + ".DeleteRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("DeleteRecordByWhere: " + mPhones + ".DeleteRecord() returned " + lRes);
                logger.Info("DeleteRecordByWhere:3: Calling mOccupant.DeleteRecordByWhere(PersonItem, aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause)");
                lRes = mOccupant.DeleteRecordByWhere("PersonItem", aConnection, aTrans, aDbName, aUserID, aPassword, subWhereClause);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: " + mOccupant + ".DeleteRecord() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("DeleteRecordByWhere: " + mOccupant + ".DeleteRecord() returned " + lRes);

                // Delete command:
                String comDelete = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";
                // The parent rows go last, after all three child deletes have returned something
                // other than FAIL.
                lRes = IdLibrary.RunSqlNonQuery(comDelete, aConnection, aTrans, aDbName, aUserID, aPassword);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("DeleteRecordByWhere: RunSql returned " + lRes);
                // The result returned is the parent DELETE's result.
                return (lRes);
            }
            catch (Exception ex)
            {
                logger.Error("DeleteRecordByWhere: Got ex: " + ex);
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:DeleteRecordByWhere:5:

        public TriResult DeleteRecordByLowerId(String aTableName)
        {
            // Builds "LowerID = 'L'" from this item's quoted LowerID and passes it to the matching
            // DeleteRecordByWhere overload, so child rows under this ID are removed first.
            String whereClause = "LowerID = '" + SqlQuote(mLowerID) + "'";
            return (DeleteRecordByWhere(aTableName, whereClause));
        } //OfficeItem:DeleteRecordByLowerId:1:
        public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection)
        {
            String whereClause = "LowerID = '" + SqlQuote(mLowerID) + "'";
            // The connection null check happens in the called overload.
            return (DeleteRecordByWhere(aTableName, aConnection, whereClause));
        } //OfficeItem:DeleteRecordByLowerId:2:
        public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            String whereClause = "LowerID = '" + SqlQuote(mLowerID) + "'";
            // Connection and transaction are both checked in the called overload.
            return (DeleteRecordByWhere(aTableName, aConnection, aTrans, whereClause));
        } //OfficeItem:DeleteRecordByLowerId:3:

        public TriResult DeleteRecordByLowerId(String aTableName, string aDbName, string aUserID, string aPassword)
        {
            String whereClause = "LowerID = '" + SqlQuote(mLowerID) + "'";
            // Explicit database name and credentials, with no connection.
            return (DeleteRecordByWhere(aTableName, aDbName, aUserID, aPassword, whereClause));
        } //OfficeItem:DeleteRecordByLowerId:4:

        public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            String whereClause = "LowerID = '" + SqlQuote(mLowerID) + "'";
            // Full form: every argument is forwarded unchanged along with the built clause.
            return (DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, whereClause));
        } //OfficeItem:DeleteRecordByLowerId:5:

        public SqlDataReader SqlOpen(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            SqlDataReader myReader = null;
            try
            {
                // Select command:
                string comTableSelect = "SELECT ";
                // The column order fixes the ordinals SqlRead uses: 0 is UpperID, 1 is LowerID, 2
                // is RoomNumber.
                string comTableSelectList = "UpperID, LowerID, RoomNumber";
                // The clause is appended as-is. An empty clause yields "WHERE ;", which SQL Server
                // rejects; the exception is caught and null is returned.
                string comTableSelectWhere = " FROM " + aTableName + " WHERE " + aWhereClause + ";";
                string comTableSelectComplete = comTableSelect + comTableSelectList + comTableSelectWhere;
                logger.Info("SqlOpen: command=[" + comTableSelectComplete + "]");
                // The command is given no transaction. SqlClient refuses to run a command on a
                // connection with an open uncommitted transaction unless that transaction is
                // assigned, so this must run only after any transaction from BeginTransaction has
                // been committed or rolled back.
                SqlCommand myCommand = new SqlCommand(comTableSelectComplete, aConnection);
                // The open reader is handed to the caller, who must close it. SqlSelectByWhere
                // does so.
                myReader = myCommand.ExecuteReader();
                return (myReader);
            }
            catch (Exception ex)
            {
                logger.Error("SqlOpen: Got ex: " + ex);
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                // Null signals failure to the caller. The exception itself is only logged.
                return (null);
            } //try
        } //OfficeItem:SqlOpen:

        public TriResult SqlRead(SqlDataReader myReader)
        {
            TriResult lRes = TriResult.SUCCESS;
            try
            {
                // Moves to the next row. If none is left the result is NOTFOUND and the fields are
                // left untouched.
                bool recordIsPresent = myReader.Read();
                if (recordIsPresent == false)
                    return (TriResult.NOTFOUND);
                // The ID columns must be uniqueidentifier. Guid.ToString gives the 36-character
                // lowercase hyphenated form, which may differ in case from text stored earlier.
                mUpperID = myReader.GetGuid(0).ToString();
                mLowerID = myReader.GetGuid(1).ToString();
                // The containers are reset to empty because this reader only covers parent
                // columns. SqlSelectSubrecords fills them afterwards.
                mComputers = new ComputerList();
                mPhones = new PhoneList();
                mOccupant = new PersonItem();
                // GetString throws on a NULL RoomNumber. The catch below then closes the reader
                // and returns FAIL.
                mRoomNumber = myReader.GetString(2);
                return (lRes);
            }
            catch (Exception ex)
            {
                logger.Error("SqlRead: Got ex: " + ex);
                // On failure the reader is closed here. SqlSelectByWhere checks IsClosed, so the
                // reader is not closed twice.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:SqlRead:

        public TriResult SqlSelectByLowerId(String aTableName, SqlConnection aConnection)
        {
            // Uses this item's current LowerID, so the caller sets LowerID on a blank item first,
            // as TestDatabase does with fi3.
            String whereClause = "LowerID = '" + SqlQuote(this.mLowerID) + "'";
            return (SqlSelectByWhere(aTableName, aConnection, whereClause));
        } //OfficeItem:SqlSelectByLowerId:

        public TriResult SqlSelectByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            SqlDataReader myReader = null;
            try
            {
                TriResult lRes;
                // A null reader means the SELECT itself failed.
                myReader = SqlOpen(aTableName, aConnection, aWhereClause);
                if (myReader == null)
                    return (TriResult.FAIL);

                // Reads only the first matching row. Any further rows with the same LowerID are
                // ignored.
                lRes = this.SqlRead(myReader);
                // The reader must be closed before the child selects. A SqlConnection without
                // multiple active result sets allows one open reader at a time, so the child
                // queries on the same connection would fail.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                // NOTFOUND or FAIL is returned as-is, and no subrecords are loaded.
                if (lRes != TriResult.SUCCESS)
                    return (lRes);

                // The final result comes from the subrecord load.
                return (this.SqlSelectSubrecords(aConnection));
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectByWhere: Got ex: " + ex);
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:SqlSelectByWhere:

        public TriResult SqlSelectSubrecords(SqlConnection aConnection)
        {
            try
            {
                // Child rows are matched by their UpperID equal to this item's LowerID. Each
                // container loads its own rows from its fixed table.
                TriResult lRes = TriResult.SUCCESS;

                // Select subrecords:
                String whereClause = "UpperID = '" + SqlQuote(this.mLowerID) + "'";
                logger.Info("SqlSelectSubrecords:3: Calling mComputers.SqlSelectByWhere(ComputerList, aConnection, whereClause)");
                // Only FAIL stops the sequence. A NOTFOUND from a child container lets the next
                // container load.
                lRes = mComputers.SqlSelectByWhere("ComputerList", aConnection, whereClause);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("SqlSelectSubrecords: mComputers.SqlSelectByWhere() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("SqlSelectSubrecords: mComputers.SqlSelectByWhere() returned " + lRes);
                logger.Info("SqlSelectSubrecords:3: Calling mPhones.SqlSelectByWhere(PhoneList, aConnection, whereClause)");
                lRes = mPhones.SqlSelectByWhere("PhoneList", aConnection, whereClause);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("SqlSelectSubrecords: mPhones.SqlSelectByWhere() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("SqlSelectSubrecords: mPhones.SqlSelectByWhere() returned " + lRes);
                logger.Info("SqlSelectSubrecords:3: Calling mOccupant.SqlSelectByWhere(PersonItem, aConnection, whereClause)");
                lRes = mOccupant.SqlSelectByWhere("PersonItem", aConnection, whereClause);
                if (lRes == TriResult.FAIL)
                {
                    logger.Error("SqlSelectSubrecords: mOccupant.SqlSelectByWhere() failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("SqlSelectSubrecords: mOccupant.SqlSelectByWhere() returned " + lRes);
                // If no step failed, the value returned is the occupant select's result, so it
                // decides what SqlSelectByWhere reports.
                return (lRes);
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectSubrecords: Got ex: " + ex);
                return (TriResult.FAIL);
            } //try
        } //OfficeItem:SqlSelectSubrecords:

        /// <summary>
        /// Runs the database path in order: build a sample, open a connection, drop, create,
        /// insert, update, and optionally delete the record and drop the table. Every failure path
        /// after the connection opens closes it and returns false.
        /// </summary>
        public static bool TestDatabase(bool aDeleteAtEnd, string aDbName, string aUserID, string aPassword)
        {
            TriResult lRes, lRes2;
            String whereClause;
            SqlConnection myConnection = null;
            SqlTransaction myTrans = null;
            OfficeItem fi2, fi3;
            // This value becomes the sample's UpperID. BuildSample gives the sample its own fresh
            // LowerID.
            String upperValue = Guid.NewGuid().ToString();
            logger.Info("");
            logger.Info("TestDatabase:1:");

            // Build sample record:
            try
            {
                // Sample set 1 with fresh IDs, so repeated runs do not reuse a LowerID.
                fi2 = BuildSample(upperValue, 1);
                fi2.Logit(LogLevel.Info, "", "TestDatabase: Sample record:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Build sample record test got ex: " + ex);
                return (false);
            } //try

            // OpenDb:
            logger.Info("TestDatabase:2: Testing OpenDb");
            try
            {
                // A null connection means it could not be opened. The method returns before any
                // transaction exists.
                myConnection = IdLibrary.OpenDbConnection(null, aDbName, aUserID, aPassword);
                if (myConnection == null)
                {
                    logger.Error("TestDatabase: Can't open connection to database '" + aDbName + "'");
                    return (false); // <== Error return
                }
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Open test got ex: " + ex);
                return (false);
            } //try

            // DropTable:
            logger.Info("TestDatabase:3: Testing initial DropTable");
            try
            {
                // Each phase runs in its own transaction, and a failure rolls back only that
                // phase.
                myTrans = myConnection.BeginTransaction();
                lRes = DropTable("OfficeItem", myConnection, myTrans);
                // Errors from the initial drop are logged and ignored. This lets the test run when
                // the tables do not exist yet.
                if (IdLibrary.AnyIdError(lRes))
                {
                    logger.Info("TestDatabase: Initial drop of 'OfficeItem' returned " + lRes + ", ignore");
                }
                else
                {
                    logger.Info("TestDatabase: Initial drop of 'OfficeItem' returned " + lRes);
                }
                // The transaction is cleared after commit so the catch blocks do not call Rollback
                // on a transaction that has already been committed.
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
                myConnection.Close();
                return (false);
            } //try

            // CreateTable:
            logger.Info("TestDatabase:4: Testing CreateTable");
            try
            {
                myTrans = myConnection.BeginTransaction();
                // The create must succeed. On an error the transaction is rolled back, so none of
                // the four tables it attempted are kept.
                lRes = CreateTable("OfficeItem", myConnection, myTrans);
                logger.Info("TestDatabase: CreateTable test returned " + lRes);
                if (IdLibrary.AnyIdError(lRes))
                {
                    logger.Info("TestDatabase: Create of 'OfficeItem' failed (Cnt=" + lRes + ")");
                    myTrans.Rollback();
                    myTrans = null;
                    myConnection.Close();
                    return (false); // <== Error return
                }
                logger.Info("TestDatabase: Create of 'OfficeItem' success");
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
                myConnection.Close();
                return (false);
            } //try

            // InsertRecord:
            logger.Info("TestDatabase:5: Testing InsertRecord");
            try
            {
                // A blank probe item carrying only the sample's LowerID, used to look the record
                // up.
                fi3 = new OfficeItem();
                fi3.mLowerID = fi2.mLowerID;
                lRes2 = fi3.SqlSelectByLowerId("OfficeItem", myConnection);
                logger.Info("TestDatabase:5.1: SqlSelectByLowerId returned " + lRes2);
                // Anything other than NOTFOUND aborts, including FAIL, because an existing row
                // with this LowerID would make the later checks ambiguous.
                if (lRes2 != TriResult.NOTFOUND)
                {
                    logger.Info("TestDatabase:5.2: Already a " + fi2.mLowerID + " record in db. Insert will fail");
                    myConnection.Close();
                    return (false); // <== Error return
                }

                // The select above ran before this transaction began, because SqlOpen issues
                // commands without a transaction.
                myTrans = myConnection.BeginTransaction();
                lRes = fi2.InsertRecord("OfficeItem", myConnection, myTrans);
                if (IdLibrary.AnyIdError(lRes))
                {
                    logger.Info("TestDatabase: Insert record 1 for 'OfficeItem' failed (Cnt=" + lRes + ")");
                    myTrans.Rollback();
                    myTrans = null;
                    myConnection.Close();
                    return (false); // <== Error return
                }
                myTrans.Commit();
                myTrans = null;


                // Reads the committed row back into a fresh probe, loading its children through
                // SqlSelectSubrecords.
                fi3 = new OfficeItem();
                fi3.mLowerID = fi2.mLowerID;
                lRes2 = fi3.SqlSelectByLowerId("OfficeItem", myConnection);
                if (lRes2 != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:5.4: Failed to get " + fi2.mLowerID + " record from db.");
                    myConnection.Close();
                    return (false); // <== Error return
                }
                fi3.Logit(LogLevel.Info, "", "TestDatabase: After insert:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: InsertRecord test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                myConnection.Close();
                return (false);
            } //try

            // UpdateRecord:
            logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
            try
            {
                // Built without SqlQuote; the LowerID is Guid.NewGuid text, which contains no
                // quote characters. The same clause is reused later for the final delete.
                whereClause = "LowerID = '" + fi2.mLowerID + "'";

                // Changes only the computer list in memory. The update below is what writes it to
                // the database.
                if (fi2.UpdateSample() == false)
                {
                    logger.Info("TestDatabase: Update Sample for 'OfficeItem' failed ");
                    myConnection.Close();
                    return (false); // <== Error return
                }
                fi2.Logit(LogLevel.Info, "", "TestDatabase: After update sample:");

                myTrans = myConnection.BeginTransaction();
                // The update must return SUCCESS exactly, which is stricter than the error check
                // used for insert.
                lRes = fi2.UpdateRecordByLowerId("OfficeItem", myConnection, myTrans);
                if (lRes != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase: Update record 1 for 'OfficeItem' failed (Cnt=" + lRes + ")");
                    myTrans.Rollback();
                    myConnection.Close();
                    return (false); // <== Error return
                }
                myTrans.Commit();
                myTrans = null;

                fi3 = new OfficeItem();
                fi3.mLowerID = fi2.mLowerID;
                // Reloads by the raw where clause so the logged copy shows what the update stored.
                lRes2 = fi3.SqlSelectByWhere("OfficeItem", myConnection, whereClause);
                if (lRes2 != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:6.4: Failed to get " + fi2.mLowerID + " record from db.");
                    myConnection.Close();
                    return (false); // <== Error return
                }
                fi3.Logit(LogLevel.Info, "", "TestDatabase: After update:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: UpdateRecord test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                myConnection.Close();
                return (false);
            } //try

            // Optionally clean up:
            if (aDeleteAtEnd == true)
            {
                // Runs only when aDeleteAtEnd is true. The record is deleted first, then the
                // tables are dropped, using the where clause built in the update step.
                if (TestDatabaseFinalRecordDelete(myConnection, fi2, whereClause) == false)
                {
                    logger.Info("TestDatabase: TestDatabaseFinalRecordDelete() failed");
                    myConnection.Close();
                    return (false); // <== Error return
                }
                // If the record delete failed, the tables are not dropped.
                if (TestDatabaseDropTable(myConnection) == false)
                {
                    logger.Info("TestDatabase: TestDatabaseDropTable() failed");
                    myConnection.Close();
                    return (false); // <== Error return
                }
            } //if //

            logger.Info("TestDatabase: tests completed successfully");
            // When aDeleteAtEnd is false the record and tables stay in the database for
            // inspection.
            myConnection.Close();
            return (true);
        } //OfficeItem:TestDatabase:

        /// <summary>
        /// fi1 supplies the containers that run the child deletes. The rows removed are chosen by
        /// whereClause alone.
        /// </summary>
        public static bool TestDatabaseFinalRecordDelete(SqlConnection myConnection, OfficeItem fi1, String whereClause)
        {
            TriResult lRes;
            OfficeItem fi3;
            SqlTransaction myTrans = null;

            // Test DeleteRecordByWhere:
            logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByWhere");
            try
            {
                myTrans = myConnection.BeginTransaction();
                // Deletes the child rows and then the parent inside one transaction, and requires
                // SUCCESS.
                lRes = fi1.DeleteRecordByWhere("OfficeItem", myConnection, myTrans, whereClause);
                if (lRes != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseFinalTableDelete: Delete record for 'OfficeItem' failed (Cnt=" + lRes + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    return (false);
                }
                // Committed and cleared before the check select, which runs with no transaction.
                myTrans.Commit();
                myTrans = null;

                fi3 = new OfficeItem();
                fi3.mLowerID = fi1.mLowerID;
                // NOTFOUND is the only passing result. A found row or a FAIL makes the test fail,
                // and a found row is logged at Error level.
                lRes = fi3.SqlSelectByWhere("OfficeItem", myConnection, whereClause);
                if (lRes != TriResult.NOTFOUND)
                {
                    fi3.Logit(LogLevel.Error, "", "TestDatabaseFinalRecordDelete: Record was supposed to be deleted:");
                    return (false);
                }
                return (true);
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByWhere test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                return (false);
            } //try
        } //OfficeItem:TestDatabaseFinalRecordDelete:

        /// <summary>
        /// Drops the parent table and the three child tables in one transaction. Any result other
        /// than SUCCESS rolls it back.
        /// </summary>
        public static bool TestDatabaseDropTable(SqlConnection myConnection)
        {
            TriResult lRes;
            SqlTransaction myTrans = null;

            // DropTable:
            logger.Info("TestDatabaseDropTable:1: Testing final DropTable");
            try
            {
                myTrans = myConnection.BeginTransaction();
                // Uses the connection-and-transaction overload, which refuses a null connection or
                // transaction.
                lRes = DropTable("OfficeItem", myConnection, myTrans);
                if (lRes != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseDropTable: Final drop of 'OfficeItem' returned " + lRes + ", returning false");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    return (false);
                }
                logger.Info("TestDatabaseDropTable: test completed successfully");
                // The transaction is committed only after the full drop cascade has returned
                // SUCCESS.
                myTrans.Commit();
                myTrans = null;
                return (true);
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseDropTable: got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                return (false);
            } //try
        } //OfficeItem:TestDatabaseDropTable:


        // OfficeItem: Booware for ad-hoc tests:
        public void BooWindows()
        {
            // Passes the call straight to the computer list; this item adds nothing of its own.
            mComputers.BooWindows();
        } //OfficeItem: BooWindows:
    } //OfficeItem

} //Namespace: TallaVio
