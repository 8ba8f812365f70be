// Stand-in for the core of the Android OS (Mono.Android): contexts, intents, bundles, activities, services,
// broadcast receivers, shared preferences, telephony, the manifest attributes.
// It does the least that lets the app's code run: services started through a context are created and run at once;
// a broadcast reaches the receivers whose [IntentFilter] names its action, as the manifest would route it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// Keeps the OS's state in static collections shared by the whole process: running services,
    /// system services, string resources, result providers and preferences. Whatever one caller
    /// leaves there is seen by every later context, activity and service.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void PutParcelable(string key, Java.Lang.Object value) => _values[key] = value;
        public Java.Lang.Object GetParcelable(string key) => _values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
        public void PutAll(Bundle bundle) { foreach (var value in bundle._values) _values[value.Key] = value.Value; }
    }

    public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in device's Android version; a test may set an older one.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly System.Uri _uri;
        /// <summary>
        /// System.Uri throws UriFormatException for relative or malformed text, so Parse can throw
        /// here, unlike Android's Uri.parse, which accepts any string.
        /// </summary>
        private Uri(string text) { _uri = new System.Uri(text); }
        public static Uri Parse(string text) => new Uri(text);
        public string GetQueryParameter(string name)
        {
            foreach (var part in _uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split('=', 2);
                if (System.Uri.UnescapeDataString(pair[0]) == name)
                    return pair.Length > 1 ? System.Uri.UnescapeDataString(pair[1]) : "";
            }
            return null;
        }
        public override string ToString() => _uri.ToString();
    }
}

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public Intent() { }
        public Intent(string action) { Action = action; }
        /// <summary>
        /// The context is ignored and only the type is kept, whereas Android's constructor also
        /// takes the package from the context.
        /// </summary>
        public Intent(Context context, Type type) { Component = type; }
        public string Action { get; set; }
        public Type Component { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();
        public Intent PutExtra(string key, string value) { Extras.PutString(key, value); return this; }
        public Intent PutExtras(Android.OS.Bundle extras) { Extras.PutAll(extras); return this; }
        public string GetStringExtra(string key) => Extras.GetString(key);
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public ActivityFlags Flags { get; set; }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x04000000, SingleTop = 0x20000000, ClearTask = 0x00008000 }

    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";

        /// <summary>Services that are running, by type, as the OS keeps them.</summary>
        protected static readonly Dictionary<Type, Android.App.Service> RunningServices = new Dictionary<Type, Android.App.Service>();
        /// <summary>System services by name; the host or a test may put one in.</summary>
        public static readonly Dictionary<string, Java.Lang.Object> SystemServices = new Dictionary<string, Java.Lang.Object>
        {
            { NotificationService, new Android.App.NotificationManager() },
            { TelephonyService, new Android.Telephony.TelephonyManager() },
        };

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual string PackageName => "com.example.appointmentplanner";
        public virtual string GetString(int resId) => Resources.GetString(resId);
        public virtual Java.Lang.Object GetSystemService(string name) =>
            SystemServices.TryGetValue(name, out var service) ? service : null;

        /// <summary>Creates the service on its first start and calls OnStartCommand, as Android does.</summary>
        public virtual ComponentName StartService(Intent intent)
        {
            Android.App.Service service;
            lock (RunningServices)
            {
                if (!RunningServices.TryGetValue(intent.Component, out service))
                {
                    service = (Android.App.Service)Activator.CreateInstance(intent.Component);
                    RunningServices[intent.Component] = service;
                    service.OnCreate();
                }
            }
            service.OnStartCommand(intent, 0, 1);
            return new ComponentName(intent.Component.FullName);
        }

        /// <summary>
        /// OnDestroy runs at once on the caller's thread, where Android calls it later on the main
        /// thread.
        /// </summary>
        public virtual bool StopService(Intent intent)
        {
            Android.App.Service service;
            lock (RunningServices)
            {
                if (!RunningServices.Remove(intent.Component, out service)) return false;
            }
            service.OnDestroy();
            return true;
        }

        /// <summary>
        /// Empty body: unlike Android, nothing is launched and no activity is created.
        /// </summary>
        public virtual void StartActivity(Intent intent) { }

        /// <summary>Delivers the broadcast to every enabled [BroadcastReceiver] whose [IntentFilter] names its action,
        /// highest priority first (e.g. the system's boot broadcast, Intent.ActionBootCompleted).</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            var receivers =
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from type in LoadableTypes(assembly)
                where typeof(BroadcastReceiver).IsAssignableFrom(type) && !type.IsAbstract
                let receiver = type.GetCustomAttribute<BroadcastReceiverAttribute>()
                where receiver != null && receiver.Enabled
                from filter in type.GetCustomAttributes<Android.App.IntentFilterAttribute>()
                where filter.Actions.Contains(intent.Action)
                orderby filter.Priority descending
                select type;
            foreach (var type in receivers.Distinct().ToList())
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(this, intent);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }

    public class ContextWrapper : Context { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        void Apply();
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string className) { ClassName = className; }
        public string ClassName { get; }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();
        /// <summary>String resources by id, as aapt compiles them.</summary>
        public static readonly Dictionary<int, string> Strings = new Dictionary<int, string>();
        /// <summary>
        /// An unknown id gives the id's digits as text here, whereas Android throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetString(int id) => Strings.TryGetValue(id, out var s) ? s : id.ToString();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Application : ContextWrapper
    {
        private static readonly Application _context = new Application();
        public static Context Context => _context;
        public override Context ApplicationContext => _context;

        /// <summary>Posts work to the main thread: to the caller's SynchronizationContext when it has one,
        /// else runs it at once. The host's main-thread queue may take this over.</summary>
        public static Action<Action> PostToMainThread { get; set; } = action =>
        {
            var context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => action(), null); else action();
        };
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; } = new Intent(Android.Content.Intent.ActionMain);
        public Android.App.Application Application => (Android.App.Application)Android.App.Application.Context;
        /// <summary>Activities started for a result, last first; the host or a test answers them.</summary>
        public readonly List<(Intent intent, int requestCode)> StartedForResult = new List<(Intent, int)>();
        /// <summary>Stand-ins of other apps' activities, by intent action: each answers a request for a result
        /// (result code and data), which reaches OnActivityResult posted to the main thread.</summary>
        public static readonly Dictionary<string, Func<Intent, (Result resultCode, Intent data)>> ResultProviders =
            new Dictionary<string, Func<Intent, (Result, Intent)>>();
        private Android.Widget.FrameLayout _content;

        /// <summary>What the OS calls when it creates the activity.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
        /// <summary>
        /// When no provider matches the action, the request is only recorded and no result ever
        /// arrives, whereas Android would launch an activity or throw ActivityNotFoundException.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            StartedForResult.Add((intent, requestCode));
            Func<Intent, (Result, Intent)> provider;
            lock (ResultProviders)
                if (intent.Action == null || !ResultProviders.TryGetValue(intent.Action, out provider)) return;
            var (resultCode, data) = provider(intent);
            Application.PostToMainThread(() => OnActivityResult(requestCode, resultCode, data));
        }
        /// <summary>
        /// Empty body: unlike Android, the activity is not closed.
        /// </summary>
        public virtual void Finish() { }

        /// <summary>The window's content frame (id Android.Resource.Id.Content).</summary>
        private Android.Widget.FrameLayout Content => _content ??= new Android.Widget.FrameLayout(this) { Id = Android.Resource.Id.Content };
        public virtual void SetContentView(Android.Views.View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
            Content.DispatchAttachedToWindow();
        }
        public Android.Views.View FindViewById(int id) => Content.FindViewById(id);
        public T FindViewById<T>(int id) where T : Android.Views.View => FindViewById(id) as T;
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public abstract IBinder OnBind(Intent intent);
        public void StopSelf() { lock (RunningServices) RunningServices.Remove(GetType()); OnDestroy(); }

        private int _foregroundId;
        /// <summary>Shows the service's notification, as a foreground service does.</summary>
        public void StartForeground(int id, Notification notification)
        {
            _foregroundId = id;
            NotificationManager.Post(id, notification);
        }
        public void StopForeground(StopForegroundFlags flags)
        {
            if (flags == StopForegroundFlags.Remove) NotificationManager.Remove(_foregroundId);
        }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }
    [Flags] public enum StartCommandFlags { None = 0 }
    public enum StopForegroundFlags { Remove = 1, Detach = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public int Priority { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public bool AutoVerify { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Label { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        private static readonly SharedPreferences _default = new SharedPreferences();
        /// <summary>The app's default preferences, kept in memory for the life of the process.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => _default;

        private sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            public int GetInt(string key, int defValue) { lock (_values) return _values.TryGetValue(key, out var v) ? (int)v : defValue; }
            /// <summary>
            /// Edit returns the preferences object itself and PutInt writes straight into the
            /// stored values, so changes are visible before Apply, which does nothing. In Android,
            /// edits stay in the editor until apply or commit.
            /// </summary>
            public ISharedPreferencesEditor Edit() => this;
            public ISharedPreferencesEditor PutInt(string key, int value) { lock (_values) _values[key] = value; return this; }
            public void Apply() { }
        }
    }
}

namespace Android.Telephony
{
    public enum SimState { Unknown = 0, Absent = 1, Ready = 5 }

    /// <summary>The stand-in phone: a SIM ready, on its home network, not roaming. Tests may change it
    /// (Context.SystemServices[Context.TelephonyService]).</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        public SimState SimState { get; set; } = SimState.Ready;
        public SimState GetSimState(int slotIndex) => slotIndex == 0 ? SimState : SimState.Absent;
        public string NetworkOperator { get; set; } = "00101";
        public bool IsNetworkRoaming { get; set; }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>The app's resource ids are the ones aapt compiled in: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
    }
}

namespace Android.Accounts
{
    public class Account : Java.Lang.Object
    {
        public Account(string name, string type) { Name = name; Type = type; }
        public string Name { get; }
        public string Type { get; }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object { }
}

namespace Android.OS
{
    public interface IBinder { }
}
