/*
 * Keeps a parent record of two GUID strings and an index, together with an ordered list of
 * PhoneItem children, and moves it between memory, XML files and SQL Server tables. Each child is
 * linked to its parent by setting the child's UpperIDValue to the list's LowerID, and the database
 * uses the same link: PhoneItem rows whose UpperID equals a PhoneList row's LowerID belong to that
 * row. Create, drop, insert, update and delete each come as a ladder of overloads. Each rung fills
 * in defaults and ends in one full method that works on both the given table and the fixed
 * PhoneItem table. Loading goes SqlOpen, SqlRead, close, then SqlSelectSubrecords, so this class
 * never holds two of its readers open at once. Tester and TestDatabase exercise the in-memory and
 * database paths and report the outcome as a bool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Data.SqlClient;

using NLog;

namespace TallaVio
{
    using TriResult = IdLibrary.TriResult;

    /// <summary>
    /// Serializable covers runtime formatter serialization; the XML round trip in ToXML and FromXML
    /// uses XmlSerializer, which works from the public read/write properties, not from this
    /// attribute.
    /// </summary>
    [Serializable()]
    public class PhoneList
    {
        /// <summary>
        /// Holds the fully qualified type name, here "TallaVio.PhoneList".
        /// </summary>
        public static String CLASS_NAME = typeof(PhoneList).ToString();
        /// <summary>
        /// One NLog logger shared by every instance and by the static table and test methods.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();

        // Variable declarations
        private string mUpperID;
        /// <summary>
        /// Key of this list's own record; AddItem copies it into each child's UpperIDValue, and the
        /// update, delete and child-select SQL all match on it.
        /// </summary>
        private string mLowerID;
        /// <summary>
        /// Children owned by this list. Set(PhoneList) clones them, while the four-argument Set
        /// copies only the List container and TheListValue's setter keeps the caller's List object
        /// itself.
        /// </summary>
        private List<PhoneItem> mTheList;
        /// <summary>
        /// Position of the current item for GetCurrentItem; no method here keeps it in range, so -1
        /// or any value past the end makes GetCurrentItem return null.
        /// </summary>
        private int mCurIdx;

        /// <summary>
        /// The public read/write properties are what XmlSerializer writes and reads, so renaming
        /// one changes the element names in files written by WriteFile and breaks reading older
        /// files.
        /// </summary>
        public string UpperIDValue
        {
            get { return mUpperID; }
            set { mUpperID = value; }
        }
        public string LowerIDValue
        {
            get { return mLowerID; }
            set { mLowerID = value; }
        }
        public List<PhoneItem> TheListValue
        {
            // The getter hands out the live list, so changes a caller makes to it act on this
            // object directly.
            get { return mTheList; }
            set { mTheList = value; }
        }
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }
        /// <summary>
        /// Left out of the XML. Reads at an out-of-range index return null and writes there are
        /// silently dropped instead of throwing, the same bounds rule GetItem uses.
        /// </summary>
        [XmlIgnore()]
        public PhoneItem this[int index]
        {
            get { return (index >= 0 && index < mTheList.Count) ? mTheList[index] : null; }
            set { if (index >= 0 && index < mTheList.Count) mTheList[index] = value; }
        }

        // Constructors
        public PhoneList()
        {
            // A new list starts from Reset's state: an empty item list and CurIdx -1, meaning no
            // current item.
            Reset();
        }
        public PhoneList(string aUpperID, string aLowerID, List<PhoneItem> aTheList, int aCurIdx)
        {
            // Stores the IDs and index and copies the list container; the PhoneItem objects stay
            // shared with the caller's list.
            Set(aUpperID, aLowerID, aTheList, aCurIdx);
        }
        public PhoneList(PhoneList aItem)
        {
            // Deep copy: each PhoneItem is cloned, so later edits to either list's items do not
            // reach the other.
            Set(aItem);
        }

        /// <summary>
        /// Replaces the list object rather than clearing it, so anyone still holding the old List
        /// keeps its items.
        /// </summary>
        public void Reset()
        {
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mTheList = new List<PhoneItem>();
            mCurIdx = -1;
        }

        /// <summary>
        /// A null aTheList makes the List copy constructor throw ArgumentNullException after both
        /// IDs have already been stored, leaving the object partly updated.
        /// </summary>
        public void Set(string aUpperID, string aLowerID, List<PhoneItem> aTheList, int aCurIdx)
        {
            mUpperID = aUpperID;
            mLowerID = aLowerID;
            mTheList = new List<PhoneItem>(aTheList);
            mCurIdx = aCurIdx;
        }
        /// <summary>
        /// Copies the IDs and index and clones every item through the PhoneItem copy constructor. A
        /// null aFrom throws NullReferenceException before any field changes, and ReadFile relies
        /// on that.
        /// </summary>
        public void Set(PhoneList aFrom)
        {
            mUpperID = aFrom.mUpperID;
            mLowerID = aFrom.mLowerID;
            mTheList = aFrom.mTheList.ConvertAll(item => new PhoneItem(item));
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Adds a clone, not the caller's object, and links the clone by setting its UpperIDValue
        /// to mLowerID. If LowerIDValue changes later, items already in the list keep the old link;
        /// that is why Tester relinks them by hand.
        /// </summary>
        public void AddItem(PhoneItem item)
        {
            PhoneItem pi = new PhoneItem(item);
            pi.UpperIDValue = mLowerID;
            mTheList.Add(pi);
        }
        public int GetCount()
        {
            return mTheList.Count;
        }
        /// <summary>
        /// Same bounds rule as the indexer: null for any index outside 0..Count-1.
        /// </summary>
        public PhoneItem GetItem(int idx)
        {
            return (idx >= 0 && idx < mTheList.Count) ? mTheList[idx] : null;
        }
        /// <summary>
        /// Returns false rather than throwing for a bad index. mCurIdx is not adjusted, so the
        /// current item can shift: with CurIdx 1 in a three-item list, RemoveAt(0) makes
        /// GetCurrentItem return what was item 2.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx >= 0 && aIdx < mTheList.Count)
            {
                mTheList.RemoveAt(aIdx);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Iterator block that lets foreach run over a PhoneList directly; foreach finds this
        /// public method by pattern, since the class does not implement IEnumerable. Adding or
        /// removing items during such a loop makes the underlying List enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (PhoneItem pi in mTheList)
                yield return pi;
        }
        /// <summary>
        /// Each Find method scans from index 0 and returns the first matching index or -1; each Get
        /// twin returns that item or null. Strings compare with ==, which is ordinal and
        /// case-sensitive, so an upper-case GUID does not match the lower-case text Guid.ToString
        /// produces.
        /// </summary>
        public int FindUpperID(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; ++idx)
            {
                PhoneItem pi = mTheList[idx];
                if (pi.UpperIDValue == aValue)
                    return idx;
            }
            return -1;
        }
        public PhoneItem GetUpperID(string aValue)
        {
            foreach (PhoneItem pi in mTheList)
            {
                if (pi.UpperIDValue == aValue)
                    return pi;
            }
            return null;
        }
        public int FindLowerID(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; ++idx)
            {
                PhoneItem pi = mTheList[idx];
                if (pi.LowerIDValue == aValue)
                    return idx;
            }
            return -1;
        }
        public PhoneItem GetLowerID(string aValue)
        {
            foreach (PhoneItem pi in mTheList)
            {
                if (pi.LowerIDValue == aValue)
                    return pi;
            }
            return null;
        }
        /// <summary>
        /// Several items can share a manufacturer; only the earliest match is reported.
        /// </summary>
        public int FindManufacturer(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; ++idx)
            {
                PhoneItem pi = mTheList[idx];
                if (pi.ManufacturerValue == aValue)
                    return idx;
            }
            return -1;
        }
        public PhoneItem GetManufacturer(string aValue)
        {
            foreach (PhoneItem pi in mTheList)
            {
                if (pi.ManufacturerValue == aValue)
                    return pi;
            }
            return null;
        }
        public int FindSerialNumber(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; ++idx)
            {
                PhoneItem pi = mTheList[idx];
                if (pi.SerialNumberValue == aValue)
                    return idx;
            }
            return -1;
        }
        public PhoneItem GetSerialNumber(string aValue)
        {
            foreach (PhoneItem pi in mTheList)
            {
                if (pi.SerialNumberValue == aValue)
                    return pi;
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the first item whose IsDigitalValue equals aValue. In effect it
        /// tells whether any item has that flag value, giving -1 when none does.
        /// </summary>
        public int FindIsDigital(bool aValue)
        {
            for (int idx = 0; idx < mTheList.Count; ++idx)
            {
                PhoneItem pi = mTheList[idx];
                if (pi.IsDigitalValue == aValue)
                    return idx;
            }
            return -1;
        }
        public PhoneItem GetIsDigital(bool aValue)
        {
            foreach (PhoneItem pi in mTheList)
            {
                if (pi.IsDigitalValue == aValue)
                    return pi;
            }
            return null;
        }
        /// <summary>
        /// DateTime == compares Ticks only and ignores Kind, so a match needs the exact tick value.
        /// </summary>
        public int FindLastChange(DateTime aValue)
        {
            for (int idx = 0; idx < mTheList.Count; ++idx)
            {
                PhoneItem pi = mTheList[idx];
                if (pi.LastChangeValue == aValue)
                    return idx;
            }
            return -1;
        }
        public PhoneItem GetLastChange(DateTime aValue)
        {
            foreach (PhoneItem pi in mTheList)
            {
                if (pi.LastChangeValue == aValue)
                    return pi;
            }
            return null;
        }
        /// <summary>
        /// Applies the indexer's bounds rule to mCurIdx. Reset's -1, or an index left past the end
        /// after removals, gives null.
        /// </summary>
        public PhoneItem GetCurrentItem()
        {
            return (mCurIdx >= 0 && mCurIdx < mTheList.Count) ? mTheList[mCurIdx] : null;
        }

        /// <summary>
        /// Null-tolerant helper for log text: a null list prints as "null" instead of throwing.
        /// </summary>
        public static String ToStringP(PhoneList aValue)
        {
            return (aValue == null) ? "null" : aValue.ToString();
        }
        /// <summary>
        /// mTheList.ToString() yields the List type name, not the items, so this string shows only
        /// the IDs and the index; Logit gives item detail.
        /// </summary>
        public override string ToString()
        {
            return "mUpperID=" + mUpperID
                + ", mLowerID=" + mLowerID
                + ", mTheList='" + mTheList.ToString() + "'"
                + ", mCurIdx=" + mCurIdx
                ;
        }
        /// <summary>
        /// Builds the text with LogitToString and sends it to the class logger at the same level.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string theString = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, theString);
        }
        /// <summary>
        /// Like Logit, but each item is rendered by PhoneItem.LogitLToString instead of
        /// LogitToString.
        /// </summary>
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            string theString = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, theString);
        }
        /// <summary>
        /// Returns an empty string when IdLibrary.WithinLoggerLevel rejects aLevel, so no text is
        /// built for a level that is not logged. Each item is indented four more spaces and
        /// labelled by its index, such as "[0]:". The IDs follow the items, just before the closing
        /// line.
        /// </summary>
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

            StringBuilder text = new StringBuilder();

            text.AppendLine();
            text.AppendLine(aIndent + aHeader
                + " PhoneList. CurIdx=" + mCurIdx
                + ", item count=" + (mTheList.Count) + ":"
                );
            for (int ii = 0; ii < mTheList.Count; ++ii)
            {
                text.AppendLine(mTheList[ii].LogitToString(aLevel, aIndent + "    ", "[" + ii + "]:"));
            }
            text.AppendLine(aIndent + "    mUpperID=" + mUpperID
                + ", mLowerID=" + mLowerID
                );
            text.Append(aIndent + "End of PhoneList");
            return text.ToString();
        }
        /// <summary>
        /// Same layout as LogitToString; only the per-item formatter differs.
        /// </summary>
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

            StringBuilder text = new StringBuilder();

            text.AppendLine();
            text.AppendLine(aIndent + aHeader
                + " PhoneList. CurIdx=" + mCurIdx
                + ", item count=" + (mTheList.Count) + ":"
                );
            for (int ii = 0; ii < mTheList.Count; ++ii)
            {
                text.AppendLine(mTheList[ii].LogitLToString(aLevel, aIndent + "    ", "[" + ii + "]:"));
            }
            text.AppendLine(aIndent + "    mUpperID=" + mUpperID
                + ", mLowerID=" + mLowerID
                );
            text.Append(aIndent + "End of PhoneList");
            return text.ToString();
        }

        /// <summary>
        /// Serializes the public properties into a string. Any failure is logged and rethrown
        /// wrapped in an Exception whose message is "ToXML", with the cause as InnerException;
        /// WriteFile turns that throw into false.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer theSerializer = new XmlSerializer(typeof(PhoneList));
                // The encoding this writer reports is what XmlSerializer writes into the XML
                // declaration, which a plain StringWriter would report as UTF-16.
                using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
                {
                    theSerializer.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Instance method that leaves this object untouched. It returns a new PhoneList built from
        /// xml, or null when xml is null or empty; parse failures are logged and rethrown as
        /// Exception("FromXML").
        /// </summary>
        public PhoneList FromXML(string xml)
        {
            PhoneList item = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(PhoneList));
                    // Deserialization starts from the parameterless constructor, so a property
                    // missing from the XML keeps Reset's default.
                    item = (PhoneList)serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return item;
        }
        /// <summary>
        /// Writes ToXML output to fileName, creating or overwriting the file. Any failure,
        /// including a serialization error from ToXML, is logged at Info level and returns false,
        /// so false does not say which step failed.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter sw = new StreamWriter(fileName);
                sw.Write(ToXML());
                // Close flushes now; the using declaration disposes the writer again at scope end,
                // which StreamWriter allows.
                sw.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Replaces this object's contents with the list in fileName, through FromXML and then the
        /// cloning Set. An empty file makes FromXML return null and Set throw. That case, a missing
        /// file and bad XML all end as a logged false with the object unchanged.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string fileText = sr.ReadToEnd();
                sr.Close();
                PhoneList item = FromXML(fileText);
                Set(item);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Self-test of the in-memory features: building, copying, relinking, searching, removing,
        /// and a write/read round trip through testPhone.xml in the working directory. Each stage
        /// has its own try block, so both exceptions and failed checks end in false.
        /// </summary>
        public static bool Tester()
        {
            string outputFile = "testPhone.xml";

            PhoneItem pi;
            PhoneList list1;
            try
            {
                logger.Info("");
                // CurIdx is 2 while the list starts empty. list1 gets one item, so its current
                // item is null. list2 later holds three items, which makes index 2 valid until the
                // removal leaves two.
                list1 = new PhoneList("6384eb10-7990-47b4-a576-c8cd1b721e1a"
                    , "e9a69927-301c-4f67-84a8-733359c93c7c", new List<PhoneItem>(), 2);
                string lowerID = list1.LowerIDValue;

                // AddItem resets the item's UpperIDValue to list1's LowerID whatever BuildSample
                // set.
                pi = PhoneItem.BuildSample(lowerID, 1);
                list1.AddItem(pi);

                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            PhoneItem pi2;
            PhoneItem pi3;
            PhoneList list2;
            try
            {
                // Deep copy, so relinking and removing in list2 leave list1's item untouched.
                list2 = new PhoneList(list1);
                // A new LowerID breaks the link for the copied item, whose UpperIDValue still
                // holds list1's LowerID. The loop rewrites it, because AddItem only links items
                // added through it.
                list2.LowerIDValue = Guid.NewGuid().ToString();
                string lowerID = list2.LowerIDValue;
                foreach (PhoneItem rpi in list2)
                    rpi.UpperIDValue = lowerID;

                pi2 = PhoneItem.BuildSample(lowerID, 2);
                list2.AddItem(pi2);

                pi3 = PhoneItem.BuildSample(lowerID, 3);
                list2.AddItem(pi3);

                list2.Logit(LogLevel.Info, "", "Tester:3: List2:");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:");

                // Expects no match, because after the relinking every item's UpperID equals
                // list2's new GUID.
                int idx = list2.FindUpperID("00000000-0000-0000-0000-000000000000");
                if (idx >= 0)
                {
                    logger.Info("Tester: FindUpperID(00000000-0000-0000-0000-000000000000) succeeded, returning false");
                    return false;
                }

                // All three items share one UpperID, so this finds index 0, and RemoveAt(0)
                // removes the item copied from list1, leaving two.
                idx = list2.FindUpperID(list2[0].UpperIDValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindUpperID(list2[0].UpperIDValue) failed, returning false");
                    return false;
                }

                bool res = list2.RemoveAt(idx);
                if (!res)
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }

                list2.LogitL(LogLevel.Info, "", "Tester: After remove, list2:");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                // Writes list2 and reads it back into list1, which ReadFile overwrites, so the
                // logged list1 should show list2's two remaining items and IDs.
                bool res = list2.WriteFile(outputFile);
                if (!res)
                {
                    logger.Info("Tester:7: list2 WriteFile(" + outputFile + ") failed, returning false");
                    return false;
                }
                res = list1.ReadFile(outputFile);
                if (!res)
                {
                    logger.Info("Tester:8: ReadFile(" + outputFile + ") failed, returning false");
                    return false;
                }

                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + outputFile + ":");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a three-item list under the parent key aUpperID with a fresh LowerID. Both IDs
        /// given to the constructor are replaced at once, and CurIdx stays 1.
        /// </summary>
        public static PhoneList BuildSample(string aUpperID, int aValue)
        {
            PhoneItem pi;
            PhoneList sample = new PhoneList("8a4dc9f5-2580-48da-bfba-4d5e82327cb8"
                , "8ba03962-2623-4d68-8ce4-64a81846d99e"
                , new List<PhoneItem>()
                , 1
                );
            sample.UpperIDValue = aUpperID;
            sample.LowerIDValue = Guid.NewGuid().ToString();

            // Only 1, 2 and 3 pass through to PhoneItem.BuildSample; any other value, such as 0 or
            // 7, builds all three items with -1.
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                pi = PhoneItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(pi);
                pi = PhoneItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(pi);
                pi = PhoneItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(pi);
            }
            else
            {
                pi = PhoneItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(pi);
                pi = PhoneItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(pi);
                pi = PhoneItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(pi);
            }
            return sample;
        }

        /// <summary>
        /// Asks each item to change itself and stops at the first false, leaving later items
        /// unchanged; an empty list returns true. TestDatabase calls this before
        /// UpdateRecordByLowerId so the update writes changed values.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (PhoneItem pi in mTheList)
            {
                if (!pi.UpdateSample())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal: ab'c becomes
        /// ab''c. Null becomes an empty string.
        /// </summary>
        private static string SqlEscape(string aValue)
        {
            return (aValue == null) ? "" : aValue.Replace("'", "''");
        }

        /// <summary>
        /// Shortest overload: passes a null connection and transaction plus the default database
        /// name, user and password to the full overload. What happens with a null connection is
        /// decided by IdLibrary.RunSqlNonQuery.
        /// </summary>
        public static TriResult CreateTable(String aTableName)
        {
            return CreateTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        /// <summary>
        /// Needs a connection but runs without a transaction; a null connection returns FAIL before
        /// any SQL is sent.
        /// </summary>
        public static TriResult CreateTable(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            return CreateTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        /// <summary>
        /// Both connection and transaction are required; either one being null returns FAIL at
        /// once.
        /// </summary>
        public static TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("CreateTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return CreateTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        /// <summary>
        /// Lets the caller choose the database and credentials while still passing no connection or
        /// transaction.
        /// </summary>
        public static TriResult CreateTable(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return CreateTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }
        /// <summary>
        /// Creates the table named aTableName, then the child table, which is always named
        /// "PhoneItem". A FAIL from the first step returns before the child table is tried;
        /// otherwise the result is PhoneItem.CreateTable's, and exceptions become FAIL. If only the
        /// child step fails, the parent table stays unless the caller rolls back its transaction.
        /// </summary>
        public static TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
        {
            try
            {
                // Both ID columns are uniqueidentifier with NEWID() defaults. InsertRecord
                // supplies both values, so the defaults apply only to inserts that omit them.
                String commandText = "CREATE TABLE " + aTableName + "("
                        // Identification values (Item database ID is its GUID)
                        + "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), "
                        + "LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), "  // ID for this record in table
                        + "CurIdx int"
                        + ")";
                TriResult res = IdLibrary.RunSqlNonQuery(commandText, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("CreateTable: RunSql returned " + res);
                // Only FAIL stops here; any other result from RunSqlNonQuery lets the child table
                // be created.
                if (res == TriResult.FAIL)
                    return res;

                res = PhoneItem.CreateTable("PhoneItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (res == TriResult.FAIL)
                    return TriResult.FAIL;

                return res;
            }
            catch (Exception ex)
            {
                logger.Error("CreateTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }
        /// <summary>
        /// The DropTable overloads mirror CreateTable's: defaults, connection only, or connection
        /// plus transaction, with null checks before delegating.
        /// </summary>
        public static TriResult DropTable(String aTableName)
        {
            return DropTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public static TriResult DropTable(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DropTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public static TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("DropTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DropTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public static TriResult DropTable(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return DropTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }
        /// <summary>
        /// Drops dbo.aTableName first, then the "PhoneItem" table. A FAIL on the first drop leaves
        /// PhoneItem in place; otherwise the result comes from PhoneItem.DropTable, and exceptions
        /// become FAIL.
        /// </summary>
        public static TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
        {
            try
            {
                String commandText = "DROP TABLE dbo." + aTableName;
                TriResult res = IdLibrary.RunSqlNonQuery(commandText, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("DropTable: RunSql returned " + res);
                if (res == TriResult.FAIL)
                    return res;

                res = PhoneItem.DropTable("PhoneItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (res == TriResult.FAIL)
                    return TriResult.FAIL;

                return res;
            }
            catch (Exception ex)
            {
                logger.Error("DropTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Inserts this and its list
        public TriResult InsertRecord(String aTableName)
        {
            // Default-connection overload, as for CreateTable.
            return InsertRecord(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        /// <summary>
        /// Connection without a transaction; a null connection returns FAIL.
        /// </summary>
        public TriResult InsertRecord(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("InsertRecord: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public TriResult InsertRecord(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return InsertRecord(aTableName, null, null, aDbName, aUserID, aPassword);
        }
        /// <summary>
        /// Inserts one row for this list, then one row per item into "PhoneItem" in list order,
        /// stopping after logging the first item that returns FAIL. Rows already written stay
        /// unless the caller's transaction is rolled back.
        /// </summary>
        public TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
        {
            try
            {
                // IDs go in as quoted, escaped literals and CurIdx as a bare integer. The server
                // must convert both ID strings to uniqueidentifier, so text that is not a GUID
                // makes the insert fail.
                String commandText = "INSERT INTO " + aTableName + " ("
                        + "UpperID, LowerID, CurIdx"
                        + ") Values ("
                        + "'" + SqlEscape(mUpperID) + "', '" + SqlEscape(mLowerID) + "', " + mCurIdx
                        + ");";
                TriResult res = IdLibrary.RunSqlNonQuery(commandText, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("InsertRecord:2: RunSqlNonQuery returned " + res);
                if (res == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: SQL INSERT command failed");
                    return TriResult.FAIL;
                }
                foreach (PhoneItem item in mTheList)
                {
                    res = item.InsertRecord("PhoneItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (res == TriResult.FAIL)
                    {
                        item.Logit(LogLevel.Error, "", "item.InsertRecord: Failed to insert:");
                        return TriResult.FAIL;
                    }
                }
                // res is the last item's result, or the header insert's result when the list is
                // empty.
                return res;
            }
            catch (Exception ex)
            {
                logger.Error("InsertRecord: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Updates this and its list
        public TriResult UpdateRecordByLowerId(String aTableName)
        {
            return UpdateRecordByLowerId(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }
        public TriResult UpdateRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return UpdateRecordByLowerId(aTableName, null, null, aDbName, aUserID, aPassword);
        }
        /// <summary>
        /// Rewrites the row whose LowerID equals mLowerID. Because LowerID is also the match key, a
        /// LowerID changed in memory finds no existing row. Each item then updates its own row in
        /// "PhoneItem", and the first FAIL stops the loop.
        /// </summary>
        public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
        {
            try
            {
                String commandText = "UPDATE " + aTableName + " SET "
                        + "UpperID = '" + SqlEscape(mUpperID) + "', LowerID = '" + SqlEscape(mLowerID) + "', CurIdx = " + mCurIdx
                        + " WHERE " + "LowerID =" + "'" + SqlEscape(mLowerID) + "'" + ";";
                TriResult res = IdLibrary.RunSqlNonQuery(commandText, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("UpdateRecordByLowerId:2: RunSqlNonQuery returned " + res);
                if (res == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
                    return TriResult.FAIL;
                }
                foreach (PhoneItem item in mTheList)
                {
                    res = item.UpdateRecordByLowerId("PhoneItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (res == TriResult.FAIL)
                    {
                        item.Logit(LogLevel.Error, "", "item.UpdateRecordByLowerId: Failed to insert:");
                        return TriResult.FAIL;
                    }
                }
                // Same as insert: the last item's result, or the header's when the list is empty.
                return res;
            }
            catch (Exception ex)
            {
                logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Deletes this and its list
        public TriResult DeleteRecordByLowerId(String aTableName)
        {
            // Every DeleteRecordByLowerId overload builds the clause LowerID = 'escaped mLowerID'
            // and passes it to the matching DeleteRecordByWhere form, so the children go first
            // there as well.
            return DeleteRecordByWhere(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", "LowerID = '" + SqlEscape(mLowerID) + "'");
        }
        public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", "LowerID = '" + SqlEscape(mLowerID) + "'");
        }
        public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("DeleteRecordByLowerId: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>", "LowerID = '" + SqlEscape(mLowerID) + "'");
        }
        public TriResult DeleteRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
        }
        public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
        {
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
        }

        /// <summary>
        /// Overloads mirror the other operations: defaults, connection only, or connection plus
        /// transaction, each checked for null before delegating.
        /// </summary>
        public TriResult DeleteRecordByWhere(String aTableName, String aWhereClause)
        {
            return DeleteRecordByWhere(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", aWhereClause);
        }
        public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", aWhereClause);
        }
        public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("DeleteRecord: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>", aWhereClause);
        }
        public TriResult DeleteRecordByWhere(String aTableName, String aDbName, String aUserID, String aPassword, String aWhereClause)
        {
            return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause);
        }
        /// <summary>
        /// Deletes the child rows first, then the parent rows the clause selects. The order matters
        /// because the child filter is a subquery on the parent table, which would find nothing
        /// once the parents were gone. For the clause LowerID = 'X', the child filter becomes
        /// UpperID IN (SELECT LowerID FROM PhoneList WHERE LowerID = 'X').
        /// </summary>
        public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword, String aWhereClause)
        {
            try
            {
                // Delete the items of the rows the clause selects
                TriResult res = new PhoneItem().DeleteRecordByWhere("PhoneItem", aConnection, aTrans, aDbName, aUserID, aPassword,
                    "UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ")");
                // A FAIL here returns before any parent row is touched.
                if (res == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: item.DeleteRecordByWhere failed");
                    return TriResult.FAIL;
                }

                // The same clause text is used verbatim, so it must name only columns of
                // aTableName.
                String commandText = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";
                TriResult result = IdLibrary.RunSqlNonQuery(commandText, aConnection, aTrans, aDbName, aUserID, aPassword);
                if (result == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
                    return TriResult.FAIL;
                }
                logger.Trace("DeleteRecordByWhere: RunSql returned " + result);
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("DeleteRecordByWhere: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// Runs SELECT UpperID, LowerID, CurIdx with the given clause and returns the open reader,
        /// which the caller must close; on error it logs and returns null. SqlRead's ordinals 0, 1
        /// and 2 depend on this column order. The command gets no transaction, and SqlClient
        /// rejects such a command while one is pending on the connection, so callers commit first.
        /// </summary>
        public SqlDataReader SqlOpen(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            SqlDataReader myReader = null;
            try
            {
                String commandText =
                     "SELECT "
                     + "UpperID, LowerID, CurIdx"
                    + " FROM " + aTableName
                    + " WHERE " + aWhereClause + ";";
                logger.Trace("SqlOpen: command=[" + commandText + "]");
                SqlCommand myCommand = new SqlCommand(commandText, aConnection);
                myReader = myCommand.ExecuteReader();
                return myReader;
            }
            catch (Exception ex)
            {
                logger.Error("SqlOpen: Got ex: " + ex);
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return null;
            }
        }
        /// <summary>
        /// Advances the reader one row. It returns NOTFOUND when no row is left and SUCCESS after
        /// loading the row; an exception returns FAIL and closes the reader. Loading replaces
        /// mTheList with an empty list, so children must be fetched afterwards with
        /// SqlSelectSubrecords.
        /// </summary>
        public TriResult SqlRead(SqlDataReader myReader)
        {
            TriResult result = TriResult.SUCCESS;
            try
            {
                bool readResult = myReader.Read();
                if (!readResult)
                    return TriResult.NOTFOUND;
                // GetGuid(...).ToString() gives lower-case hyphenated text, the form the Find
                // methods need in order to match these IDs.
                mUpperID = myReader.GetGuid(0).ToString();
                mLowerID = myReader.GetGuid(1).ToString();
                mTheList = new List<PhoneItem>();
                // CurIdx is read from ordinal 2 as a 32-bit int, matching the int column
                // CreateTable defines.
                mCurIdx = myReader.GetInt32(2);
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("SqlRead: Got ex: " + ex);
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return TriResult.FAIL;
            }
        }
        /// <summary>
        /// Reloads this object from the row whose LowerID equals the current mLowerID, replacing
        /// all fields and children.
        /// </summary>
        public TriResult SqlSelectByLowerId(String aTableName, SqlConnection aConnection)
        {
            return SqlSelectByWhere(aTableName, aConnection, "LowerID = '" + SqlEscape(mLowerID) + "'");
        }
        /// <summary>
        /// Loads only the first row the clause selects, even when more match. It returns FAIL when
        /// SqlOpen fails, NOTFOUND when no row matches, and otherwise the result of
        /// SqlSelectSubrecords.
        /// </summary>
        public TriResult SqlSelectByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            SqlDataReader myReader = null;
            try
            {
                logger.Trace("SqlSelectByWhere:1: aTableName='" + aTableName + "', aWhereClause='" + aWhereClause + "'");
                myReader = SqlOpen(aTableName, aConnection, aWhereClause);
                if (myReader == null)
                    return TriResult.FAIL;
                TriResult readResult = SqlRead(myReader);
                logger.Trace("SqlSelectByWhere:2: SqlRead returned " + readResult);
                // The reader is closed before the children are read, because one SqlConnection
                // does not allow a second open reader unless MARS is enabled.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                if (readResult != TriResult.SUCCESS)
                    return readResult;

                // A header row with no children yields NOTFOUND, not SUCCESS, because
                // SqlSelectSubrecords reports NOTFOUND for an empty list.
                return SqlSelectSubrecords(aConnection);
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectByWhere: Got ex: " + ex);
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return TriResult.FAIL;
            }
        }
        /// <summary>
        /// Appends the PhoneItem rows whose UpperID equals this list's LowerID, then lets each item
        /// load its own subrecords. It expects mTheList to be empty, as SqlRead leaves it; calling
        /// it again without SqlRead appends the same children a second time. Returns FAIL on any
        /// read or child failure, SUCCESS when the list ends non-empty and NOTFOUND when it is
        /// empty.
        /// </summary>
        public TriResult SqlSelectSubrecords(SqlConnection aConnection)
        {
            SqlDataReader myReader = null;
            TriResult readResult = TriResult.SUCCESS;
            try
            {
                string whereClause = "UpperID = '" + SqlEscape(mLowerID) + "'";
                logger.Trace("SqlSelectSubrecords:1: whereClause='" + whereClause + "'");


                // Handle sub-items
                PhoneItem tblItem = new PhoneItem();
                // tblItem is a scratch object reused for every row, which is why each row is
                // stored as a copy.
                myReader = tblItem.SqlOpen("PhoneItem", aConnection, whereClause);
                if (myReader == null)
                {
                    logger.Info("SqlSelectSubrecords: SqlOpen(PhoneItem) failed");
                    return TriResult.FAIL;
                }

                while (true)
                {
                    readResult = tblItem.SqlRead(myReader);
                    if (readResult == TriResult.FAIL)
                    {
                        logger.Info("SqlSelectSubrecords: SqlRead() failed");
                        if (myReader != null && !myReader.IsClosed)
                            myReader.Close();
                        return TriResult.FAIL;
                    }
                    if (readResult == TriResult.NOTFOUND)
                    {
                        // The final count decides the result, so items already in the list count
                        // as well as rows read here.
                        if (mTheList.Count > 0)
                            readResult = TriResult.SUCCESS;
                        else
                            readResult = TriResult.NOTFOUND;
                        break;
                    }
                    // Copy needed because the next SqlRead overwrites tblItem.
                    mTheList.Add(new PhoneItem(tblItem));
                    readResult = TriResult.SUCCESS;
                }
                // Closed before the loop below so each item's own query does not meet an open
                // reader on the same connection.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();

                // Only FAIL from an item stops the loop; an item without children of its own
                // leaves readResult unchanged.
                foreach (PhoneItem tempItem in mTheList)
                    if (tempItem.SqlSelectSubrecords(aConnection) == TriResult.FAIL)
                        return TriResult.FAIL;
                return readResult;
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectSubrecords: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// End-to-end database check on aDbName with a table named PhoneList. It builds a sample,
        /// drops old tables, creates them, inserts and reads back, updates and reads back, then
        /// optionally deletes and drops. Each write runs in its own transaction, committed before
        /// the next read because SqlOpen sends commands without one. A failed step closes the
        /// connection and returns false; read-back lists are only logged, never compared with the
        /// sample.
        /// </summary>
        public static bool TestDatabase(bool aDeleteAtEnd, String aDbName, String aUserID, String aPassword)
        {
            SqlConnection myConnection = null;
            SqlTransaction myTrans = null;

            // A fresh parent key, so the read-back clause UpperID = upperID selects only this
            // run's row.
            String upperID = Guid.NewGuid().ToString();
            logger.Info("");
            logger.Info("TestDatabase:1: upperID=" + upperID);

            TriResult res;
            PhoneList sampleList;
            String whereClause;
            try
            {
                // aValue 1 gives a three-item sample whose header UpperID is upperID.
                sampleList = BuildSample(upperID, 1);

                sampleList.Logit(NLog.LogLevel.Info, "", "TestDatabase: Sample list:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Build sample list test got ex: " + ex);
                return false;
            }

            // Open the database that we'll use for testing.
            logger.Info("TestDatabase:2: Testing OpenDb");
            try
            {
                myConnection = IdLibrary.OpenDbConnection(null, aDbName, aUserID, aPassword);
                if (myConnection == null)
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

            // Drop the table in case it already exists (due to a crashed earlier run, say)
            // Ignore any error we might get because table probably doesn't already exist
            logger.Info("TestDatabase:3: Testing initial DropTable");
            try
            {
                myTrans = myConnection.BeginTransaction();
                // An error result is only logged, and the commit below still runs.
                res = DropTable("PhoneList", myConnection, myTrans);
                if (IdLibrary.AnyIdError(res))
                {
                    logger.Info("TestDatabase: Initial drop of 'PhoneList' returned " + res + ", ignore");
                }
                else
                {
                    logger.Info("TestDatabase: Initial drop of 'PhoneList' returned " + res);
                }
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
                return false;
            }
            myTrans.Commit();
            myTrans = null;

            // Create the table for testing
            logger.Info("TestDatabase:4: Testing CreateTable");
            try
            {
                myTrans = myConnection.BeginTransaction();
                // Creates both PhoneList and PhoneItem; whatever IdLibrary.AnyIdError counts as an
                // error rolls back and ends the test.
                res = CreateTable("PhoneList", myConnection, myTrans);
                if (IdLibrary.AnyIdError(res))
                {
                    logger.Info("TestDatabase: Create of 'PhoneList' failed (Cnt=" + res + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    myConnection.Close();
                    return false;
                }
                logger.Info("TestDatabase: Create of 'PhoneList' success");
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
                return false;
            }
            myTrans.Commit();
            myTrans = null;

            logger.Info("TestDatabase:5: Testing InsertRecord");
            PhoneList readList;
            try
            {
                myTrans = myConnection.BeginTransaction();
                // The header and its three items go in one transaction, so a failed item also
                // rolls back the header row.
                res = sampleList.InsertRecord("PhoneList", myConnection, myTrans);
                if (IdLibrary.AnyIdError(res))
                {
                    logger.Info("TestDatabase: Insert of " + sampleList.GetCount() + " recs failed (Rslt=" + res + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    myConnection.Close();
                    return false;
                }
                // Committed before reading back, since SqlSelectByWhere's command has no
                // transaction.
                myTrans.Commit();
                myTrans = null;

                readList = new PhoneList();
                whereClause = "UpperID = '" + upperID + "'";
                // Only SUCCESS passes; NOTFOUND here means no header row was found, or it came
                // back without items.
                res = readList.SqlSelectByWhere("PhoneList", myConnection, whereClause);
                if (res != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:5.4: Failed to get " + sampleList.GetCount() + " records from db, rslt=" + res + ".");
                    myConnection.Close();
                    return false;
                }

                readList.Logit(NLog.LogLevel.Info, "", "TestDatabase: After insert");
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
                return false;
            }

            logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
            try
            {
                // Changes the items in memory only. No transaction is open yet, so a false needs
                // no rollback.
                if (!sampleList.UpdateSample())
                {
                    logger.Info("TestDatabase: Update Sample for 'PhoneList' failed ");
                    myConnection.Close();
                    return false;
                }

                myTrans = myConnection.BeginTransaction();
                // Only SUCCESS passes, so any other non-FAIL result from the update also ends the
                // test.
                res = sampleList.UpdateRecordByLowerId("PhoneList", myConnection, myTrans);
                if (res != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase: Update of " + sampleList.GetCount() + " recs failed (Cnt=" + res + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    myConnection.Close();
                    return false;
                }

                sampleList.Logit(NLog.LogLevel.Info, "", "TestDatabase: After update sample:");

                myTrans.Commit();
                myTrans = null;

                readList = new PhoneList();
                whereClause = "UpperID = '" + upperID + "'";
                res = readList.SqlSelectByWhere("PhoneList", myConnection, whereClause);
                if (res != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:6.4: Failed to get " + sampleList.GetCount() + " records from db, readResult=" + res + ".");
                    myConnection.Close();
                    return false;
                }
                readList.Logit(NLog.LogLevel.Info, "", "TestDatabase: After update:");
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
                return false;
            }

            // Cleanup runs only when asked for; otherwise both tables and this run's rows remain
            // in the database.
            if (aDeleteAtEnd)
            {
                // whereClause is passed in, but the called method replaces it with a clause built
                // from aUpperID before using it.
                if (!TestDatabaseFinalRecordDelete(upperID, myConnection, sampleList, whereClause))
                {
                    logger.Info("TestDatabase: TestDatabaseFinalTableDelete() failed");
                    myConnection.Close();
                    return false;
                }
                if (!TestDatabaseDropTable(myConnection))
                {
                    logger.Info("TestDatabase: TestDatabaseDropTable(PhoneItem) failed");
                    myConnection.Close();
                    return false;
                }
            }
            logger.Info("TestDatabase: tests completed successfully");
            myConnection.Close();
            return true;
        }


        /// <summary>
        /// Deletes the sample by its LowerID, with the children removed first inside
        /// DeleteRecordByWhere, and commits. It then requires a select by the parent key to return
        /// NOTFOUND, so SUCCESS or FAIL from that select both give false. The connection stays open
        /// for the caller to close.
        /// </summary>
        public static bool TestDatabaseFinalRecordDelete(String aUpperID, SqlConnection myConnection, PhoneList sampleList, string whereClause)
        {
            SqlTransaction myTrans = null;

            logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByLowerId");
            TriResult res;
            PhoneList readList;
            try
            {
                myTrans = myConnection.BeginTransaction();
                res = sampleList.DeleteRecordByLowerId("PhoneList", myConnection, myTrans);
                if (res != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseFinalRecordDelete: Delete of " + sampleList.GetCount() + " recs failed (Cnt=" + res + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    return false;
                }
                myTrans.Commit();
                myTrans = null;

                readList = new PhoneList();
                whereClause = "UpperID = '" + aUpperID + "'";
                // NOTFOUND comes back both when no header row matches and when a header has no
                // items left, so either state passes this check.
                res = readList.SqlSelectByWhere("PhoneList", myConnection, whereClause);
                if (res != TriResult.NOTFOUND)
                {
                    logger.Info("TestDatabaseFinalRecordDelete:4: Failed to delete " + sampleList.GetCount() + " records from db.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByLowerId test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                return false;
            }
        }


        /// <summary>
        /// Drops PhoneList and then PhoneItem in one transaction and requires exactly SUCCESS; the
        /// connection stays open for the caller.
        /// </summary>
        public static bool TestDatabaseDropTable(SqlConnection myConnection)
        {
            SqlTransaction myTrans = null;

            logger.Info("TestDatabaseDrop:1: Testing final DropTable");
            TriResult res;
            try
            {
                myTrans = myConnection.BeginTransaction();
                res = DropTable("PhoneList", myConnection, myTrans);
                if (res != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseDrop: Final drop of 'PhoneList' returned " + res + ", returning false");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    return false;
                }
                logger.Info("TestDatabaseDrop: test completed successfully");

                myTrans.Commit();
                myTrans = null;

                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseDrop: got ex: " + ex);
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
