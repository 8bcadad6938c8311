using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidDevice;
using Xunit;

namespace ZalneDor.Tests
{
    /// <summary>
    /// The app started on the stand-in device as a user starts it; what the device and its media
    /// player print is kept in Output.
    /// </summary>
    sealed class RunningApp : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;

        public RunningApp(bool keepSettings = false)
        {
            if (!keepSettings)
                File.Delete(Path.Combine(AppData.Folder, "Plugin.Settings.txt"));
            Console.SetOut(TextWriter.Synchronized(output));
            Phone = new Phone(Console.Out);
            Phone.Start();
        }

        public Phone Phone { get; private set; }

        public string Output
        {
            get { return output.ToString(); }
        }

        public string Screen
        {
            get { return Phone.Screen(); }
        }

        /// <summary>
        /// Taps each element in turn, failing when the device takes no tap.
        /// </summary>
        public void Tap(params string[] names)
        {
            foreach (string name in names)
                Assert.Null(Phone.Tap(name));
        }

        /// <summary>
        /// Waits for the screen to show text, and returns the screen.
        /// </summary>
        public string WaitFor(string text, double seconds = 10)
        {
            return WaitUntil(screen => screen.Contains(text), seconds, "the screen to show " + text);
        }

        public string WaitUntil(Func<string, bool> shown, double seconds, string what)
        {
            var clock = Stopwatch.StartNew();
            string screen = Screen;
            while (!shown(screen))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited for " + what + ", the screen shows:\n" + screen);
                Thread.Sleep(100);
                screen = Screen;
            }
            return screen;
        }

        /// <summary>
        /// The text of the screen line that starts with prefix.
        /// </summary>
        public static string Line(string screen, string prefix)
        {
            return screen.Split('\n').Select(l => l.TrimEnd('\r')).First(l => l.StartsWith(prefix)).Substring(prefix.Length);
        }

        /// <summary>
        /// The text of the named button on the screen, without its colour.
        /// </summary>
        public static string ButtonText(string screen, string name)
        {
            string line = Line(screen, "Button " + name + ": ");
            return line.Substring(0, line.LastIndexOf(" ["));
        }

        public void Dispose()
        {
            Phone.Stop();
            Console.SetOut(console);
        }
    }
}
