// Stand-in for the QuickBooks Desktop agent's invoice-product routes: the items (Id, CreatedOn,
// ModifiedOn, Name, Description, UnitPrice) in the agent's record store.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuickBooksHosts
{
    /// <summary>
    /// GET invoice-product?modified-after={dt} (headers), GET/DELETE invoice-product/{id}, POST/PUT invoice-product.
    /// </summary>
    public static class ProductRoutes
    {
        private const string Kind = "invoice-product";

        public static void Map(QuickBooksHostsServer server)
        {
            AgentHost agent = server.Agent;
            agent.MapAuthorized("GET", "/invoice-product/", (_, id) => agent.Find(Kind, id));
            agent.MapAuthorized("DELETE", "/invoice-product/", (_, id) => agent.Remove(Kind, id));
            // The client sends the date as the current culture writes it; the bound is inclusive.
            agent.MapAuthorized("GET", "/invoice-product", (request, _) =>
            {
                DateTime after = DateTime.Parse(request.QueryString["modified-after"]);
                return agent.Records(Kind, list => (200, (object)list.Where(r => (DateTime)r["ModifiedOn"] >= after)
                    .Select(r => new { Id = (string)r["Id"], Name = (string)r["Name"], UnitPrice = (decimal)r["UnitPrice"], LastUpdate = (DateTime)r["ModifiedOn"] })
                    .ToList()));
            });
            agent.MapAuthorized("POST", "/invoice-product", (request, _) => agent.Add(Kind, (JObject)AgentHost.ReadBody(request)));
            agent.MapAuthorized("PUT", "/invoice-product", (request, _) => agent.Replace(Kind, (JObject)AgentHost.ReadBody(request)));
        }
    }
}
