// Stand-in for the core of the Android OS (Mono.Android): contexts, intents, bundles, activities, services.
// It does the least that lets the app's code run: services started through a context are created and run at once.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly System.Uri _uri;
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
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { Component = type; }
        public string Action { get; set; }
        public Type Component { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();
        public Intent PutExtra(string key, string value) { Extras.PutString(key, value); return this; }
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
        public static readonly Dictionary<string, Java.Lang.Object> SystemServices = new Dictionary<string, Java.Lang.Object>();

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual string PackageName => "com.scheduleup.app";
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

        public virtual ComponentName StartForegroundService(Intent intent) => StartService(intent);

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

        public virtual void StartActivity(Intent intent) { }
    }

    public class ContextWrapper : Context { }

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
        public static new Context Context => _context;
        public override Context ApplicationContext => _context;
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; } = new Intent(Android.Content.Intent.ActionMain);
        public Android.App.Application Application => (Android.App.Application)Android.App.Application.Context;
        /// <summary>Activities started for a result, last first; the host or a test answers them.</summary>
        public readonly List<(Intent intent, int requestCode)> StartedForResult = new List<(Intent, int)>();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartedForResult.Add((intent, requestCode));
        public void SetResultFor(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        public virtual void Finish() { }
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public abstract IBinder OnBind(Intent intent);
        public void StopSelf() { lock (RunningServices) RunningServices.Remove(GetType()); OnDestroy(); }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }
    [Flags] public enum StartCommandFlags { None = 0 }
}

namespace Android.OS
{
    public interface IBinder { }
}
