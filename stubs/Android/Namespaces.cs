// Stand-in for the Android namespaces that the project's files name in a using line but call
// nothing from yet.
namespace Android.Util { internal static class Namespace { } }
namespace Android.Hardware { internal static class Namespace { } }
namespace Android.Graphics { internal static class Namespace { } }
namespace Android.Graphics.Drawables { internal static class Namespace { } }
namespace Android.Net { internal static class Namespace { } }
namespace Android.Provider { internal static class Namespace { } }
namespace Android.Media { internal static class Namespace { } }
