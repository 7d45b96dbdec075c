/*
 * Holds one customer in the flat shape used with the Desktop agent, with no logic of its own.
 * Names, contact details and notes sit beside billing and shipping addresses spread over separate
 * fields, and the custom fields travel as a list.
 */
using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A customer as the Desktop agent sends and takes it.
    /// </summary>
    public class QuickBooksCustomerAgent
    {
        public string Id { get; set; }

        /// <summary>
        /// CreatedOn and ModifiedOn are non-nullable DateTime values, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// The billing address takes five line fields, then city, country, subdivision code, postal
        /// code and note; the shipping address below repeats the same nine fields with the Ship
        /// prefix.
        /// </summary>
        public string BillAddrLine1 { get; set; }

        public string BillAddrLine2 { get; set; }

        public string BillAddrLine3 { get; set; }

        public string BillAddrLine4 { get; set; }

        public string BillAddrLine5 { get; set; }

        public string BillAddrCity { get; set; }

        public string BillAddrCountry { get; set; }

        public string BillAddrCountrySubDivisionCode { get; set; }

        public string BillAddrPostalCode { get; set; }

        public string BillAddrNote { get; set; }

        public string ShipAddrLine1 { get; set; }

        public string ShipAddrLine2 { get; set; }

        public string ShipAddrLine3 { get; set; }

        public string ShipAddrLine4 { get; set; }

        public string ShipAddrLine5 { get; set; }

        public string ShipAddrCity { get; set; }

        public string ShipAddrCountry { get; set; }

        public string ShipAddrCountrySubDivisionCode { get; set; }

        public string ShipAddrPostalCode { get; set; }

        public string ShipAddrNote { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string JobTitle { get; set; }

        public string FullName { get; set; }

        public string Title { get; set; }

        public string Notes { get; set; }

        public string CompanyName { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string AltPhone { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        /// <summary>
        /// This list has no initializer, unlike the lists on QuickBooksInvoice, so it stays null
        /// until set and must be checked before it is enumerated.
        /// </summary>
        public List<QuickBooksCustomField> CustomFields { get; set; }
    }
}
