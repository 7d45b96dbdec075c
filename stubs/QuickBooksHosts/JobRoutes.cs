// Stand-in for the QuickBooks Desktop agent's job routes (api/jobs): job records kept in the agent's
// file store ("Job"), in the shape the program sends and reads (QuickBooksJobAgent).
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuickBooksHosts
{
    /// <summary>
    /// The agent's job headers, get, add, update and delete.
    /// </summary>
    public static class JobRoutes
    {
        private const string Kind = "Job";

        public static void Map(QuickBooksHostsServer server)
        {
            AgentHost agent = server.Agent;
            agent.MapAuthorized("GET", "/api/jobs/", (_, rest) => Get(agent, Uri.UnescapeDataString(rest)));
            agent.MapAuthorized("DELETE", "/api/jobs/", (_, id) => agent.Remove(Kind, id));
            agent.MapAuthorized("POST", "/api/jobs", (request, _) => agent.Add(Kind, Name(agent, (JObject)AgentHost.ReadBody(request))));
            agent.MapAuthorized("PUT", "/api/jobs", (request, _) => agent.Replace(Kind, Name(agent, (JObject)AgentHost.ReadBody(request))));
        }

        // GET api/jobs/{date} and GET api/jobs/{id} share the path: the date comes as the program's
        // current culture writes it (its separators may add path segments), an id never parses as one.
        private static (int, object) Get(AgentHost agent, string rest)
        {
            if (DateTime.TryParse(rest, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime after))
            {
                return (200, agent.Records(Kind, list => list.Where(r => (DateTime)r["ModifiedOn"] >= after)
                    .Select(r => new { Id = (string)r["Id"], IsRemoved = false, LastUpdate = (DateTime)r["ModifiedOn"] }).ToList()));
            }
            return agent.Find(Kind, rest);
        }

        // A job's full name in QuickBooks is its customer's full name, a colon and the job's name.
        private static JObject Name(AgentHost agent, JObject job)
        {
            string customer = agent.Records("Customer", list => (string)list.FirstOrDefault(r => (string)r["Id"] == (string)job["CustomerId"])?["FullName"]);
            job["CustomerFullName"] = customer + ":" + (string)job["JobName"];
            return job;
        }
    }
}
