// Stand-in for Android.Runtime of Xamarin.Android: resource ids need no update off a device.
namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public static class ResourceIdManager
    {
        /// <summary>On a device this rebinds library resource ids; the ids here are final.</summary>
        public static void UpdateIdValues() { }
    }
}
