// Stand-in for Android.Widget.TextView, the native view behind labels and buttons.
namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
    }
}
