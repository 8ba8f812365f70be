// Stand-in for Forms.Init of Xamarin.Forms.Platform.Android: a headless Forms platform. It sets
// Device.PlatformServices (main thread = MainLooper, timers, named sizes, hashes) and registers what
// Application needs: system resources and an in-memory store for Application.Properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Makes the calling thread the main thread and sets up the headless platform.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            MainLooper.Attach();
            Device.PlatformServices = new PlatformServices();
            // The idiom is fixed to Phone whatever the screen; Forms.Init on Android picks Tablet
            // when the screen is large enough.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new HeadlessDeviceInfo(activity.Resources.DisplayMetrics);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            if (!IsInitialized)
                Dialogs.Subscribe();
            IsInitialized = true;
        }

        sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainLooper.IsMainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light; the Android platform reports Dark when the device is in night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => MainLooper.Post(action);
            public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLooper.StartTimer(interval, callback);
            public Ticker CreateTicker() => new HeadlessTicker();

            // Loaded assemblies and, once, those they reference, so DependencyService finds every [assembly: Dependency].
            public Assembly[] GetAssemblies()
            {
                var found = AppDomain.CurrentDomain.GetAssemblies().ToList();
                var names = new HashSet<string>(found.Select(a => a.GetName().Name));
                for (var i = 0; i < found.Count; i++)
                    foreach (var name in found[i].GetReferencedAssemblies())
                    {
                        if (!names.Add(name.Name) || name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft")) continue;
                        try { found.Add(Assembly.Load(name)); }
                        catch (Exception) { }
                    }
                return found.ToArray();
            }

            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) =>
                string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Caption => 12,
                NamedSize.Subtitle => 16,
                NamedSize.Title => 24,
                NamedSize.Header => 96,
                _ => 14,
            };

            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// Nothing is downloaded: the task gives a null stream, so an image from a URI never
            /// loads; the Android platform fetches the URI.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the headless platform");
            public void OpenUriAction(Uri uri) => Screen.Open(uri);
            public void QuitApplication() => FormsAppCompatActivity.Current?.Finish();
            /// <summary>
            /// Every native view measures as zero by zero, whereas the Android platform measures
            /// the view's renderer within the given constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        /// <summary>Animations are off, as when the user disables them: they jump to their end.</summary>
        sealed class HeadlessTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        sealed class HeadlessDeviceInfo : DeviceInfo
        {
            private readonly Android.Util.DisplayMetrics _metrics;
            public HeadlessDeviceInfo(Android.Util.DisplayMetrics metrics) { _metrics = metrics; }
            public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);
            public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);
            public override double ScalingFactor => _metrics.Density;
        }

        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties as saved, kept in memory for the life of the process.</summary>
        sealed class PropertiesStore : IDeserializer
        {
            private static readonly Dictionary<string, object> Saved = new Dictionary<string, object>();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                lock (Saved) return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(Saved));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (Saved)
                {
                    Saved.Clear();
                    foreach (var pair in properties) Saved[pair.Key] = pair.Value;
                }
                return Task.CompletedTask;
            }
        }
    }
}
