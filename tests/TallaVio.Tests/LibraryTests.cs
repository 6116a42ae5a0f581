/*
 * Exercises the record classes end to end. Each class's static Tester and TestDatabase self-tests
 * are called through reflection, and the FloorItem overloads that take a database name instead of
 * a connection are tested too. Further tests cover list copying and bounds, lookups by field, the
 * log dumps, the BuildSample presets, failed file reads and the results the database calls report.
 * Every test runs in its own fresh temporary directory, so the database files created by name land
 * there and are removed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using NLog;
using Xunit;

namespace TallaVio.Tests
{
    using TriResult = IdLibrary.TriResult;

    public class LibraryTests : InTempDirectory
    {
        /// <summary>
        /// The id text that the default constructors set.
        /// </summary>
        private const String ZERO_ID = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// One row per record class; each listed class has static Tester and TestDatabase methods
        /// returning bool.
        /// </summary>
        public static IEnumerable<object[]> RecordClasses()
        {
            foreach (Type type in new Type[] { typeof(FloorItem), typeof(OfficeList), typeof(OfficeItem),
                typeof(ComputerList), typeof(PhoneList), typeof(PhoneItem), typeof(PersonItem) })
                yield return new object[] { type };
        }

        [Theory]
        [MemberData(nameof(RecordClasses))]
        public void TesterWritesAndReadsXml(Type aClass)
        {
            Assert.True((bool)aClass.GetMethod("Tester").Invoke(null, null));
        }

        [Theory]
        [MemberData(nameof(RecordClasses))]
        public void TestDatabaseStoresUpdatesAndDeletes(Type aClass)
        {
            // Each class gets its own database name, "Db" plus the class name, so the classes'
            // tables never share a file.
            object[] args = { true, "Db" + aClass.Name, "OfficeDemoUser", "secret" };
            Assert.True((bool)aClass.GetMethod("TestDatabase").Invoke(null, args));
        }

        [Fact]
        public void FloorGoesThroughTheOverloadsThatOpenTheirOwnConnection()
        {
            // Every call below takes the database name and credentials rather than a connection.
            const String db = "OwnConnection";
            FloorItem floor = FloorItem.BuildSample(Guid.NewGuid().ToString(), 1);
            Assert.Equal(TriResult.SUCCESS, FloorItem.CreateTable("FloorItem", db, "u", "p"));
            Assert.Equal(TriResult.SUCCESS, floor.InsertRecord("FloorItem", db, "u", "p"));
            Assert.True(floor.UpdateSample());
            Assert.Equal(TriResult.SUCCESS, floor.UpdateRecordByLowerId("FloorItem", db, "u", "p"));
            FloorItem other = FloorItem.BuildSample(Guid.NewGuid().ToString(), 2);
            Assert.Equal(TriResult.SUCCESS, other.InsertRecord("FloorItem", db, "u", "p"));
            // Deletes the second floor through a raw where clause that quotes its LowerID, leaving
            // only the first floor to read back.
            Assert.Equal(TriResult.SUCCESS,
                floor.DeleteRecordByWhere("FloorItem", db, "u", "p", "LowerID = '" + other.LowerIDValue + "'"));

            SqlConnection connection = IdLibrary.OpenDbConnection(null, db, "u", "p");
            FloorItem read = new FloorItem();
            read.LowerIDValue = floor.LowerIDValue;
            // Only the LowerID is set; SqlSelectByLowerId must fill in everything else.
            Assert.Equal(TriResult.SUCCESS, read.SqlSelectByLowerId("FloorItem", connection));
            // Equal XML means the whole tree, down to the computers, survived the round trip.
            Assert.Equal(floor.ToXML(), read.ToXML());
            // Spot checks deep in the tree: the OS "bbb" on the third computer of the third
            // office, and RAM 1024 (ComputerItem preset 1) on the first computer of the first
            // office.
            Assert.Equal("bbb", read.OfficesValue[2].ComputersValue[2].OsVersionValue);
            Assert.Equal(1024, read.OfficesValue[0].ComputersValue[0].RamValue);

            Assert.Equal(TriResult.SUCCESS, floor.DeleteRecordByLowerId("FloorItem", db, "u", "p"));
            Assert.Equal(TriResult.NOTFOUND, new FloorItem(floor).SqlSelectByLowerId("FloorItem", connection));
            Assert.Equal(TriResult.NOTFOUND,
                new OfficeItem().SqlSelectByWhere("OfficeItem", connection, "UpperID = '" + floor.OfficesValue.LowerIDValue + "'"));
            // Both floors are deleted by now, so any row left in a child table means a delete left
            // children behind.
            foreach (String table in new String[] { "OfficeItem", "ComputerItem", "PhoneItem", "PersonItem" })
            {
                SqlDataReader rows = new SqlCommand("SELECT LowerID FROM " + table + ";", connection).ExecuteReader();
                Assert.False(rows.Read(), table + " keeps rows of a deleted floor");
                rows.Close();
            }
            // The shared connection is closed before DropTable opens one of its own.
            connection.Close();
            Assert.Equal(TriResult.SUCCESS, FloorItem.DropTable("FloorItem", db, "u", "p"));
        }

        /// <summary>
        /// Each item is built with the zero id, so the test can tell that AddItem rewrote the
        /// UpperID on its copy and not on the original.
        /// </summary>
        public static IEnumerable<object[]> Lists()
        {
            yield return new object[] { new ComputerList(), ComputerItem.BuildSample(ZERO_ID, 1) };
            yield return new object[] { new PhoneList(), PhoneItem.BuildSample(ZERO_ID, 1) };
            yield return new object[] { new OfficeList(), OfficeItem.BuildSample(ZERO_ID, 1) };
        }

        [Theory]
        [MemberData(nameof(Lists))]
        public void ListAddsCopiesAndKeepsItsBounds(dynamic aList, dynamic aItem)
        {
            // The list needs a LowerID of its own to stamp on the items it adds.
            aList.LowerIDValue = Guid.NewGuid().ToString();
            aList.AddItem(aItem);

            dynamic added = aList.GetItem(0);
            Assert.NotSame(aItem, added);
            Assert.Equal(aList.LowerIDValue, added.UpperIDValue);
            Assert.Equal(ZERO_ID, aItem.UpperIDValue);
            Assert.Same(added, aList[0]);
            // No current index is set yet, so GetCurrentItem gives null until CurIdxValue is set.
            Assert.Null(aList.GetCurrentItem());
            aList.CurIdxValue = 0;
            Assert.Same(added, aList.GetCurrentItem());
            Assert.Equal(0, aList.FindLowerID(aItem.LowerIDValue));
            Assert.Same(added, aList.GetLowerID(aItem.LowerIDValue));
            // The zero id matches nothing, because the sample's LowerID is a fresh GUID.
            Assert.Equal(-1, aList.FindLowerID(ZERO_ID));
            Assert.Null(aList.GetUpperID(ZERO_ID));
            IEnumerator items = aList.GetEnumerator();
            Assert.True(items.MoveNext());
            Assert.Same(added, items.Current);
            Assert.False(items.MoveNext());

            // Index 1 is past the end; the list answers null or false instead of throwing.
            Assert.Null(aList.GetItem(1));
            Assert.Null(aList[1]);
            Assert.False(aList.RemoveAt(1));
            Assert.True(aList.RemoveAt(0));
            Assert.Equal(0, aList.GetCount());
        }

        [Fact]
        public void ComputerListFindsByItsFields()
        {
            // The asserts require that the list's first three items match none of 2048, 2 or
            // "bbb", so each hit is the appended preset-2 item at index 3.
            ComputerList list = ComputerList.BuildSample(ZERO_ID, 3);
            list.AddItem(ComputerItem.BuildSample(ZERO_ID, 2));

            Assert.Equal(3, list.FindRam(2048));
            Assert.Equal(3, list.FindCpu(2));
            Assert.Equal(3, list.FindOsVersion("bbb"));
            Assert.Same(list[3], list.GetOsVersion("bbb"));
            Assert.Equal(-1, list.FindRam(1));
            Assert.Null(list.GetCpu(1));
        }

        [Fact]
        public void LogDumpsHoldTheValuesOnlyForLevelsTheConfigurationLetsThrough()
        {
            // A preset-1 floor; its Info dump must include the nested computer, phone and office
            // fields.
            FloorItem floor = FloorItem.BuildSample(Guid.NewGuid().ToString(), 1);
            ComputerItem computer = floor.OfficesValue[0].ComputersValue[0];

            String dump = floor.LogitToString(LogLevel.Info, "", "Floor:");
            Assert.Contains("mLowerID=" + floor.LowerIDValue, dump);
            Assert.Contains("mLowerID=" + computer.LowerIDValue + ", mRam=1024", dump);
            Assert.Contains("mOsVersion='aaa'", dump);
            Assert.Contains("mManufacturer='aaa'", dump);
            Assert.Contains("mRoomNumber='aaa'", dump);
            // The short dump leaves out the nested computer's LowerID.
            Assert.DoesNotContain(computer.LowerIDValue, floor.LogitLToString(LogLevel.Info, "", "Floor:"));

            // These lines rely on the logging configuration letting Info through but not Debug or
            // Trace.
            Assert.Equal("", floor.LogitToString(LogLevel.Debug, "", "Floor:"));
            Assert.Equal("", floor.LogitLToString(LogLevel.Trace, "", "Floor:"));
            Assert.Equal("", computer.LogitToString(LogLevel.Debug, "", "Computer:"));
        }

        [Fact]
        public void BuildSampleOfAnotherValueGivesTheEmptyRecord()
        {
            // 4 is outside the presets 1 to 3, so the record stays empty and "x" is not applied.
            ComputerItem computer = ComputerItem.BuildSample("x", 4);
            Assert.Equal(ZERO_ID, computer.UpperIDValue);
            Assert.Equal(ZERO_ID, computer.LowerIDValue);
            Assert.Equal(0, computer.RamValue);
            Assert.Equal("unused", computer.OsVersionValue);
            Assert.Equal("unused", PhoneItem.BuildSample("x", 0).ManufacturerValue);
            Assert.Equal("unused", PersonItem.BuildSample("x", 0).NameValue);
            Assert.Equal("unused", OfficeItem.BuildSample("x", 0).RoomNumberValue);
            Assert.Equal(0, FloorItem.BuildSample("x", 0).OfficesValue.GetCount());
            Assert.Equal(ZERO_ID, FloorItem.BuildSample("x", 0).LowerIDValue);
        }

        [Fact]
        public void ReadFileOfAMissingOrBrokenFileIsFalse()
        {
            // A truncated XML file, an empty file and a missing file must each give false. The
            // floor keeps its default LowerID.
            File.WriteAllText("broken.xml", "<FloorItem><UpperIDValue>");
            File.WriteAllText("empty.xml", "");
            FloorItem floor = new FloorItem();

            Assert.False(floor.ReadFile("missing.xml"));
            Assert.False(floor.ReadFile("broken.xml"));
            Assert.False(floor.ReadFile("empty.xml"));
            Assert.False(new ComputerList().ReadFile("broken.xml"));
            Assert.Equal(ZERO_ID, floor.LowerIDValue);
        }

        [Fact]
        public void DatabaseCallsReportMissingRowsTablesAndBadStatements()
        {
            SqlConnection connection = IdLibrary.OpenDbConnection(null, "Errors", "u", "p");
            SqlTransaction trans = connection.BeginTransaction();
            // Inside one transaction: dropping a table that does not exist fails, a misspelled
            // statement fails, and the create still succeeds and commits.
            Assert.Equal(TriResult.FAIL, FloorItem.DropTable("FloorItem", connection, trans));
            Assert.Equal(TriResult.FAIL, IdLibrary.RunSqlNonQuery("CREATE TABEL x(a int)", connection, trans, "Errors", "u", "p"));
            Assert.Equal(TriResult.SUCCESS, FloorItem.CreateTable("FloorItem", connection, trans));
            trans.Commit();

            FloorItem absent = new FloorItem();
            absent.LowerIDValue = Guid.NewGuid().ToString();
            // A missing row gives NOTFOUND, while a missing table gives FAIL.
            Assert.Equal(TriResult.NOTFOUND, absent.SqlSelectByLowerId("FloorItem", connection));
            Assert.Equal(TriResult.FAIL, absent.SqlSelectByLowerId("NoSuchTable", connection));
            connection.Close();
        }

        [Fact]
        public void OpenDbConnectionIsNullWhereTheDatabaseCannotBeOpened()
        {
            // The path points into a directory that does not exist, so no database file can be
            // opened. The null-connection path of RunSqlNonQuery then reports FAIL.
            String db = Path.Combine("missing", "Db");
            Assert.Null(IdLibrary.OpenDbConnection(null, db, "u", "p"));
            Assert.Equal(TriResult.FAIL, IdLibrary.RunSqlNonQuery("CREATE TABLE x(a int)", null, null, db, "u", "p"));
        }
    }
}
