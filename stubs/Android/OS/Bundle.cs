// Stand-in for Android.OS.Bundle: saved state handed to an activity; the device starts it fresh.
namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }
}
