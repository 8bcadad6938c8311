// Stand-in for Android.App.Activity: a screen of the app.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        public Activity()
        {
            // Android gives every app its own data folder.
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            Application.Context = this;
        }

        public ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>
        /// Called by the device when it starts the activity.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Called by the device when the back button is pressed; the default closes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// Closes the activity.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
        }

        public bool IsFinishing { get; private set; }
    }
}
