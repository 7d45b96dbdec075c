// Stand-in for the QuickBooks Desktop agent that the program reaches over HTTP (HttpClientFactory):
// its login, its security-token check and a file store of records (one JSON file per record kind
// under DataFolder) that the route files of each record kind serve.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuickBooksHosts
{
    /// <summary>
    /// The agent's login and token check, and its record store.
    /// </summary>
    public class AgentHost
    {
        /// <summary>
        /// The accepted AccessIds, one a line, in this file under DataFolder.
        /// </summary>
        public const string AccessIdsFile = "AccessIds.txt";

        private static readonly object StoreLock = new object();
        private readonly QuickBooksHostsServer _server;

        public AgentHost(QuickBooksHostsServer server)
        {
            _server = server;
            server.Map("POST", "/YearEndSync/login", (request, _) => Login(request));
        }

        /// <summary>
        /// Adds a route that answers only requests carrying the token of an accepted AccessId.
        /// </summary>
        public void MapAuthorized(string method, string prefix, Func<HttpListenerRequest, string, (int, object)> handler)
        {
            _server.Map(method, prefix, (request, rest) =>
                AccessIds().Any(id => Token(id) == request.Headers["SecurityToken"]) ? handler(request, rest) : (401, "invalid token"));
        }

        public static JToken ReadBody(HttpListenerRequest request)
        {
            return JToken.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
        }

        /// <summary>
        /// Reads the records of a kind, changes them and writes them back, under one lock.
        /// </summary>
        public T Records<T>(string kind, Func<List<JObject>, T> change)
        {
            lock (StoreLock)
            {
                string file = Path.Combine(_server.DataFolder, kind + ".json");
                var records = File.Exists(file) ? JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(file)) : [];
                T result = change(records);
                Directory.CreateDirectory(_server.DataFolder);
                File.WriteAllText(file, JsonConvert.SerializeObject(records, Formatting.Indented));
                return result;
            }
        }

        public (int, object) Find(string kind, string id)
        {
            return Records(kind, list => list.FirstOrDefault(r => (string)r["Id"] == id) is JObject r ? (200, (object)r) : (404, "no record " + id));
        }

        public (int, object) Remove(string kind, string id)
        {
            return Records(kind, list => list.RemoveAll(r => (string)r["Id"] == id) > 0 ? (200, (object)id) : (404, "no record " + id));
        }

        /// <summary>
        /// Adds the record with a new id and its created and modified times.
        /// </summary>
        public (int, object) Add(string kind, JObject record)
        {
            record["Id"] = Guid.NewGuid().ToString("N");
            record["CreatedOn"] = record["ModifiedOn"] = DateTime.UtcNow;
            return Records(kind, list => { list.Add(record); return (200, (object)record); });
        }

        /// <summary>
        /// Replaces the record of its id; the created time stays and the modified time moves strictly forward.
        /// </summary>
        public (int, object) Replace(string kind, JObject record)
        {
            return Records(kind, list =>
            {
                int index = list.FindIndex(r => (string)r["Id"] == (string)record["Id"]);
                if (index < 0) return (404, (object)("no record " + record["Id"]));
                DateTime previous = (DateTime)list[index]["ModifiedOn"], now = DateTime.UtcNow;
                record["CreatedOn"] = list[index]["CreatedOn"];
                record["ModifiedOn"] = now > previous ? now : previous.AddMilliseconds(1);
                list[index] = record;
                return (200, (object)record);
            });
        }

        private (int, object) Login(HttpListenerRequest request)
        {
            string accessId = (string)ReadBody(request)["AccessId"];
            return AccessIds().Contains(accessId) ? (200, Token(accessId)) : (401, "unknown AccessId");
        }

        private IEnumerable<string> AccessIds()
        {
            string file = Path.Combine(_server.DataFolder, AccessIdsFile);
            return File.Exists(file) ? File.ReadAllLines(file).Where(line => line.Trim().Length > 0).Select(line => line.Trim()) : [];
        }

        // The same AccessId always gets the same token, so a client that keeps its token
        // (HttpClientFactory keeps it for the whole process) stays logged in after a restart.
        private static string Token(string accessId)
        {
            using var sha = SHA256.Create();
            return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes("agent:" + accessId)).Select(b => b.ToString("x2")));
        }
    }
}
