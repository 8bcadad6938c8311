// Stand-in for Android.Graphics.Drawables.Drawable, something that can be drawn, such as the icon.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }
}
