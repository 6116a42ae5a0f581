using System;
using System.Collections;   // IEnumerator
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NLog;

namespace TallaVio
{
    [Serializable]
    public class ComputerList
    {
        #region Variable Area

        private String mUpperID;
        public String UpperIDValue
        {
            get { return mUpperID; }
            set { mUpperID = value; }
        }

        private String mLowerID;
        public String LowerIDValue
        {
            get { return mLowerID; }
            set { mLowerID = value; }
        }

        private List<ComputerItem> mTheList;
        public List<ComputerItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        private int mCurIdx;
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        [XmlIgnore]
        public ComputerItem this[int index]
        {
            get { return (index >= 0 && index < mTheList.Count) ? mTheList[index] : null; }
            set { if (index >= 0 && index < mTheList.Count) mTheList[index] = value; }
        }

        #endregion Variable Area

        #region Constructor(s) Area

        /**
        * Construct a ComputerList object with defaults.
        */
        public ComputerList()
        {
            Reset();
        }

        /**
         * Construct a ComputerList object.
         * @param aUpperID = UpperID
         * @param aLowerID = LowerID
         * @param aTheList = TheList
         * @param aCurIdx = CurIdx
         */

        public ComputerList(String aUpperID, String aLowerID, List<ComputerItem> aTheList, int aCurIdx)
        {
            Set(aUpperID, aLowerID, aTheList, aCurIdx);
        }

        /**
         * Construct a ComputerList object by copying another one.
         * @param aItem = the object to be copied into this object.
         */
        public ComputerList(ComputerList aItem)
        {
            Set(aItem);
        }

        #endregion Constructor(s) Area

        #region Basic Set/Get Area

        /**
         * Reset this object's values to defaults.
         */
        public void Reset()
        {
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mTheList = new List<ComputerItem>();
            mCurIdx = -1;
            return;
        }

        /**
         * Set all of this object's values, overwriting any existing values.
         * @param aUpperID = UpperID
         * @param aLowerID = LowerID
         * @param aTheList = TheList
         * @param aCurIdx = CurIdx
         */
        public void Set(String aUpperID, String aLowerID, List<ComputerItem> aTheList, int aCurIdx)
        {
            mUpperID = aUpperID;
            mLowerID = aLowerID;
            mTheList = new List<ComputerItem>(aTheList);
            mCurIdx = aCurIdx;
            return;
        }

        /**
         * Set this object's values from the input object, overwriting any existing values.
         * @param aFrom = the object to be copied to this object.
         */
        public void Set(ComputerList aFrom)
        {
            mUpperID = aFrom.mUpperID;
            mLowerID = aFrom.mLowerID;
            mTheList = aFrom.mTheList.ConvertAll(item => new ComputerItem(item));
            mCurIdx = aFrom.mCurIdx;
        }

        /**
         * Add the specified item to this .
         * @param item = the object to be added to this object.
         */
        public void AddItem(ComputerItem item)
        {
            ComputerItem newItem = new ComputerItem(item);
            newItem.UpperIDValue = mLowerID;
            mTheList.Add(newItem);
        }

        /**
         * Get this objects list count.
         * @return count.
         */
        public int GetCount()
        {
            return mTheList.Count;
        }

        /**
         * Get the item at the given index.
         * @return The item, or null if the index is past the end of the list.
         */
        public ComputerItem GetItem(int idx)
        {
            if (idx >= mTheList.Count)
                return null;
            return mTheList[idx];
        }

        /**
         * Remove the specified item from this object at given index.
         * @param aIdx = index to be removed from this object.
         * @return True if successfully removed, False otherwise..
         */
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
                return false;
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /**
         * IEnumerator implementation returning an enumerator to the base List.
         * @return An object that implements the IEnumerator interface.
         */
        public IEnumerator GetEnumerator()
        {
            foreach (var item in mTheList)
                yield return item;
        }

        #endregion

        #region Tool Area

        /**
         * Find UpperID item.
         * @param aValue = value of UpperID to search for.
         * @return The index of the item found the list, -1 if none found.
         */
        public int FindUpperID(String aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                ComputerItem item = mTheList[idx];
                if (item.UpperIDValue == aValue)
                    return idx;
            }
            return -1;
        }

        /**
         * Find UpperID item.
         * @param aValue = value of UpperID to search for.
         * @return The index item found the list, null if none found.
         */
        public ComputerItem GetUpperID(String aValue)
        {
            foreach (ComputerItem item in mTheList)
            {
                if (item.UpperIDValue == aValue)
                    return item;
            }
            return null;
        }

        /**
         * Find LowerID item.
         * @param aValue = value of LowerID to search for.
         * @return The index of the item found the list, -1 if none found.
         */
        public int FindLowerID(String aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                ComputerItem item = mTheList[idx];
                if (item.LowerIDValue == aValue)
                    return idx;
            }
            return -1;
        }

        /**
         * Find LowerID item.
         * @param aValue = value of LowerID to search for.
         * @return The index item found the list, null if none found.
         */
        public ComputerItem GetLowerID(String aValue)
        {
            foreach (ComputerItem item in mTheList)
            {
                if (item.LowerIDValue == aValue)
                    return item;
            }
            return null;
        }

        /**
         * Find Ram item.
         * @param aValue = value of Ram to search for.
         * @return The index of the item found the list, -1 if none found.
         */
        public int FindRam(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                ComputerItem item = mTheList[idx];
                if (item.RamValue == aValue)
                    return idx;
            }
            return -1;
        }

        /**
         * Find Ram item.
         * @param aValue = value of Ram to search for.
         * @return The index item found the list, null if none found.
         */
        public ComputerItem GetRam(int aValue)
        {
            foreach (ComputerItem item in mTheList)
            {
                if (item.RamValue == aValue)
                    return item;
            }
            return null;
        }

        /**
         * Find Cpu item.
         * @param aValue = value of Cpu to search for.
         * @return The index of the item found the list, -1 if none found.
         */
        public int FindCpu(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                ComputerItem item = mTheList[idx];
                if (item.CpuValue == aValue)
                    return idx;
            }
            return -1;
        }

        /**
         * Find Cpu item.
         * @param aValue = value of Cpu to search for.
         * @return The index item found the list, null if none found.
         */
        public ComputerItem GetCpu(int aValue)
        {
            foreach (ComputerItem item in mTheList)
            {
                if (item.CpuValue == aValue)
                    return item;
            }
            return null;
        }

        /**
         * Find OsVersion item.
         * @param aValue = value of OsVersion to search for.
         * @return The index of the item found the list, -1 if none found.
         */
        public int FindOsVersion(String aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                ComputerItem item = mTheList[idx];
                if (item.OsVersionValue == aValue)
                    return idx;
            }
            return -1;
        }

        /**
         * Find OsVersion item.
         * @param aValue = value of OsVersion to search for.
         * @return The index item found the list, null if none found.
         */
        public ComputerItem GetOsVersion(String aValue)
        {
            foreach (ComputerItem item in mTheList)
            {
                if (item.OsVersionValue == aValue)
                    return item;
            }
            return null;
        }

        /**
         * Get current item.
         * @return The current ComputerItem, if valid; else null.
         */
        public ComputerItem GetCurrentItem()
        {
            return (mCurIdx >= 0 && mCurIdx < mTheList.Count) ? mTheList[mCurIdx] : null;
        }

        /**
         * Turn a ComputerList into a string (used mostly for debugging/logging).
         * @param aValue = a ComputerList.
         * @return String containing the human-readable field values.
         */
        public static String ToStringP(ComputerList aValue)
        {
            if (aValue == null)
                return "null";
            return aValue.ToString();
        }

        /**
         * Turn this object into a human-readable string (used mostly for debugging/logging).
         * @return human-readable string containing the class type and field values.
         */
        public override string ToString()
        {
            return "mUpperID=" + mUpperID + ", mLowerID=" + mLowerID + ", mTheList='" + mTheList.ToString() + "', mCurIdx=" + mCurIdx;
        }

        /**
         * Write this object to the logger.
         * @param aLevel = level to log at.
         * @param aIndent is string to indent with.
         * @param aHeader = message header to put at top.
         */
        public void Logit(LogLevel aLevel, String aIndent, String aHeader)
        {
            String toStringValue = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, toStringValue);
        }

        /**
         * Write this object to the logger.
         * @param aLevel = level to log at.
         * @param aIndent is string to indent with.
         * @param aHeader = message header to put at top.
         */
        public void LogitL(LogLevel aLevel, String aIndent, String aHeader)
        {
            String toStringValue = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, toStringValue);
        }

        /**
         * Build a string from this object.
         * @param aIndent = String to indent with.
         * @param aHeader = message header to put at top.
         * @return A string based on this object.
         */
        public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

            StringBuilder builder = new StringBuilder();
            builder.AppendLine();
            builder.AppendLine(aIndent + aHeader + " ComputerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
            for (int i = 0; i < mTheList.Count; i++)
            {
                builder.AppendLine(mTheList[i].LogitToString(aLevel, aIndent + "    ", "[" + i + "]:"));
            }
            builder.AppendLine(aIndent + "    mUpperID=" + mUpperID + ", mLowerID=" + mLowerID);
            builder.Append(aIndent + "End of ComputerList");
            return builder.ToString();
        }

        /**
         * Build human-readable, long-form string from this object.
         * @param aIndent = String to indent with.
         * @param aHeader = message header to put at top.
         * @return A string containing the long-form human-readable string based on this object.
         */
        public String LogitLToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return "";

            StringBuilder builder = new StringBuilder();
            builder.AppendLine();
            builder.AppendLine(aIndent + aHeader + " ComputerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
            for (int i = 0; i < mTheList.Count; i++)
            {
                builder.AppendLine(mTheList[i].LogitLToString(aLevel, aIndent + "    ", "[" + i + "]:"));
            }
            builder.AppendLine(aIndent + "    mUpperID=" + mUpperID + ", mLowerID=" + mLowerID);
            builder.Append(aIndent + "End of ComputerList");
            return builder.ToString();
        }

        /**
         * Serialize this instance to an XML string.
         * @return The XML string.
         * @throws Exception ("ToXML", ex) if serialization fails.
         */
        public String ToXML()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ComputerList));
                using (var sww = new IdLibrary.Utf8StringWriter())
                {
                    serializer.Serialize(sww, this);
                    return sww.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /**
         * De-serialize an instance from an XML string.
         * @return Deserialized object if successful, null for empty input.
         * @throws Exception ("FromXML", ex) if de-serialization fails.
         */
        public ComputerList FromXML(String xml)
        {
            ComputerList from = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ComputerList));
                    var reader = new StringReader(xml);
                    from = (ComputerList)serializer.Deserialize(reader);
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return from;
        }

        /**
         * Serialize this instance to a file.
         * @param fileName = File to be written.
         * @return True if serialization successful, false otherwise.
         */
        public bool WriteFile(String fileName)
        {
            try
            {
                using StreamWriter sw = new StreamWriter(fileName);
                sw.Write(ToXML());
                sw.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /**
         * De-serialize this instance from a file.
         * @param fileName = File to be read.
         * @return True if de-serialization successful, false otherwise.
         */
        public bool ReadFile(String fileName)
        {
            try
            {
                /* Read the file text into 'xml'. */
                StreamReader sr = new StreamReader(fileName);
                String xml = sr.ReadToEnd();
                sr.Close();

                /* Deserialize 'xml' to a ComputerList. */
                ComputerList from = FromXML(xml);

                Set(from);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /**
         * Tester.
         * @return True if successful, false otherwise.
         */
        static public bool Tester()
        {
            String testFile = "testComputer.xml";

            /* Generated test list 1: 1 items. */
            ComputerItem item1;
            ComputerList list1;

            /* Generated test list 2: more items (also to compare with list1). */
            ComputerItem item2;
            ComputerItem item3;
            ComputerList list2;

            /* For reading file list. */
            int foundIdx;
            Boolean success;

            /* Build test lists. */
            try
            {
                /* First list. */
                logger.Info("");

                /* Build list 1. */
                list1 = new ComputerList("2c6b9478-ed34-41f1-99e5-15a61a5029f2", "3577517b-4933-4095-b157-68622d4aa198", new List<ComputerItem>(), 2);
                String list1Lower = list1.LowerIDValue;
                item1 = ComputerItem.BuildSample(list1Lower, 1);
                list1.AddItem(item1);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                /* Second list. Select more random test values. */
                list2 = new ComputerList(list1);
                list2.LowerIDValue = Guid.NewGuid().ToString();
                String list2Lower = list2.LowerIDValue;

                /* Update list2 items */
                foreach (ComputerItem item in list2)
                    item.UpperIDValue = list2Lower;

                /* Add sample items. */
                item2 = ComputerItem.BuildSample(list2Lower, 2);
                list2.AddItem(item2);
                item3 = ComputerItem.BuildSample(list2Lower, 3);
                list2.AddItem(item3);
                list2.Logit(LogLevel.Info, "", "Tester:3: List2:");

            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            /* Test finding/removing list items. */
            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:");
                foundIdx = list2.FindUpperID("00000000-0000-0000-0000-000000000000");
                if (foundIdx >= 0)
                {
                    logger.Info("Tester: FindUpperID(00000000-0000-0000-0000-000000000000) succeeded, returning false");
                    return false;
                }

                foundIdx = list2.FindUpperID(list2[0].UpperIDValue);
                if (foundIdx < 0)
                {
                    logger.Info("Tester:5: FindUpperID(list2[0].UpperIDValue) failed, returning false");
                    return false;
                }

                success = list2.RemoveAt(foundIdx);
                if (!success)
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + foundIdx + ") failed, returning false");
                    return false;
                }
                list2.LogitL(LogLevel.Info, "", "Tester: After remove, list2:");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }


            /* Test writing/reading file. */
            try
            {
                success = list2.WriteFile(testFile);
                if (!success)
                {
                    logger.Info("Tester:7: list2 WriteFile(" + testFile + ") failed, returning false");
                    return false;
                }

                success = list1.ReadFile(testFile);
                if (!success)
                {
                    logger.Info("Tester:8: ReadFile(" + testFile + ") failed, returning false");
                    return false;
                }
                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + testFile + ":");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }
            return true;
        }

        /**
         * Build sample list.
         * @param aUpperID = The desired UpperID.
         * @param aValue = selects list of items.
         * @return If successful, a ComputerList, else a null.
         */
        static public ComputerList BuildSample(String aUpperID, int aValue)
        {
            ComputerItem item;
            ComputerList sample = new ComputerList("8eae6d68-d5c1-4d3c-8d73-07e8c020b6c3", "0075fc6f-6bb3-403d-9342-c388fdaeec38", new List<ComputerItem>(), 1);
            sample.UpperIDValue = aUpperID;
            sample.LowerIDValue = Guid.NewGuid().ToString();

            if (aValue > 0 && aValue < 4)
            {
                item = ComputerItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(item);
                item = ComputerItem.BuildSample(sample.LowerIDValue, aValue);
                sample.AddItem(item);
                item = ComputerItem.BuildSample(sample.LowerIDValue, aValue);

                sample.AddItem(item);
            }
            else
            {
                item = ComputerItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(item);

                item = ComputerItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(item);

                item = ComputerItem.BuildSample(sample.LowerIDValue, -1);
                sample.AddItem(item);
            }
            return sample;
        }

        /**
         * Make sample changes to the object.
         * @return true if successful, false otherwise.
         */
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (ComputerItem item in mTheList)
            {
                if (!item.UpdateSample())
                   return false;
            }
            return true;
        }



        #endregion

        #region SQL Update Area

        /**
         * Create the table built from this object.
         * @param aTableName = case-sensitive table name.
         * @param aConnection = database connection, or null if not passed.
         * @param aTrans = database transaction, or null if not passed.
         * @return result of create table.
         */
        public static IdLibrary.TriResult CreateTable(String aTableName)
        {
            return CreateTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public static IdLibrary.TriResult CreateTable(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return CreateTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public static IdLibrary.TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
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
            return CreateTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public static IdLibrary.TriResult CreateTable(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return CreateTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        public static IdLibrary.TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
        {
            try
            {
                IdLibrary.TriResult result;
                String commandOne = "CREATE TABLE " + aTableName + "(";
                String commandTwo = "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), CurIdx int";
                String commandThree = ")";
                String commandFull = commandOne + commandTwo + commandThree;

                result = IdLibrary.RunSqlNonQuery(commandFull, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("CreateTable: RunSql returned " + result);
                if (result == IdLibrary.TriResult.FAIL)
                     return result;

                result = ComputerItem.CreateTable("ComputerItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (result == IdLibrary.TriResult.FAIL)
                    return IdLibrary.TriResult.FAIL;

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("CreateTable: Got ex: " + ex);
                return IdLibrary.TriResult.FAIL;
            }
        }

        /**
         * Drop the table built from this object.
         * @param aTableName = case-sensitive table name.
         * @param aConnection = database connection, or null if not passed.
         * @param aTrans = database transaction, or null if not passed.
         * @return result of drop table.
         */
        public static IdLibrary.TriResult DropTable(String aTableName)
        {
            return DropTable(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public static IdLibrary.TriResult DropTable(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DropTable: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return DropTable(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public static IdLibrary.TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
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
            return DropTable(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public static IdLibrary.TriResult DropTable(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return DropTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        public static IdLibrary.TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
        {
            try
            {
                IdLibrary.TriResult result;
                String commandFull = "DROP TABLE dbo." + aTableName;

                result = IdLibrary.RunSqlNonQuery(commandFull,aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("DropTable: RunSql returned " + result);
                if (result == IdLibrary.TriResult.FAIL)
                     return result;

                result = ComputerItem.DropTable("ComputerItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (result == IdLibrary.TriResult.FAIL)
                    return IdLibrary.TriResult.FAIL;

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("DropTable: Got ex: " + ex);
                return IdLibrary.TriResult.FAIL;
            }
        }

        /**
         * Assemble INSERT command from object and put values found here into the table.
         * @param aTableName = case-sensitive table name.
         * @param aConnection = database connection, or null if not passed.
         * @param aTrans = database transaction, or null if not passed.
         * @return result of insert.
         */
        public IdLibrary.TriResult InsertRecord(String aTableName)
        {
            return InsertRecord(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public IdLibrary.TriResult InsertRecord(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return InsertRecord(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public IdLibrary.TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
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
            return InsertRecord(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public IdLibrary.TriResult InsertRecord(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return InsertRecord(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        public IdLibrary.TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans,
                                                String aDbName, String aUserID, String aPassword)
        {
            try
            {
                IdLibrary.TriResult result;
                String commandOne = "INSERT INTO " + aTableName + " (";
                String commandTwo = "UpperID, LowerID, CurIdx";
                String commandThree = ") Values (";
                String commandFour = "'" + SqlEscape(mUpperID) + "', '" + SqlEscape(mLowerID) + "', " + mCurIdx;
                String commandFive = ");";
                String commandFull = commandOne + commandTwo + commandThree + commandFour + commandFive;

                result = IdLibrary.RunSqlNonQuery(commandFull, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("InsertRecord:2: RunSqlNonQuery returned " + result);
                if (result == IdLibrary.TriResult.FAIL)
                {
                    logger.Error("InsertRecord: SQL INSERT command failed");
                    return result;
                }

                foreach (ComputerItem item in mTheList)
                {
                    result = item.InsertRecord("ComputerItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (result == IdLibrary.TriResult.FAIL)
                    {
                        item.Logit(LogLevel.Error, "", "item.InsertRecord: Failed to insert:");
                        return result;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("InsertRecord: Got ex: " + ex);
                return IdLibrary.TriResult.FAIL;
            }
        }

        /**
         * Assemble UPDATE command from object and replace values found in the database with
         * the ones found here.
         * @param aTableName = case-sensitive table name.
         * @param aConnection = database connection, or null if not passed.
         * @param aTrans = database transaction, or null if not passed.
         * @return result of update.
         */
        public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName)
        {
            return UpdateRecordByLowerId(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecord: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return UpdateRecordByLowerId(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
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
            return UpdateRecordByLowerId(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>");
        }

        public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return UpdateRecordByLowerId(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        public IdLibrary.TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans,
                                                String aDbName, String aUserID, String aPassword)
        {
            try
            {
                IdLibrary.TriResult result;
                String commandOne = "UPDATE " + aTableName + " SET ";
                String commandTwo = "UpperID = '" + SqlEscape(mUpperID) + "', LowerID = '" + SqlEscape(mLowerID) + "', CurIdx = " + mCurIdx;
                String commandThree = " WHERE LowerID =";
                String commandFour = "'" + SqlEscape(mLowerID) + "'";
                String commandFive = ";";
                String commandFull = commandOne + commandTwo + commandThree + commandFour + commandFive;


                result = IdLibrary.RunSqlNonQuery(commandFull, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("UpdateRecordByLowerId:2: RunSqlNonQuery returned " + result);
                if (result == IdLibrary.TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
                    return result;
                }

                foreach (ComputerItem item in mTheList)
                {
                    result = item.UpdateRecordByLowerId("ComputerItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (result == IdLibrary.TriResult.FAIL)
                    {
                        item.Logit(LogLevel.Error, "", "item.UpdateRecordByLowerId: Failed to insert:");
                        return result;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
                return IdLibrary.TriResult.FAIL;
            }
        }

        /**
         * Delete the this record from the database.
         * @param aTableName = case-sensitive table name.
         * @param aConnection = database connection, or null if not passed.
         * @param aTrans = database transaction, or null if not passed.
         * @return result of delete.
        */
        public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName)
        {
            return DeleteRecordByWhere(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", "LowerID = '" + SqlEscape(mLowerID) + "'");
        }

        public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByLowerId: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", "LowerID = '" + SqlEscape(mLowerID) + "'");
        }

        public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByLowerId: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("DeleteRecordByLowerId: Null transaction not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>", "LowerID = '" + SqlEscape(mLowerID) + "'");
        }

        public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
        {
            return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
        }

        public IdLibrary.TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans,
                                                String aDbName, String aUserID, String aPassword)
        {
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
        }

        /**
         * Delete the this record from the database.
         * @param aTableName = case-sensitive table name.
         * @param aConnection = database connection, or null if not passed.
         * @param aTrans = database transaction, or null if not passed.
         * @param aWhereClause = a SQL 'where name...' clause, with 'where' ommitted, or "" for all records in table.
         * @return result of delete.
        */
        public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, String aWhereClause)
        {
            return DeleteRecordByWhere(aTableName, null, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", aWhereClause);
        }

        public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecord: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, null, "OfficeDemo", "OfficeDemoUser", "<db-password>", aWhereClause);
        }

        public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecord: Null connection not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("DeleteRecord: Null transaction not allowed");
                return IdLibrary.TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, "OfficeDemo", "OfficeDemoUser", "<db-password>", aWhereClause);
        }

        public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, String aDbName, String aUserID, String aPassword, String aWhereClause)
        {
            return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause);
        }

        public IdLibrary.TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans,
                                                String aDbName, String aUserID, String aPassword, String aWhereClause)
        {
            try
            {
                IdLibrary.TriResult result;

                // Delete the items of the rows the clause selects
                result = new ComputerItem().DeleteRecordByWhere("ComputerItem", aConnection, aTrans, aDbName, aUserID, aPassword,
                    "UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ")");
                if (result == IdLibrary.TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: item.DeleteRecordByWhere failed");
                    return IdLibrary.TriResult.FAIL;
                }

                String commandOne = "DELETE FROM " + aTableName + " WHERE ";
                String commandFull = commandOne + aWhereClause + ";";
                result = IdLibrary.RunSqlNonQuery(commandFull, aConnection, aTrans, aDbName, aUserID, aPassword);
                if (result == IdLibrary.TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
                    return IdLibrary.TriResult.FAIL;
                }

                logger.Trace("DeleteRecordByWhere: RunSql returned " + result);
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("DeleteRecordByWhere: Got ex: " + ex);
                return IdLibrary.TriResult.FAIL;
            }
        }

        /**
         * Select and open the specified where clause.
         * @param aTableName = table to use in select.
         * @param aConnection = connection to use in select.
         * @return SqlDataReader if successful, or null if anything went wrong.
         */
        public SqlDataReader SqlOpen(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            SqlDataReader myReader = null;
            try
            {
                String commandOne = "SELECT ";
                String commandTwo = "UpperID, LowerID, CurIdx";
                String commandThree = " FROM " + aTableName + " WHERE " + aWhereClause + ";";
                String commandFull = commandOne + commandTwo + commandThree;
                logger.Trace("SqlOpen: command=[" + commandFull + "]");
                SqlCommand myCommand = new SqlCommand(commandFull, aConnection);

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

        /**
         * Read one returned row.
         * @param myReader = reader containing returned row.
         * @return SUCCESS if a row was read, NOTFOUND if none left, FAIL on error.
         */
        public IdLibrary.TriResult SqlRead(SqlDataReader myReader)
        {
            IdLibrary.TriResult result = IdLibrary.TriResult.SUCCESS;
            try
            {
                bool rdrResult = myReader.Read();
                if (!rdrResult)
                {
                    return IdLibrary.TriResult.NOTFOUND;
                }
                mUpperID = myReader.GetGuid(0).ToString();
                mLowerID = myReader.GetGuid(1).ToString();
                mTheList = new List<ComputerItem>();
                mCurIdx = myReader.GetInt32(2);

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("SqlRead: Got ex: " + ex);
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return IdLibrary.TriResult.FAIL;
            }

        }

        /**
         * Select database record values and put values found there into the object.
         * Note, only first row found in database is used.
         * @param aTableName = case-sensitive table name.
         * @param aConnection = database connection, or null if not passed.
         * @param aWhereClause = a SQL 'where' clause, with 'where' omitted, or "" for all records in table.
         * @return result of select.
         */
        public IdLibrary.TriResult SqlSelectByLowerId(String aTableName, SqlConnection aConnection)
        {
            return SqlSelectByWhere(aTableName, aConnection, "LowerID = '" + SqlEscape(mLowerID) + "'");
        }

        public IdLibrary.TriResult SqlSelectByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
        {
            SqlDataReader myReader = null;
            try
            {
                logger.Trace("SqlSelectByWhere:1: aTableName='" + aTableName + "', aWhereClause='" + aWhereClause + "'");

                myReader = SqlOpen(aTableName, aConnection, aWhereClause);
                if (myReader == null)
                    return IdLibrary.TriResult.FAIL;

                IdLibrary.TriResult rdrResult = SqlRead(myReader);
                logger.Trace("SqlSelectByWhere:2: SqlRead returned " + rdrResult);

                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();

                if (rdrResult != IdLibrary.TriResult.SUCCESS)
                    return rdrResult;

                return SqlSelectSubrecords(aConnection);
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectByWhere: Got ex: " + ex);
                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();
                return IdLibrary.TriResult.FAIL;
            }
        }

        /**
         * Select subtable records whose UpperID is this record's LowerID.
         * @param aConnection = database connection, or null if not passed.
         * Note: this record should already be configured; only subrecords are configured.
         * @return result of select.
         */
        public IdLibrary.TriResult SqlSelectSubrecords(SqlConnection aConnection)
        {
            /* Select the database. */
            SqlDataReader myReader = null;
            IdLibrary.TriResult result = IdLibrary.TriResult.SUCCESS;

            try
            {
                String whereClause = "UpperID = '" + SqlEscape(mLowerID) + "'";
                logger.Trace("SqlSelectSubrecords:1: whereClause='" + whereClause + "'");

                ComputerItem item = new ComputerItem();
                myReader = item.SqlOpen("ComputerItem", aConnection, whereClause);
                if (myReader == null)
                {
                    logger.Info("SqlSelectSubrecords: SqlOpen(ComputerItem) failed");
                    return IdLibrary.TriResult.FAIL;
                }


                while (true)
                {
                    result = item.SqlRead(myReader);
                    if (result == IdLibrary.TriResult.FAIL)
                    {
                        logger.Info("SqlSelectSubrecords: SqlRead() failed");
                        if (myReader != null && !myReader.IsClosed)
                            myReader.Close();
                        return IdLibrary.TriResult.FAIL;
                    }
                    if (result == IdLibrary.TriResult.NOTFOUND)
                    {
                        if (mTheList.Count > 0)
                            result = IdLibrary.TriResult.SUCCESS;
                        else
                            result = IdLibrary.TriResult.NOTFOUND;
                        break;
                    }

                    mTheList.Add(new ComputerItem(item));
                    result = IdLibrary.TriResult.SUCCESS;
                }

                if (myReader != null && !myReader.IsClosed)
                    myReader.Close();

                foreach (ComputerItem tmpItem in mTheList)
                {
                    if (tmpItem.SqlSelectSubrecords(aConnection) == IdLibrary.TriResult.FAIL)
                        return IdLibrary.TriResult.FAIL;
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectSubrecords: Got ex: " + ex);
                return IdLibrary.TriResult.FAIL;
            }
        }


        /**
         * Put tester values into test database.
         * @param aDeleteAtEnd = true to delete all objects added to db.
         * @param aDbName = database name to access.
         * @param aUserID = user name to access.
         * @param aPassword = password to access.
         * @return true if successful.
         */
        public static bool TestDatabase(Boolean aDeleteAtEnd,
                                        String aDbName, String aUserID, String aPassword)
        {
            IdLibrary.TriResult result, readResult;
            SqlTransaction transaction = null;
            SqlConnection myConnection;

            ComputerList sampleList, readList;
            String whereClause;

            /* Generate a GUID, to be added to all records and used to sort the
               test records from any actual data. */
            String upperID = Guid.NewGuid().ToString();
            logger.Info("");
            logger.Info("TestDatabase:1: upperID=" + upperID);

            /* Assign values. */
            try
            {
                sampleList = ComputerList.BuildSample(upperID, 1);
                sampleList.Logit(LogLevel.Info,"", "TestDatabase: Sample list:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Build sample list test got ex: " + ex);
                return false;
            }


            /* Open the database. */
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

            /* Even if there shouldn't be, still try to delete any old Table. */
            logger.Info("TestDatabase:3: Testing initial DropTable");
            try
            {
                transaction = myConnection.BeginTransaction();
                result = DropTable("ComputerList", myConnection, transaction);
                if (IdLibrary.AnyIdError(result))
                {
                    logger.Info("TestDatabase: Initial drop of 'ComputerList' returned " + result + ", ignore");
                }
                else
                {
                    logger.Info("TestDatabase: Initial drop of 'ComputerList' returned " + result);
                }
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: DropTable test got ex: " + ex);
                if (transaction != null)
                {
                    transaction.Rollback();
                    transaction = null;
                }
                myConnection.Close();
                return false;
            }
            transaction.Commit();
            transaction = null; 

            /* Build database table. */
            logger.Info("TestDatabase:4: Testing CreateTable");
            try
            {
                transaction = myConnection.BeginTransaction();
                result = CreateTable("ComputerList", myConnection, transaction);
                if (IdLibrary.AnyIdError(result))
                {
                    logger.Info("TestDatabase: Create of 'ComputerList' failed (Cnt=" + result + ")");
                    if (transaction != null)
                    {
                        transaction.Rollback();
                        transaction = null;
                    }
                    myConnection.Close();
                    return false;
                }
                logger.Info("TestDatabase: Create of 'ComputerList' result");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: CreateTable test got ex: " + ex);
                if (transaction != null)
                {
                    transaction.Rollback();
                    transaction = null;
                }
                myConnection.Close();
                return false;
            }
            transaction.Commit();
            transaction = null;

            /* Test inserting into the database. */
            logger.Info("TestDatabase:5: Testing InsertRecord");
            try
            {
                transaction = myConnection.BeginTransaction();
                result = sampleList.InsertRecord("ComputerList",myConnection,transaction);
                if (IdLibrary.AnyIdError(result))
                {
                    logger.Info("TestDatabase: Insert of " + sampleList.GetCount() + " recs failed (Rslt=" + result + ")");
                    if (transaction != null)
                    {
                        transaction.Rollback();
                        transaction = null;
                    }
                    myConnection.Close();
                    return false;
                }

                transaction.Commit();
                transaction = null;

                /* Select the sample records into another list. */
                readList = new ComputerList();
                whereClause = "UpperID = '" + upperID + "'";
                readResult = readList.SqlSelectByWhere("ComputerList", myConnection, whereClause);
                if (readResult != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:5.4: Failed to get " + sampleList.GetCount() + " records from db, rslt=" + readResult + ".");
                    myConnection.Close();
                    return false;
                }

                readList.Logit(LogLevel.Info, "", "TestDatabase: After insert");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: InsertRecord test got ex: " + ex);
                if (transaction != null)
                {
                    transaction.Rollback();
                    transaction = null;
                }
                myConnection.Close();
                return false;
            }


            /* Update the sample object. */
            logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
            try
            {
                if (!sampleList.UpdateSample())
                {
                    logger.Info("TestDatabase: Update Sample for 'ComputerList' failed ");
                    myConnection.Close();
                    return false;
                }

                /* Update the sample list */
                transaction = myConnection.BeginTransaction();
                result = sampleList.UpdateRecordByLowerId("ComputerList",myConnection,transaction);
                if (result != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase: Update of " + sampleList.GetCount() + " recs failed (Cnt=" + result + ")");
                    if (transaction != null)
                    {
                        transaction.Rollback();
                        transaction = null;
                    }
                    myConnection.Close();
                    return false;
                }
                sampleList.Logit(LogLevel.Info, "", "TestDatabase: After update sample:");
                
                transaction.Commit();
                transaction = null;


                /* Select the records into another list. */
                readList = new ComputerList();
                whereClause = "UpperID = '" + upperID + "'";
                readResult = readList.SqlSelectByWhere("ComputerList", myConnection, whereClause);
                if (readResult != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:6.4: Failed to get " + sampleList.GetCount() + " records from db, readResult=" + readResult + ".");
                    myConnection.Close();
                    return false;
                }
                readList.Logit(LogLevel.Info, "", "TestDatabase: After update:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: UpdateRecord test got ex: " + ex);
                if (transaction != null)
                {
                    transaction.Rollback();
                    transaction = null;
                }
                myConnection.Close();
                return false;
            }

            /* If at end, delete all entries. */
            if (aDeleteAtEnd)
            {
                if (!TestDatabaseFinalRecordDelete(upperID, myConnection, sampleList, whereClause))
                {
                    logger.Info("TestDatabase: TestDatabaseFinalTableDelete() failed");
                    myConnection.Close();
                    return false;
                }

                if (!TestDatabaseDropTable(myConnection))
                {
                    logger.Info("TestDatabase: TestDatabaseDropTable(ComputerItem) failed");
                    myConnection.Close();
                    return false;
                }
            }
            logger.Info("TestDatabase: tests completed successfully");
            myConnection.Close();
            return true;
        }

        /**
         * Final delete test. Assumes database is currently opened.
         * @param aUpperID = the record's UpperID.
         * @param myConnection = Connection to mssql database.
         * @return true if successful.
         */
        public static bool TestDatabaseFinalRecordDelete(String aUpperID, SqlConnection myConnection, ComputerList sampleList, String whereClause)
        {
            /* First delete. */
            IdLibrary.TriResult result;
            ComputerList readList;
            SqlTransaction transaction = null;

            /* Delete the records. */
            logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByLowerId");
            try
            {
                transaction = myConnection.BeginTransaction();
                result = sampleList.DeleteRecordByLowerId("ComputerList",myConnection,transaction);
                if (result != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseFinalRecordDelete: Delete of " + sampleList.GetCount() +
                        " recs failed (Cnt=" + result + ")");
                    if (transaction != null)
                    {
                        transaction.Rollback();
                        transaction = null;
                    }
                    return false;
                }
                transaction.Commit();
                transaction = null;


                /* Select the records, verify that no records exist. */
                readList = new ComputerList();
                whereClause = "UpperID = '" + aUpperID + "'";
                result = readList.SqlSelectByWhere("ComputerList", myConnection, whereClause);
                if (result != IdLibrary.TriResult.NOTFOUND)
                {
                    logger.Info("TestDatabaseFinalRecordDelete:4: Failed to delete " + sampleList.GetCount() +
                        " records from db.");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByLowerId test got ex: " + ex);
                if (transaction != null)
                {
                    transaction.Rollback();
                    transaction = null;
                }
                return false;
            }
        }

        /**
         * Drop table test. Assumes database is currently opened.
         * @param myConnection = Connection to mssql database.
         * @return true if successful.
         */
        public static bool TestDatabaseDropTable(SqlConnection myConnection)
        {
            /* Drop the table. */
            IdLibrary.TriResult result;
            SqlTransaction transaction = null;
            logger.Info("TestDatabaseDrop:1: Testing final DropTable");
            try
            {
                transaction = myConnection.BeginTransaction();
                result = DropTable("ComputerList", myConnection, transaction);
                if (result != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseDrop: Final drop of 'ComputerList' returned " + result + ", returning false");
                    if (transaction != null)
                    {
                        transaction.Rollback();
                        transaction = null;
                    }
                    return false;
                }

                logger.Info("TestDatabaseDrop: test completed successfully");
                transaction.Commit();
                transaction = null;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseDrop: got ex: " + ex);
                if (transaction != null)
                {
                    transaction.Rollback();
                    transaction = null;
                }
                return false;
            }
        }


        /**
         * Call BooWindows on every item in the list.
         */
        public void BooWindows()
        {
            foreach (ComputerItem item in mTheList)
            {
                item.BooWindows();
            }
        }

        #endregion SQL Update Area

        #region Internal Data Area

        public static String CLASS_NAME = typeof(ComputerList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /**
         * Double any single quotes so a value can be placed inside a SQL string literal.
         * @param aValue = value to escape, may be null.
         * @return escaped value, or null if aValue was null.
         */
        private static String SqlEscape(String aValue)
        {
            return aValue == null ? null : aValue.Replace("'", "''");
        }

        #endregion Internal Data Area
    }
}
