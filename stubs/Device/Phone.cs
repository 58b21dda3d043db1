// Stand-in for the phone (the host's part): it launches the app's [Activity(MainLauncher = true)]
// activity on the Android stand-in, takes a user's input (taps, typing, Enter, scrolls, drags,
// pinches, the camera or gallery answering, dialog buttons, back, Home) and shows the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Device
{
    public class Phone
    {
        readonly Assembly app;
        int linesShown;
        int picturesShown;

        /// <summary>The storage root holds personal/ (the app's own folder), sdcard/ and gallery/.</summary>
        public Phone(string root, Assembly app)
        {
            this.app = app;
            Root = System.IO.Path.GetFullPath(root);
            Personal = Directory.CreateDirectory(System.IO.Path.Combine(Root, "personal")).FullName;
            StandIn.ExternalStorage = Directory.CreateDirectory(System.IO.Path.Combine(Root, "sdcard")).FullName;
            StandIn.GalleryFolder = System.IO.Path.Combine(Root, "gallery");
            StandIn.AppAssembly = app;
            string idFile = System.IO.Path.Combine(Root, "android_id");
            if (!File.Exists(idFile)) { File.WriteAllText(idFile, Guid.NewGuid().ToString("N").Substring(0, 16)); }
            StandIn.AndroidId = File.ReadAllText(idFile);
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Personal);
            System.Environment.CurrentDirectory = StandIn.AppDirectory;
        }

        public string Root { get; private set; }
        public string Personal { get; private set; }

        public Activity Activity { get { return ActivityStack.Top; } }

        public string Fragment
        {
            get { return OnUi(() => Activity == null ? null : Activity.FragmentManager.Fragments.Select(f => f.GetType().Name).LastOrDefault()); }
        }

        public AlertDialog Dialog { get { lock (StandIn.Dialogs) { return StandIn.Dialogs.LastOrDefault(); } } }

        /// <summary>Starts the launcher activity, as tapping the app's icon does.</summary>
        public void Launch()
        {
            Type launcher = app.GetTypes().First(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
            ActivityStack.Launch(launcher);
            Settle();
        }

        /// <summary>Ends the app's activities, as when its process ends.</summary>
        public void Close()
        {
            ActivityStack.Clear();
            lock (StandIn.Dialogs) { StandIn.Dialogs.Clear(); }
        }

        public T OnUi<T>(Func<T> read)
        {
            T value = default(T);
            Looper.MainLooper.Run(() => { value = read(); });
            return value;
        }

        /// <summary>Waits until the UI thread has nothing left to do, and has been quiet for quietMillis.</summary>
        public void Settle(int quietMillis = 0)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < end)
            {
                Looper.MainLooper.WaitIdle(60000);
                TimeSpan quiet = DateTime.UtcNow - Looper.MainLooper.LastActive;
                if (quiet.TotalMilliseconds >= quietMillis) { return; }
                Thread.Sleep(TimeSpan.FromMilliseconds(quietMillis) - quiet);
            }
        }

        /// <summary>Waits for what background work brings about; false when it never comes.</summary>
        public bool WaitFor(Func<bool> condition, int timeoutMillis = 15000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            while (DateTime.UtcNow < end)
            {
                Settle();
                if (OnUi(condition)) { return true; }
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>The shown view with that id name, else any with it, else null.</summary>
        public View Find(string idName)
        {
            return OnUi(() =>
            {
                if (Activity == null) { return null; }
                int id = ResourceTable.Id(idName);
                List<View> found = new List<View>();
                Collect(Activity.ContentView, v => v.Id == id, found);
                return found.FirstOrDefault(v => v.IsShown) ?? found.FirstOrDefault();
            });
        }

        static void Collect(View view, Func<View, bool> match, List<View> found)
        {
            if (match(view)) { found.Add(view); }
            ViewGroup group = view as ViewGroup;
            for (int i = 0; group != null && i < group.ChildCount; i++) { Collect(group.GetChildAt(i), match, found); }
        }

        /// <summary>The view with that id name when it is shown and enabled, else null.</summary>
        View Usable(string idName)
        {
            View view = Find(idName);
            return view != null && OnUi(() => view.IsShown && view.Enabled) ? view : null;
        }

        /// <summary>Nothing happens on a view that is hidden or disabled; false then.</summary>
        public bool Tap(string idName)
        {
            View view = Usable(idName);
            if (view == null) { return false; }
            Looper.MainLooper.Run(() =>
            {
                float x = view.Width / 2f, y = view.Height / 2f;
                // The touch is sent straight to the view, with both event times 0. On a device it
                // comes from the window down through the view's parents, with real times, and a
                // parent could intercept it.
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x, y, 0));
            });
            Settle();
            return true;
        }

        public bool Type(string idName, string text)
        {
            if (!Tap(idName)) { return false; }
            TextView field = (TextView)Find(idName);
            // A device keyboard enters text a key at a time. Here the whole text replaces the
            // field's text in one step, and no key events are sent.
            Looper.MainLooper.Run(() => { field.Text = text; });
            return true;
        }

        public bool Enter(string idName)
        {
            View view = Usable(idName);
            if (view == null) { return false; }
            // Only the Down event for Enter is sent, where a key press on a device sends Down and
            // then Up.
            Looper.MainLooper.Run(() => view.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter)));
            Settle();
            return true;
        }

        public bool Scroll(string idName, int dy)
        {
            ScrollView view = Find(idName) as ScrollView;
            if (view == null || !OnUi(() => view.IsShown)) { return false; }
            // The view is moved by ScrollBy with no touch events, whereas a user on a device
            // scrolls by dragging a finger.
            Looper.MainLooper.Run(() => view.ScrollBy(0, dy));
            Settle();
            return true;
        }

        /// <summary>One finger from (x1, y1) to (x2, y2), in the view's own coordinates.</summary>
        public bool Drag(string idName, float x1, float y1, float x2, float y2)
        {
            View view = Usable(idName);
            if (view == null) { return false; }
            Looper.MainLooper.Run(() =>
            {
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x1, y1, 0));
                for (int step = 1; step <= 5; step++)
                {
                    view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, x1 + (x2 - x1) * step / 5, y1 + (y2 - y1) * step / 5, 0));
                }
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x2, y2, 0));
            });
            Settle();
            return true;
        }

        /// <summary>Two fingers 200 apart about the view's centre move to 200 times scale apart.</summary>
        public bool Pinch(string idName, float scale)
        {
            View view = Usable(idName);
            if (view == null) { return false; }
            Looper.MainLooper.Run(() =>
            {
                float cx = view.Width / 2f, cy = view.Height / 2f;
                Func<float, PointF[]> fingers = half => new[] { new PointF(cx - half, cy), new PointF(cx + half, cy) };
                view.DispatchTouchEvent(MotionEvent.ObtainPointers(MotionEventActions.Down, 0, fingers(100).Take(1).ToArray()));
                view.DispatchTouchEvent(MotionEvent.ObtainPointers(MotionEventActions.PointerDown, 1, fingers(100)));
                for (int step = 1; step <= 5; step++)
                {
                    view.DispatchTouchEvent(MotionEvent.ObtainPointers(MotionEventActions.Move, 0, fingers(100 + 100 * (scale - 1) * step / 5)));
                }
                view.DispatchTouchEvent(MotionEvent.ObtainPointers(MotionEventActions.PointerUp, 1, fingers(100 * scale)));
                view.DispatchTouchEvent(MotionEvent.ObtainPointers(MotionEventActions.Up, 0, fingers(100 * scale).Take(1).ToArray()));
            });
            Settle();
            return true;
        }

        /// <summary>The camera app takes the given photo: it is written to the file the intent names.</summary>
        public bool Camera(string photo)
        {
            PendingResult pending = ActivityStack.Pending;
            if (pending == null || pending.Intent.Action != "android.media.action.IMAGE_CAPTURE") { return false; }
            Android.Net.Uri output = (Android.Net.Uri)pending.Intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput);
            File.Copy(photo, output.Path, true);
            ActivityStack.DeliverResult(Result.Ok, null);
            Settle();
            return true;
        }

        /// <summary>The gallery chooser picks the given photo: the answer is a content URI of it.</summary>
        public bool Gallery(string photo)
        {
            PendingResult pending = ActivityStack.Pending;
            if (pending == null || pending.Intent.Action != Intent.ActionChooser) { return false; }
            if (!File.Exists(photo)) { throw new FileNotFoundException("There is no photo " + photo, photo); }
            string uri = "content://media/external/images/media/" + (StandIn.ContentFiles.Count + 1000);
            StandIn.ContentFiles[uri] = System.IO.Path.GetFullPath(photo);
            ActivityStack.DeliverResult(Result.Ok, new Intent { Data = Android.Net.Uri.Parse(uri) });
            Settle();
            return true;
        }

        /// <summary>The user backs out of the camera or the gallery.</summary>
        public bool Cancel()
        {
            if (ActivityStack.Pending == null) { return false; }
            ActivityStack.DeliverResult(Result.Canceled, null);
            Settle();
            return true;
        }

        public bool PressDialog(string button)
        {
            AlertDialog dialog = Dialog;
            if (dialog == null) { return false; }
            Looper.MainLooper.Run(() => dialog.Press(button));
            Settle();
            return true;
        }

        /// <summary>
        /// The activity gets the back press directly, even while a dialog is open. On a device the
        /// Back key goes to the focused window first, so an open cancelable dialog would be
        /// dismissed instead.
        /// </summary>
        public void Back() { Looper.MainLooper.Run(() => { if (Activity != null) { Activity.OnBackPressed(); } }); Settle(); }
        public void Home() { ActivityStack.MoveToBackground(); Settle(); }
        public void Resume() { ActivityStack.BringToFront(); Settle(); }

        /// <summary>The screen as a PNG file of the screen's size.</summary>
        public void Shot(string file)
        {
            Looper.MainLooper.Run(() =>
            {
                Bitmap bitmap = Bitmap.CreateBitmap(StandIn.ScreenWidth, StandIn.ScreenHeight, Bitmap.Config.Argb8888);
                // Only the activity's content view is drawn. A device screenshot would also show
                // the status bar and any open dialog, which has a window of its own.
                Activity.ContentView.Draw(new Canvas(bitmap));
                using (FileStream stream = File.Create(file)) { bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream); }
            });
        }

        /// <summary>The activity and fragment, each shown view with an id, the open dialog, and the links opened and pictures saved since the last look.</summary>
        public string Screen()
        {
            StringBuilder text = new StringBuilder();
            Looper.MainLooper.Run(() =>
            {
                if (Activity == null) { text.AppendLine("(no activity)"); return; }
                text.AppendLine("== " + Activity.GetType().Name + (Fragment == null ? "" : " / " + Fragment));
                List<View> shown = new List<View>();
                Collect(Activity.ContentView, v => v.Id != View.NoId && v.IsShown, shown);
                foreach (View view in shown)
                {
                    string line = "  " + view.GetType().Name + " " + ResourceTable.IdName(view.Id);
                    TextView textView = view as TextView;
                    if (textView != null && textView.Text != "")
                    {
                        string words = textView.Text.Replace("\n", " ");
                        line += " \"" + (words.Length > 60 ? words.Substring(0, 57) + "..." : words) + "\"";
                    }
                    if (!view.Enabled) { line += " (disabled)"; }
                    text.AppendLine(line);
                }
            });
            AlertDialog dialog = Dialog;
            if (dialog != null) { text.AppendLine("Dialog: " + dialog.Title + ": " + dialog.Message + " [" + dialog.PositiveButton + "]"); }
            lock (StandIn.OpenedLinks)
            {
                foreach (string link in StandIn.OpenedLinks.Skip(linesShown)) { text.AppendLine("Link opened: " + link); }
                linesShown = StandIn.OpenedLinks.Count;
            }
            lock (StandIn.SavedPictures)
            {
                foreach (string picture in StandIn.SavedPictures.Skip(picturesShown)) { text.AppendLine("Picture saved: " + picture); }
                picturesShown = StandIn.SavedPictures.Count;
            }
            if (ActivityStack.Pending != null) { text.AppendLine("Waiting for: " + (ActivityStack.Pending.Intent.Action == Intent.ActionChooser ? "the gallery" : "the camera")); }
            return text.ToString();
        }
    }
}
