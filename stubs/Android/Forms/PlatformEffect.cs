// Stand-in for Xamarin.Forms.Platform.Android.PlatformEffect: an effect working on an element's
// native Android view.
namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.View, global::Android.Views.View>
    {
    }
}
