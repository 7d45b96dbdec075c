/*
 * Reads QuickBooks customers through the RSSBus ADO.NET provider for the sync engine.
 * GetHeaderList returns light rows changed since a given time, and Load fetches one customer's
 * full row. Each call opens and disposes its own connection, built from the shared connection
 * string. SetConfig can replace that string's URL, so it belongs before any query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.RSSBus.QuickBooks;
using System.Globalization;
using System.Reflection;
using log4net;
using PELDEBEX.ServerCluster.Common.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;


namespace PELDEBEX.ServerCluster.Sync
{
    public class QuickBooksSyncService : IQuickBooksSyncService
    {
        private readonly ILog _logger;
        private QuickBooksSyncServiceConfig _config;

        public QuickBooksSyncService()
        {
            _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Static, so the URL swap done by SetConfig applies to every instance.
        /// </summary>
        private static String _connectionString = "Gateway=;Password=;User=;Account=;Company=;URL=http://127.0.0.1:81/quickbooks/sample;UseAnnualLicense=true;UseAdoNetConventions=true";

        public IList<QBHeader> GetHeaderList(DateTime from)
        {
            var headerList = new List<QBHeader>();

            using var command = new QuickBooksCommand();
            // A from date in year 1753 reads every customer with no time filter. Any other date
            // limits the query to customers modified at or after it.
            if(from.Year == 1753)
                command.CommandText = "SELECT Id, FullName, TimeModified FROM Customer";
            else
                command.CommandText = "SELECT Id, FullName, TimeModified FROM Customer WHERE TimeModified >= @time";

            // Formatted with the invariant culture so the text does not depend on the machine's
            // regional settings.
            command.Parameters.AddWithValue("@time", from.ToString(CultureInfo.InvariantCulture));
            command.Connection = new QuickBooksConnection(_connectionString);
            // The using declarations dispose in reverse order at method end: reader, then
            // connection, then command.
            using var connection = command.Connection;
            command.Connection.RuntimeLicense = "YOUR_RUNTIME_LICENSE";

            _logger.DebugFormat("Execute QB Reader ({0}) ...", from);
            using var reader = command.ExecuteReader();

            _logger.Debug("Parsing QB Reader ...");
            // parse
            while (reader.Read())
            {
                var header = new QBHeader();
                // The query returns only existing customers, so no header is marked deleted.
                header.IsDeleted = false;
                header.Id = reader["Id"].ToString();
                header.CustomerName = reader["FullName"].ToString();
                header.LastModified = (DateTime)reader["TimeModified"];

                headerList.Add(header);
            }

            _logger.Debug("Parsing QB Reader done");

            return headerList;
        }

        public QBSyncEntity Load(String objectId)
        {            
            using var cmd = new QuickBooksCommand();
            cmd.CommandText = "SELECT Id, FullName, EditSequence, Email, Phone, TimeModified FROM Customer WHERE Id = @id";
            cmd.Parameters.AddWithValue("@id", objectId);
            cmd.Connection = new QuickBooksConnection(_connectionString);
            using var connection = cmd.Connection;
            cmd.Connection.RuntimeLicense = "YOUR_RUNTIME_LICENSE";

            using var quickBooksDataAdapter = new QuickBooksDataAdapter(cmd);
            var dataTable = new DataTable();
            quickBooksDataAdapter.Fill(dataTable);

            // Zero rows, or more than one, gives null.
            if (dataTable.Rows.Count != 1)
                return null;

            var row = dataTable.Rows[0];
            var entity = new QBSyncEntity();
            entity.Id = row["Id"].ToString();
            entity.CustomerName = row["FullName"].ToString();
            entity.ModifiedOn = (DateTime)row["TimeModified"];
            // Data keeps the whole row, including EditSequence, Email and Phone, for the
            // destination service to read.
            entity.Data = row;
            return entity;
        }

        public void SetConfig(QuickBooksSyncServiceConfig config)
        {
            _config = config;

            // overwrite url
            if (!String.IsNullOrEmpty(_config.QuickBooksURL))
                _connectionString = _connectionString.Replace("http://127.0.0.1:81/quickbooks/sample",
                    _config.QuickBooksURL);

            _logger.DebugFormat("QuickBooks connection URL ({0})", _connectionString);
        }
    }
}
