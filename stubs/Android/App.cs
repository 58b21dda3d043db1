// Stand-in for Android.App: activities, run on the stand-in's one UI thread.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>Runs at once on the UI thread, else is queued for it, as on a device.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) { action(); }
            else { Looper.MainLooper.Post(action); }
        }
    }
}
