using SQLite;

namespace CALVINO.DataAccess.Models
{
    /// <summary>
    /// Base for tables keyed by an auto-incremented integer that SQLite assigns on insert.
    /// </summary>
    public abstract class IdentityModelBase
    {
        /// <summary>
        ///     The primary (ID) key
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
    }
}
