/*
 * Migration version 1, with empty Up and Down; applying or reverting it changes nothing.
 */
using SimpleMigrations;

namespace CALVINO.DataAccess.Repositories.Migration
{
    [Migration(1, null)]
    public class NoOp : SQLiteNetMigration
    {
        public override void Down()
        {
        }

        public override void Up()
        {
        }
    }
}
