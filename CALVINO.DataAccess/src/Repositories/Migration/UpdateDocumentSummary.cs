/*
 * Migration 3 adds four columns to DocumentSummary; Down does nothing, so reverting leaves the
 * columns in place.
 */
using SimpleMigrations;
using System;
using System.Diagnostics;

namespace CALVINO.DataAccess.Repositories.Migration
{

    [Migration(3, null)]
    class UpdateDocumentSummary : SQLiteNetMigration
    {
        public override void Down()
        {
           
        }

        public override void Up()
        {
            try
            {
                // An error on any ALTER skips the rest, and the catch logs only the inner
                // exception, which may be null. The version is still recorded even when later
                // columns are missing.
                Execute("ALTER TABLE DocumentSummary ADD COLUMN DateModified BIGINT");
                Execute("ALTER TABLE DocumentSummary ADD COLUMN Status VARCHAR");
                Execute("ALTER TABLE DocumentSummary ADD COLUMN Organisation VARCHAR");
                Execute("ALTER TABLE DocumentSummary ADD COLUMN DateRevised VARCHAR");

            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("Error Updating table : " + ex.InnerException?.ToString());
            }
        }
    }

}
