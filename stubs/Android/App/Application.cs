// Stand-in for Android.App.Application: the app's global context.
using Android.Content;

namespace Android.App
{
    public static class Application
    {
        /// <summary>
        /// The running app; set when its activity is created.
        /// </summary>
        public static Context Context { get; internal set; }
    }
}
