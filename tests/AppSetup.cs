using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Device;
using MobileFramework;
using Xunit;

namespace EldaVio.Tests
{
    /// <summary>
    /// The app on a new stand-in phone whose storage is this test's folder, its bundled settings
    /// pointed at this test's service stand-in.
    /// </summary>
    public class AppSetup : LibrarySetup
    {
        protected readonly Phone Phone;

        public AppSetup()
        {
            Phone = new Phone(Root, typeof(EldaVio.Resource).Assembly);
            Environment.CurrentDirectory = Bundled;
        }

        /// <summary>The app must not have stopped on its UI thread.</summary>
        public override void Dispose()
        {
            Phone.Close();
            base.Dispose();
            Exception[] crashes = Android.OS.Looper.MainLooper.Crashes.ToArray();
            Android.OS.Looper.MainLooper.Crashes.Clear();
            Assert.Empty(crashes);
        }

        /// <summary>The first launch, the terms read to the end and accepted.</summary>
        protected void LaunchToHome()
        {
            Phone.Launch();
            Phone.Scroll("scrollTerms", 100000);
            Assert.True(Phone.Tap("btnIUnderstand"));
            Assert.Equal("Home", Phone.Fragment);
        }

        protected string ActivityName { get { return Phone.Activity.GetType().Name; } }
        protected string Text(string id) { return Phone.OnUi(() => ((TextView)Phone.Find(id)).Text); }
        protected bool Shown(string id) { return Phone.OnUi(() => Phone.Find(id).IsShown); }
        protected T Read<T>(string id, Func<View, T> read) { View view = Phone.Find(id); return Phone.OnUi(() => read(view)); }
        protected string LastLink { get { lock (StandIn.OpenedLinks) { return StandIn.OpenedLinks.LastOrDefault(); } } }
        protected string TrackingLog { get { return File.ReadAllText(Path.Combine(Personal, "syronex_tracking.txt")); } }

        /// <summary>
        /// Presses Send with a service that answers the availability check at once and holds the
        /// e-mail request: the UI thread must stay free meanwhile, and the refusal then shows its
        /// alert. The app is pointed back at the service stand-in after.
        /// </summary>
        protected void SendToAHeldServiceThatRefuses()
        {
            string url = ServiceUrl.Replace("/service/", "/held/");
            using (ManualResetEventSlim release = new ManualResetEventSlim())
            using (HttpListener held = new HttpListener())
            {
                held.Prefixes.Add(url);
                held.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = held.GetContext();
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                bool mail = context.Request.RawUrl.Contains("/emailsend/");
                                if (mail) { release.Wait(); }
                                byte[] bytes = Encoding.ASCII.GetBytes(mail ? "<string>ERROR|not sent</string>" : "<string>OK</string>");
                                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                                context.Response.Close();
                            });
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
                Common.BaseAddress = url;

                Phone.Tap("btnSendEmail");
                Thread.Sleep(1500);
                Thread look = new Thread(() => Phone.OnUi(() => true)) { IsBackground = true };
                look.Start();
                bool free = look.Join(3000);
                release.Set();
                Assert.True(free);
                Assert.True(Phone.WaitFor(() => Phone.Dialog != null && Phone.Dialog.Message.Contains("unable to send")));
            }
            Common.BaseAddress = ServiceUrl;
        }

        protected string PhotoFile(int width, int height)
        {
            string file = Path.Combine(Root, "photo-" + width + "x" + height + ".jpg");
            File.WriteAllBytes(file, MakePhoto(width, height));
            return file;
        }
    }
}
