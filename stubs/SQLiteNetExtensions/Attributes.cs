// Stand-in for the SQLiteNetExtensions library (attributes only): marks the foreign keys and
// one-to-many lists of sqlite-net tables. Relationship properties derive from sqlite-net's
// IgnoreAttribute, so CreateTable leaves them out; a foreign key is an indexed column.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        /// <summary>The table whose primary key this column holds.</summary>
        public Type ForeignType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        /// <summary>Which operations also load or store the related rows.</summary>
        public CascadeOperation CascadeOperations { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : RelationshipAttribute
    {
    }
}
