// Stand-in for the Java bridge of Xamarin.Android (Java.Lang, Java.IO): plain .NET objects and files.
using System;

namespace Java.Lang
{
    /// <summary>Base of every bridged Android object; here a plain managed object.</summary>
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void Dispose() { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File dir, string name) : this(System.IO.Path.Combine(dir.AbsolutePath, name)) { }

        public string AbsolutePath { get; private set; }
        public string Path { get { return AbsolutePath; } }

        public bool Exists() { return System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath); }

        public bool Mkdirs()
        {
            if (Exists()) { return false; }
            System.IO.Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath)) { System.IO.File.Delete(AbsolutePath); return true; }
            return false;
        }

        public override string ToString() { return AbsolutePath; }
    }
}
