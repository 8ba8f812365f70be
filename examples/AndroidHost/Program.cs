// The host's part of an app start on Android: create the launcher activity, create it as the OS does,
// run the main thread until it has nothing left to do, and show what is on screen.
// Given a link, the app is opened with it in the launch intent, as when the user taps a shared link.
// Given "boot", it does the host's part of the phone's start instead: the OS starts the app's process and
// delivers the boot broadcast to the app's receiver, without opening the app; the notifications posted are shown.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using ScheduleUp.Droid;
using Xamarin.Forms.Platform.Android;

namespace ScheduleUp.AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.FirstOrDefault() == "boot")
            {
                int before;
                lock (NotificationManager.Posted) before = NotificationManager.Posted.Count;
                Boot();
                lock (NotificationManager.Posted) Console.WriteLine($"[Boot] {NotificationManager.Posted.Count - before} notification(s) posted");
                return 0;
            }

            Launch(args.FirstOrDefault());
            MainLooper.RunUntilIdle();

            var page = Screen.CurrentPage;
            Console.WriteLine($"[Screen] {page?.GetType().Name}: {page?.Title}");
            return 0;
        }

        /// <summary>Creates the launcher activity, with the link the app is opened with (if any) in its intent.</summary>
        public static MainActivity Launch(string link = null)
        {
            var activity = new MainActivity();
            if (link != null)
                activity.Intent = new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse(link) };
            activity.PerformCreate(null);
            return activity;
        }

        /// <summary>The phone has started: the app's process is started (its code loaded, no activity created)
        /// and the system's boot broadcast is delivered to it.</summary>
        public static void Boot()
        {
            System.Reflection.Assembly.Load("ScheduleUp.Android");
            Application.Context.SendBroadcast(new Intent(Intent.ActionBootCompleted));
        }
    }
}
