// Stand-in for Xamarin.Forms' Android platform: Forms.Init gives Forms the device's platform services.
using System;
using System.IO;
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
    /// <summary>
    /// Init installs platform services that imitate a phone: the Android runtime, a light theme,
    /// default colours, zero native sizes and a ticker that never ticks. Fetching a stream and
    /// isolated storage both throw NotSupportedException, and QuitApplication does nothing.
    /// Main-thread work and timer callbacks go through Looper.MainLooper.
    /// </summary>
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action)
            {
                Looper.MainLooper.Post(_ => action(), null);
            }

            public Ticker CreateTicker()
            {
                return new AndroidTicker();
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
                return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            }

            /// <summary>
            /// Nothing is drawn, so every named size is the default one.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                return 14;
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                throw new NotSupportedException("The stand-in device has no network.");
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException();
            }

            public void OpenUriAction(Uri uri)
            {
                Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(state =>
                {
                    if (!callback())
                        timer.Dispose();
                }, null), null, interval, interval);
            }

            public void QuitApplication()
            {
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest(Size.Zero);
            }
        }

        /// <summary>
        /// Nothing is drawn, so no animation frames are signalled.
        /// </summary>
        private class AndroidTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        private class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// The screen is a fixed 1080×1920 pixels at scale 3 (360×640 units), whatever the
            /// device.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        private class AndroidSystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }
    }
}
