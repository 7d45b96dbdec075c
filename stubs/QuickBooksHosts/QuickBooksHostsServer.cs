// Stand-in for the hosts the program talks to over HTTP: the sign-in service's token endpoint
// (SignInHost) and the QuickBooks Desktop agent (AgentHost and the route files of each record kind)
// served from a file store under DataFolder. Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace QuickBooksHosts
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 that answers requests from a route table (method and path prefix).
    /// </summary>
    public class QuickBooksHostsServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<(string Method, string Prefix, Func<HttpListenerRequest, string, (int, object)> Handler)> _routes = [];

        public QuickBooksHostsServer(int port, string dataFolder)
        {
            DataFolder = dataFolder;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            SignInHost.Map(this);
            Agent = new AgentHost(this);
            CustomerRoutes.Map(this);
            JobRoutes.Map(this);
            ProductRoutes.Map(this);
            InvoiceRoutes.Map(this);
        }

        /// <summary>
        /// The QuickBooks Desktop agent's login, token check and record store; each record kind's routes are added on it.
        /// </summary>
        public AgentHost Agent { get; }

        /// <summary>
        /// The root of the file store the routes serve.
        /// </summary>
        public string DataFolder { get; }

        /// <summary>
        /// Adds a route; the handler gets the request and the path after the prefix, and returns a status and a
        /// body that is sent as JSON.
        /// </summary>
        public void Map(string method, string prefix, Func<HttpListenerRequest, string, (int, object)> handler)
        {
            _routes.Add((method, prefix, handler));
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            (int status, object body) = (404, new { error = "not_found" });
            try
            {
                string path = context.Request.Url.AbsolutePath;
                foreach (var route in _routes)
                {
                    if (route.Method == context.Request.HttpMethod
                        && path.StartsWith(route.Prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        (status, body) = route.Handler(context.Request, path.Substring(route.Prefix.Length));
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                (status, body) = (500, new { error = ex.Message });
            }

            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
