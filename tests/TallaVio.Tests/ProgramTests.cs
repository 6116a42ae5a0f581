/*
 * Runs the program's Main through reflection in a fresh temporary directory and checks what it
 * leaves behind. With sampleFloor.xml present, the floor is stored in OfficeDemo.db and written
 * back as dbsampleFloor.xml. Without the file, errors are logged and no files appear. A further
 * test checks BooWindows on a floor read from the sample.
 */
using System;
using System.IO;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace TallaVio.Tests
{
    public class ProgramTests : InTempDirectory
    {
        private static void RunMain()
        {
            // Main is a non-public static method, looked up by name in the MyNameSpace assembly
            // and given an empty argument array.
            Assembly.Load("MyNameSpace").GetType("MyNameSpace.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new string[0] });
        }

        [Fact]
        public void MainStoresTheSampleFloorAndWritesItBackFromTheDatabase()
        {
            CopySampleFloor();
            FloorItem sample = new FloorItem();
            Assert.True(sample.ReadFile("sampleFloor.xml"));

            RunMain();

            FloorItem fromDb = new FloorItem();
            Assert.True(fromDb.ReadFile("dbsampleFloor.xml"));
            Assert.Equal(sample.LowerIDValue, fromDb.LowerIDValue);
            Assert.Equal(3, fromDb.OfficesValue.GetCount());
            // Equal XML shows the database round trip kept every field of the sample floor.
            Assert.Equal(sample.ToXML(), fromDb.ToXML());
            Assert.True(File.Exists("OfficeDemo.db"));
        }

        [Fact]
        public void BooWindowsPutsWindowsOnTheSecondOfficeOnly()
        {
            CopySampleFloor();
            FloorItem floor = new FloorItem();
            Assert.True(floor.ReadFile("sampleFloor.xml"));

            // Only the second office is changed. The loop checks that exactly its three computers
            // say "Windows".
            floor.OfficesValue[1].BooWindows();

            for (int i = 0; i < floor.OfficesValue.GetCount(); i++)
            {
                ComputerList computers = floor.OfficesValue[i].ComputersValue;
                Assert.Equal(3, computers.GetCount());
                foreach (ComputerItem computer in computers)
                    Assert.Equal(i == 1, computer.OsVersionValue == "Windows");
            }
        }

        [Fact]
        public void MainWithoutSampleFloorLogsTheFailureAndWritesNothing()
        {
            // Captures Error and Fatal messages in memory. The rule is removed in the finally
            // block so the logging setup that later tests depend on is restored.
            MemoryTarget errors = new MemoryTarget("errors");
            errors.Layout = "${message}";
            LoggingRule rule = new LoggingRule("*", LogLevel.Error, LogLevel.Fatal, errors);
            LogManager.Configuration.LoggingRules.Add(rule);
            LogManager.ReconfigExistingLoggers();
            try
            {
                RunMain();
            }
            finally
            {
                LogManager.Configuration.LoggingRules.Remove(rule);
                LogManager.ReconfigExistingLoggers();
            }

            Assert.Contains("InsertSampleFloor: Failed to read in sampleFloor", errors.Logs);
            Assert.Contains("BooWindows: Failed to read in sampleFloor", errors.Logs);
            // A failed read must leave neither output file behind.
            Assert.False(File.Exists("dbsampleFloor.xml"));
            Assert.False(File.Exists("OfficeDemo.db"));
        }
    }
}
