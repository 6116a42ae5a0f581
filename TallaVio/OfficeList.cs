/*
 * Keeps an ordered list of OfficeItem children under two string IDs and a cursor index, and
 * persists it either as XML through XmlSerializer or as rows in SQL tables. Items added through
 * AddItem are copied and stamped so that their UpperID equals the list's LowerID. The SQL methods
 * rely on that link: the parent row goes to the named table, each child goes to a fixed OfficeItem
 * table, and reads and deletes find children by matching UpperID to the parent's LowerID. The
 * create, drop, insert, update and delete operations each pass their overloads into one full
 * overload that takes a connection, a transaction and credentials. Tester and TestDatabase run the
 * round trips in order: build, persist, read back, update and optionally delete.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using NLog;

namespace TallaVio
{
    using TriResult = IdLibrary.TriResult;

    /// <summary>
    /// OfficeList is collection of OfficeItems.
    /// </summary>
    [Serializable]
    public class OfficeList
    {
        /// <summary>
        /// Holds the fully qualified type name that Type.ToString() returns for this class.
        /// </summary>
        public static string CLASS_NAME = (typeof(OfficeList)).ToString();
        /// <summary>
        /// One NLog logger shared by every instance; Logit, the file methods and the SQL methods
        /// all write to it.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Private Member Variables
        private string mUpperID;
        /// <summary>
        /// The list's own ID. AddItem copies it into each new item's UpperIDValue. The SQL methods
        /// use it as the WHERE key of the parent row and as the value that child rows are matched
        /// on.
        /// </summary>
        private string mLowerID;
        /// <summary>
        /// Set(OfficeList) and AddItem store copies of items, but Set with a List and the
        /// TheListValue setter keep the caller's item objects.
        /// </summary>
        private List<OfficeItem> mTheList;
        /// <summary>
        /// Cursor read by GetCurrentItem; -1 means no current item. Nothing keeps it in range when
        /// items are removed, so GetCurrentItem rechecks the bounds.
        /// </summary>
        private int mCurIdx;

        // Constructors and Destructors
        public OfficeList()
        {
            // Starts from Reset's fixed default IDs, an empty list and no current item.
            Reset();
        }

        /// <summary>
        /// Delegates to Set, so the list container is new but the OfficeItem objects in it are
        /// shared with the caller's list.
        /// </summary>
        public OfficeList(string aUpperID, string aLowerID, List<OfficeItem> aTheList, int aCurIdx)
        {
            Set(aUpperID, aLowerID, aTheList, aCurIdx);
        }

        /// <summary>
        /// Copy constructor. Through Set(OfficeList) each item is duplicated, so edits to the
        /// copy's items do not reach aItem.
        /// </summary>
        public OfficeList(OfficeList aItem)
        {
            Set(aItem);
        }

        // Set methods
        public void Reset()
        {
            // Both IDs take the same fixed default string. Tester checks that no item still
            // carries this value once real IDs have been assigned.
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mTheList = new List<OfficeItem>();
            // -1 marks no current item, and GetCurrentItem returns null for it.
            mCurIdx = -1;
        }

        /// <summary>
        /// Copies only the list container: adding to or removing from either list does not affect
        /// the other, but changes inside an item are seen through both. aCurIdx is stored without a
        /// range check. A null aTheList makes the List constructor throw ArgumentNullException
        /// after the IDs are already assigned.
        /// </summary>
        public void Set(string aUpperID, string aLowerID, List<OfficeItem> aTheList, int aCurIdx)
        {
            mUpperID = aUpperID;
            mLowerID = aLowerID;
            mTheList = new List<OfficeItem>(aTheList);
            mCurIdx = aCurIdx;
        }

        /// <summary>
        /// Deep copy: ConvertAll passes every item through OfficeItem's copy constructor. ReadFile
        /// relies on this to replace the whole state at once. A null aFrom throws
        /// NullReferenceException.
        /// </summary>
        public void Set(OfficeList aFrom)
        {
            mUpperID = aFrom.mUpperID;
            mLowerID = aFrom.mLowerID;
            mTheList = aFrom.mTheList.ConvertAll(item => new OfficeItem(item));
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Stores a copy, never the argument, and overwrites the copy's UpperIDValue with this
        /// list's LowerID, so the caller's item keeps its own UpperID. Items added before a
        /// LowerIDValue change keep the old link, which is why Tester re-stamps them by hand.
        /// </summary>
        public void AddItem(OfficeItem item)
        {
            OfficeItem newItem = new OfficeItem(item);
            newItem.UpperIDValue = mLowerID;
            mTheList.Add(newItem);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Bounds-checked access that returns null instead of throwing for a negative or too-large
        /// index. The returned item is the stored object, not a copy.
        /// </summary>
        public OfficeItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
                return null;

            return mTheList[idx];
        }

        /// <summary>
        /// Returns false and leaves the list unchanged for an index outside 0..Count-1. mCurIdx is
        /// not adjusted, so afterwards it may point at a different item or past the end.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
                return false;

            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Iterator method; a public GetEnumerator is all foreach needs. It runs lazily over
        /// mTheList, so adding or removing items during a foreach makes List's enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (OfficeItem item in mTheList)
                yield return item;
        }

        // Finder Methods

        public int FindUpperID(string aValue)
        {
            // Linear scan that returns the index of the first item whose UpperIDValue equals
            // aValue by string value, or -1. On a list built only through AddItem, every item
            // carries the list's LowerID, so searching for that ID returns 0.
            int i;

            for (i = 0; i <mTheList.Count; i++)
            {
                OfficeItem curItem = mTheList[i];
                if (curItem.UpperIDValue == aValue)
                    return i;
            }

            return -1;
        }

        public OfficeItem GetUpperID(string aValue)
        {
            // Same scan as FindUpperID, but it returns the matching item object itself, or null
            // when none matches.
            foreach (OfficeItem curItem in mTheList)
            {
                if (curItem.UpperIDValue == aValue)
                    return curItem;
            }

            return null;
        }

        public int FindLowerID(string aValue)
        {
            int i;

            // Returns the first index whose item LowerIDValue matches by string equality, or -1.
            // Nothing prevents duplicate LowerIDs, so any later match is never reported.
            for (i = 0; i <mTheList.Count; i++)
            {
                OfficeItem curItem = mTheList[i];
                if (curItem.LowerIDValue == aValue)
                    return i;
            }

            return -1;
        }

        public OfficeItem GetLowerID(string aValue)
        {
            // Returns the first item with a matching LowerIDValue, or null.
            foreach (OfficeItem curItem in mTheList)
            {
                if (curItem.LowerIDValue == aValue)
                    return curItem;
            }

            return null;
        }

        public int FindComputers(ComputerList aValue)
        {
            int i;

            // Compares with ComputerList's == operator. Unless ComputerList overloads it, this is
            // reference identity, so only the exact object an item holds matches, not an equal
            // copy.
            for (i = 0; i <mTheList.Count; i++)
            {
                OfficeItem curItem = mTheList[i];
                if (curItem.ComputersValue == aValue)
                    return i;
            }

            return -1;
        }

        public OfficeItem GetComputers(ComputerList aValue)
        {
            // Returns the item rather than its index, using the same == comparison as
            // FindComputers.
            foreach (OfficeItem curItem in mTheList)
            {
                if (curItem.ComputersValue == aValue)
                    return curItem;
            }

            return null;
        }

        public int FindPhones(PhoneList aValue)
        {
            int i;

            // Same pattern for PhoneList: the first index whose PhonesValue == aValue, else -1.
            for (i = 0; i <mTheList.Count; i++)
            {
                OfficeItem curItem = mTheList[i];
                if (curItem.PhonesValue == aValue)
                    return i;
            }

            return -1;
        }

        public OfficeItem GetPhones(PhoneList aValue)
        {
            // Item form of FindPhones, returning null when no item matches.
            foreach (OfficeItem curItem in mTheList)
            {
                if (curItem.PhonesValue == aValue)
                    return curItem;
            }

            return null;
        }

        public int FindOccupant(PersonItem aValue)
        {
            int i;

            // Matches the occupant with PersonItem's == operator, the same kind of comparison as
            // FindComputers.
            for (i = 0; i <mTheList.Count; i++)
            {
                OfficeItem curItem = mTheList[i];
                if (curItem.OccupantValue == aValue)
                    return i;
            }

            return -1;
        }

        public OfficeItem GetOccupant(PersonItem aValue)
        {
            // Item form of FindOccupant, returning null when no item matches.
            foreach (OfficeItem curItem in mTheList)
            {
                if (curItem.OccupantValue == aValue)
                    return curItem;
            }

            return null;
        }

        public int FindRoomNumber(string aValue)
        {
            int i;

            // String == is ordinal and case-sensitive, so "101A" does not match "101a".
            for (i = 0; i <mTheList.Count; i++)
            {
                OfficeItem curItem = mTheList[i];
                if (curItem.RoomNumberValue == aValue)
                    return i;
            }

            return -1;
        }

        public OfficeItem GetRoomNumber(string aValue)
        {
            // Item form of FindRoomNumber, returning null when no room number matches.
            foreach (OfficeItem curItem in mTheList)
            {
                if (curItem.RoomNumberValue == aValue)
                    return curItem;
            }

            return null;
        }

        public OfficeItem GetCurrentItem()
        {
            // The range check guards against an mCurIdx left stale by RemoveAt or set freely
            // through CurIdxValue. Tester builds list1 with CurIdx 2 and one item, and for that
            // list this returns null.
            if (mCurIdx >= 0 && mCurIdx < mTheList.Count)
                return mTheList[mCurIdx];

            return null;
        }

        // Properties

        // UpperID Property
        public string UpperIDValue
        {
            get { return mUpperID; }
            set { mUpperID = value; }
        }

        // LowerID Property
        public string LowerIDValue
        {
            // Setting LowerIDValue does not re-stamp existing items. UpdateRecordByLowerId and
            // DeleteRecordByLowerId look up the table row by the current value.
            get { return mLowerID; }
            set { mLowerID = value; }
        }

        // TheList Property
        public List<OfficeItem> TheListValue
        {
            // Hands out the live list. XmlSerializer reads and writes items through it, and
            // changes made through the returned reference skip AddItem's copying and UpperID
            // stamping.
            get { return mTheList; }
            set { mTheList = value; }
        }

        // CurIdx Property
        public int CurIdxValue
        {
            // No range check: any int is stored, and only GetCurrentItem guards it by returning
            // null.
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        // Array-style indexer Property

        [System.Xml.Serialization.XmlIgnore]
        public OfficeItem this[int index]
        {
            get
            {
                // Out-of-range reads return null rather than throwing, matching GetItem.
                if (index < 0 || index >= mTheList.Count)
                    return null;
                return mTheList[index];
            }
            set
            {
                // Out-of-range writes are silently dropped. An in-range write stores the value
                // itself, with no copy and no UpperID stamping, and accepts null.
                if (index < 0 || index >= mTheList.Count)
                    return;
                mTheList[index] = value;
            }
        }

        // Static Methods

        /// <summary>
        /// Static ToString that handles null.
        /// </summary>
        public static string ToStringP(OfficeList aValue)
        {
            // Returns the text "null" for a null reference, so callers can log an optional list
            // without checking it first.
            if (aValue == null)
                return "null";
            return aValue.ToString();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal.
        /// </summary>
        private static string SqlQuote(string aValue)
        {
            if (aValue == null)
                return null;
            // Example: a'b becomes a''b, so the value stays inside a quoted SQL literal; null
            // passes through as null.
            return aValue.Replace("'", "''");
        }

        /// <summary>
        /// ToString()
        /// </summary>
        public override string ToString()
        {
            // Items are not listed: List's ToString gives the list's type name. LogitToString
            // prints each item.
            return 
            "mUpperID=" + mUpperID + ", mLowerID=" + mLowerID + ", mTheList='" + mTheList.ToString() + "', mCurIdx=" + mCurIdx;
        }

        /// <summary>
        /// Logit()
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Builds the text first, then logs it at aLevel. The text is empty when aLevel is
            // outside the enabled range.
            string body = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, body);
        }

        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Same as Logit, except that each item is rendered with its LogitLToString form.
            string body = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, body);
        }

        /// <summary>
        /// LogitToString
        /// </summary>
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Returns early, skipping the string building over all items, when
            // IdLibrary.WithinLoggerLevel rejects aLevel.
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

            StringBuilder ret = new StringBuilder();
            ret.AppendLine();
            // Header line first. Each item follows, indented four more spaces and labelled by its
            // index such as "[0]:", then come the IDs and a closing line.
            ret.AppendLine(aIndent + aHeader + " OfficeList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");

            for (int i = 0; i < mTheList.Count; i++)
                ret.AppendLine(mTheList[i].LogitToString(aLevel, aIndent + "    ", "[" + i + "]:"));

            ret.AppendLine(aIndent + "    mUpperID=" + mUpperID + ", mLowerID="
            + mLowerID);

            ret.Append(aIndent + "End of OfficeList");
            return ret.ToString();
        }

        /// <summary>
        /// LogitLToString
        /// </summary>
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Differs from LogitToString only in calling each item's LogitLToString.
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

            StringBuilder ret = new StringBuilder();
            ret.AppendLine();
            ret.AppendLine(aIndent + aHeader + " OfficeList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");

            for (int i = 0; i < mTheList.Count; i++)
                ret.AppendLine(mTheList[i].LogitLToString(aLevel, aIndent + "    ", "[" + i + "]:"));

            ret.AppendLine(aIndent + "    mUpperID=" + mUpperID + ", mLowerID="
            + mLowerID);

            ret.Append(aIndent + "End of OfficeList");
            return ret.ToString();
        }

        // XML serialization/parsing methods

        ///<summary>
        ///OfficeList object to an XML string.
        ///</summary>
        public string ToXML() 
        {
            string retValue = "";
            try
            {
                // XmlSerializer writes the public read/write properties UpperIDValue,
                // LowerIDValue, TheListValue and CurIdxValue; the indexer is excluded by
                // XmlIgnore. Output goes through IdLibrary.Utf8StringWriter and is returned as a
                // string.
                XmlSerializer xs = new XmlSerializer(typeof(OfficeList));
                using(StringWriter writer =  new IdLibrary.Utf8StringWriter())
                {
                    xs.Serialize(writer, this);
                    retValue = writer.ToString();
                }
            }
            catch(Exception ex)
            {
                // Any serializer failure is logged and rethrown wrapped, with the caught exception
                // as InnerException. WriteFile catches it and returns false.
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
            return retValue;
        } //ToXML()

        ///<summary>
        ///Parse an XML string into an OfficeList object.
        ///</summary>
        public OfficeList FromXML(string xml)
        {
            OfficeList retValue = null;
            // Null or empty input yields null without calling the serializer. The parsed result is
            // a new object and this instance is not modified, so callers must copy it in, as
            // ReadFile does through Set.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(OfficeList));
                    // Deserializing calls the parameterless constructor, so Reset runs first and
                    // any property whose element is missing from the XML keeps its Reset value.
                    retValue = (OfficeList)xs.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    // Malformed XML surfaces from Deserialize as InvalidOperationException, which
                    // is logged, wrapped and rethrown here.
                    throw new Exception("FromXML", ex);
                }
            }
            return retValue;
        } //FromXML()

         /// <summary>
         /// WriteFile
         /// </summary>
        public bool WriteFile(string fileName)
        {

            // Writes ToXML's text to fileName, creating or overwriting the file. Any failure,
            // including the rethrown ToXML exception or an I/O error, is logged at Info and
            // reported as false rather than thrown.
            try
            {
                using System.IO.StreamWriter fw = new System.IO.StreamWriter(fileName);
                fw.Write(ToXML());
                fw.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// ReadFile
        /// </summary>
        public bool ReadFile(string fileName)
        {
            // Reads the whole file, parses it and deep-copies the result into this instance
            // through Set, replacing the IDs, the items and CurIdx. An empty file makes FromXML
            // return null, so Set throws and the method returns false. A missing file or bad XML
            // also returns false, and this instance is left unchanged.
            try
            {
                System.IO.StreamReader fr = new System.IO.StreamReader(fileName);
                string xml = fr.ReadToEnd();
                fr.Close();
                OfficeList list = FromXML(xml);
                Set(list);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tester
        /// </summary>
        public static bool Tester()
        {
            // Self-test in three stages, each in its own try: build two lists, then search and
            // remove, then an XML file round trip. It writes testOffice.xml in the current
            // directory and returns false at the first failed check.
            string testFile = "testOffice.xml";
            OfficeList list1, list2;
            OfficeItem item, item1, item2;

            // build data
            try
            {
                logger.Info("");
                // list1 starts with CurIdx 2 and an empty list. Its LowerID becomes the UpperID
                // that AddItem stamps on its items.
                list1 = new OfficeList("17ce41a9-2bad-4201-83c0-41fb109ab74a", "c4860f8f-40d4-4d96-b080-c967dc88890c", new List<OfficeItem>(), 2);

                // add item to list
                string loID = list1.LowerIDValue;
                item = OfficeItem.BuildSample(loID, 1);
                list1.AddItem(item);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                // list2 is a deep copy of list1 and then gets a fresh LowerID. The copied item
                // still holds list1's LowerID.
                list2 = new OfficeList(list1);
                list2.LowerIDValue = System.Guid.NewGuid().ToString();

                // AddItem only stamps new items, so the existing item is re-linked here by hand.
                // The foreach changes the items, not the list, which the enumerator allows.
                loID = list2.LowerIDValue;
                foreach (OfficeItem curItem in list2)
                    curItem.UpperIDValue = loID;

                // After these two adds, list2 holds three items, and all of them have an UpperID
                // equal to list2's LowerID.
                item1 = OfficeItem.BuildSample(loID, 2);
                list2.AddItem(item1);

                item2 = OfficeItem.BuildSample(loID, 3);
                list2.AddItem(item2);

                list2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:");
            }
            catch (Exception ex) 
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            // do things with list
            try
            {
                list2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:");

                // Every item now carries a GUID string, so a match on Reset's default ID would
                // mean an item was never stamped.
                int idx = list2.FindUpperID("00000000-0000-0000-0000-000000000000");
                if (idx >= 0)
                {
                    logger.Info("Tester: FindUpperID(00000000-0000-0000-0000-000000000000) succeeded, returning false");
                    return false;
                }

                // All items share one UpperID, so this finds index 0, and RemoveAt(0) then leaves
                // two items.
                idx = list2.FindUpperID(list2[0].UpperIDValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindUpperID(list2[0].UpperIDValue) failed, returning false");
                    return false;
                }

                bool success = list2.RemoveAt(idx);
                if (!success)
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }

                list2.LogitL(NLog.LogLevel.Info, "", "Tester: After remove, list2:");
            }
            catch (Exception ex) 
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            // write to file, read from file
            try
            {
                // list2, now with two items, is written as XML and then read into list1. This
                // replaces list1's single item and its IDs, which checks that ReadFile overwrites
                // existing state.
                if (!list2.WriteFile(testFile))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + testFile + ") failed, returning false");
                    return false;
                }

                bool success = list1.ReadFile(testFile);
                if (!success)
                {
                    logger.Info("Tester:8: ReadFile(" + testFile + ") failed, returning false");
                    return false;
                }

                list1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + testFile + ":");
            }
            catch (Exception ex) 
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return true;
        } // Tester

        /// <summary>
        /// BuildSample OfficeList for testing purposes.
        /// </summary>
        public static OfficeList BuildSample(string aUpperID, int aValue)
        {
            OfficeItem item;
            // The IDs passed to the constructor are replaced at once: UpperID by aUpperID and
            // LowerID by a new GUID. Each sample therefore gets a unique LowerID, and its items
            // are linked to it. CurIdx stays 1.
            OfficeList sample = new OfficeList("fe8d7ad9-a0b3-4143-8dd9-c720e01a67ab", "c71ada6f-41bd-459d-b619-36beb4ca1ecd", new List<OfficeItem>(), 1);
            sample.UpperIDValue = aUpperID;
            sample.LowerIDValue = System.Guid.NewGuid().ToString();

            // An aValue of 1, 2 or 3 is passed on to OfficeItem.BuildSample, and any other value
            // is mapped to -1. Either way three items are added; for example, aValue 7 gives three
            // items built with -1.
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                item = OfficeItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(item);
                item = OfficeItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(item);
                item = OfficeItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(item);
            }
            else
            {
                item = OfficeItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(item);
                item = OfficeItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(item);
                item = OfficeItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(item);
            }

            return sample;
        }

         /// <summary>
         /// Update OfficeList for testing purposes.
         /// </summary>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            // Calls UpdateSample on each item in order and stops at the first one that returns
            // false, leaving the items before it changed. An empty list returns true.
            foreach (OfficeItem item in mTheList)
            {
                bool rslt = item.UpdateSample();
                if (!rslt)
                    return false;
            }
            return true;
        }

        // SqlCreateTable Methods

        /// <summary>
        /// CreateTable
        /// </summary>
        public static TriResult CreateTable(string aTableName)
        {
            // Uses the built-in default database name, user and password, with a null connection
            // and transaction. The full overload hands all of these to IdLibrary.RunSqlNonQuery.
            return CreateTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public static TriResult CreateTable(string aTableName, SqlConnection aConnection)
        {
            // The overloads that take a connection refuse null up front and return FAIL. Only the
            // name-and-credentials overloads pass a null connection on.
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }

            return CreateTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public static TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }

            // In the transaction overload, both the connection and the transaction must be
            // non-null.
            if (aTrans == null)
            {
                logger.Error("CreateTable: Null transaction not allowed");
                return TriResult.FAIL;
            }

            return CreateTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public static TriResult CreateTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            // Takes the caller's database name and credentials, with a null connection and
            // transaction.
            return CreateTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        /// <summary>
        /// CreateTable
        /// </summary>
        public static TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult rslt;
                // For aTableName OfficeList this builds: CREATE TABLE OfficeList(UpperID
                // UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(),
                // CurIdx int). aTableName is inserted as is, so it must be a valid table name. The
                // item list has no column, because items live in their own table.
                string sqlString0 = "CREATE TABLE " + aTableName + "(";
                string sqlString1 = "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), CurIdx int";
                string sqlString2 = ")";
                string sqlString = sqlString0 + sqlString1 + sqlString2;
            
                rslt = IdLibrary.RunSqlNonQuery(sqlString, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("CreateTable: RunSql returned " + rslt);
                if (rslt == TriResult.FAIL)
                    return rslt;

                // The child table is always named OfficeItem, whatever aTableName is, and is
                // created only after the parent table succeeded. A FAIL here leaves the parent
                // table in place unless the caller's transaction is rolled back.
                rslt = OfficeItem.CreateTable("OfficeItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (rslt == TriResult.FAIL)
                    return TriResult.FAIL;

                return rslt;
            }
            catch (Exception ex)
            {
                // Exceptions, including those from the child CreateTable, become FAIL instead of
                // propagating.
                logger.Error("CreateTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // SqlDropTable Methods

        /// <summary>
        /// DropTable
        /// </summary>
        public static TriResult DropTable(string aTableName)
        {
            // Same defaults as CreateTable: the built-in database name and credentials, with no
            // connection or transaction.
            return DropTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public static TriResult DropTable(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }

            return DropTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public static TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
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

            return DropTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public static TriResult DropTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            return DropTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        /// <summary>
        /// DropTable
        /// </summary>
        public static TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult rslt;
                // Drops dbo.aTableName first and then the fixed OfficeItem table. If the parent
                // drop fails, the child table is not touched. TestDatabase's initial drop ignores
                // a failure here because the tables may not exist yet.
                string sqlString = "DROP TABLE dbo." + aTableName;

                rslt = IdLibrary.RunSqlNonQuery(sqlString, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("DropTable: RunSql returned " + rslt);
                if (rslt == TriResult.FAIL)
                    return rslt;

                rslt = OfficeItem.DropTable("OfficeItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (rslt == TriResult.FAIL)
                    return TriResult.FAIL;

                return rslt;
            }
            catch (Exception ex)
            {
                logger.Error("DropTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // SqlInsert Methods

        /// <summary>
        /// InsertRecord
        /// </summary>
        public TriResult InsertRecord(string aTableName)
        {
            // Same defaults as CreateTable: the built-in database name and credentials, with no
            // connection or transaction.
            return InsertRecord(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public TriResult InsertRecord(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }

            return InsertRecord(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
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

            return InsertRecord(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public TriResult InsertRecord(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            return InsertRecord(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        /// <summary>
        /// InsertRecord
        /// </summary>
        public TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult rslt;
                // Example for table OfficeList, IDs A and B and CurIdx 1: INSERT INTO OfficeList
                // (UpperID, LowerID, CurIdx) Values ('A', 'B', 1); The IDs are quoted through
                // SqlQuote, CurIdx is written as a bare number, and the items are not part of this
                // row.
                string sqlString0 = "INSERT INTO " + aTableName + " (";
                string sqlString1 = "UpperID, LowerID, CurIdx";
                string sqlString2 = ") Values (";
                string sqlString3 = "'" + SqlQuote(mUpperID) + "', '" + SqlQuote(mLowerID) 
                    + "', " + mCurIdx;
                string sqlString4 = ");";
                string sqlString = sqlString0 + sqlString1 + sqlString2 
                    + sqlString3 + sqlString4;

                rslt = IdLibrary.RunSqlNonQuery(sqlString, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("InsertRecord:2: RunSqlNonQuery returned " + rslt);
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: SQL INSERT command failed");
                    return TriResult.FAIL;
                }

                // Each item then goes to the OfficeItem table in list order, and the first FAIL
                // stops the loop. Rows already inserted stay unless the caller rolls back the
                // transaction, as TestDatabase does. An item is linked to this row by its UpperID,
                // which AddItem set to mLowerID.
                foreach (OfficeItem item in mTheList)
                {
                    rslt = item.InsertRecord("OfficeItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (rslt == TriResult.FAIL)
                    {
                        item.Logit(LogLevel.Error, "", "item.InsertRecord: Failed to insert:");
                        return TriResult.FAIL;
                    }
                }

                // With no items this is the parent INSERT's result; otherwise it is the last
                // item's result.
                return rslt;
            }
            catch (Exception ex)
            {
                logger.Error("InsertRecord: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // SqlUpdate Methods

        /// <summary>
        /// UpdateRecordByLowerId
        /// </summary>
        public TriResult UpdateRecordByLowerId(string aTableName)
        {
            // Same defaults as CreateTable: the built-in database name and credentials, with no
            // connection or transaction.
            return UpdateRecordByLowerId(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecord: Null connection not allowed");
                return TriResult.FAIL;
            }

            return UpdateRecordByLowerId(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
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

            return UpdateRecordByLowerId(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<password>");
        }

        public TriResult UpdateRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            return UpdateRecordByLowerId(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        /// <summary>
        /// UpdateRecordByLowerId
        /// </summary>
        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult rslt;
                // Example: UPDATE OfficeList SET UpperID = 'A', LowerID = 'B', CurIdx = 1 WHERE
                // LowerID ='B'; The row is located by the current mLowerID, so if LowerIDValue
                // changed after the insert, the WHERE clause looks for the new value.
                string sqlString0 = "UPDATE " + aTableName + " SET ";
                string sqlString1 = "UpperID = '" + SqlQuote(mUpperID) + "', LowerID = '" + SqlQuote(mLowerID) + "', CurIdx = " + mCurIdx;
                string sqlString2 = " WHERE LowerID =";
                string sqlString3 = "'" + SqlQuote(mLowerID) + "'";
                string sqlString4 = ";";
                string sqlString = sqlString0 + sqlString1 + sqlString2 
                    + sqlString3 + sqlString4;

                rslt = IdLibrary.RunSqlNonQuery(sqlString, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("UpdateRecordByLowerId:2: RunSqlNonQuery returned " + rslt);
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
                    return TriResult.FAIL;
                }

                // Items are then updated one by one in the OfficeItem table, stopping at the first
                // FAIL. The result is the last item's result, or the parent's when there are no
                // items.
                foreach (OfficeItem item in mTheList)
                {
                    rslt = item.UpdateRecordByLowerId("OfficeItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (rslt == TriResult.FAIL)
                    {
                        item.Logit(LogLevel.Error, "", "item.UpdateRecordByLowerId: Failed to insert:");
                        return TriResult.FAIL;
                    }
                }

                return rslt;
            }
            catch (Exception ex)
            {
                logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // SqlDelete Methods

        /// <summary>
        /// DeleteRecordByLowerId
        /// </summary>
        public TriResult DeleteRecordByLowerId(string aTableName)
        {
            // Every DeleteRecordByLowerId overload builds the clause LowerID = 'quoted mLowerID'
            // and hands it to DeleteRecordByWhere, which also removes this row's items.
            return DeleteRecordByWhere(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<password>", "LowerID = '" + SqlQuote(mLowerID) + "'");
        }

        public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }

            return DeleteRecordByWhere(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<password>", "LowerID = '" + SqlQuote(mLowerID) + "'");
        }

        public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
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

            return DeleteRecordByWhere(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<password>", "LowerID = '" + SqlQuote(mLowerID) + "'");
        }

        public TriResult DeleteRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'");
        }

        /// <summary>
        /// DeleteRecordByLowerId
        /// </summary>
        public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            // No null checks here; the clause is built the same way as in the shorter overloads.
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'");
        }

        /// <summary>
        /// DeleteRecordByWhere
        /// </summary>
        public TriResult DeleteRecordByWhere(string aTableName, string aWhereClause)
        {
            // aWhereClause is raw SQL placed after WHERE, so callers must supply a complete
            // predicate on aTableName's columns.
            return DeleteRecordByWhere(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<password>", aWhereClause);
        }

        public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecord: Null connection not allowed");
                return TriResult.FAIL;
            }

            return DeleteRecordByWhere(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<password>", aWhereClause);
        }

        public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aWhereClause)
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

            return DeleteRecordByWhere(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<password>", aWhereClause);
        }

        public TriResult DeleteRecordByWhere(string aTableName, string aDbName, string aUserID, string aPassword, string aWhereClause)
        {
            return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause);
        }

        /// <summary>
        /// DeleteRecordByWhere
        /// </summary>
        public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword, string aWhereClause)
        {
            try
            {
                // Children must go first: their delete finds parent LowerIDs with a subquery on
                // aTableName, so once the parent rows are gone that subquery would match nothing
                // and the items would remain. Example: the clause LowerID = 'B' on OfficeList
                // deletes OfficeItem rows WHERE UpperID IN (SELECT LowerID FROM OfficeList WHERE
                // LowerID = 'B').
                TriResult rslt;
                // Delete the items of the rows the clause selects
                rslt = new OfficeItem().DeleteRecordByWhere("OfficeItem", aConnection, aTrans, aDbName, aUserID, aPassword,
                    "UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ")");
                // A FAIL from the child delete stops the method before the parent rows are
                // touched.
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: item.DeleteRecordByWhere failed");
                    return TriResult.FAIL;
                }

                // Delete master record
                string sqlString0 = "DELETE FROM " + aTableName + " WHERE ";
                // The same raw clause selects the parent rows. Without a transaction, a failure
                // here leaves the items already deleted.
                string sqlString1 = aWhereClause;
                string sqlString2 = ";";
                string sqlString = sqlString0 + sqlString1 + sqlString2;

                rslt = IdLibrary.RunSqlNonQuery(sqlString, aConnection, aTrans, aDbName, aUserID, aPassword);
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
                    return TriResult.FAIL;
                }

                logger.Trace("DeleteRecordByWhere: RunSql returned " + rslt);
                return rslt;
            }
            catch (Exception ex)
            {
                logger.Error("DeleteRecordByWhere: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // SqlSelect Methods

        /// <summary>
        /// SqlOpen
        /// </summary>
        public SqlDataReader SqlOpen(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            // Returns an open reader positioned before the first row of UpperID, LowerID and
            // CurIdx, in the order SqlRead reads by ordinal. The caller must close it. Unless the
            // connection enables multiple active result sets, no other reader can be open on
            // aConnection while this one is.
            SqlDataReader myReader = null;
            try
            {
                string sqlString0 = "SELECT ";
                string sqlString1 = "UpperID, LowerID, CurIdx";
                string sqlString2 = " FROM " + aTableName + " WHERE " + aWhereClause + ";";
                string sqlString = sqlString0 + sqlString1 + sqlString2;

                logger.Trace("SqlOpen: command=[" + sqlString + "]");
                // The command carries no transaction, so aConnection must have no pending local
                // transaction, because SqlClient rejects such a command while one is open.
                // TestDatabase therefore commits before each verification select.
                SqlCommand myCommand = new SqlCommand(sqlString, aConnection);
                myReader = myCommand.ExecuteReader();
                return myReader;
            }
            catch (Exception ex)
            {
                logger.Error("SqlOpen: Got ex: " + ex);
                // On failure this returns null instead of throwing, and SqlSelectByWhere turns
                // that into FAIL.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return null;
            }
        }

        /// <summary>
        /// SqlRead
        /// </summary>
        public TriResult SqlRead(SqlDataReader myReader)
        {
            TriResult rslt = TriResult.SUCCESS;
            try
            {
                // Advances one row. NOTFOUND means the reader has no more rows, not an error.
                bool read = myReader.Read();
                if (!read)
                    return TriResult.NOTFOUND;

                // Ordinals 0 to 2 follow SqlOpen's column order. GetGuid throws on a NULL column,
                // which lands in the catch and returns FAIL. The GUIDs are stored in Guid.ToString
                // form: lowercase, with hyphens.
                mUpperID = myReader.GetGuid(0).ToString();
                mLowerID = myReader.GetGuid(1).ToString();
                // The item list is emptied because the row holds no items; SqlSelectSubrecords
                // fills it afterwards.
                mTheList = new List<OfficeItem>();
                mCurIdx = myReader.GetInt32(2);

                return rslt;
            }
            catch (Exception ex)
            {
                logger.Error("SqlRead: Got ex: " + ex);
                // The reader is closed on failure, so a caller looping over rows must stop after
                // FAIL.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// SqlSelectByLowerId
        /// </summary>
        public TriResult SqlSelectByLowerId(string aTableName, SqlConnection aConnection)
        {
            // Selects the row whose LowerID equals this instance's current LowerID, overwriting
            // this instance with that row and its items.
            return SqlSelectByWhere(aTableName, aConnection, "LowerID = '" + SqlQuote(mLowerID) + "'");
        }

        /// <summary>
        /// SqlSelectByWhere
        /// </summary>
        public TriResult SqlSelectByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            SqlDataReader myReader = null;
            try
            {
                logger.Trace("SqlSelectByWhere:1: aTableName='" + aTableName
                    + "', aWhereClause='" + aWhereClause + "'");
                // Only the first matching row is read into this instance, and further matches are
                // ignored. TestDatabase selects by UpperID, which matches the one sample row.
                myReader = SqlOpen(aTableName, aConnection, aWhereClause);
                if (myReader == null)
                    return TriResult.FAIL;

                TriResult rslt = SqlRead(myReader);
                logger.Trace("SqlSelectByWhere:2: SqlRead returned " + rslt);

                // Closed before the items are loaded, because SqlSelectSubrecords opens another
                // reader on the same connection.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();

                // NOTFOUND from SqlRead means no matching row and is passed back as is;
                // TestDatabaseFinalRecordDelete expects exactly that after deletion.
                if (rslt != TriResult.SUCCESS)
                    return rslt;

                // Once a parent row is found, the final result comes from loading its items, so a
                // parent with no items yields NOTFOUND rather than SUCCESS.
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
        /// SqlSelectSubrecords
        /// </summary>
        public TriResult SqlSelectSubrecords(SqlConnection aConnection)
        {
            SqlDataReader myReader = null;
            TriResult rslt = TriResult.SUCCESS;
            try
            {
                // Children are the OfficeItem rows whose UpperID equals this list's LowerID, the
                // link that AddItem sets up.
                string whereClause = "UpperID = '" + SqlQuote(mLowerID) + "'";
                logger.Trace("SqlSelectSubrecords:1: whereClause='" + whereClause + "'");

                // subItem is a reusable read buffer that SqlRead overwrites on each row. Each row
                // is stored as a copy made by OfficeItem's copy constructor, so list entries do
                // not share the buffer.
                OfficeItem subItem = new OfficeItem();
                myReader = subItem.SqlOpen("OfficeItem", aConnection, whereClause);
                if (myReader == null)
                {
                    logger.Info("SqlSelectSubrecords: SqlOpen(OfficeItem) failed");
                    return TriResult.FAIL;
                }

                while (true)
                {
                    rslt = subItem.SqlRead(myReader);
                    if (rslt == TriResult.FAIL)
                    {
                        logger.Info("SqlSelectSubrecords: SqlRead() failed");
                        if (myReader != null && !myReader.IsClosed)
                            myReader.Close();
                        return TriResult.FAIL;
                    }

                    // At the end of the rows, the result is SUCCESS if the list holds any items,
                    // counting ones already present before this call since rows are appended;
                    // otherwise it is NOTFOUND. Example: three rows give three appends, then
                    // NOTFOUND on the fourth read with Count 3, so SUCCESS.
                    if (rslt == TriResult.NOTFOUND)
                    {
                        if (mTheList.Count > 0)
                            rslt = TriResult.SUCCESS;
                        else
                            rslt = TriResult.NOTFOUND;
                        break;
                    }

                    mTheList.Add(new OfficeItem(subItem));
                    rslt = TriResult.SUCCESS;
                }

                // Closed before the recursion below, because each item's own SqlSelectSubrecords
                // opens a reader on the same connection.
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();

                foreach (OfficeItem item in mTheList)
                {
                    // Only a FAIL from an item's subrecord load aborts; an item with no subrecords
                    // leaves this method's result unchanged.
                    if (item.SqlSelectSubrecords(aConnection) == TriResult.FAIL)
                        return TriResult.FAIL;
                }

                return rslt;
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectSubrecords: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// TestDatabase
        /// </summary>
        public static bool TestDatabase(bool aDeleteAtEnd, string aDbName, string aUserID, string aPassword)
        {
            // End-to-end database check on one connection: build a sample, drop and recreate the
            // tables, insert, read back, update, read back, then optionally delete and drop. Each
            // writing stage runs in its own transaction, which is committed before the next read.
            // The connection is closed on every path that ends the test.
            TriResult rslt, readResult;
            SqlConnection myConnection;
            SqlTransaction myTrans = null;
            OfficeList sampleList, readList;
            string whereClause;

            // upperID becomes the sample list's UpperID and is the key that every verification
            // select uses.
            string upperID = System.Guid.NewGuid().ToString();
            logger.Info("");
            logger.Info("TestDatabase:1: upperID=" + upperID);

            // Build sample data
            try
            {
                sampleList = BuildSample(upperID, 1);
                sampleList.Logit(LogLevel.Info, "", "TestDatabase: Sample list:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Build sample list test got ex: " + ex);
                return false;
            }

            // Open database
            logger.Info("TestDatabase:2: Testing OpenDb");
            try
            {
                // Both a null connection and an exception end the test with false.
                myConnection = IdLibrary.OpenDbConnection(null, aDbName, aUserID, aPassword);
                if (myConnection == null)
                {
                    logger.Error("TestDatabase: Can't open connection to database '"
                        + aDbName + "'");
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Open test got ex: " + ex);
                return false;
            }

            // DropTable
            logger.Info("TestDatabase:3: Testing initial DropTable");
            try
            {
                myTrans = myConnection.BeginTransaction();
                rslt = OfficeList.DropTable("OfficeList", myConnection, myTrans);
                // A failed initial drop is only logged, since the tables may not exist on a first
                // run, and execution goes on to the commit.
                if (IdLibrary.AnyIdError(rslt))
                {
                    logger.Info("TestDatabase: Initial drop of 'OfficeList' returned " + rslt + ", ignore");
                }
                else
                {
                    logger.Info("TestDatabase: Initial drop of 'OfficeList' returned " + rslt);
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

            // Reached only when the try block finished, because the catch rolls back and returns.
            myTrans.Commit();
            myTrans = null;

            // CreateTable
            logger.Info("TestDatabase:4: Testing CreateTable");
            try
            {
                myTrans = myConnection.BeginTransaction();
                rslt = OfficeList.CreateTable("OfficeList", myConnection, myTrans);
                // A create failure rolls back the transaction, closes the connection and ends the
                // test.
                if (IdLibrary.AnyIdError(rslt))
                {
                    logger.Info("TestDatabase: Create of 'OfficeList' failed (Cnt=" + rslt + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }

                    myConnection.Close();
                    return false;
                }

                logger.Info("TestDatabase: Create of 'OfficeList' success");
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

            // InsertRecord
            logger.Info("TestDatabase:5: Testing InsertRecord");
            try
            {
                myTrans = myConnection.BeginTransaction();
                // Inserts the parent row and its three items in one transaction, so a failed item
                // insert is rolled back together with the parent row.
                rslt = sampleList.InsertRecord("OfficeList", myConnection, myTrans);
                if (IdLibrary.AnyIdError(rslt))
                {
                    logger.Info("TestDatabase: Insert of " + sampleList.GetCount() + " recs failed (Rslt="
                        + rslt + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }

                    myConnection.Close();
                    return false;
                }


                // Committed before the select below, which runs its command without a transaction.
                myTrans.Commit();
                myTrans = null;

                // verify insert
                readList = new OfficeList();
                // Selects by the sample's UpperID. SqlSelectByWhere returns SUCCESS only when it
                // finds the parent row and at least one item.
                whereClause = "UpperID = '" + upperID + "'";
                readResult = readList.SqlSelectByWhere("OfficeList", myConnection, whereClause);
                if (readResult != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:5.4: Failed to get " + sampleList.GetCount()
                        + " records from db, rslt=" + readResult + ".");
                    myConnection.Close();
                    return false;
                }

                readList.Logit(LogLevel.Info, "", "TestDatabase: After insert");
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

            //  UpdateRecordByLowerId
            logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
            try
            {
                // UpdateSample changes only the items in memory; UpdateRecordByLowerId then writes
                // the unchanged parent row and each item.
                bool sampleSuccess = sampleList.UpdateSample();
                if (!sampleSuccess)
                {
                    logger.Info("TestDatabase: Update Sample for 'OfficeList' failed ");
                    myConnection.Close();
                    return false;
                }

                myTrans = myConnection.BeginTransaction();
                rslt = sampleList.UpdateRecordByLowerId("OfficeList", myConnection, myTrans);
                // Unlike the insert stage, anything other than exactly SUCCESS counts as failure
                // here.
                if (rslt != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase: Update of " + sampleList.GetCount() + " recs failed (Cnt="
                        + rslt + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }

                    myConnection.Close();
                    return false;
                }

                sampleList.Logit(LogLevel.Info, "", "TestDatabase: After update sample:");
                myTrans.Commit();
                myTrans = null;

                // verify update
                readList = new OfficeList();
                // Reads back by the same UpperID to confirm the updated items reached the table.
                whereClause = "UpperID = '" + upperID + "'";
                readResult = readList.SqlSelectByWhere("OfficeList", myConnection, whereClause);
                if (readResult != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:6.4: Failed to get " + sampleList.GetCount()
                        + " records from db, readResult=" + readResult + ".");
                    myConnection.Close();
                    return false;
                }

                readList.Logit(LogLevel.Info, "", "TestDatabase: After update:");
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

            // Final delete and drop tables
            if (aDeleteAtEnd)
            {
                // whereClause is passed in, but the callee rebuilds its own clause from upperID.
                if (!TestDatabaseFinalRecordDelete(upperID, myConnection, sampleList, whereClause))
                {
                    logger.Info("TestDatabase: TestDatabaseFinalTableDelete() failed");
                    myConnection.Close();
                    return false;
                }

                // Drops both tables after the rows are deleted. With aDeleteAtEnd false, the
                // tables and rows are left in the database.
                if (!TestDatabaseDropTable(myConnection))
                {
                    logger.Info("TestDatabase: TestDatabaseDropTable(OfficeItem) failed");
                    myConnection.Close();
                    return false;
                }
            }

            logger.Info("TestDatabase: tests completed successfully");
            myConnection.Close();
            return true;
        }

        /// <summary>
        /// TestDatabaseFinalRecordDelete
        /// </summary>
        public static bool TestDatabaseFinalRecordDelete(string aUpperID, SqlConnection myConnection, OfficeList sampleList, string whereClause)
        {
            TriResult rslt;
            OfficeList readList;
            SqlTransaction myTrans = null;

            logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByLowerId");
            try
            {
                // Deletes the sample row and its items in one transaction, which is committed only
                // on SUCCESS.
                myTrans = myConnection.BeginTransaction();
                rslt = sampleList.DeleteRecordByLowerId("OfficeList", myConnection, myTrans);
                if (rslt != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseFinalRecordDelete: Delete of " + sampleList.GetCount() + " recs failed (Cnt="
                        + rslt + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }

                    return false;
                }

                myTrans.Commit();
                myTrans = null;

                // verify deletion
                readList = new OfficeList();
                // The whereClause parameter is overwritten here. Success now means NOTFOUND,
                // because SqlRead finds no parent row once it is deleted.
                whereClause = "UpperID = '" + aUpperID + "'";
                rslt = readList.SqlSelectByWhere("OfficeList", myConnection, whereClause);
                if (rslt != TriResult.NOTFOUND)
                {
                    logger.Info("TestDatabaseFinalRecordDelete:4: Failed to delete " + sampleList.GetCount()
                        + " records from db.");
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
        /// TestDatabaseDropTable
        /// </summary>
        public static bool TestDatabaseDropTable(SqlConnection myConnection)
        {
            TriResult rslt;
            SqlTransaction myTrans = null;

            logger.Info("TestDatabaseDrop:1: Testing final DropTable");
            try
            {
                // The final drop must return exactly SUCCESS, unlike the initial drop in
                // TestDatabase, whose failure is ignored.
                myTrans = myConnection.BeginTransaction();
                rslt = OfficeList.DropTable("OfficeList", myConnection, myTrans);
                if (rslt != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseDrop: Final drop of 'OfficeList' returned " + rslt + ", returning false");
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
