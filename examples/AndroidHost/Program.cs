// The host's part of an app start on Android: create the launcher activity, create it as the OS does,
// run the main thread until it has nothing left to do, and show what is on screen.
using System;
using Xamarin.Forms.Platform.Android;

namespace ScheduleUp.AndroidHost
{
    public static class Program
    {
        public static int Main()
        {
            var activity = new ScheduleUp.Droid.MainActivity();
            activity.PerformCreate(null);
            MainLooper.RunUntilIdle();

            var page = Screen.CurrentPage;
            Console.WriteLine($"[Screen] {page?.GetType().Name}: {page?.Title}");
            return 0;
        }
    }
}
