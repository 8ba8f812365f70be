/*
 * Posts at most one reminder notification in each of three daily time windows and records in
 * default shared preferences which windows have already fired. ScheduledAlarmHandler.OnReceive
 * compares the local time with 09:00–10:30, 14:00–15:30 and 19:00–20:30. Inside a window whose
 * flag is still 0, it builds a Notifier, sends the notification and sets the flag to 1. A call
 * outside 09:00–20:30 sets all three flags back to 0, so a window can fire again only after the
 * receiver has run outside that span. Notifier makes sure its channel exists before each send, and
 * tapping the notification opens MainActivity with the title in its extras.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using ScheduleUp.Droid;
using ScheduleUp.Models;
using System;
namespace LocalNotificationDemo.Droid
{
    /// <summary>
    /// Registered for the boot-completed broadcast with priority -1000. OnReceive never reads the
    /// intent's action, so any broadcast delivered here runs the same time checks.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver")]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Priority = -1000)]
    public class ScheduledAlarmHandler : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // All six bounds use today's local date, which makes each window a half-open span of
            // the current day; at 14:20, for example, only the midday branch can match.
            DateTime now = DateTime.Now;
            var morningStart = new DateTime(now.Year, now.Month, now.Day, 9, 00, 00);
            var morningEnd = new DateTime(now.Year, now.Month, now.Day, 10, 30, 00);
            var middayStart = new DateTime(now.Year, now.Month, now.Day, 14, 00, 00);
            var middayEnd = new DateTime(now.Year, now.Month, now.Day, 15, 30, 00);
            var eveningStart = new DateTime(now.Year, now.Month, now.Day, 19, 00, 00);
            var eveningEnd = new DateTime(now.Year, now.Month, now.Day, 20, 30, 00);

            // This range covers the three windows and the gaps between them. At 11:00 it is
            // entered but no branch matches, so nothing is sent and no flag changes.
            if (morningStart <= now && now < eveningEnd)
            {
                Notifier notifier = new Notifier(context, Resource.Drawable.baseline_sync_black_36dp);

                // The flag is read before sending and set to 1 after, so later calls in the same
                // window skip it. A flag that was never stored reads as 0.
                if (morningStart <= now && now < morningEnd && GetSharedValue("MorningNotify", context) == 0)
                {
                    notifier.SendNotification(ApplicationMessages.Notify_Title, ApplicationMessages.Notify_Message);
                    SetSharedValue("MorningNotify", 1, context);
                }
                else if (middayStart <= now && now < middayEnd && GetSharedValue("MiddayNotify", context) == 0)
                {
                    notifier.SendNotification(ApplicationMessages.Notify_Title, ApplicationMessages.Notify_Message);
                    SetSharedValue("MiddayNotify", 1, context);
                }
                else if (eveningStart <= now && now < eveningEnd && GetSharedValue("EveningNotify", context) == 0)
                {
                    notifier.SendNotification(ApplicationMessages.Notify_Title, ApplicationMessages.Notify_Message);
                    SetSharedValue("EveningNotify", 1, context);
                }
            }
            else
            {
                // Reached before 09:00 or from 20:30 on. Clearing the flags here is the only way a
                // window becomes eligible again.
                SetSharedValue("MorningNotify", 0, context);
                SetSharedValue("MiddayNotify", 0, context);
                SetSharedValue("EveningNotify", 0, context);
            }
        }
        public int GetSharedValue(string Name, Context context)
        {
            Android.Content.ISharedPreferences prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
            return prefs.GetInt(Name, 0);
        }
        public void SetSharedValue(string Name, int NewValue, Context context)
        {
            Android.Content.ISharedPreferences prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
            Android.Content.ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutInt(Name, NewValue);
            // Apply changes the in-memory preferences at once and writes to disk in the
            // background, so the next GetSharedValue already sees the new value.
            editor.Apply();
        }
    }
    public class Notifier
    {
        public string Value { get; private set; }
        /// <summary>
        /// Every send from one instance posts under this id, so a newer notification replaces the
        /// one already shown.
        /// </summary>
        public int NotificatioId { get; set; } = 1000;
        public string CHANNEL_ID { get; set; } = "scheduleup.service.chanel.noservice";
        public string Key { get; set; } = "scheduleup.service.chanel.noservice.key";
        Context _context;
        int _drawableIcon;
        public Notifier(Context context,int drawableIcon)
        {
            _context = context;
            _drawableIcon = drawableIcon;
        }
        public void SendNotification(string title, string message)
        {
            // Runs before the notification is built, because from Android 8.0 on a notification
            // posted to a channel that does not exist is not shown.
            CreateNotificationChannel(_context);
            this.Value = title;
            Bundle valuesForActivity = new Bundle();
            // The title goes under Key into the extras that MainActivity receives when the
            // notification is tapped.
            valuesForActivity.PutString(this.Key, this.Value);
            Intent resultIntent = new Intent(_context, typeof(MainActivity));
            resultIntent.PutExtras(valuesForActivity);
            // CancelCurrent drops any earlier pending intent with request code 0 for this
            // activity, so a tap carries the latest extras.
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(_context, 0, resultIntent, PendingIntentFlags.CancelCurrent);
            AndroidX.Core.App.NotificationCompat.Builder builder = new AndroidX.Core.App.NotificationCompat.Builder(_context, CHANNEL_ID)
                .SetAutoCancel(true)
                .SetContentIntent(resultPendingIntent)
                .SetContentTitle(title)
                .SetSmallIcon(_drawableIcon)
                .SetContentText(message)
                .SetPriority(1)
                .SetVisibility(1)
                .SetVibrate(new long[] { });
            AndroidX.Core.App.NotificationManagerCompat notificationManager = AndroidX.Core.App.NotificationManagerCompat.From(_context);
            notificationManager.Notify(this.NotificatioId, builder.Build());
        }
        private void CreateNotificationChannel(Context context)
        {
            // Channels do not exist before Android 8.0, and there the compat builder ignores the
            // channel id.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }
            var name = "scheduleup.service.chanel.noserviceactive";
            var description = "scheduleup.service.chanel.noserviceactive";
            var channel = new NotificationChannel(CHANNEL_ID, name, NotificationImportance.High)
            {
                Description = description
            };

            // The channel has no sound but has High importance and vibration. Once a channel
            // exists, Android keeps the user's settings for it, so edits here may not reach
            // devices that already have the channel.
            channel.SetSound(null, null);
            channel.Importance = NotificationImportance.High;
            channel.EnableVibration(true);
            // The first entry is the wait before vibrating, the second how long it vibrates.
            channel.SetVibrationPattern(new long[] { 0, 1000 });
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(channel);
        }
    }
}
