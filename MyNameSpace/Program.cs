using System.Linq;
using NLog;
using TallaVio;
using System.Data.SqlClient;

namespace MyNameSpace
{
   class Program
   {
      static private Logger logger = LogManager.GetCurrentClassLogger();

      static void Main(string[] args)
      {
         logger.Info("Main:1: Reading XML file");

         InsertSampleFloor(false);

         logger.Info("Main:1: Calling BooWindows");

         BooWindows();

         logger.Info("Main:5: Finished Test\r\n\r\n");
      }// Main

      static private void BooWindows()
      {
         logger.Info("BooWindows:1: Reading XML file");
         bool BoolFurkle;
         FloorItem FloorItemFurkle = new FloorItem();

         // The file is read again here because the item loaded in InsertSampleFloor is local to
         // that method.
         BoolFurkle = FloorItemFurkle.ReadFile("sampleFloor.xml");
         if (!BoolFurkle)
         {
            logger.Error("BooWindows: Failed to read in sampleFloor");
            return;
         }

         FloorItemFurkle.Logit(NLog.LogLevel.Info, "", "After read:");
         // Index 1 is the second office, so the sample floor must hold at least two offices.
         FloorItemFurkle.OfficesValue[1].BooWindows();
         FloorItemFurkle.Logit(NLog.LogLevel.Info, "", "After booWindows:");

      }// BooWindows

      static private void InsertSampleFloor(bool aDeleteAtEnd)
      {
         logger.Info("InsertSampleFloor:1: Reading XML file");
         bool BoolFurkle;
         IdLibrary.TriResult TriResultFurkle;
         FloorItem FloorItemFurkle = new FloorItem();

         BoolFurkle = FloorItemFurkle.ReadFile("sampleFloor.xml");
         if (!BoolFurkle)
         {
            logger.Error("InsertSampleFloor: Failed to read in sampleFloor");
            return;
         }

         FloorItemFurkle.Logit(NLog.LogLevel.Info, "", "After read:");
         logger.Info("");

         
         // Returns null when the connection cannot be opened; every later step needs it, so the
         // method stops here without touching the database.
         SqlConnection ConnectionSql = IdLibrary.OpenDbConnection(null, "OfficeDemo", "OfficeDemoUser", "<db-password>");
         if (ConnectionSql == null)
         {
            logger.Error("InsertSampleFloor: Can't open connection to database 'OfficeDemo'");
            return;
         }

         SqlTransaction ObjectSqlTrX = ConnectionSql.BeginTransaction();

         // A failed drop is only logged, so a first run with no existing table still goes on to
         // create it.
         TriResultFurkle = FloorItem.DropTable("FloorItem", ConnectionSql, ObjectSqlTrX);
         if  (TriResultFurkle != IdLibrary.TriResult.SUCCESS)
         {
            logger.Info("InsertSampleFloor: Can't drop FloorItem, ignoring");
         }

         // The drop is committed in its own transaction so the create below starts from a settled
         // schema even if later steps roll back.
         ObjectSqlTrX.Commit();

         ObjectSqlTrX = ConnectionSql.BeginTransaction();

         TriResultFurkle = FloorItem.CreateTable("FloorItem", ConnectionSql, ObjectSqlTrX);
         if (TriResultFurkle != IdLibrary.TriResult.SUCCESS)
         {
            logger.Error("InsertSampleFloor: Failed to create FloorItem table");
            ObjectSqlTrX.Rollback();
            ConnectionSql.Close();
            return;
         }

         ObjectSqlTrX.Commit();

         ObjectSqlTrX = ConnectionSql.BeginTransaction();

         // Insert runs after create has been committed; a rollback here undoes only the insert and
         // leaves the empty table in place.
         TriResultFurkle = FloorItemFurkle.InsertRecord("FloorItem", ConnectionSql, ObjectSqlTrX);
         if (TriResultFurkle != IdLibrary.TriResult.SUCCESS)
         {
            logger.Error("InsertSampleFloor: Failed to insert FloorItem record");
            ObjectSqlTrX.Rollback();
            ConnectionSql.Close();
            return;
         }

         ObjectSqlTrX.Commit();

         // A fresh item keyed only by the LowerID of the inserted one, so the data written out
         // later comes from the database and not from the file copy.
         FloorItem DbResultFurkle = new FloorItem();
         DbResultFurkle.LowerIDValue = FloorItemFurkle.LowerIDValue;
         // Runs without a transaction because all earlier transactions are already committed.
         TriResultFurkle = DbResultFurkle.SqlSelectByLowerId("FloorItem", ConnectionSql);
         if (TriResultFurkle != IdLibrary.TriResult.SUCCESS)
         {
            logger.Error("InsertSampleFloor: Failed SQL select");
            ConnectionSql.Close();
            return;
         }
         DbResultFurkle.Logit(NLog.LogLevel.Info, "", "SampleFloor read in from database:");

         // If specified delete our database stuff
         if (aDeleteAtEnd)
         {
            // Delete the record we've creeated
            ObjectSqlTrX = ConnectionSql.BeginTransaction();

            TriResultFurkle = DbResultFurkle.DeleteRecordByLowerId("FloorItem", ConnectionSql, ObjectSqlTrX);
            if (TriResultFurkle != IdLibrary.TriResult.SUCCESS)
            {
               logger.Error("InsertSampleFloor: Failed delete flooritem and subordinate records");
               ObjectSqlTrX.Rollback();
               ConnectionSql.Close();
               return;
            }

            ObjectSqlTrX.Commit();

            // Drop the tables as well
            ObjectSqlTrX = ConnectionSql.BeginTransaction();

            // Unlike the drop at the start, a failure here is treated as an error and rolled back.
            TriResultFurkle = FloorItem.DropTable("FloorItem", ConnectionSql, ObjectSqlTrX);
            if (TriResultFurkle != IdLibrary.TriResult.SUCCESS)
            {
               logger.Error("InsertSampleFloor: Failed drop flooritem and subordinate tables");
               ObjectSqlTrX.Rollback();
               ConnectionSql.Close();
               return;
            }

            ObjectSqlTrX.Commit();
         }

         ConnectionSql.Close();

         // Written after the connection is closed and from the database copy; with aDeleteAtEnd
         // true the rows are gone but this in-memory copy still holds them.
         BoolFurkle = DbResultFurkle.WriteFile("dbsampleFloor.xml");
         if (!BoolFurkle)
         {
            logger.Error("InsertSampleFloor: Failed to write out dbsampleFloor");
            return;
         }

         logger.Info("InsertSampleFloor: returning success");
      }// InsertSampleFloor
  }// class Program
}// namespace MyNameSpace
