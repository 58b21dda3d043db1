// Stand-in for Android.Content (contexts, intents, the content resolver), Android.Content.PM (the
// package manager) and Android.Content.Res (assets and display metrics) of the stand-in phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public Context ApplicationContext { get { return Application.Context; } }
        public Resources Resources { get; } = new Resources();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName { get { return PackageManager.Manifest.Attribute("package").Value; } }
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public AssetManager Assets { get; } = new AssetManager();

        public object GetSystemService(string name)
        {
            // Any name other than the input method service gives null here, whereas Android
            // returns a system service for each name it defines.
            return name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
        }

        public virtual void StartActivity(Type type) { StartActivity(new Intent(this, type)); }
        public virtual void StartActivity(Intent intent) { ActivityStack.Start(null, null, intent, -1); }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }

        /// <summary>The activity class an explicit intent names.</summary>
        public Type ComponentType { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        /// <summary>
        /// Unlike Android's setType, which clears any data set before, this keeps Data as it was.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { extras[name] = value; return this; }
        public Java.Lang.Object GetParcelableExtra(string name) { object value; return extras.TryGetValue(name, out value) ? (Java.Lang.Object)value : null; }

        public static Intent CreateChooser(Intent target, string title)
        {
            // The title is dropped here, whereas Android's createChooser also puts it in the
            // intent as the chooser's title extra.
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; private set; }
    }

    /// <summary>Answers queries for the content URIs the gallery handed out, with their file in "_data".</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            string file;
            if (!StandIn.ContentFiles.TryGetValue(uri.ToString(), out file)) { return null; }
            return new MatrixCursor(projection, projection.Select(column => column == "_data" ? file : null).ToArray());
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int GetColumnIndexOrThrow(string columnName);
        bool MoveToFirst();
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>A cursor over one row of values.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly string[] row;
        int position = -1;

        public MatrixCursor(string[] columns, string[] row) { this.columns = columns; this.row = row; }

        /// <summary>
        /// Always one row here, whereas Android's MatrixCursor counts the rows added to it and
        /// fails MoveToFirst when there are none.
        /// </summary>
        public int Count { get { return 1; } }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = Array.IndexOf(columns, columnName);
            if (index < 0) { throw new ArgumentException("column '" + columnName + "' does not exist"); }
            return index;
        }

        public bool MoveToFirst() { position = 0; return true; }

        public string GetString(int columnIndex)
        {
            if (position != 0) { throw new InvalidOperationException("Index -1 requested, with a size of 1"); }
            return row[columnIndex];
        }

        public void Close() { }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4, SensorPortrait = 7 }

    [Flags]
    public enum PackageInfoFlags { MatchDefaultOnly = 65536 }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
    }

    /// <summary>The phone's packages: the app from its manifest, and a camera app when the phone has a camera.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";

        internal static XElement Manifest
        {
            get { return XDocument.Load(Path.Combine(StandIn.AppDirectory, "AndroidManifest.xml")).Root; }
        }

        /// <summary>
        /// Only the camera feature can be present here, whereas Android reports every feature the
        /// device declares.
        /// </summary>
        public bool HasSystemFeature(string name) { return name == FeatureCamera && StandIn.HasCamera; }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            List<ResolveInfo> found = new List<ResolveInfo>();
            if (intent.Action == "android.media.action.IMAGE_CAPTURE" && StandIn.HasCamera) { found.Add(new ResolveInfo()); }
            return found;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // The packageName argument is ignored and the app's own manifest is read, whereas
            // Android throws NameNotFoundException for a package that is not installed.
            XElement manifest = Manifest;
            return new PackageInfo
            {
                PackageName = manifest.Attribute("package").Value,
                VersionName = manifest.Attributes().First(a => a.Name.LocalName == "versionName").Value
            };
        }
    }
}

namespace Android.Content.Res
{
    public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }

    /// <summary>The app's Assets folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName, Access accessMode)
        {
            return File.OpenRead(Path.Combine(StandIn.AppDirectory, "Assets", fileName));
        }
    }

    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public DisplayMetrics DisplayMetrics
        {
            get { return new DisplayMetrics { WidthPixels = StandIn.ScreenWidth, HeightPixels = StandIn.ScreenHeight }; }
        }
    }
}
