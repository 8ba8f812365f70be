// Stand-in for Android notifications (Android.App.Notification, NotificationChannel, NotificationManager,
// PendingIntent) and AndroidX.Core's NotificationCompat / NotificationManagerCompat: a posted notification is
// recorded in NotificationManager.Posted and printed.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int SmallIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool Ongoing { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public long When { get; internal set; }
        public long[] Vibrate { get; set; }

        public class Builder
        {
            protected readonly Notification Built = new Notification();
            public Builder(Context context, string channelId) { Built.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { Built.Title = title; return this; }
            public Builder SetContentText(string text) { Built.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { Built.SmallIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { Built.ContentIntent = intent; return this; }
            public Builder SetOngoing(bool ongoing) { Built.Ongoing = ongoing; return this; }
            public Builder SetWhen(long when) { Built.When = when; return this; }
            public Builder SetShowWhen(bool show) => this;
            /// <summary>
            /// Build returns the builder's one Notification object, so setters called after Build
            /// still change it, unlike Android, where each Build gives a separate notification.
            /// </summary>
            public Notification Build() => Built;
        }
    }

    public enum NotificationImportance { Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
        public long[] VibrationPattern { get; private set; }
        /// <summary>
        /// The sound and the vibration switch are ignored here; only the vibration pattern is kept.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
        public void EnableVibration(bool vibration) { }
        public void SetVibrationPattern(long[] pattern) => VibrationPattern = pattern;
    }

    /// <summary>The system's notification service; one for the process.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>Every notification posted, in order, with its id.</summary>
        public static readonly List<(int Id, Notification Notification)> Posted = new List<(int, Notification)>();
        /// <summary>The notifications showing now, by id.</summary>
        public static readonly Dictionary<int, Notification> Active = new Dictionary<int, Notification>();
        public static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// A channel id that is already registered keeps its first channel unchanged, unlike
        /// Android, which updates the existing channel's name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { lock (Channels) Channels.TryAdd(channel.Id, channel); }
        public void Notify(int id, Notification notification) => Post(id, notification);
        public void Cancel(int id) => Remove(id);

        internal static void Post(int id, Notification notification)
        {
            lock (Posted) { Posted.Add((id, notification)); Active[id] = notification; }
            Console.WriteLine($"[notification {id}] {notification.Title}: {notification.Text}");
        }

        internal static void Remove(int id) { lock (Posted) Active.Remove(id); }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x08000000, CancelCurrent = 0x10000000, Immutable = 0x04000000 }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        /// <summary>
        /// The request code and flags are ignored and every call gives a new object, unlike
        /// Android, where a matching PendingIntent can be returned or replaced.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }
}

namespace Android.Media
{
    public class AudioAttributes : Java.Lang.Object { }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public class NotificationCompat
    {
        public class Builder : Notification.Builder
        {
            [Obsolete("Use Builder(Context, string) with a channel id")]
            public Builder(Context context) : base(context, null) { }
            public Builder(Context context, string channelId) : base(context, channelId) { }
            public new Builder SetContentTitle(string title) { base.SetContentTitle(title); return this; }
            public new Builder SetContentText(string text) { base.SetContentText(text); return this; }
            public new Builder SetSmallIcon(int icon) { base.SetSmallIcon(icon); return this; }
            public new Builder SetContentIntent(PendingIntent intent) { base.SetContentIntent(intent); return this; }
            public new Builder SetOngoing(bool ongoing) { base.SetOngoing(ongoing); return this; }
            public new Builder SetWhen(long when) { base.SetWhen(when); return this; }
            public new Builder SetShowWhen(bool show) => this;
            public Builder SetAutoCancel(bool autoCancel) { Built.AutoCancel = autoCancel; return this; }
            /// <summary>
            /// Priority and visibility are accepted and dropped; the built notification records
            /// neither.
            /// </summary>
            public Builder SetPriority(int priority) => this;
            public Builder SetVisibility(int visibility) => this;
            public Builder SetVibrate(long[] pattern) { Built.Vibrate = pattern; return this; }
        }
    }

    public class NotificationManagerCompat
    {
        private NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => NotificationManager.Post(id, notification);
    }
}
