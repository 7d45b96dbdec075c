using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Loads and writes customers, each a contact or a company.
    /// </summary>
    public interface IInfoFloCustomerService
    {
        /// <summary>
        /// The customer, or null when the id is neither a contact nor a company.
        /// </summary>
        InfoFloCustomer Get(Guid customerId);

        InfoFloCustomer Get(CustomerType customerType, Guid customerId);

        InfoFloCustomer Save(InfoFloCustomer customer, Guid? defaultCategoryId, bool isDeleteOld, bool replicationMode = false);

        InfoFloCustomer Update(InfoFloCustomer customer, Guid? defaultCategoryId, bool isDeleteOld);

        void Delete(Guid customerId);

        /// <summary>
        /// A company by its name or a contact by its e-mail address, or null.
        /// </summary>
        InfoFloCustomer GetCustomer(Guid userId, CustomerType customerType, string distinction);
    }
}
