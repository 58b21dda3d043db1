// Stand-in for the app's web service: the console start of ServiceStandIn.
using System;
using System.IO;
using System.Threading;

namespace Service
{
    public static class Program
    {
        /// <summary>Arguments: [--url SERVICEURL] [--data FOLDER]; the URL defaults to the app's bundled settings.</summary>
        public static void Main(string[] args)
        {
            string url = null;
            string data = "service-data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--url") { url = args[i + 1]; }
                else if (args[i] == "--data") { data = args[i + 1]; }
            }
            if (url == null) { url = ServiceStandIn.BundledServiceUrl(Path.Combine(AppContext.BaseDirectory, "appSettings.xml")); }

            ServiceStandIn service = new ServiceStandIn(url, Path.GetFullPath(data));
            service.Start();
            Console.WriteLine("Service stand-in listening at " + url + ", writing to " + service.DataFolder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
