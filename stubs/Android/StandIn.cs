// Stand-in for the phone's own state, behind the Android API stand-in: the screen, storage, ids,
// the installed app, and what the user sees happen (links opened, pictures saved, dialogs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Android.Runtime
{
    public static class StandIn
    {
        public static int ScreenWidth { get; set; } = 720;
        public static int ScreenHeight { get; set; } = 1280;
        public static bool HasCamera { get; set; } = true;
        public static string AndroidId { get; set; } = "0000000000000000";
        public static string Model { get; set; } = "Stand-in Phone";
        public static string Release { get; set; } = "4.4.2";

        /// <summary>The app's assembly: its Resource class and, beside it, Resources/, Assets/ and the manifest.</summary>
        public static Assembly AppAssembly { get; set; }
        public static string AppDirectory { get { return Path.GetDirectoryName(AppAssembly.Location); } }

        /// <summary>The external storage (sdcard) and the gallery folder the media store writes to.</summary>
        public static string ExternalStorage { get; set; }
        public static string GalleryFolder { get; set; }

        public static readonly List<string> OpenedLinks = new List<string>();
        public static readonly List<string> SavedPictures = new List<string>();
        public static readonly List<Android.App.AlertDialog> Dialogs = new List<Android.App.AlertDialog>();

        /// <summary>The content URIs the gallery has handed out, each with its file.</summary>
        public static readonly Dictionary<string, string> ContentFiles = new Dictionary<string, string>();
    }
}
