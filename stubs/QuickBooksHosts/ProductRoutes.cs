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
            agent.MapAuthorized("GET", "/invoice-product/", (_, id) => agent.Records(Kind, list =>
                list.FirstOrDefault(r => (string)r["Id"] == id) is JObject record ? (200, (object)record) : (404, "no item " + id)));
            agent.MapAuthorized("DELETE", "/invoice-product/", (_, id) => agent.Records(Kind, list =>
                list.RemoveAll(r => (string)r["Id"] == id) > 0 ? (200, (object)id) : (404, "no item " + id)));
            // The client sends the date as the current culture writes it; the bound is inclusive.
            agent.MapAuthorized("GET", "/invoice-product", (request, _) =>
            {
                DateTime after = DateTime.Parse(request.QueryString["modified-after"]);
                return agent.Records(Kind, list => (200, (object)list.Where(r => (DateTime)r["ModifiedOn"] >= after)
                    .Select(r => new { Id = (string)r["Id"], Name = (string)r["Name"], UnitPrice = (decimal)r["UnitPrice"], LastUpdate = (DateTime)r["ModifiedOn"] })
                    .ToList()));
            });
            agent.MapAuthorized("POST", "/invoice-product", (request, _) =>
            {
                var record = (JObject)AgentHost.ReadBody(request);
                record["Id"] = Guid.NewGuid().ToString("N");
                record["CreatedOn"] = record["ModifiedOn"] = DateTime.UtcNow;
                return agent.Records(Kind, list => { list.Add(record); return (200, (object)record); });
            });
            agent.MapAuthorized("PUT", "/invoice-product", (request, _) =>
            {
                var record = (JObject)AgentHost.ReadBody(request);
                return agent.Records(Kind, list =>
                {
                    int index = list.FindIndex(r => (string)r["Id"] == (string)record["Id"]);
                    if (index < 0) return (404, (object)("no item " + record["Id"]));
                    record["CreatedOn"] = list[index]["CreatedOn"];
                    record["ModifiedOn"] = DateTime.UtcNow;
                    list[index] = record;
                    return (200, (object)record);
                });
            });
        }
    }
}
