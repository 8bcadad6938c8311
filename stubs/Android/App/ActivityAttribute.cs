// Stand-in for Android.App.ActivityAttribute: what the manifest says of an activity.
using System;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        /// <summary>
        /// The activity the launcher starts.
        /// </summary>
        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }
}
