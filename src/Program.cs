using System;
using System.Configuration;
using System.IO;
using Microsoft.Extensions.Logging;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The start program: builds the module from App.config, runs the sync monitor until Enter or end of input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole().SetMinimumLevel(LogLevel.Debug)))
            {
                AppLogger.Factory = loggerFactory;
                var settings = ConfigurationManager.AppSettings;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(settings["DatabaseFile"])));
                var composition = new QuickBooksComposition(settings);
                composition.Monitor.Start();
                Console.WriteLine("QuickBooks sync monitor runs; Enter stops it.");
                Console.ReadLine();
                composition.Monitor.Stop();
            }
        }
    }
}
