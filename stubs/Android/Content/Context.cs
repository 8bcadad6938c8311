// Stand-in for Android.Content.Context: the app's access to its assets.
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        readonly AssetManager assets = new AssetManager();

        public AssetManager Assets
        {
            get { return assets; }
        }
    }
}
