/*
 * Declares an empty public class; it has no members.
 */
namespace MobileFramework
{
    public class iOSEnvironment
    {
    }
}
