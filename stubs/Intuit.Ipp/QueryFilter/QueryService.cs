// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
// The query runs on the local company store (LocalServer/CompanyStore), the QuickBooks Online server stand-in.
// It understands the shapes the code sends:
//   SELECT * FROM X [WHERE MetaData.LastUpdatedTime > '<time>'] [STARTPOSITION n] [MAXRESULTS m]
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.Exception;
using Intuit.Ipp.LocalServer;

namespace Intuit.Ipp.QueryFilter
{
    /// <summary>
    /// Runs query-language reads of one entity type.
    /// </summary>
    public class QueryService<T> where T : IEntity
    {
        private static readonly Regex QueryPattern = new Regex(
            @"^\s*SELECT \* FROM (?<type>\w+)(?: WHERE MetaData\.LastUpdatedTime > '(?<after>[^']+)')?" +
            @"(?: STARTPOSITION (?<start>\d+))?(?: MAXRESULTS (?<max>\d+))?\s*$",
            RegexOptions.IgnoreCase);

        private readonly CompanyStore _store;

        public QueryService(ServiceContext serviceContext)
        {
            _store = new CompanyStore(serviceContext);
        }

        /// <summary>
        /// Entities changed strictly after the time (all when there is no WHERE), inactive ones included,
        /// ordered by numeric Id; STARTPOSITION is 1-based (default 1), MAXRESULTS defaults to 100.
        /// </summary>
        public ReadOnlyCollection<T> ExecuteIdsQuery(string idsQuery)
        {
            Match match = QueryPattern.Match(idsQuery);
            if (!match.Success || !string.Equals(match.Groups["type"].Value, typeof(T).Name, StringComparison.OrdinalIgnoreCase))
            {
                throw new IdsException("Unsupported query: " + idsQuery);
            }

            DateTime after = match.Groups["after"].Success
                ? DateTimeOffset.Parse(match.Groups["after"].Value, CultureInfo.InvariantCulture).UtcDateTime
                : DateTime.MinValue;
            int start = match.Groups["start"].Success ? int.Parse(match.Groups["start"].Value) : 1;
            int max = match.Groups["max"].Success ? int.Parse(match.Groups["max"].Value) : 100;

            return _store.ReadAll(typeof(T))
                .Where(e => e.MetaData.LastUpdatedTime > after)
                .OrderBy(e => long.Parse(e.Id))
                .Skip(start - 1)
                .Take(max)
                .Cast<T>()
                .ToList()
                .AsReadOnly();
        }
    }
}
