/*
 * Holds the fixed texts of the QuickBooks invoice and payment sync as static properties, each
 * returning a constant string. Callers build messages either by filling placeholders or by joining
 * a prefix, a value and a postfix. Some properties hold one fixed value the sync writes.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Messages of the invoice sync: log templates, error texts and the fixed texts it writes.
    /// </summary>
    public static class LocalizationMessages
    {
        /// <summary>
        /// These placeholders are named, not numbered, so they cannot go through string.Format;
        /// that call would throw a FormatException on "{Details}".
        /// </summary>
        public static string SyncTaskError => "Invoice sync failed for {Details}: {Error}";

        public static string PaymentSyncTaskError => "Payment sync failed for {Details}: {Error}";

        public static string SyncInvoiceError => "Invoice sync failed: {Error}";

        public static string InvoiceCustomerSyncError => "Invoice customer not synced for {Details}: {Error}";

        public static string NothingSyncTask => "No QuickBooks invoice to sync";

        public static string NothingSyncInvoice => "No invoice to sync";

        public static string NothingSyncPayment => "No payment to sync";

        /// <summary>
        /// Texts ending in ": " expect the value they name to be appended, for example the customer
        /// id.
        /// </summary>
        public static string InvoiceCustomerNotSet => "The invoice's customer is not linked to a server customer: ";

        public static string InfoFloCustomerNotFound => "Server customer not found: ";

        /// <summary>
        /// Forms a pair with the postfix below: the tax name goes between them, so a tax X reads
        /// "The tax 'X' does not exist on the server".
        /// </summary>
        public static string TaxCodeNotExistForInfoFlo => "The tax '";

        public static string TaxCodeNotExistForInfoFloPostfix => "' does not exist on the server";

        public static string InvoiceSalesItemLineDetailAnyIntuitObjectParseError => "Unit price is not a number: ";

        public static string InvoiceInfoFloItemNotFoundForDiscount => "The discount line has no item name";

        public static string InvoicePaymentMethodParseFail => "The payment could not be converted";

        public static string PaymentLinesInvalid => "A payment must have exactly one line";

        public static string PaymentLinkInvalid => "The payment line is linked to no invoice";

        public static string PaymentDescription => "QuickBooks payment";

        public static string PaymentMethodError => "QuickBooks payment method not found: ";

        public static string PaymentMethodNameError => "The payment has no payment method";

        public static string PaymentMethodNotFoundByName => "Payment method not found: ";

        public static string PaymentMethodNotFoundPostfix => " (add it in QuickBooks)";

        /// <summary>
        /// This format leaves its parenthesis open; DetailsSuffix is the closing text.
        /// </summary>
        public static string QuickBooksInvoiceDetailsFormat => "{0} (QuickBooks {1}";

        public static string QuickBooksInvoiceDocNumberLabel => ", number ";

        public static string InfoFloInvoiceDetailsFormat => "{0} ({1}, number {2})";

        public static string PaymentRefNumLabel => " (payment ";

        public static string DetailsSuffix => ")";

        public static string InvoiceNumberPrefix => "Invoice ";

        public static string InvoiceContactOrCompanyNotSet => " has no contact or company";

        /// <summary>
        /// This text and the company text below are two halves of one sentence, and each has its
        /// own {0}. Each half must be formatted on its own before they are joined.
        /// </summary>
        public static string InvoiceContactNotSyncedFormat => "Invoice {0}: neither its contact {1} ";

        public static string InvoiceCompanyNotSyncedFormat => "nor its company {0} is linked to QuickBooks";

        public static string DefaultCustomerName => "Customer";

        public static string EmptyInvoiceLineDescription => "(no items)";

        public static string QuickBooksItemNotFound => "QuickBooks item not found: ";

        /// <summary>
        /// TaxCodeNotFoundSeparator is the joining text when more detail follows this message.
        /// </summary>
        public static string TaxCodeNotFoundFormat => "QuickBooks tax code not found for {0}";

        public static string TaxCodeNotFoundSeparator => ": ";

        public static string QuickBooksPaymentParseFail => "The payment could not be converted for QuickBooks";

        // The account new payments are deposited to (Undeposited Funds).
        public static string PaymentDepositAccountId => "4";

        /// <summary>
        /// The linked transaction type written on a payment line.
        /// </summary>
        public static string PaymentLinkedTxnType => "Invoice";
    }
}
