/*
 * Exercises the library without the UI. SettingsTests covers how the settings file is copied and
 * merged; ServiceCallTests covers each web-service call against ServiceStandIn or a one-request
 * local listener; RulesTests covers the e-mail check, the treatment codes and the token
 * encryption. Each class derives from LibrarySetup, so every test has its own folders and a
 * freshly started service, and ServiceCallTests also loads the library in its constructor.
 * Outcomes are read from the files ServiceStandIn writes on pool threads, polled with WaitForText.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using MobileFramework;
using SkiaSharp;
using Xunit;

namespace EldaVio.Tests
{
    /// <summary>The settings file as the library's caller uses it.</summary>
    public class SettingsTests : LibrarySetup
    {
        [Fact]
        public void FirstRunCopiesTheBundledFileAndDefaultsKeepStoredValues()
        {
            AppSettings.CheckAppSettingsFile();

            Assert.True(File.Exists(Path.Combine(Personal, "appSettings.xml")));
            Assert.Equal(ServiceUrl, AppSettings.GetSetting("WebServiceURLProduction"));
            AppSettings.SaveSetting("Token", "stored-token");
            // Each entry is name|default. The empty default for Token must leave the stored value
            // in place, and ResultsTimestamp must read fresh afterwards.
            AppSettings.VerifyNewSettings(new List<string> { "Token|", "ResultsTimestamp|fresh" });
            Assert.Equal("stored-token", AppSettings.GetSetting("Token"));
            Assert.Equal("fresh", AppSettings.GetSetting("ResultsTimestamp"));
        }

        [Fact]
        public void AChangedServiceUrlInTheBundledFileWins()
        {
            AppSettings.CheckAppSettingsFile();
            AppSettings.SaveSetting("FindADoctorURL", "http://kept.example/");
            string bundled = Path.Combine(Bundled, "appSettings.xml");
            // Only the bundled copy changes. Nothing is sent to the new address; it is only read
            // back as a setting.
            File.WriteAllText(bundled, File.ReadAllText(bundled).Replace(ServiceUrl, "http://127.0.0.1:9/moved/"));

            AppSettings.CheckAppSettingsFile();
            // Both URL settings must take the new address, while FindADoctorURL, a value saved
            // earlier, keeps its value.
            AppSettings.CheckServiceURLChange();

            Assert.Equal("http://127.0.0.1:9/moved/", AppSettings.GetSetting("WebServiceURLProduction"));
            Assert.Equal("http://127.0.0.1:9/moved/", AppSettings.GetSetting("WebServiceURLDebug"));
            Assert.Equal("http://kept.example/", AppSettings.GetSetting("FindADoctorURL"));
        }

        [Fact]
        public void LoadAppSettingsPointsTheLibraryAtTheBundledSettings()
        {
            // InstallationDate is stored to the whole second, so a one-second margin on each side
            // absorbs the truncation. For example, a load at 12:00:00.900 stores 12:00:00, which
            // is still after a before of 11:59:59.900.
            DateTime before = DateTime.Now.AddSeconds(-1);
            LoadLibrary();
            DateTime after = DateTime.Now.AddSeconds(1);

            Assert.Equal(ServiceUrl, Common.BaseAddress);
            Assert.Equal("http://www.brand.example/find-a-doctor/", Common.FindADoctorURL);
            Assert.Equal("false", AppSettings.GetSetting("JumpTapTracked"));
            Assert.True(File.Exists(ErrorHandling.LogFile));
            DateTime installed = DateTime.ParseExact(AppSettings.GetSetting("InstallationDate"), "yyyyMMddHHmmss", null);
            Assert.InRange(installed, before, after);
            Assert.True(Common.InternetAvailable());
        }
    }

    /// <summary>The service calls against the service stand-in.</summary>
    public class ServiceCallTests : LibrarySetup
    {
        readonly Activity activity = new Activity();

        public ServiceCallTests()
        {
            LoadLibrary();
        }

        [Fact]
        public void GetTokenFromServiceRegistersTheToken()
        {
            WebServiceHandler.GetTokenFromService();

            Assert.True(Guid.TryParse(Common.Token, out _));
            Assert.Equal(Common.Token, AppSettings.GetSetting("Token"));
            WaitForText(Service.TokensFile, Common.Token + "|android-id-1|ELDAVIO|1.0");
        }

        [Fact]
        public void EmailRequestsAreRecordedForAKnownTokenOnly()
        {
            WebServiceHandler.GetTokenFromService();

            Assert.True(WebServiceHandler.RequestAskYourDoctor("ann@mail.example.com"));
            Assert.True(WebServiceHandler.RequestVisualizerResults("bob@mail.example.org"));
            string mail = WaitForText(Service.MailFile, "visualizer|bob@mail.example.org|" + Common.Token);
            Assert.Contains("askdoctor|ann@mail.example.com|" + Common.Token, mail);

            // A fresh GUID was never registered, so ServiceStandIn's Known check fails and both
            // requests must report false.
            Common.Token = Guid.NewGuid().ToString();
            Assert.False(WebServiceHandler.RequestAskYourDoctor("ann@mail.example.com"));
            Assert.False(WebServiceHandler.RequestVisualizerResults("bob@mail.example.org"));
        }

        [Fact]
        public void VisualizeReturnsTheTreatedPhotoAndDrivesTheProgressBar()
        {
            WebServiceHandler.GetTokenFromService();
            byte[] photo = MakePhoto(300, 400);
            RecordingProgressBar bar = new RecordingProgressBar(activity);

            bool ok = WebServiceHandler.RequestVisualizePhoto(activity, photo, bar, new ImageView(activity), out string msg1, out string msg2, out string msg3, out byte[] treated);
            Looper.MainLooper.WaitIdle(5000);

            Assert.True(ok);
            Assert.Equal("", msg1 + msg2 + msg3);
            using (SKBitmap result = SKBitmap.Decode(treated))
            {
                Assert.Equal(300, result.Width);
                Assert.Equal(400, result.Height);
            }
            // ServiceStandIn blurs and re-encodes the photo, so the result keeps its 300 by 400
            // size but differs in its bytes.
            Assert.NotEqual(photo, treated);
            Assert.Equal(photo.Length, bar.Maxima[0]);
            // The first Max is the photo's length in bytes, and the upload progress must reach
            // into the last 2048-byte block. For a 10000-byte photo, (9999 / 2048) * 2048 + 1 is
            // 8193, so the peak must lie between 8193 and 10000.
            Assert.InRange(bar.UploadPeak, (photo.Length - 1) / 2048 * 2048 + 1, photo.Length);
        }

        [Fact]
        public void TheServiceRefusesAnUnknownTokenAndABodyThatIsNoImage()
        {
            // A token that was never registered makes ServiceStandIn answer INVALIDTOKEN before it
            // looks at the photo.
            Common.Token = Guid.NewGuid().ToString();
            Assert.False(Visualize(MakePhoto(40, 40), out string[] messages));
            Assert.Equal(new[] { "Invalid Session", "", "Your session has expired. Please relaunch the SYRONEX application." }, messages);

            WebServiceHandler.GetTokenFromService();
            // With a registered token, a body that SkiaSharp cannot decode makes ServiceStandIn
            // reply INVALIDIMAGE, which must map to the invalid-photo messages.
            Assert.False(Visualize(Encoding.ASCII.GetBytes("no photo here"), out messages));
            Assert.Equal(new[] { "Invalid Photo", "", "The photo you've chosen is not valid." }, messages);
        }

        /// <summary>
        /// The middle message is always expected to be empty. An unknown status and an ERROR reply
        /// led by a byte-order mark must both fall back to the system-error messages.
        /// </summary>
        [Theory]
        [InlineData("ERROR|disk", "System Error", "A system error occured. Please try again.")]
        [InlineData("DETECTION|SMILE", "Smile Detected", "Please smile less and try again.")]
        [InlineData("DETECTION|EYES", "Invalid Photo", "The photo you've chosen is not valid.")]
        [InlineData("SOMETHINGELSE|", "System Error", "A system error occured. Please try again.")]
        [InlineData("\uFEFFERROR|disk", "System Error", "A system error occured. Please try again.")]
        public void EachOtherReplyStatusGivesItsMessages(string reply, string msg1, string msg3)
        {
            using (HttpListener responder = new HttpListener())
            {
                string url = ServiceUrl.Replace("/service/", "/other/");
                // ServiceStandIn is stopped so that only this listener answers. BeginGetContext is
                // called once, so the listener serves only the first request, after reading the
                // whole upload.
                Service.Stop();
                responder.Prefixes.Add(url);
                responder.Start();
                responder.BeginGetContext(result =>
                {
                    HttpListenerContext context = responder.EndGetContext(result);
                    context.Request.InputStream.CopyTo(Stream.Null);
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }, null);
                Common.BaseAddress = url;

                Assert.False(Visualize(MakePhoto(40, 40), out string[] messages));
                Assert.Equal(new[] { msg1, "", msg3 }, messages);
            }
        }

        [Fact]
        public void SendErrorLogPostsTheLogAndEmptiesIt()
        {
            ErrorHandling.LogError("Tests", "Step", "boom");

            WebServiceHandler.SendErrorLog("android-id-1");

            WaitForText(Service.ErrorLogFile, "Class=Tests|Method=Step|Error=boom");
            Assert.Equal("", File.ReadAllText(ErrorHandling.LogFile));

            // A service that answers with an error keeps the log.
            ErrorHandling.LogError("Tests", "Step", "kept");
            // Requests now go under /service/moved/, whose first segment ServiceStandIn does not
            // know. It answers 404 NOT FOUND, so the library must keep the log.
            Common.BaseAddress = ServiceUrl + "moved/";
            WebServiceHandler.SendErrorLog("android-id-1");
            Assert.Contains("Error=kept", File.ReadAllText(ErrorHandling.LogFile));
        }

        [Fact]
        public void TrackingItemsArePostedToTheAnalyticsServerAndTheLogEmptied()
        {
            string log = Path.Combine(Personal, "syronex_tracking.txt");
            Common.Tracker.AddPageItem("android-id-1", "Home", "Home Screen", "", "", "http://www.brand.example/find?zip=10001&r=5");
            Common.Tracker.AddEventItem("android-id-1", "event10", "", "", "", "", "", "");
            Assert.Equal(2, File.ReadAllLines(log).Count(line => line.StartsWith("PAGE|android-id-1|") || line.StartsWith("EVENT|android-id-1|")));

            Common.Tracker.PostTrackingItemsToOmniture();

            string posted = WaitForText(Service.TrackingFile, "<events>event10</events>");
            Assert.Contains("<pageName>Home Screen</pageName>", WaitForText(Service.TrackingFile, "<pageName>"));
            Assert.Contains("<reportSuiteID>testsuite</reportSuiteID>", posted);
            // The line holding prop6 is parsed as XML. The ampersand in the page URL must have
            // been escaped for the line to parse, and the value must read back unchanged.
            Assert.Equal("http://www.brand.example/find?zip=10001&r=5", XDocument.Parse(WaitForText(Service.TrackingFile, "<prop6>http").Split('\n').First(line => line.Contains("<prop6>http"))).Root.Element("prop6").Value);
            Assert.Equal("", File.ReadAllText(log));

            // Items that cannot reach the server stay in the log for the next push.
            Service.Stop();
            Common.Tracker.AddEventItem("android-id-1", "event11", "", "", "", "", "", "");
            Common.Tracker.PostTrackingItemsToOmniture();
            WaitForText(log, "EVENT|android-id-1|");
        }

        [Fact]
        public void TheConversionRequestCarriesTheInstallDateAndIds()
        {
            JumpTapItemTracker tracker = new JumpTapItemTracker("adid-1", "hid-1", "app-1", "install", "14", "Pixel");

            Assert.True(tracker.PostJumpTapTracking(""));

            // ServiceStandIn stores the raw query string, so the parameter names and their order
            // are checked exactly.
            WaitForText(Service.ConversionsFile, "idfa=adid-1&hid=hid-1&app=app-1&event=install&date=" + AppSettings.GetSetting("InstallationDate") + "&os-version=14&model=Pixel");
        }

        [Fact]
        public void LogErrorKeepsTheLastFiftyLines()
        {
            File.Delete(ErrorHandling.LogFile);
            // Sixty entries leave fifty lines: the first ten are dropped, so the oldest line kept
            // is error 11.
            for (int i = 1; i <= 60; i++) { ErrorHandling.LogError("Tests", "Many", "error " + i); }

            string[] lines = File.ReadAllLines(ErrorHandling.LogFile);
            Assert.Equal(50, lines.Length);
            Assert.EndsWith("Error=error 11", lines[0]);
            Assert.EndsWith("Error=error 60", lines[49]);
        }

        bool Visualize(byte[] photo, out string[] messages)
        {
            bool ok = WebServiceHandler.RequestVisualizePhoto(activity, photo, new ProgressBar(activity), new ImageView(activity), out string msg1, out string msg2, out string msg3, out byte[] treated);
            messages = new[] { msg1, msg2, msg3 };
            return ok;
        }

        /// <summary>
        /// Records each value given to Max and the highest Progress seen while Max has been set
        /// only once. Later phases set Max again, so only the first, upload phase counts toward
        /// UploadPeak.
        /// </summary>
        class RecordingProgressBar : ProgressBar
        {
            public RecordingProgressBar(Activity activity) : base(activity) { }
            public readonly List<int> Maxima = new List<int>();
            public int UploadPeak;
            public override int Max { get { return base.Max; } set { Maxima.Add(value); base.Max = value; } }
            public override int Progress
            {
                get { return base.Progress; }
                set { base.Progress = value; if (Maxima.Count == 1) { UploadPeak = Math.Max(UploadPeak, base.Progress); } }
            }
        }
    }

    /// <summary>The library's plain rules.</summary>
    public class RulesTests : LibrarySetup
    {
        [Fact]
        public void ValidateEmailTakesOnlyAWholeAddress()
        {
            Assert.True(Common.ValidateEmail("jane.doe@mail.example.com"));
            Assert.False(Common.ValidateEmail("jane@@example"));
            Assert.False(Common.ValidateEmail(""));
            Assert.False(Common.ValidateEmail(new string('a', 40)));
        }

        [Fact]
        public void ConstructTreatmentSelectionsGivesTheCodesInOrderAndTheTrackerString()
        {
            LoadLibrary();
            Common.Treatment_SmileLines = true;
            Common.Treatment_VerticalLipLines = false;
            Common.Treatment_OralCommissures = false;
            Common.Treatment_MarionetteLines = true;

            // The codes come in the fixed order SL, VL, OC, ML, each followed by a pipe, and the
            // call also sets the tracker's readable string.
            Assert.Equal("SL|ML|", Common.ConstructTreatmentSelections());
            Assert.Equal("smile line,marionette", Common.Tracker.TrackingTreatmentSelections);

            Common.Treatment_VerticalLipLines = true;
            Common.Treatment_OralCommissures = true;
            Assert.Equal("SL|VL|OC|ML|", Common.ConstructTreatmentSelections());
        }

        [Fact]
        public void TheTokenEncryptionMakesAUrlSafeSegmentThatDecryptsBack()
        {
            string token = Guid.NewGuid().ToString();

            string segment = GenericHelper.ServiceEncrypt(token);

            // The segment must hold no '/', '+' or '=' so that it can sit in a URL path.
            // ServiceStandIn reverses it with URLSafeDecoder and then QueryStringDecrypt.
            Assert.DoesNotContain('/', segment);
            Assert.DoesNotContain('+', segment);
            Assert.DoesNotContain('=', segment);
            Assert.Equal(token, GenericHelper.QueryStringDecrypt(GenericHelper.URLSafeDecoder(segment)));
            // This input must throw, and ServiceStandIn's Known relies on that to treat a segment
            // that does not decrypt as an unknown token.
            Assert.ThrowsAny<Exception>(() => GenericHelper.QueryStringDecrypt("AAAA"));
            Assert.ThrowsAny<Exception>(() => GenericHelper.ServiceEncrypt(null));
        }
    }
}
