// Stand-in for the app's web service, the analytics server and the ad-conversion server: one
// HttpListener on loopback that answers the app's calls and writes what it receives under a data
// folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using MobileFramework;
using SkiaSharp;

namespace Service
{
    public class ServiceStandIn
    {
        readonly HttpListener listener = new HttpListener();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly object gate = new object();
        readonly string servicePath;
        int uploads;

        /// <summary>serviceUrl is the app's WebServiceURLProduction; the listener takes its host.</summary>
        public ServiceStandIn(string serviceUrl, string dataFolder)
        {
            Uri url = new Uri(serviceUrl);
            servicePath = url.AbsolutePath.TrimEnd('/') + "/";
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            if (File.Exists(TokensFile))
            {
                foreach (string line in File.ReadAllLines(TokensFile)) { tokens.Add(line.Split('|')[0]); }
            }
            uploads = Directory.GetFiles(dataFolder, "upload-*.jpg").Length;
            listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
        }

        public string DataFolder { get; private set; }
        /// <summary>A line for each registration: token|device|apptag|version.</summary>
        public string TokensFile { get { return Path.Combine(DataFolder, "tokens.txt"); } }
        public string MailFile { get { return Path.Combine(DataFolder, "mail.txt"); } }
        public string ErrorLogFile { get { return Path.Combine(DataFolder, "errorlog.txt"); } }
        public string TrackingFile { get { return Path.Combine(DataFolder, "tracking.txt"); } }
        public string ConversionsFile { get { return Path.Combine(DataFolder, "conversions.txt"); } }

        /// <summary>The service URL named by the bundled settings file.</summary>
        public static string BundledServiceUrl(string appSettingsFile)
        {
            return XDocument.Load(appSettingsFile).Descendants("Setting")
                .First(s => s.Element("SettingName").Value == "WebServiceURLProduction").Element("SettingValue").Value;
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "service" }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(o => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.RawUrl.Split('?')[0];
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }

                string reply;
                if (path.StartsWith(servicePath))
                {
                    string[] parts = path.Substring(servicePath.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
                    reply = AnswerService(parts, body);
                }
                else if (path.StartsWith("/a/conversion"))
                {
                    Append(ConversionsFile, context.Request.Url.Query.TrimStart('?'));
                    reply = "OK";
                }
                else
                {
                    // The analytics server takes each posted request XML as one line.
                    Append(TrackingFile, Encoding.UTF8.GetString(body));
                    reply = "OK";
                }

                if (reply == null) { context.Response.StatusCode = 404; reply = "NOT FOUND"; }
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                context.Response.ContentType = "text/plain";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("service: " + ex.Message);
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        string AnswerService(string[] parts, byte[] body)
        {
            switch (parts[0])
            {
                case "gettokenext":
                    // gettokenext/{token}/{device}/{apptag}/{version}
                    string token = ReadToken(parts[1]);
                    lock (gate)
                    {
                        tokens.Add(token);
                        Append(TokensFile, token + "|" + GenericHelper.URLSafeDecoder(parts[2]) + "|" + parts[3] + "|" + parts[4]);
                    }
                    return "<string>" + token + "</string>";

                case "visualize":
                    // visualize/{token}/{apptag}/{selections}, the photo as the body
                    if (!Known(parts[1])) { return "INVALIDTOKEN|"; }
                    byte[] treated = Smooth(body);
                    if (treated == null) { return "INVALIDIMAGE|"; }
                    lock (gate)
                    {
                        uploads++;
                        File.WriteAllBytes(Path.Combine(DataFolder, "upload-" + uploads + ".jpg"), body);
                        File.WriteAllBytes(Path.Combine(DataFolder, "treated-" + uploads + ".jpg"), treated);
                    }
                    return "SUCCESS|" + Convert.ToBase64String(treated);

                case "emailsend":
                    // emailsend/{token}/{apptag}/{askdoctor|visualizer}/{address}
                    if (!Known(parts[1])) { return "<string>INVALIDTOKEN|The session is not known.</string>"; }
                    Append(MailFile, parts[3] + "|" + parts[4] + "|" + ReadToken(parts[1]));
                    return "<string>SUCCESS|Mail sent to " + parts[4] + "</string>";

                case "deviceerrorlog":
                    // deviceerrorlog/{id}/{token}/{apptag}, the log as the body
                    Append(ErrorLogFile, "--- " + parts[1] + "|" + ReadToken(parts[2]) + "|" + parts[3] + Environment.NewLine + Encoding.ASCII.GetString(body));
                    return "<string>SUCCESS|</string>";

                case "getdata":
                    return "<string>OK</string>";
            }
            return null;
        }

        static string ReadToken(string encrypted)
        {
            return GenericHelper.QueryStringDecrypt(GenericHelper.URLSafeDecoder(encrypted));
        }

        bool Known(string encrypted)
        {
            // A segment that does not decrypt is no known token.
            try { lock (gate) { return tokens.Contains(ReadToken(encrypted)); } }
            catch (Exception) { return false; }
        }

        /// <summary>The treated image: the photo with a plain smoothing, or null when it is no image.</summary>
        static byte[] Smooth(byte[] photo)
        {
            using (SKCodec codec = SKCodec.Create(new SKMemoryStream(photo)))
            using (SKBitmap bitmap = codec == null ? null : SKBitmap.Decode(codec))
            {
                if (bitmap == null) { return null; }
                using (SKSurface surface = SKSurface.Create(new SKImageInfo(bitmap.Width, bitmap.Height)))
                using (SKPaint paint = new SKPaint { ImageFilter = SKImageFilter.CreateBlur(4, 4) })
                {
                    surface.Canvas.DrawBitmap(bitmap, 0, 0, paint);
                    using (SKImage image = surface.Snapshot())
                    using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                    {
                        return data.ToArray();
                    }
                }
            }
        }

        void Append(string file, string line)
        {
            lock (gate) { File.AppendAllText(file, line.Replace("\r", "").Replace("\n", Environment.NewLine) + Environment.NewLine); }
        }
    }
}
