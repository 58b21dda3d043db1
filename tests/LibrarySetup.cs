/*
 * Gives each test its own temporary root, holding a personal folder and a copy of the app's
 * bundled settings whose service port is rewritten to a free loopback port. It then starts
 * ServiceStandIn at that URL, and Dispose stops it. LoadLibrary is a separate call, so settings
 * tests can run before the library is loaded. Parallel runs are turned off because the constructor
 * sets the current directory and an environment variable for the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MobileFramework;
using Service;
using SkiaSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EldaVio.Tests
{
    /// <summary>
    /// Each test gets a new personal folder, the app's bundled settings file (its port moved to a
    /// free one) and the service stand-in listening there, then the library loaded as the app's
    /// start loads it.
    /// </summary>
    public class LibrarySetup : IDisposable
    {
        public static readonly string RepoRoot = FindRepoRoot();
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "eldavio-tests", Guid.NewGuid().ToString("N"));
        protected readonly string Personal;
        protected readonly string Bundled;
        protected readonly string ServiceUrl;
        protected readonly ServiceStandIn Service;

        public LibrarySetup()
        {
            Personal = Directory.CreateDirectory(Path.Combine(Root, "personal")).FullName;
            Bundled = Directory.CreateDirectory(Path.Combine(Root, "app")).FullName;
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Personal);
            string port = FreePort().ToString();
            string settings = File.ReadAllText(Path.Combine(RepoRoot, "EldaVio", "src", "appSettings.xml")).Replace("127.0.0.1:8765", "127.0.0.1:" + port);
            File.WriteAllText(Path.Combine(Bundled, "appSettings.xml"), settings);
            Environment.CurrentDirectory = Bundled;
            // This must equal the rewritten WebServiceURLProduction. ServiceStandIn listens on its
            // host and port and answers service calls under /service/.
            ServiceUrl = "http://127.0.0.1:" + port + "/service/";
            Service = new ServiceStandIn(ServiceUrl, Path.Combine(Root, "service-data"));
            Service.Start();
        }

        protected void LoadLibrary()
        {
            Common.TrackingAccount = "testsuite";
            Common.LoadAppSettings(Personal, "android-id-1", "Pixel 7", "14", "1.0", "ELDAVIO");
        }

        public virtual void Dispose()
        {
            Service.Stop();
        }

        /// <summary>Waits for a file the service writes in the background to hold the text.</summary>
        public static string WaitForText(string file, string text)
        {
            // A hundred tries 100 ms apart give about ten seconds before the TimeoutException. The
            // whole content is returned so callers can make further asserts on it.
            for (int i = 0; i < 100; i++)
            {
                if (File.Exists(file))
                {
                    string content = File.ReadAllText(file);
                    if (content.Contains(text)) { return content; }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException(text + " never reached " + file);
        }

        public static byte[] MakePhoto(int width, int height)
        {
            using (SKBitmap bitmap = new SKBitmap(width, height))
            using (SKCanvas canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Bisque);
                canvas.DrawCircle(width / 2, height / 2, width / 4, new SKPaint { Color = SKColors.Brown });
                return bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
            }
        }

        static int FreePort()
        {
            // Port 0 makes the system pick a free port, and the probe is stopped so that
            // HttpListener can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static string FindRepoRoot()
        {
            string dir = AppContext.BaseDirectory;
            // If no parent folder holds EldaVio.sln, GetDirectoryName finally gives null and
            // Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "EldaVio.sln"))) { dir = Path.GetDirectoryName(dir); }
            return dir;
        }
    }
}
