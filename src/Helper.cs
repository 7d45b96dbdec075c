using System.Collections.Generic;
using System.Linq;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.DataService;
using Intuit.Ipp.QueryFilter;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Finds, and adds when missing, QuickBooks Online reference entities (terms, items, tax codes, payment
    /// methods, accounts) through the SDK's query and data services.
    /// </summary>
    public static class Helper
    {
        private const int MaxResults = 1000;

        /// <summary>
        /// One page of all entities of the probe's type, inactive ones included; startPosition is 1-based.
        /// </summary>
        public static List<T> FindAll<T>(ServiceContext context, T entity, int startPosition, int maxResults)
            where T : IntuitEntity
        {
            return new QueryService<T>(context)
                .ExecuteIdsQuery($"SELECT * FROM {typeof(T).Name} STARTPOSITION {startPosition} MAXRESULTS {maxResults}")
                .ToList();
        }

        /// <summary>
        /// The first entity whose strings equal the probe's non-null strings, or the probe added.
        /// Gives null without a context (Desktop has none, and Online before Authorize has finished).
        /// </summary>
        public static T FindOrAdd<T>(ServiceContext context, T entity) where T : IntuitEntity
        {
            if (context == null)
            {
                return null;
            }

            var probeValues = typeof(T).GetProperties()
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(entity) != null)
                .ToList();
            return FindAll(context, entity, 1, MaxResults)
                       .FirstOrDefault(e => probeValues.All(p => Equals(p.GetValue(e), p.GetValue(entity))))
                   ?? new DataService(context).Add(entity);
        }

        /// <summary>
        /// The first account of that type and classification, or a new one named after the type.
        /// Gives null without a context (Desktop has none).
        /// </summary>
        public static Account FindOrAddAccount(ServiceContext context, AccountTypeEnum accountType,
            AccountClassificationEnum classification)
        {
            if (context == null)
            {
                return null;
            }

            return FindAll(context, new Account(), 1, MaxResults)
                       .FirstOrDefault(a => a.AccountType == accountType && a.Classification == classification)
                   ?? new DataService(context).Add(new Account
                   {
                       Name = accountType.ToString(),
                       AccountType = accountType,
                       Classification = classification
                   });
        }
    }
}
