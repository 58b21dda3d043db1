// Stand-in for Android.OS: the one UI thread with its message queue (Looper, Handler), Bundle,
// the build's model and release, and the external storage.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// The main looper: one thread that runs posted actions in order, each at its due time. An
    /// action that throws is reported on standard error and kept in Crashes, as a crash would be.
    /// </summary>
    public sealed class Looper
    {
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper());
        readonly object gate = new object();
        readonly List<KeyValuePair<DateTime, Action>> queue = new List<KeyValuePair<DateTime, Action>>();
        readonly System.Threading.Thread thread;
        bool running;

        public static Looper MainLooper { get { return main.Value; } }

        public List<Exception> Crashes { get; } = new List<Exception>();

        /// <summary>When the last action finished.</summary>
        public DateTime LastActive { get; private set; } = DateTime.UtcNow;

        Looper()
        {
            thread = new System.Threading.Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread { get { return System.Threading.Thread.CurrentThread == thread; } }

        public void Post(Action action, long delayMillis = 0)
        {
            lock (gate)
            {
                DateTime due = DateTime.UtcNow.AddMilliseconds(delayMillis);
                int i = queue.FindIndex(item => item.Key > due);
                queue.Insert(i < 0 ? queue.Count : i, new KeyValuePair<DateTime, Action>(due, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is rethrown.</summary>
        public void Run(Action action)
        {
            if (IsCurrentThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) { throw error; }
        }

        /// <summary>Waits until no action is due within the given horizon and none is running.</summary>
        public bool WaitIdle(int timeoutMillis, int horizonMillis = 0)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            lock (gate)
            {
                while (running || (queue.Count > 0 && queue[0].Key <= DateTime.UtcNow.AddMilliseconds(horizonMillis)))
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) { return false; }
                    Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
                }
            }
            return true;
        }

        void Loop()
        {
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (queue.Count == 0 || queue[0].Key > DateTime.UtcNow)
                    {
                        Monitor.Wait(gate, queue.Count == 0 ? TimeSpan.FromMilliseconds(100) : queue[0].Key - DateTime.UtcNow);
                    }
                    next = queue[0].Value;
                    queue.RemoveAt(0);
                    running = true;
                }
                try { next(); }
                catch (Exception ex)
                {
                    lock (gate) { Crashes.Add(ex); }
                    Console.Error.WriteLine("FATAL EXCEPTION: main " + ex);
                }
                finally
                {
                    lock (gate) { running = false; LastActive = DateTime.UtcNow; Monitor.PulseAll(gate); }
                }
            }
        }
    }

    /// <summary>Posts to the main looper, the only looper here.</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler() { }

        public bool Post(Action action) { Looper.MainLooper.Post(action); return true; }

        public bool PostDelayed(Action action, long delayMillis) { Looper.MainLooper.Post(action, delayMillis); return true; }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public static class Build
    {
        public static string Model { get { return Android.Runtime.StandIn.Model; } }

        public static class VERSION
        {
            public static string Release { get { return Android.Runtime.StandIn.Release; } }
        }
    }

    /// <summary>The phone's external storage, always mounted here.</summary>
    public static class Environment
    {
        public const string MediaMounted = "mounted";
        public static string DirectoryPictures = "Pictures";

        public static string ExternalStorageState { get { return MediaMounted; } }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(Android.Runtime.StandIn.ExternalStorage, type));
        }
    }
}
