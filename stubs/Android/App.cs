// Stand-in for Android.App: activities and fragments with their lifecycle in Android's order, the
// activity stack, fragment transactions, results from other apps, and alert dialogs, all on the
// stand-in's one UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        readonly FrameLayout content;

        public Activity()
        {
            content = new FrameLayout(this);
            FragmentManager = new FragmentManager(this);
            LayoutInflater = new LayoutInflater(this);
        }

        public Window Window { get; } = new Window();
        public ScreenOrientation RequestedOrientation { get; set; }
        public Intent Intent { get; internal set; }
        public FragmentManager FragmentManager { get; private set; }
        public LayoutInflater LayoutInflater { get; private set; }
        public bool IsFinishing { get; private set; }

        /// <summary>The window's content view, the root of what SetContentView inflates.</summary>
        public View ContentView { get { return content; } }

        internal bool Started { get; set; }
        internal bool Resumed { get; set; }
        internal bool Destroyed { get; set; }

        public void SetContentView(int layoutResID)
        {
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public T FindViewById<T>(int id) where T : View { return content.FindViewById<T>(id); }
        public View FindViewById(int id) { return content.FindViewById(id); }

        /// <summary>Runs at once on the UI thread, else is queued for it, as on a device.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) { action(); }
            else { Looper.MainLooper.Post(action); }
        }

        public override void StartActivity(Intent intent) { ActivityStack.Start(this, null, intent, -1); }
        public void StartActivityForResult(Intent intent, int requestCode) { ActivityStack.Start(this, null, intent, requestCode); }

        public void Finish()
        {
            IsFinishing = true;
            ActivityStack.Finish(this);
        }

        public virtual void OnBackPressed() { Finish(); }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        internal void PerformCreate() { OnCreate(null); }
        internal void PerformStart() { Started = true; OnStart(); FragmentManager.ForEach(f => f.OnStart()); }
        internal void PerformRestart() { OnRestart(); PerformStart(); }
        internal void PerformResume() { Resumed = true; OnResume(); FragmentManager.ForEach(f => f.OnResume()); }
        internal void PerformPause() { Resumed = false; FragmentManager.ForEach(f => f.OnPause()); OnPause(); }
        internal void PerformStop() { Started = false; FragmentManager.ForEach(f => f.OnStop()); OnStop(); }
        internal void PerformDestroy() { Destroyed = true; FragmentManager.ForEach(f => f.OnDestroy()); OnDestroy(); }

        internal void DispatchActivityResult(Fragment fragment, int requestCode, Result resultCode, Intent data)
        {
            if (fragment != null) { fragment.OnActivityResult(requestCode, resultCode, data); }
            else { OnActivityResult(requestCode, resultCode, data); }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public View View { get; internal set; }

        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public void StartActivity(Intent intent) { ActivityStack.Start(Activity, null, intent, -1); }
        public void StartActivityForResult(Intent intent, int requestCode) { ActivityStack.Start(Activity, this, intent, requestCode); }
    }

    /// <summary>The fragments of one activity, each shown in its container view.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<KeyValuePair<int, Fragment>> added = new List<KeyValuePair<int, Fragment>>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

        public IList<Fragment> Fragments { get { return added.Select(f => f.Value).ToList(); } }

        internal void ForEach(Action<Fragment> step) { foreach (Fragment fragment in Fragments) { step(fragment); } }

        internal void Remove(Fragment fragment)
        {
            if (activity.Resumed) { fragment.OnPause(); }
            if (activity.Started) { fragment.OnStop(); }
            fragment.OnDestroyView();
            if (fragment.View != null && fragment.View.Parent != null) { fragment.View.Parent.RemoveView(fragment.View); }
            fragment.OnDestroy();
            fragment.OnDetach();
            fragment.Activity = null;
            fragment.View = null;
            added.RemoveAll(f => f.Value == fragment);
        }

        internal void Add(int containerViewId, Fragment fragment)
        {
            // An id with no view in the layout gives a null container, which fails only when
            // OnCreateView returns a view, and then with NullReferenceException; Android throws
            // IllegalArgumentException for any container id it cannot find.
            ViewGroup container = activity.FindViewById<ViewGroup>(containerViewId);
            fragment.Activity = activity;
            // A fragment already in the list is added a second time and then gets every lifecycle
            // call twice; Android throws IllegalStateException for a fragment already added.
            added.Add(new KeyValuePair<int, Fragment>(containerViewId, fragment));
            fragment.OnAttach(activity);
            fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(activity.LayoutInflater, container, null);
            if (fragment.View != null) { container.AddView(fragment.View, fragment.View.LayoutParameters); }
            fragment.OnActivityCreated(null);
            if (activity.Started) { fragment.OnStart(); }
            if (activity.Resumed) { fragment.OnResume(); }
        }

        internal void Replace(int containerViewId, Fragment fragment)
        {
            foreach (Fragment old in added.Where(f => f.Key == containerViewId).Select(f => f.Value).ToList()) { Remove(old); }
            Add(containerViewId, fragment);
        }
    }

    /// <summary>Its steps run on the UI thread after Commit, as on a device.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> steps = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { steps.Add(() => manager.Replace(containerViewId, fragment)); return this; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) { steps.Add(() => manager.Add(containerViewId, fragment)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { steps.Add(() => manager.Remove(fragment)); return this; }

        public int Commit()
        {
            // Commit may be called again on the same transaction and then runs its steps again;
            // Android throws IllegalStateException on a second commit.
            List<Action> run = steps.ToList();
            Looper.MainLooper.Post(() => { foreach (Action step in run) { step(); } });
            // Always 0, whereas Android returns a negative number for a transaction that was not
            // added to a back stack.
            return 0;
        }
    }

    /// <summary>An activity of another app started for a result: the camera or the gallery chooser.</summary>
    public class PendingResult
    {
        internal Activity Requester;
        internal Fragment Fragment;
        public int RequestCode { get; internal set; }
        public Intent Intent { get; internal set; }
    }

    /// <summary>The phone's activity stack; every change runs on the UI thread in Android's order.</summary>
    public static class ActivityStack
    {
        static readonly List<Activity> stack = new List<Activity>();

        public static Activity Top { get { lock (stack) { return stack.LastOrDefault(); } } }

        /// <summary>The other app waiting for the user, if any.</summary>
        public static PendingResult Pending { get; private set; }

        public static void Launch(Type launcher) { Start(null, null, new Intent(Application.Context, launcher), -1); }

        internal static void Start(Activity from, Fragment fragment, Intent intent, int requestCode)
        {
            Looper.MainLooper.Post(() =>
            {
                // An ACTION_VIEW intent only adds its data URI's text to StandIn.OpenedLinks, and
                // no activity starts or pauses. Any other implicit intent with a request code is
                // taken as another app that answers through DeliverResult, whatever its action.
                // The rest throw ActivityNotFoundException inside this posted step on the UI
                // thread, whereas Android resolves the action and throws to the caller of
                // StartActivity.
                if (intent.ComponentType != null) { Open(intent); }
                else if (intent.Action == Intent.ActionView) { lock (StandIn.OpenedLinks) { StandIn.OpenedLinks.Add(intent.Data.ToString()); } }
                else if (requestCode >= 0 && from != null)
                {
                    Pending = new PendingResult { Requester = from, Fragment = fragment, RequestCode = requestCode, Intent = intent };
                    if (from.Resumed) { from.PerformPause(); }
                    from.PerformStop();
                }
                else { throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " }"); }
            });
        }

        static void Open(Intent intent)
        {
            Activity previous = Top;
            if (previous != null && previous.Resumed) { previous.PerformPause(); }
            Activity next = (Activity)Activator.CreateInstance(intent.ComponentType);
            next.Intent = intent;
            lock (stack) { stack.Add(next); }
            next.PerformCreate();
            if (next.IsFinishing) { return; }
            next.PerformStart();
            next.PerformResume();
            if (previous != null && previous.Started) { previous.PerformStop(); }
        }

        internal static void Finish(Activity activity)
        {
            Looper.MainLooper.Post(() =>
            {
                if (activity.Destroyed) { return; }
                bool wasTop = activity == Top;
                if (activity.Resumed) { activity.PerformPause(); }
                if (activity.Started) { activity.PerformStop(); }
                activity.PerformDestroy();
                lock (stack) { stack.Remove(activity); }
                Activity below = Top;
                if (wasTop && below != null && !below.Resumed)
                {
                    below.PerformRestart();
                    below.PerformResume();
                }
            });
        }

        /// <summary>The other app answers: the requester restarts, gets the result, then resumes.</summary>
        public static void DeliverResult(Result resultCode, Intent data)
        {
            PendingResult pending = Pending;
            Pending = null;
            Looper.MainLooper.Post(() =>
            {
                pending.Requester.PerformRestart();
                pending.Requester.DispatchActivityResult(pending.Fragment, pending.RequestCode, resultCode, data);
                pending.Requester.PerformResume();
            });
        }

        /// <summary>The user presses Home: the top activity pauses and stops.</summary>
        public static void MoveToBackground()
        {
            Looper.MainLooper.Post(() =>
            {
                Activity top = Top;
                if (top == null || !top.Started) { return; }
                if (top.Resumed) { top.PerformPause(); }
                top.PerformStop();
            });
        }

        /// <summary>The user comes back to the app: the top activity restarts and resumes.</summary>
        public static void BringToFront()
        {
            Looper.MainLooper.Post(() =>
            {
                Activity top = Top;
                if (top == null || top.Started) { return; }
                top.PerformRestart();
                top.PerformResume();
            });
        }

        /// <summary>Every activity is destroyed, as when the process ends.</summary>
        public static void Clear()
        {
            // Each activity not yet destroyed, and each of its fragments, gets OnDestroy with no
            // OnPause or OnStop first; a process that Android ends gets no callbacks at all.
            Looper.MainLooper.Run(() =>
            {
                foreach (Activity activity in stack.ToList()) { if (!activity.Destroyed) { activity.PerformDestroy(); } }
                lock (stack) { stack.Clear(); }
                Pending = null;
            });
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    /// <summary>Shown until one of its buttons is pressed.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        internal AlertDialog() { }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveButton { get; private set; }
        EventHandler<DialogClickEventArgs> positive;

        public void Press(string button)
        {
            lock (StandIn.Dialogs) { StandIn.Dialogs.Remove(this); }
            if (button == PositiveButton && positive != null) { positive(this, new DialogClickEventArgs(-1)); }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message, positiveText;
            EventHandler<DialogClickEventArgs> positiveHandler;

            public Builder(Context context) { this.context = context; }

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positiveText = text;
                positiveHandler = handler;
                return this;
            }

            public AlertDialog Show()
            {
                AlertDialog dialog = new AlertDialog { Title = title, Message = message, PositiveButton = positiveText, positive = positiveHandler };
                lock (StandIn.Dialogs) { StandIn.Dialogs.Add(dialog); }
                return dialog;
            }
        }
    }
}
