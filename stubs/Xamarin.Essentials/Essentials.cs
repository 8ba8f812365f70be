// Stand-in for Xamarin.Essentials on one fixed stand-in device (online): preferences are kept in
// memory for the life of the process; Browser, Launcher, Email and Share record each request in a
// public list that tests can read, and print it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static T Read<T>(string key, T defaultValue)
        {
            lock (values) return values.TryGetValue(key, out object value) && value is T t ? t : defaultValue;
        }

        static void Write(string key, object value)
        {
            lock (values) values[key] = value;
        }

        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static long Get(string key, long defaultValue) => Read(key, defaultValue);
        public static double Get(string key, double defaultValue) => Read(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue);
        public static void Set(string key, int value) => Write(key, value);
        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value);
        public static void Set(string key, long value) => Write(key, value);
        public static void Set(string key, double value) => Write(key, value);
        public static void Set(string key, DateTime value) => Write(key, value);
    }

    public static class AppInfo
    {
        public static string PackageName => "com.example.appointmentplanner";
        public static string VersionString => "1.0.0";
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => "Stand-in";
        public static string Model => "Stand-in phone";
        /// <summary>
        /// Platform is a fixed string here, whereas the library's DeviceInfo.Platform is a
        /// DevicePlatform value. The other values are also fixed instead of read from the device.
        /// </summary>
        public static string Platform => "Android";
        public static string VersionString => "10";
    }

    public static class VersionTracking
    {
        // The stand-in device always runs the one version below: there is no history to record.
        public static void Track() { }
        public static string CurrentVersion => AppInfo.VersionString;
    }

    public enum NetworkAccess { None, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Settable and starting at Internet so tests can go offline; the library's property is
        /// read-only, reports the device's state, and its enum has more values.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public enum BrowserLaunchMode { SystemPreferred }

    public static class Browser
    {
        public static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Opened.Add(uri);
            Console.WriteLine("Browser.OpenAsync: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(string uri)
        {
            Opened.Add(uri);
            Console.WriteLine("Launcher.OpenAsync: " + uri);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static readonly List<EmailMessage> Composed = new List<EmailMessage>();

        /// <summary>
        /// This method never throws, whereas the library throws FeatureNotSupportedException on a
        /// device that cannot compose mail.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            Composed.Add(message);
            Console.WriteLine("Email.ComposeAsync: to " + string.Join(", ", message.To ?? new List<string>()) + ", subject \"" + message.Subject + "\"");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
    }

    public static class Share
    {
        public static readonly List<ShareTextRequest> Requests = new List<ShareTextRequest>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            Requests.Add(request);
            Console.WriteLine("Share.RequestAsync: " + request.Title + ": " + request.Text);
            return Task.CompletedTask;
        }
    }
}
