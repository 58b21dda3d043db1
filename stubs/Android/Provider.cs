// Stand-in for Android.Provider (the media store and the secure settings), Android.Net.Uri, and
// the namespaces the project's files name in a using line but call nothing from.
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static class InterfaceConsts
                {
                    public const string Data = "_data";
                }

                /// <summary>Writes the bitmap as a JPEG into the phone's gallery and returns its content URI.</summary>
                public static string InsertImage(ContentResolver cr, Bitmap source, string title, string description)
                {
                    // The title and description are not stored here, unlike Android's insertImage,
                    // which keeps them with the image.
                    Directory.CreateDirectory(StandIn.GalleryFolder);
                    string file;
                    lock (StandIn.SavedPictures)
                    {
                        file = System.IO.Path.Combine(StandIn.GalleryFolder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + (StandIn.SavedPictures.Count + 1) + ".jpg");
                        using (FileStream stream = File.Create(file)) { source.Compress(Bitmap.CompressFormat.Jpeg, 90, stream); }
                        StandIn.SavedPictures.Add(file);
                    }
                    string uri = "content://media/external/images/media/" + StandIn.ContentFiles.Count;
                    StandIn.ContentFiles[uri] = file;
                    return uri;
                }
            }
        }
    }

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name)
            {
                // Only the Android ID is answered, and every other setting name gives null here,
                // unlike Android.
                return name == AndroidId ? StandIn.AndroidId : null;
            }
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string value;

        Uri(string value) { this.value = value; }

        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public static Uri FromFile(Java.IO.File file) { return new Uri("file://" + file.AbsolutePath); }

        public string Path { get { return System.Uri.UnescapeDataString(new System.Uri(value).AbsolutePath); } }

        public override string ToString() { return value; }
    }
}

namespace Android.Hardware { internal static class Namespace { } }
namespace Android.Media { internal static class Namespace { } }
namespace Android.Net.Wifi { internal static class Namespace { } }
namespace Android.OS.Storage { internal static class Namespace { } }
namespace Android.Webkit { internal static class Namespace { } }
