// Starts the stand-in hosts (see QuickBooksHostsServer): QuickBooksHosts.exe <port> <data folder>.
// Serves until Enter or end of input.
using System;

namespace QuickBooksHosts
{
    /// <summary>
    /// The command line entry of the stand-in hosts.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new QuickBooksHostsServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine($"Listening on http://127.0.0.1:{args[0]}/ (data: {args[1]}); Enter stops.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
