/*
 * Contract for bringing a SQLite database schema up to date through a provider.
 */
namespace CALVINO.DataAccess.Interfaces
{
    public interface ISqliteMigrator
    {
        void MigrateOrCreate(ISqliteProvider provider);
    }
}
