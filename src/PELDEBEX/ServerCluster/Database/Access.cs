using System;
using Microsoft.Data.Sqlite;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// One open connection to the server's store, the SQLite file named by <see cref="DatabaseFile"/>.
    /// </summary>
    public class Access : IDisposable
    {
        private readonly SqliteConnection _connection;

        static Access()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        private Access()
        {
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DatabaseFile }.ToString());
            _connection.Open();
        }

        /// <summary>
        /// Path of the store file; every access opens this file.
        /// </summary>
        public static string DatabaseFile { get; set; }

        /// <summary>
        /// Opens the store; the name only labels the caller.
        /// </summary>
        public static Access NewAccess(string name)
        {
            return new Access();
        }

        public int ExecuteCommand(string sql)
        {
            using (SqliteCommand command = CreateCommand(sql))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A command on this connection with the values bound as @p0, @p1, ...
        /// </summary>
        public SqliteCommand CreateCommand(string sql, params object[] values)
        {
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
