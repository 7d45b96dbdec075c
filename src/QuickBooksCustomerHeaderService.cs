/*
 * Loads QuickBooks contact headers from the contact entity service and keys them by Id, selecting
 * either the headers changed since a given time or those with the given ids. It also classifies a
 * header as Contact or Company and builds its list of distinguishing strings. That list depends on
 * the protected m_isUseDistinction flag, which nothing here assigns. Subclasses must implement
 * Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using PELDEBEX.Utils.Common;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.QuickBooks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Abstract QuickBooks customer header service.
    /// </summary>
    public abstract class QuickBooksCustomerHeaderService : IQuickBooksCustomerHeaderService
    {
        #region Private Static Variable
        /// <summary>
        /// The logger is named from this class's type, which reflection finds when the static field
        /// is initialized.
        /// </summary>
        private static readonly ILogger Logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
        #endregion

        #region Private Class Variables
        private readonly IQuickBooksContactEntityService quickBooksContactEntityService;
        private readonly IQuickBooksConfigService quickBooksConfigService;
        /// <summary>
        /// This flag is never assigned in this class, so it stays false unless a subclass sets it.
        /// While it is false, GetDistinctions returns an empty list for every header.
        /// </summary>
        protected bool m_isUseDistinction;
        #endregion

        #region Constructor
        /// <summary>
        /// QuickBooks customer header service.
        /// </summary>
        /// <param name="quickBooksContactEntityService"></param>
        /// <param name="quickBooksConfigService"></param>
        protected QuickBooksCustomerHeaderService(IQuickBooksContactEntityService quickBooksContactEntityService, IQuickBooksConfigService quickBooksConfigService)
        {
            this.quickBooksContactEntityService = quickBooksContactEntityService;
            this.quickBooksConfigService = quickBooksConfigService;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// QuickBooks customer header services.
        /// </summary>
        /// <param name="syncConfig"></param>
        public abstract void Initialize(SyncConfig syncConfig);

        /// <summary>
        /// Load all.
        /// </summary>
        /// <param name="lastSyncedDateTime"></param>
        /// <returns></returns>
        public IDictionary<string, QuickBooksContactHeader> LoadAllHeaders(DateTime lastSyncedDateTime)
        {
            // The call blocks until the async load finishes. ToDictionary throws if two headers
            // share an Id or an Id is null, so the entity service must return unique, non-null
            // Ids.
            Dictionary<string, QuickBooksContactHeader> customerHeaderDictionary = quickBooksContactEntityService.LoadAllHeaders(lastSyncedDateTime)
                .GetAwaiter()
                .GetResult()
                .ToDictionary(x => x.Id);
            foreach (QuickBooksContactHeader quickBooksSyncHeader in customerHeaderDictionary.Values)
            {
                Logger.LogDebug($"Id:{quickBooksSyncHeader.FirstName}" + $"FirstName:{quickBooksSyncHeader.LastName}" + $"LastName:{quickBooksSyncHeader.DisplayName}");
            }

            return customerHeaderDictionary;
        }

        /// <summary>
        /// Load all.
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        public IDictionary<string, QuickBooksContactHeader> LoadAllHeaders(IList<string> idList)
        {
            // This overload uses the same blocking wait and Id keying as the time-based one, so
            // duplicate Ids throw here as well; choosing headers by id is left to the entity
            // service.
            Dictionary<string, QuickBooksContactHeader> customerHeaderDictionary = quickBooksContactEntityService.LoadAllHeaders(idList)
                .GetAwaiter()
                .GetResult()
                .ToDictionary(x => x.Id);
            foreach (QuickBooksContactHeader quickBooksSyncHeader in customerHeaderDictionary.Values)
            {
                Logger.LogDebug($"Id:{quickBooksSyncHeader.FirstName}" + $"FirstName:{quickBooksSyncHeader.LastName}" + $"LastName:{quickBooksSyncHeader.DisplayName}");
            }

            return customerHeaderDictionary;
        }
        
        /// <summary>
        /// The config is read on every call. When the company-to-contact setting is on, every
        /// header counts as a Contact, whatever its names.
        /// </summary>
        internal CustomerType GetQuickBooksCustomerType(QuickBooksContactHeader quickBooksSyncHeader)
        {
            if (quickBooksConfigService.GetQuickBooksConfig().IsSyncQuickBooksCompanyToInfoFloContact) return CustomerType.Contact;
            // Otherwise a header is a Company only when its first, middle and last names are all
            // null, empty or whitespace. For example, FirstName " " with the others null gives
            // Company, while LastName "X" alone gives Contact.
            if (string.IsNullOrWhiteSpace(quickBooksSyncHeader.FirstName) &&
                string.IsNullOrWhiteSpace(quickBooksSyncHeader.MiddleName) &&
                string.IsNullOrWhiteSpace(quickBooksSyncHeader.LastName))
            {
                return CustomerType.Company;
            }
            else
            {
                return CustomerType.Contact;
            }
        }
        
        public IList<string> GetDistinctions(QuickBooksContactHeader quickBooksSyncHeader)
        {
            // The type check, and with it the config read, runs only when the flag is on.
            if (m_isUseDistinction)
            {
                CustomerType customerType = GetQuickBooksCustomerType(quickBooksSyncHeader);
                switch (customerType)
                {
                    case CustomerType.Contact:
                    {
                        // For a Contact, the list holds MainEmail and then DisplayName, skipping
                        // either one when blank, so it has zero to two entries. For example, a
                        // blank email with DisplayName "X" gives ["X"].
                        IList<string> personNames = new List<string>();
                        if (!string.IsNullOrWhiteSpace(quickBooksSyncHeader.MainEmail))
                        {
                            personNames.Add(quickBooksSyncHeader.MainEmail);
                        }

                        if (!string.IsNullOrWhiteSpace(quickBooksSyncHeader.DisplayName))
                        {
                            personNames.Add(quickBooksSyncHeader.DisplayName);
                        }

                        return personNames;
                    }
                    // This guarded case must come before the plain Company case, because the first
                    // matching case wins; a Company with a blank DisplayName yields an empty list.
                    case CustomerType.Company when string.IsNullOrWhiteSpace(quickBooksSyncHeader.DisplayName):
                        return new List<string>();
                    case CustomerType.Company:
                        return new List<string>() { quickBooksSyncHeader.DisplayName};
                    // Reached only for CustomerType values other than Contact and Company.
                    default:
                        return new List<string>();
                }
            }
            else
            {
                return new List<string>();
            }
        }
        #endregion
    }
}
