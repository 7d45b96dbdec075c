// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A customer (the sync's contact or company).
    /// </summary>
    public class Customer : IntuitEntity
    {
        public bool Active { get; set; }
        public bool ActiveSpecified { get; set; }
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string FamilyName { get; set; }
        public string Title { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string Notes { get; set; }
        public EmailAddress PrimaryEmailAddr { get; set; }
        public TelephoneNumber PrimaryPhone { get; set; }
        public TelephoneNumber AlternatePhone { get; set; }
        public TelephoneNumber Mobile { get; set; }
        public TelephoneNumber Fax { get; set; }
        public WebSiteAddress WebAddr { get; set; }
        public PhysicalAddress BillAddr { get; set; }
        public PhysicalAddress ShipAddr { get; set; }
        public bool Taxable { get; set; }
        public bool TaxableSpecified { get; set; }
        public bool Job { get; set; }
        public bool JobSpecified { get; set; }
        public bool BillWithParent { get; set; }
        public bool BillWithParentSpecified { get; set; }
        public decimal Balance { get; set; }
        public bool BalanceSpecified { get; set; }
        public decimal BalanceWithJobs { get; set; }
        public bool BalanceWithJobsSpecified { get; set; }
    }
}
