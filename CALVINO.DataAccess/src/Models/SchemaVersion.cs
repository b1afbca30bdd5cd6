/*
 * Record of an applied schema version with its time and description, keyed by an auto-increment
 * Id.
 */
using SQLite;
using System;

namespace CALVINO.DataAccess.Models
{
    public class SchemaVersion
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public long Version { get; set; }

        public DateTime AppliedOn { get; set; }

        public string Description { get; set; }
    }
}
