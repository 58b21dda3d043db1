// Stand-in for Android.Content: the context every activity and view is given.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
    }
}
