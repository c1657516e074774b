using System;
using System.Threading;
using Microsoft.Owin.Hosting;

namespace Sitecore.PackageManagementService.Web
{
    public static class Program
    {
        /// <summary>
        /// Serves the API at http://localhost:60778/, or at the URL given as the first argument,
        /// until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://localhost:60778/";

            using (WebApp.Start<Startup>(url))
            {
                Console.WriteLine(FormattableString.Invariant($"Serving packages at {url}; Ctrl+C stops."));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
