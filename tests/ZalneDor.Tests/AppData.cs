using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The app's tests share one UI thread and one application-data folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalneDor.Tests
{
    /// <summary>
    /// Gives the tests an application-data folder of their own, so the app's settings and sound
    /// files start empty and the user's stay untouched.
    /// </summary>
    static class AppData
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "ZalneDor.Tests." + Environment.ProcessId);

        [ModuleInitializer]
        internal static void Use()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Directory.CreateDirectory(Folder);
        }
    }
}
