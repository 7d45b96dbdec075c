// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
// The small enums share this file; only the values the code names.
namespace Intuit.Ipp.Data
{
    /// <summary>Kind of an item.</summary>
    public enum ItemTypeEnum
    {
        Inventory,
        NonInventory,
        Service,
        Group
    }

    /// <summary>Kind of a transaction line's detail.</summary>
    public enum LineDetailTypeEnum
    {
        SalesItemLineDetail,
        DiscountLineDetail,
        DescriptionOnly,
        PaymentLineDetail
    }

    /// <summary>How tax is applied to a transaction's amounts.</summary>
    public enum GlobalTaxCalculationEnum
    {
        TaxExcluded,
        TaxInclusive,
        NotApplicable
    }

    /// <summary>Print state of a transaction.</summary>
    public enum PrintStatusEnum
    {
        NotSet
    }

    /// <summary>E-mail state of a transaction.</summary>
    public enum EmailStatusEnum
    {
        NotSet
    }

    /// <summary>Names what SalesItemLineDetail.AnyIntuitObject holds.</summary>
    public enum ItemChoiceType
    {
        UnitPrice
    }

    /// <summary>Type of a ledger account.</summary>
    public enum AccountTypeEnum
    {
        Income
    }

    /// <summary>Classification of a ledger account.</summary>
    public enum AccountClassificationEnum
    {
        Revenue
    }
}
