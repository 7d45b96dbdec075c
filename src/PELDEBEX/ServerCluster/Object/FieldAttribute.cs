using System;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Names the column that stores a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FieldAttribute : Attribute
    {
        public FieldAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; }

        public Type Type { get; set; }
    }
}
