using System;
using System.IO;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Device;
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

        protected string PhotoFile(int width, int height)
        {
            string file = Path.Combine(Root, "photo-" + width + "x" + height + ".jpg");
            File.WriteAllBytes(file, MakePhoto(width, height));
            return file;
        }
    }
}
