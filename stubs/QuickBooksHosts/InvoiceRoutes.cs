// Stand-in for the QuickBooks Desktop agent's invoice routes: invoices and estimates with their
// payments (INV), the sales tax codes (TaxCode) and single payments (/api/payments).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuickBooksHosts
{
    /// <summary>
    /// The agent's invoice, tax code and payment routes over its record store.
    /// </summary>
    public static class InvoiceRoutes
    {
        public const string Invoices = "INV";
        public const string TaxCodes = "TaxCode";
        public const string Payments = "payments";

        public static void Map(QuickBooksHostsServer server)
        {
            AgentHost agent = server.Agent;
            agent.MapAuthorized("GET", "/INV", (request, _) =>
            {
                string id = request.QueryString["searchId"];
                if (id != null)
                {
                    return agent.Find(Invoices, id);
                }

                // The date comes as the client's culture writes it, without a zone: UTC.
                DateTime after = DateTime.Parse(request.QueryString["searchDate"], CultureInfo.CurrentCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                return (200, agent.Records(Invoices, list => list.Where(r => (DateTime)r["ModifiedOn"] > after)
                    .Select(r => new { Id = (string)r["Id"], InvoiceNumber = (string)r["InvoiceNumber"], InvoiceType = r["InvoiceType"], LastUpdate = (DateTime)r["ModifiedOn"] })
                    .ToList()));
            });
            agent.MapAuthorized("POST", "/INV", (request, _) => (200, agent.Records(Invoices, list => WriteInvoice(list, (JObject)AgentHost.ReadBody(request), true))));
            agent.MapAuthorized("PUT", "/INV", (request, _) => (200, agent.Records(Invoices, list => WriteInvoice(list, (JObject)AgentHost.ReadBody(request), false))));
            agent.MapAuthorized("GET", "/TaxCode", (request, _) => (200, agent.Records(TaxCodes, list => list.ToList())));

            agent.MapAuthorized("GET", "/api/payments/", (request, id) => agent.Find(Payments, id));
            agent.MapAuthorized("POST", "/api/payments", (request, _) => (200, agent.Records(Payments, list =>
            {
                JObject payment = (JObject)AgentHost.ReadBody(request);
                payment["Id"] = NewId();
                payment["Timestamp"] = DateTime.UtcNow;
                list.Add(payment);
                return payment;
            })));
            agent.MapAuthorized("PUT", "/api/payments/", (request, id) => Found(agent.Records(Payments, list =>
            {
                int index = list.FindIndex(r => (string)r["Id"] == id);
                if (index < 0) return null;
                JObject payment = (JObject)AgentHost.ReadBody(request);
                payment["Id"] = id;
                payment["Timestamp"] = DateTime.UtcNow;
                return list[index] = payment;
            }), id));
            agent.MapAuthorized("DELETE", "/api/payments/", (request, id) => agent.Remove(Payments, id));
        }

        private static (int, object) Found(JObject record, string id)
        {
            return record == null ? (404, "no record " + id) : (200, record);
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Adds the invoice (a new id and created time) or replaces the stored one of its id; new
        /// lines and payments get an id, and every payment is applied to this invoice.
        /// </summary>
        private static JObject WriteInvoice(List<JObject> list, JObject invoice, bool add)
        {
            DateTime now = DateTime.UtcNow;
            if (add)
            {
                invoice["Id"] = NewId();
                invoice["CreatedOn"] = now;
            }
            else
            {
                int index = list.FindIndex(r => (string)r["Id"] == (string)invoice["Id"]);
                if (index < 0) throw new ArgumentException("no invoice " + invoice["Id"]);
                invoice["CreatedOn"] = list[index]["CreatedOn"];
                list.RemoveAt(index);
            }

            invoice["ModifiedOn"] = now;
            foreach (JObject line in (invoice["Line"] as JArray ?? []).Cast<JObject>())
            {
                line["Id"] = (string)line["Id"] ?? NewId();
            }

            foreach (JObject payment in (invoice["Payments"] as JArray ?? []).Cast<JObject>())
            {
                payment["Id"] = (string)payment["Id"] ?? NewId();
                payment["InvoiceId"] = invoice["Id"];
            }

            list.Add(invoice);
            return invoice;
        }
    }
}
