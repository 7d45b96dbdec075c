using System;
using System.Collections.Generic;
using System.Linq;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// One line of an invoice, with the taxes charged on it.
    /// </summary>
    [Serializable]
    public class InvoiceItem
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public decimal Quantity { get; set; }

        public decimal UnitPrice { get; set; }

        public IList<InvoiceItemTax> Taxes { get; set; }

        public decimal SubTotal => Quantity * UnitPrice;

        /// <summary>
        /// The line's subtotal times the sum of its tax rates (in percent); a line without taxes has
        /// none.
        /// </summary>
        public decimal Tax => SubTotal * (Taxes?.Sum(t => t.Tax?.Rate ?? 0) ?? 0) / 100;
    }
}
