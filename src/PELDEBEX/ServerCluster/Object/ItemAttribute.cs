using System;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Names the table that stores a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ItemAttribute : Attribute
    {
        public ItemAttribute(string table)
        {
            Table = table;
        }

        public ItemAttribute(string table, bool unused, params string[] unusedNames) : this(table)
        {
        }

        public string Table { get; }
    }
}
