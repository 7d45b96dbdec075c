/*
 * Maps objects of one type to rows of a SQLite table, creating the table if it is missing each
 * time it is opened. The column list is built once per type and fixes the order that Values
 * writes, Read reads and the INSERT and UPDATE parameters follow: Id, Version, Timestamp, then
 * each [Field] property or a single Json column. ToColumn and FromColumn convert each value both
 * ways. Update guards against lost writes by matching the stored Version, and every read loads the
 * whole table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Stores the objects of one type in one table of the server's store: the table named by [Item] or
    /// the type name, with the columns Id, Version, Timestamp and then the [Field] properties, or one
    /// Json column holding the whole object when the type has none.
    /// </summary>
    public class ObjectDao<T> : IObjectDao<T> where T : ObjectBase
    {
        /// <summary>
        /// Id, Version and Timestamp come first, so field i is read at index 3 + i and the Json
        /// text at index 3.
        /// </summary>
        private const int BaseColumnCount = 3;

        private static readonly string _table = typeof(T).GetCustomAttribute<ItemAttribute>()?.Table ?? typeof(T).Name;

        private static readonly PropertyInfo[] _fields = typeof(T).GetProperties()
            .Where(p => p.GetCustomAttribute<FieldAttribute>() != null)
            .ToArray();

        /// <summary>
        /// Built once per closed type; with [Field] properties A and B this is "Id", "Version",
        /// "Timestamp", "A", "B", each quoted so the name is taken as written.
        /// </summary>
        private static readonly string[] _columns = new[] { "Id", "Version", "Timestamp" }
            .Concat(_fields.Length > 0 ? _fields.Select(p => p.GetCustomAttribute<FieldAttribute>().Column) : new[] { "Json" })
            .Select(c => "\"" + c + "\"")
            .ToArray();

        public IQueryable<T> GetQuery()
        {
            // Every query reads all rows into memory, so later LINQ filters run over the loaded
            // list, not in SQL.
            return Read<T>().AsQueryable();
        }

        public IQueryable<TQuery> GetQuery<TQuery>() where TQuery : T
        {
            // Reads the same table as T but builds each row as TQuery.
            return Read<TQuery>().AsQueryable();
        }

        public T Save(T obj)
        {
            if (obj.Id == Guid.Empty)
            {
                obj.Id = Guid.NewGuid();
            }
            // A new row starts at Version 1, and Update later requires the caller's Version to
            // match the stored one.
            obj.Version = 1;
            obj.Timestamp = DateTime.UtcNow;
            string parameters = string.Join(", ", _columns.Select((c, i) => "@p" + i));
            // An Id that is already stored is rejected by the PRIMARY KEY on the Id column.
            Execute($"INSERT INTO \"{_table}\" ({string.Join(", ", _columns)}) VALUES ({parameters})", Values(obj));
            return obj;
        }

        /// <summary>
        /// Writes the row with the object's Id and Version and bumps the Version; throws when the
        /// stored row has another Version (or is gone).
        /// </summary>
        public T Update(T obj)
        {
            List<object> values = Values(obj).ToList();
            DateTime timestamp = DateTime.UtcNow;
            // Indices 1 and 2 hold Version and Timestamp; the old Version is appended as the last
            // parameter, for the WHERE clause.
            values[1] = obj.Version + 1;
            values[2] = ToColumn(timestamp);
            values.Add(obj.Version);
            string set = string.Join(", ", _columns.Skip(1).Select((c, i) => c + " = @p" + (i + 1)));
            // With fields A and B this is SET "Version" = @p1, "Timestamp" = @p2, "A" = @p3, "B" =
            // @p4 WHERE "Id" = @p0 AND "Version" = @p5, where @p5 is the old Version.
            int count = Execute($"UPDATE \"{_table}\" SET {set} WHERE \"Id\" = @p0 AND \"Version\" = @p{_columns.Length}", values.ToArray());
            if (count == 0)
            {
                throw new DBConcurrencyException($"{_table} {obj.Id} version {obj.Version} is not the stored one.");
            }
            // The object changes only after the row was written, so a failed update leaves its
            // Version and Timestamp as they were.
            obj.Version++;
            obj.Timestamp = timestamp;
            return obj;
        }

        public void Delete(T obj)
        {
            // Removes the row by Id alone, whatever its Version.
            Execute($"DELETE FROM \"{_table}\" WHERE \"Id\" = @p0", ToColumn(obj.Id));
        }

        /// <summary>
        /// This DAO keeps no objects between calls, so there is nothing to drop.
        /// </summary>
        public void Evict(T obj)
        {
        }

        private static Access Open()
        {
            Access access = Access.NewAccess(_table);
            // SQLite allows typeless columns, so each value keeps the storage class ToColumn gives
            // it.
            access.ExecuteCommand($"CREATE TABLE IF NOT EXISTS \"{_table}\" ({_columns[0]} PRIMARY KEY, {string.Join(", ", _columns.Skip(1))})");
            return access;
        }

        private static int Execute(string sql, params object[] values)
        {
            using (Access access = Open())
            using (SqliteCommand command = access.CreateCommand(sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static List<TRow> Read<TRow>() where TRow : T
        {
            List<TRow> rows = new List<TRow>();
            using (Access access = Open())
            using (SqliteCommand command = access.CreateCommand($"SELECT {string.Join(", ", _columns)} FROM \"{_table}\""))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // In Json mode the object comes from the Json column; its Id, Version and
                    // Timestamp are then replaced by the column values below, which Update keeps
                    // current while the Json copy keeps the values it was written with.
                    TRow row = _fields.Length > 0
                        ? Activator.CreateInstance<TRow>()
                        : JsonConvert.DeserializeObject<TRow>(reader.GetString(BaseColumnCount));
                    for (int i = 0; i < _fields.Length; i++)
                    {
                        _fields[i].SetValue(row, FromColumn(reader.GetValue(BaseColumnCount + i), _fields[i].PropertyType));
                    }
                    row.Id = (Guid)FromColumn(reader.GetValue(0), typeof(Guid));
                    row.Version = reader.GetInt64(1);
                    row.Timestamp = (DateTime)FromColumn(reader.GetValue(2), typeof(DateTime));
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static object[] Values(T obj)
        {
            IEnumerable<object> values = _fields.Length > 0
                ? _fields.Select(p => ToColumn(p.GetValue(obj)))
                : new object[] { JsonConvert.SerializeObject(obj) };
            // The order must match _columns: Id, Version, Timestamp, then the field values or the
            // Json text.
            return new[] { ToColumn(obj.Id), obj.Version, ToColumn(obj.Timestamp) }.Concat(values).ToArray();
        }

        /// <summary>
        /// A DateTime is kept as its ticks with its Kind in the top two bits, so it comes back exactly.
        /// </summary>
        private static object ToColumn(object value)
        {
            switch (value)
            {
                case DateTime date:
                    // Ticks stay below 2^62, so the Kind fits in the top two bits; a Utc time
                    // becomes ticks | (1 << 62).
                    return date.Ticks | ((long)date.Kind << 62);
                case Enum _:
                    return Convert.ToInt64(value);
                case Guid _:
                case decimal _:
                    // SQLite has no Guid or decimal type, and invariant text keeps each one exact,
                    // e.g. 12.50m as "12.50".
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        private static object FromColumn(object value, Type type)
        {
            // A nullable property is converted as its underlying type, and a NULL column gives
            // null.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value is DBNull)
            {
                return null;
            }
            if (type == typeof(DateTime))
            {
                long bits = (long)value;
                // Masks the low 62 bits back into ticks and shifts unsigned so that the top two
                // bits come out as the Kind.
                return new DateTime(bits & 0x3FFFFFFFFFFFFFFF, (DateTimeKind)((ulong)bits >> 62));
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            if (type == typeof(Guid))
            {
                // ToColumn stores a Guid as text, so the value here is a string.
                return Guid.Parse((string)value);
            }
            // Covers the remaining types, e.g. a stored Int64 into an int property, or decimal
            // text back into a decimal.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
