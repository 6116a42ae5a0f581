/*
 * Reads a floor layout from sampleFloor.xml and runs two independent tests on it, each loading its
 * own FloorItem from the file. InsertSampleFloor saves the floor to the OfficeDemo database and
 * reads it back. It drops and recreates the FloorItem table, inserts the floor, selects it by its
 * lower id, optionally deletes the record and table, then writes what was read back to
 * dbsampleFloor.xml. Each database step runs in its own transaction, committed before the next one
 * begins, and a failure logs an error and returns early. BooWindows then calls BooWindows on one
 * office and logs the whole floor before and after.
 */
using System.Linq;
using NLog;
using TallaVio;
using System.Data.SqlClient;

namespace MyNameSpace
{
   class Program
   {
      /// <summary>
      /// One static logger is shared by Main and both helpers, so all their messages carry this
      /// class's logger name.
      /// </summary>
      static private Logger logger = LogManager.GetCurrentClassLogger();

      static void Main(string[] args)
      {
         logger.Info("Main:1: Reading XML file");

         // Passing false skips the delete-and-drop block, so the inserted record and table stay in
         // the database after the run.
         InsertSampleFloor(false);

         logger.Info("Main:1: Calling BooWindows");

         BooWindows();

         logger.Info("Main:5: Finished Test\r\n\r\n");
      }// Main

      static private void BooWindows()
      {
         logger.Info("BooWindows:1: Reading XML file");
         bool isGood;
         FloorItem floorItem = new FloorItem();

         isGood = floorItem.ReadFile("sampleFloor.xml");
         if (!isGood)
         {
            logger.Error("BooWindows: Failed to read in sampleFloor");
            return;
         }

         floorItem.Logit(NLog.LogLevel.Info, "", "After read:");
         // Only the office at index 1 of OfficesValue is changed; the two surrounding log calls
         // show the floor before and after that call.
         floorItem.OfficesValue[1].BooWindows();
         floorItem.Logit(NLog.LogLevel.Info, "", "After booWindows:");

      }// BooWindows

      static private void InsertSampleFloor(bool aDeleteAtEnd)
      {
         logger.Info("InsertSampleFloor:1: Reading XML file");
         bool isGood;
         IdLibrary.TriResult triResult;
         FloorItem floorItem = new FloorItem();

         isGood = floorItem.ReadFile("sampleFloor.xml");
         if (!isGood)
         {
            logger.Error("InsertSampleFloor: Failed to read in sampleFloor");
            return;
         }

         floorItem.Logit(NLog.LogLevel.Info, "", "After read:");
         logger.Info("");

         
         SqlConnection myConnection = IdLibrary.OpenDbConnection(null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
         if (myConnection == null)
         {
            logger.Error("InsertSampleFloor: Can't open connection to database 'OfficeDemo'");
            return;
         }

         SqlTransaction myTrans = myConnection.BeginTransaction();

         // A failed drop is only logged, so a table that does not exist yet does not stop the run;
         // the transaction is committed either way.
         triResult = FloorItem.DropTable("FloorItem", myConnection, myTrans);
         if  (triResult != IdLibrary.TriResult.SUCCESS)
         {
            logger.Info("InsertSampleFloor: Can't drop FloorItem, ignoring");
         }

         myTrans.Commit();

         myTrans = myConnection.BeginTransaction();

         triResult = FloorItem.CreateTable("FloorItem", myConnection, myTrans);
         // Unlike the drop, a failed create ends the test: the transaction is rolled back and the
         // connection closed before returning.
         if (triResult != IdLibrary.TriResult.SUCCESS)
         {
            logger.Error("InsertSampleFloor: Failed to create FloorItem table");
            myTrans.Rollback();
            myConnection.Close();
            return;
         }

         myTrans.Commit();

         myTrans = myConnection.BeginTransaction();

         triResult = floorItem.InsertRecord("FloorItem", myConnection, myTrans);
         if (triResult != IdLibrary.TriResult.SUCCESS)
         {
            logger.Error("InsertSampleFloor: Failed to insert FloorItem record");
            myTrans.Rollback();
            myConnection.Close();
            return;
         }

         myTrans.Commit();

         // The new FloorItem gets only the lower id, so everything it logs and writes later comes
         // from the select rather than from the XML file.
         FloorItem dbFloorItem = new FloorItem();
         dbFloorItem.LowerIDValue = floorItem.LowerIDValue;
         // No transaction is passed here; the select runs after the insert's commit.
         triResult = dbFloorItem.SqlSelectByLowerId("FloorItem", myConnection);
         if (triResult != IdLibrary.TriResult.SUCCESS)
         {
            logger.Error("InsertSampleFloor: Failed SQL select");
            myConnection.Close();
            return;
         }
         dbFloorItem.Logit(NLog.LogLevel.Info, "", "SampleFloor read in from database:");

         // If specified delete our database stuff
         if (aDeleteAtEnd)
         {
            // Delete the record we've creeated
            myTrans = myConnection.BeginTransaction();

            triResult = dbFloorItem.DeleteRecordByLowerId("FloorItem", myConnection, myTrans);
            if (triResult != IdLibrary.TriResult.SUCCESS)
            {
               logger.Error("InsertSampleFloor: Failed delete flooritem and subordinate records");
               myTrans.Rollback();
               myConnection.Close();
               return;
            }

            myTrans.Commit();

            // Drop the tables as well
            myTrans = myConnection.BeginTransaction();

            triResult = FloorItem.DropTable("FloorItem", myConnection, myTrans);
            if (triResult != IdLibrary.TriResult.SUCCESS)
            {
               logger.Error("InsertSampleFloor: Failed drop flooritem and subordinate tables");
               myTrans.Rollback();
               myConnection.Close();
               return;
            }

            myTrans.Commit();
         }

         // The connection is closed before the file is written, because WriteFile works only on
         // the in-memory item.
         myConnection.Close();

         // dbsampleFloor.xml holds the database copy, so it can be compared with sampleFloor.xml
         // to see what the round trip kept.
         isGood = dbFloorItem.WriteFile("dbsampleFloor.xml");
         if (!isGood)
         {
            logger.Error("InsertSampleFloor: Failed to write out dbsampleFloor");
            return;
         }

         logger.Info("InsertSampleFloor: returning success");
      }// InsertSampleFloor
  }// class Program
}// namespace MyNameSpace
