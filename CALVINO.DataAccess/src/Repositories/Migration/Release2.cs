/*
 * Migration 2 creates the Attachment table on upgrade and drops it, with its rows, on downgrade.
 */
using SimpleMigrations;
using CALVINO.DataAccess.Constants;
using CALVINO.DataAccess.Repositories.PersistenceModels;

namespace CALVINO.DataAccess.Repositories.Migration
{
    [Migration(2, null)]
    public class Release2 : SQLiteNetMigration
    {


        public override void Up()
        {

            // CreateTable leaves an existing table in place and adds only its missing columns.
            Connection.CreateTable<Attachment>();
        }

        public override void Down()
        {
            Connection.DropTable<Attachment>();
 
        }
    }
}
