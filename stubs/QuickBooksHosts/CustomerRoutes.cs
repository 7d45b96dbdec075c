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
            agent.MapAuthorized("GET", "/QuickBooksPosClone/Customer/", (_, id) => agent.Find(Kind, id));
            agent.MapAuthorized("DELETE", "/QuickBooksPosClone/Customer/", (_, id) => agent.Remove(Kind, id));
            agent.MapAuthorized("POST", "/QuickBooksPosClone/NewCustomer", (request, _) => agent.Add(Kind, (JObject)AgentHost.ReadBody(request)));
            agent.MapAuthorized("PUT", "/QuickBooksPosClone/NewCustomer", (request, _) => agent.Replace(Kind, (JObject)AgentHost.ReadBody(request)));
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
    }
}
