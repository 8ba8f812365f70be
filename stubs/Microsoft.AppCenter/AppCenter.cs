// Stand-in for App Center (Microsoft.AppCenter, .Analytics, .Crashes): nothing is sent anywhere;
// Start and Crashes.TrackError write one line to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("AppCenter.Start: " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            string message = (exception?.GetType().Name ?? "(no exception)") + ": " + exception?.Message;
            Console.WriteLine("Crashes.TrackError: " + message.Replace(Environment.NewLine, " ").Replace("\n", " "));
        }
    }
}
