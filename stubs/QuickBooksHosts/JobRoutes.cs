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
            agent.MapAuthorized("DELETE", "/api/jobs/", (_, id) =>
                agent.Records(Kind, list => list.RemoveAll(r => (string)r["Id"] == id) > 0 ? (200, (object)id) : (404, "no such job")));
            agent.MapAuthorized("POST", "/api/jobs", (request, _) => Add(agent, (JObject)AgentHost.ReadBody(request)));
            agent.MapAuthorized("PUT", "/api/jobs", (request, _) => Update(agent, (JObject)AgentHost.ReadBody(request)));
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
            return agent.Records(Kind, list => list.FirstOrDefault(r => (string)r["Id"] == rest) is JObject r ? (200, (object)r) : (404, "no such job"));
        }

        private static (int, object) Add(AgentHost agent, JObject job)
        {
            job["Id"] = Guid.NewGuid().ToString("N");
            Name(agent, job);
            job["ModifiedOn"] = DateTime.UtcNow;
            agent.Records(Kind, list => { list.Add(job); return 0; });
            return (200, job);
        }

        // A job's full name in QuickBooks is its customer's full name, a colon and the job's name.
        private static void Name(AgentHost agent, JObject job)
        {
            string customer = agent.Records("Customer", list => (string)list.FirstOrDefault(r => (string)r["Id"] == (string)job["CustomerId"])?["FullName"]);
            job["CustomerFullName"] = customer + ":" + (string)job["JobName"];
        }

        // Replaces the record; its modified time moves strictly forward.
        private static (int, object) Update(AgentHost agent, JObject job)
        {
            Name(agent, job);
            return agent.Records(Kind, list =>
            {
                int index = list.FindIndex(r => (string)r["Id"] == (string)job["Id"]);
                if (index < 0) return (404, (object)"no such job");
                DateTime previous = (DateTime)list[index]["ModifiedOn"], now = DateTime.UtcNow;
                job["ModifiedOn"] = now > previous ? now : previous.AddMilliseconds(1);
                list[index] = job;
                return (200, job);
            });
        }
    }
}
