/*
 * Turns QuickBooks Online Customer records into cached contacts through the shared online entity
 * base. It copies name, email and active state, and rejects records that have nothing to identify
 * them. It also offers a one-off connection test: build an online config from a token and keys,
 * authorize, load every entity from the remote side, and turn any exception into a failed
 * TestResult.
 */
using Intuit.Ipp.Data;
using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineContactEntityService :
        QuickBooksEntityServiceOnline<QuickBooksCachedContact, Customer, QuickBooksCustomer, QuickBooksContactHeader>,
        IQuickBooksOnlineContactEntityService
    {
        public QuickBooksOnlineContactEntityService(
            IQuickBooksDataServiceProvider quickBooksDataServiceProvider,
            IQuickBooksCacheTimeConfigService quickBooksCacheTimeConfigService,
            IQuickBooksCachedEntityService<QuickBooksCachedContact, Customer, QuickBooksContactHeader> quickBooksCachedContactService)
            : base(quickBooksDataServiceProvider, quickBooksCachedContactService, quickBooksCacheTimeConfigService)
        {
        }

        protected override void SetExtraFields(Customer entity, QuickBooksCachedContact quickBooksCachedContact)
        {
            // Inactive customers are still cached, but marked as deleted.
            quickBooksCachedContact.IsDeleted = !entity.Active;
            quickBooksCachedContact.DisplayName = entity.DisplayName;
            quickBooksCachedContact.FirstName = entity.GivenName;
            quickBooksCachedContact.MiddleName = entity.MiddleName;
            quickBooksCachedContact.LastName = entity.FamilyName;
            // A customer with no primary email object gets a null MainEmail instead of throwing.
            quickBooksCachedContact.MainEmail = entity.PrimaryEmailAddr?.Address;
        }


        protected override string EntityName => nameof(QuickBooksContactHeader);

        /// <summary>
        /// Returns false for null, and false when all four name fields are null or whitespace and
        /// there is no primary email object. Any one of these present makes the record valid, even
        /// an email object whose address is empty.
        /// </summary>
        protected override Boolean IsLastItemValid(Customer entity)
        {
            if (entity == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(entity.DisplayName)
                && string.IsNullOrWhiteSpace(entity.GivenName)
                && string.IsNullOrWhiteSpace(entity.MiddleName)
                && string.IsNullOrWhiteSpace(entity.FamilyName)
                && entity.PrimaryEmailAddr == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception inside the try, including the one from a null token, is returned as
        /// Successful false with the exception's message.
        /// </summary>
        public TestResult TestQuickBooksOnlineSync(QuickBooksOnlineToken quickBooksOnlineToken, string consumerKey, string consumerSecret)
        {
            TestResult testResult = new TestResult();
            try
            {
                var config = new QuickBooksOnlineConfig()
                {
                    ConsumerKey = consumerKey,
                    ConsumerKeySecret = consumerSecret,
                    ServicesType = "QuickBooksOnline",
                    SessionDetails = new QuickBooksSessionDetails()
                    {
                        AccessToken = quickBooksOnlineToken.AccessToken,
                        AccessTokenExpireDateTime = quickBooksOnlineToken.AccessTokenExpireDateTime,
                        RefreshToken = quickBooksOnlineToken.RefreshToken,
                        RefreshTokenExpireDateTime = quickBooksOnlineToken.RefreshTokenExpireDateTime,
                        RealmId = quickBooksOnlineToken.Realm
                    }
                };

                // Both calls are waited on synchronously, so the caller is blocked until
                // authorization and the full remote load finish or throw.
                Authorize(config).GetAwaiter().GetResult();
                LoadAllEntitiesFromRemote(DateTime.Now.ToUniversalTime()).GetAwaiter().GetResult();
                // Success only means both calls finished without throwing; the loaded entities are
                // not checked.
                testResult.Successful = true;
                return testResult;
            }
            catch (Exception ex)
            {
                testResult.Message = ex.Message;
                testResult.Successful = false;
                return testResult;
            }
        }

    }
}
