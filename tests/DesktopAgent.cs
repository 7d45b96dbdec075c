using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using QuickBooksHosts;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// The QuickBooks Desktop agent stand-in started in-process on a free port, with one accepted
    /// AccessId, and a Desktop account in the store that points at it.
    /// </summary>
    public sealed class DesktopAgent : IDisposable
    {
        // HttpClientFactory keeps its token for the process; the stand-in gives the same token to the
        // same AccessId, so every test uses this one.
        public const string AccessId = "test-access";

        private readonly QuickBooksHostsServer _server;

        public DesktopAgent(string dataFolder)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(dataFolder);
            File.WriteAllText(Path.Combine(dataFolder, AgentHost.AccessIdsFile), AccessId);
            _server = new QuickBooksHostsServer(Port, dataFolder);
            _server.Start();
        }

        public int Port { get; }

        public AgentHost Store => _server.Agent;

        /// <summary>
        /// Saves an enabled Desktop account of the owner with the given config, logged in to this agent.
        /// </summary>
        public QuickBooksDesktopAccount SaveAccount(Guid ownerId, QuickBooksAccountConfig config, string accessId = AccessId)
        {
            return new ObjectDao<QuickBooksDesktopAccount>().Save(new QuickBooksDesktopAccount
            {
                OwnerId = ownerId,
                Name = "Books",
                Enabled = true,
                Config = config,
                AuthDetails = new QuickBooksDesktopAuthDetails
                {
                    ServerName = "http://127.0.0.1", Port = Port, AccessId = accessId, CertificateCompanyName = "Books"
                }
            });
        }

        public void Dispose()
        {
            _server.Stop();
        }
    }
}
