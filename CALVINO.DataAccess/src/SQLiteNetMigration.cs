/*
 * Adapts SimpleMigrations to sqlite-net connections. The runner calls RunMigration, which stores
 * the connection and logger and then runs the subclass's Up or Down, inside a transaction when
 * UseTransaction is set. Execute logs a SQL statement and then runs it on that stored connection,
 * so it works only while Up or Down is running.
 */
using SimpleMigrations;
using SQLite;

namespace CALVINO.DataAccess
{
    public abstract class SQLiteNetMigration : IMigration<SQLiteConnection>
    {
        /// <summary>
        /// Defaults to false, so Up and Down run without a transaction unless a subclass sets this
        /// before the runner calls RunMigration.
        /// </summary>
        protected bool UseTransaction { get; set; }
        protected SQLiteConnection Connection { get; set; }
        protected IMigrationLogger Logger { get; set; }

        public void Execute(string sql)
        {
            // The statement is logged before it runs, so a statement that fails still appears in
            // the log.
            this.Logger.LogSql(sql);
            this.Connection.Execute(sql);
        }

        /// <summary>
        /// Implemented explicitly, so it can only be called through the IMigration interface.
        /// Connection and Logger are assigned here first, and Up, Down and Execute depend on them.
        /// </summary>
        void IMigration<SQLiteConnection>.RunMigration(MigrationRunData<SQLiteConnection> data)
        {
            this.Connection = data.Connection;
            this.Logger = data.Logger;
            if (this.UseTransaction)
            {
                try
                {
                    this.Connection.BeginTransaction();

                    if (data.Direction == MigrationDirection.Up)
                        this.Up();
                    else
                        this.Down();

                    this.Connection.Commit();
                }
                catch
                {
                    // Any exception from Up, Down or Commit rolls back the whole migration. The
                    // bare throw rethrows it with its original stack trace.
                    this.Connection.Rollback();
                    throw;
                }
            }
            else
            {
                if (data.Direction == MigrationDirection.Up)
                    this.Up();
                else
                    this.Down();
            }
        }

        public abstract void Up();
        public abstract void Down();
    }
}
