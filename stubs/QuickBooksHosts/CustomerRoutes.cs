// Stand-in for the QuickBooks Desktop agent's customer routes (QuickBooksPosClone/*): customer
// records kept in the agent's file store ("Customer"), in the shape the program sends and reads.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace QuickBooksHosts
{
    /// <summary>
    /// The agent's customer headers, get, add, update and delete.
    /// </summary>
    public static class CustomerRoutes
    {
        private const string Kind = "Customer";

        public static void Map(QuickBooksHostsServer server)
        {
            AgentHost agent = server.Agent;
            agent.MapAuthorized("GET", "/QuickBooksPosClone/CustomerHeaders", (request, _) => Headers(agent, request));
            agent.MapAuthorized("GET", "/QuickBooksPosClone/Customer/", (_, id) =>
                agent.Records(Kind, list => list.FirstOrDefault(r => (string)r["Id"] == id) is JObject r ? (200, (object)r) : (404, "no such customer")));
            agent.MapAuthorized("DELETE", "/QuickBooksPosClone/Customer/", (_, id) =>
                agent.Records(Kind, list => list.RemoveAll(r => (string)r["Id"] == id) > 0 ? (200, (object)id) : (404, "no such customer")));
            agent.MapAuthorized("POST", "/QuickBooksPosClone/NewCustomer", (request, _) => Add(agent, (JObject)AgentHost.ReadBody(request)));
            agent.MapAuthorized("PUT", "/QuickBooksPosClone/NewCustomer", (request, _) => Update(agent, (JObject)AgentHost.ReadBody(request)));
        }

        // The date comes as the program's current culture writes it; the header shape is QuickBooksContactHeader.
        private static (int, object) Headers(AgentHost agent, HttpListenerRequest request)
        {
            DateTime after = DateTime.Parse(request.QueryString["modifiedAfter"], CultureInfo.CurrentCulture);
            return (200, agent.Records(Kind, list => list.Where(r => (DateTime)r["ModifiedOn"] >= after).Select(r => new
            {
                Id = (string)r["Id"],
                IsRemoved = false,
                LastUpdate = (DateTime)r["ModifiedOn"],
                FirstName = (string)r["FirstName"],
                MiddleName = (string)r["MiddleName"],
                LastName = (string)r["LastName"],
                DisplayName = (string)r["FullName"],
                MainEmail = (string)r["Email"]
            }).ToList()));
        }

        private static (int, object) Add(AgentHost agent, JObject customer)
        {
            DateTime now = DateTime.UtcNow;
            customer["Id"] = Guid.NewGuid().ToString("N");
            customer["CreatedOn"] = customer["ModifiedOn"] = now;
            agent.Records(Kind, list => { list.Add(customer); return 0; });
            return (200, customer);
        }

        // Replaces the record; its modified time moves strictly forward.
        private static (int, object) Update(AgentHost agent, JObject customer)
        {
            return agent.Records(Kind, list =>
            {
                int index = list.FindIndex(r => (string)r["Id"] == (string)customer["Id"]);
                if (index < 0) return (404, (object)"no such customer");
                DateTime previous = (DateTime)list[index]["ModifiedOn"], now = DateTime.UtcNow;
                customer["CreatedOn"] = list[index]["CreatedOn"];
                customer["ModifiedOn"] = now > previous ? now : previous.AddMilliseconds(1);
                list[index] = customer;
                return (200, customer);
            });
        }
    }
}
