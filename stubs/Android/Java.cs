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
