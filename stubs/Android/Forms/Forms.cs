// Stand-in for Xamarin.Forms' Android platform start-up (Xamarin.Forms.Forms): gives Xamarin.Forms
// the UI thread of the device, its timers, an animation ticker, text sizes and the app's effects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// A landscape phone screen, in device-independent units.
        /// </summary>
        internal static readonly Size ScreenSize = new Size(640, 360);

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(Looper.MainLooper);
            // Animations run on the ticker of this UI thread.
            Ticker.SetDefault(null);
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here, where Xamarin.Forms picks Phone or Tablet from the
            // screen's size.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            // The app's exported effects and dependencies.
            Registrar.RegisterAll(new Type[0]);
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Pixel and scaled sizes are both a fixed 640 by 360 at a scaling factor of 1 here,
            /// where Xamarin.Forms reports the device's own pixels and density.
            /// </summary>
            public override Size PixelScreenSize
            {
                get { return ScreenSize; }
            }

            public override Size ScaledScreenSize
            {
                get { return ScreenSize; }
            }

            public override double ScalingFactor
            {
                get { return 1; }
            }
        }

        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            readonly Looper looper;
            readonly HashSet<Timer> timers = new HashSet<Timer>();

            public AndroidPlatformServices(Looper looper)
            {
                this.looper = looper;
            }

            public bool IsInvokeRequired
            {
                get { return !looper.IsCurrentThread; }
            }

            public string RuntimePlatform
            {
                get { return Device.Android; }
            }

            public OSAppTheme RequestedTheme
            {
                // Always Unspecified here, unlike Xamarin.Forms, which reads the system's light or
                // dark mode.
                get { return OSAppTheme.Unspecified; }
            }

            public void BeginInvokeOnMainThread(Action action)
            {
                looper.Post(action);
            }

            /// <summary>
            /// Runs callback on the UI thread after each interval for as long as it returns true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => looper.Post(() =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                        return;
                    }
                    timer.Dispose();
                    lock (timers)
                        timers.Remove(timer);
                }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                // A timer nothing holds on to would be collected before it fires.
                lock (timers)
                    timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public Ticker CreateTicker()
            {
                return new AndroidTicker(looper);
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            /// <summary>
            /// Android's text sizes for the named sizes.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            /// <summary>
            /// The size the text of a label or button needs at its font size, within the constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Size is estimated from text length and font size here, where Xamarin.Forms
                // measures the native Android view.
                string text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
                double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
                double padding = view is Button ? 16 : 0;
                double width = Math.Min(text.Length * fontSize * 0.6 + 2 * padding, widthConstraint);
                double lines = width <= 2 * padding ? 1 : Math.Ceiling((text.Length * fontSize * 0.6) / (width - 2 * padding));
                double height = Math.Max(1, lines) * fontSize * 1.2 + padding;
                return new SizeRequest(new Size(width, Math.Min(height, heightConstraint)));
            }

            public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                // Throws here, where Xamarin.Forms fetches the stream over HTTP.
                throw new NotSupportedException("The device has no network.");
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                // Throws here, where Xamarin.Forms gives the app's isolated storage.
                throw new NotSupportedException("The app keeps no isolated storage.");
            }

            public void OpenUriAction(Uri uri)
            {
                // Throws here, where Xamarin.Forms opens the link with an Android intent.
                throw new NotSupportedException("The device has no browser.");
            }

            public void QuitApplication()
            {
                looper.Quit();
            }
        }

        /// <summary>
        /// Drives running animations at about 60 frames a second on the UI thread.
        /// </summary>
        sealed class AndroidTicker : Ticker
        {
            readonly Looper looper;
            Timer timer;
            int queued;

            public AndroidTicker(Looper looper)
            {
                this.looper = looper;
            }

            protected override void EnableTimer()
            {
                timer = new Timer(_ =>
                {
                    // One frame at a time: a busy UI thread skips frames instead of piling them up.
                    if (Interlocked.Exchange(ref queued, 1) == 0)
                        looper.Post(() =>
                        {
                            queued = 0;
                            if (timer != null)
                                SendSignals();
                        });
                }, null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
