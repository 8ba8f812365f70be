/*
 * Runs a foreground service whose background loop takes scheduled text messages for the signed-in
 * user from Firestore and sends them as SMS. OnCreate creates the channel, posts the ongoing
 * status notification and starts DoWork. Each pass checks, in order, SMS permission, the
 * 09:00–21:30 window, sign-in, license, SIM and carrier, roaming and internet. Only when all of
 * these pass does it fetch one of today's messages, send it, delete its document and count it.
 * Every outcome replaces the same foreground notification through StartForeground. The processed
 * count is kept in default shared preferences and cleared during the night branch. The loop runs
 * until OnDestroy sets _isStopped or more than 100 consecutive passes fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.OS;
using Android.Telephony;
using Firebase.Firestore;
using Java.Net;
using Java.Util;
using Java.Util.Concurrent;
using Task = System.Threading.Tasks.Task;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Messaging;
using ScheduleUp.Models;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;

namespace ScheduleUp.Droid
{
    [Service]
    public class SMSService : Service
    {
        /// <summary>
        /// Milliseconds per sleep. DelayService sleeps ten times, so one delay is 10 × 18100 =
        /// 181000 ms, a little over three minutes.
        /// </summary>
        private static int TIME_DELAY_SLEEP_CONSTANT = 18100; //3100+15000
        /// <summary>
        /// Seconds each blocking Firestore wait may last before TasksClass.Await throws.
        /// </summary>
        private const int TIMEOUT = 20;
        Task _workingTask;
        /// <summary>
        /// In-memory copy of the stored processed count, reloaded from preferences at the start of
        /// each sending pass.
        /// </summary>
        int NUMBER_OF_PROCESSED_SMS = 0;
        /// <summary>
        /// Counts consecutive failed passes; any pass that finishes without an exception sets it
        /// back to 0.
        /// </summary>
        int _numberOfErrorCounter = 0;
        /// <summary>
        /// Set by OnDestroy and tested only at the top of each pass, so the loop ends after its
        /// current pass and delay have finished.
        /// </summary>
        bool _isStopped = false;
        /// <summary>
        /// One id for every status notification, so each StartForeground call replaces the previous
        /// text and icon.
        /// </summary>
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;
        private const string CHANEL_ID = "scheduleup.service.chanel";

        /// <summary>
        /// Returning null means clients cannot bind; the service runs only in started form.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }


        /// <summary>
        /// The channel must exist before a notification that names it is posted, and
        /// StartForeground runs before the work begins. new Task(DoWork) wraps an async void
        /// method, so _workingTask does not track when the loop ends.
        /// </summary>
        public override void OnCreate()
        {
            CreateNotificationChannel();
            Notification notify = CreateNotification(ApplicationMessages.SMS_Service_Is_Running, Resource.Drawable.baseline_sync_black_36dp);
            StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notify);
            _workingTask = new Task(DoWork);
            _workingTask.Start();
            base.OnCreate();

        }

        /// <summary>
        /// Sticky asks the system to recreate the service after it is killed, which runs OnCreate
        /// again and starts a new loop.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Low importance keeps the ongoing status notification quiet. Before Android 8.0 there is
        /// nothing to create.
        /// </summary>
        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }
            var name = CHANEL_ID;
            var description = CHANEL_ID;
            var channel = new NotificationChannel(CHANEL_ID, name, NotificationImportance.Low)
            {
                Description = description
            };

            var manager = (NotificationManager)GetSystemService(NotificationService);
            manager.CreateNotificationChannel(channel);

        }
               
        /// <summary>
        /// From Android 8.0 on, the notification names CHANEL_ID; before that, the compat builder
        /// runs without a channel. Ongoing keeps it from being swiped away, and the shown time is
        /// the moment of this call.
        /// </summary>
        private Notification CreateNotification(string NotificationContent, int Icon)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, 0);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Notification notification = new Notification.Builder(this, CHANEL_ID) 
                    .SetContentTitle(ApplicationMessages.SMS_Service_Title)
                    .SetContentText(NotificationContent)
                    .SetSmallIcon(Icon)
                    .SetContentIntent(pendingIntent)
                    .SetOngoing(true)
                    .SetWhen(GetJavaDate())
                    .SetShowWhen(true)
                    .Build();
                notification.Vibrate = null;
                return notification;
            }
            else
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                Notification notification = new AndroidX.Core.App.NotificationCompat.Builder(this)
                    .SetContentTitle(ApplicationMessages.SMS_Service_Title)
                    .SetContentText(NotificationContent)
                    .SetSmallIcon(Icon)
                    .SetContentIntent(pendingIntent)
                    .SetOngoing(true)
                    .SetWhen(GetJavaDate())
                    .SetShowWhen(true)
                    .Build();
                return notification;
            }
          
        }


        [System.Obsolete]
        public static long GetJavaDate()
        {
            // Milliseconds since the Unix epoch in UTC, the form SetWhen takes.
            return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
        public override void OnDestroy()
        {
            // Only raises the flag. The loop may still be sleeping and sees it at its next pass.
            _isStopped = true;
            base.OnDestroy();
        }

        /// <summary>
        /// A SIM counts as present when slot 0 is Ready or, failing that, slot 1. The carrier
        /// counts as missing only when NetworkOperator is non-null and empty. Any exception is
        /// reported and treated as available, so a telephony failure alone does not block sending.
        /// </summary>
        private bool IsGSMAvailable()
        {
            try
            {
                TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
                bool SimPresent = false;
                SimState st = telephonyManager.GetSimState(0);
                if (st == SimState.Ready)
                {
                    SimPresent = true;
                }
                if (!SimPresent)
                {
                    // Second sim in dual sim
                    SimState st2 = telephonyManager.GetSimState(1);
                    if (st2 == SimState.Ready)
                    {
                        SimPresent = true;
                    }
                }
                bool CarrierPresent = (telephonyManager.NetworkOperator != null && telephonyManager.NetworkOperator.Equals("") ? false : true);
                return SimPresent && CarrierPresent;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Service exception: " + this.GetType().ToString() + " E_M: " + ex.ToString() + "  E_E:  " + ex.ToString()));
                return true;
            }
        }
        /// <summary>
        /// Returns true when sending should be held back. That is false when the signed-in user
        /// allows SMS in roaming; otherwise it is the device's roaming state. An exception is
        /// reported and yields false, so sending goes ahead.
        /// </summary>
        private bool CheckForRoaming()
        {
            try
            {
                TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
                if (BaseViewModel.Connection != null && BaseViewModel.Connection.CurrentUser != null)
                {
                    if (BaseViewModel.Connection.CurrentUser.IsSendSMSInRoaming)
                    {
                        return false;
                        // Continue to message processing
                    }                 
                }
                return telephonyManager.IsNetworkRoaming;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Service exception: " + this.GetType().ToString() + " E_M: " + ex.ToString() + "  E_E:  " + ex.ToString())); ;
                return false;
            }
        }
        /// <summary>
        /// Treats a successful DNS lookup of a public host name as a working connection; any
        /// exception, such as a failed lookup, gives false.
        /// </summary>
        private bool CheckForInternetConnection()
        {
            try
            {
                InetAddress inetAddress = Java.Net.InetAddress.GetByName("google.com");
                return !(inetAddress.Equals(""));
            }
            catch (Exception)
            {
                return false;
            }
        }
        private bool CheckForLoggedUser()
        {
            if (BaseViewModel.Connection != null && BaseViewModel.Connection.CurrentUser != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Any license type other than Basic passes; a missing connection or user fails.
        /// </summary>
        private bool CheckForLicensedUser()
        {
            if (BaseViewModel.Connection != null && BaseViewModel.Connection.CurrentUser != null && BaseViewModel.Connection.CurrentUser.Licensing.ActiveLicenseType != ScheduleUp.Models.Licensing.LicenseType.Basic)
            {
                return true;
            }
            return false;
        }

        private void Freeze(int SleepPeriod)
        {
            for (int i = 0; i <= 4; i++)
            {
                int a = 1;
                int b = 2;
                int c = 3;
                int R = a * b;
                R = R + c;
                R = R - c;
                Thread.Sleep(SleepPeriod);
            }
        }
        /// <summary>
        /// Blocks the calling thread for 10 × SleepPeriod in total: 181 s with the default 18100
        /// ms, and 905 s, about 15 minutes, with the error value of 90500 ms.
        /// </summary>
        public void DelayService(int SleepPeriod)
        {
            Freeze(SleepPeriod);
            Freeze(SleepPeriod);
        }
        private async void DoWork()
        {
            
            // Waits about three minutes after start before the first pass.
            DelayService(TIME_DELAY_SLEEP_CONSTANT);
            while (!_isStopped)
            {
                try
                {
                    // The loop stops after 101 consecutive failed passes: the catch raises the
                    // counter to 101, and the next pass breaks here.
                    if (_numberOfErrorCounter > 100)
                    {
                        break;
                    }
                    var SendSMSMessagingPermision = await Messaging.Messaging.CheckForSendSMSPermisions();
                    if (SendSMSMessagingPermision == false)
                    {
                        // Without permission the pass only updates the notification. It still
                        // counts as a clean pass and waits the normal delay.
                        StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_No_SMS_Permissions, Resource.Drawable.baseline_sms_failed_black_36dp));
                    }
                    else 
                    {
                        DateTime now = DateTime.Now;
                        DateTime MorningTime = new DateTime(now.Year, now.Month, now.Day, 9, 00, 00);
                        DateTime EveningTime = new DateTime(now.Year, now.Month, now.Day, 21, 30, 00);
                        // Both bounds are strict, so exactly 09:00:00 and 21:30:00 fall into the
                        // night branch.
                        if (MorningTime < now && now < EveningTime)
                        {

                            // Only the first failing check is shown. With no license and roaming
                            // both true, for example, the license message appears.
                            if (!CheckForLoggedUser())
                            {
                                StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_No_Authentication, Resource.Drawable.baseline_sms_failed_black_36dp));
                            }
                            else if (!CheckForLicensedUser())
                            {
                                StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_No_License, Resource.Drawable.baseline_sms_failed_black_36dp));
                            }
                            else if (!IsGSMAvailable())
                            {
                                StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_No_GSM_Network, Resource.Drawable.ic_baseline_signal_cellular_no_sim_black_36dp));
                            }
                            else if (CheckForRoaming())
                            {
                                StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_Is_Roaming_Mode, Resource.Drawable.baseline_sms_failed_black_36dp));
                            }
                            else if (!CheckForInternetConnection())
                            {
                                StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_No_Internet_Connection, Resource.Drawable.outline_signal_wifi_off_black_36));
                            }
                            else
                            {

                                // Reloaded so that the count survives a service restart and picks
                                // up the night reset.
                                NUMBER_OF_PROCESSED_SMS = GetSharedValue("NUMBER_OF_PROCESSED_SMS");
                                TextMessage processedMessage = await GetMessage();
                                if (processedMessage != null)
                                {
                                    // Up to five attempts, with about three minutes of waiting
                                    // after each failure. The document is deleted after the loop
                                    // whether or not a send succeeded, so a message is tried at
                                    // most five times.
                                    for (int i = 0; i < 5; i++)
                                    {
                                        try
                                        {
                                            await SendMessages(processedMessage);
                                            break;
                                        }
                                        catch (Exception)
                                        {
                                            DelayService(TIME_DELAY_SLEEP_CONSTANT);
                                        }
                                    }
                                    // If the delete throws, the pass goes to the outer catch and
                                    // the document stays in Firestore, so it can be fetched again.
                                    await DeleteProcesedMessage(processedMessage);
                                }
                                // {0} becomes the current count; after three sends today the text
                                // shows 3.
                                StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_No_Of_SMS_Processed.Replace("{0}", NUMBER_OF_PROCESSED_SMS.ToString()), Resource.Drawable.baseline_sync_black_36dp));
                            }
                        }
                        else
                        {
                            // Clearing the stored count here makes each day's count start from 0.
                            // This branch then also reaches the normal delay below, so a night
                            // pass waits about six minutes.
                            StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_Nigth_Mode, Resource.Drawable.ic_outline_do_not_disturb_on_black_36dp));
                            SetSharedValue("NUMBER_OF_PROCESSED_SMS", 0);
                            DelayService(TIME_DELAY_SLEEP_CONSTANT);
                        }

                    }
                    // Reached by every pass that does not throw, including passes that sent
                    // nothing.
                    _numberOfErrorCounter = 0;
                    DelayService(TIME_DELAY_SLEEP_CONSTANT);
                }
                catch (Exception ec)
                {
                    _numberOfErrorCounter++;
                    Console.Error.WriteLine(ec.ToString());
                    Crashes.TrackError(ec, ErrorUtils.createCustomMessage("CustomErrorMessage", "Service exception: " + this.GetType().ToString() + " E_M: " + ec.ToString() + "  E_E:  " + ec.ToString()));
                    StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, CreateNotification(ApplicationMessages.SMS_Service_Error, Resource.Drawable.baseline_sms_failed_black_36dp));
                    // A failed pass waits five times longer than usual, about 15 minutes.
                    DelayService((TIME_DELAY_SLEEP_CONSTANT*5));
                }

            }
            // After the loop ends, the stop is reported with the user's id when known and the
            // foreground notification is removed. The service object itself is not stopped here.
            string userID = "no user id";
            if (BaseViewModel.Connection != null && BaseViewModel.Connection.CurrentUser != null)
            {
                userID = BaseViewModel.Connection.CurrentUser.ID;
            }
            Crashes.TrackError(new Exception("SMS Service had stopped!"), ErrorUtils.createCustomMessage("CustomErrorMessage", "Service exception: " + this.GetType().ToString() + " E_M: Service had stopped for user id: " + userID));
            StopForeground(StopForegroundFlags.Remove);
        }

        /// <summary>
        /// Runs on a worker thread and blocks for up to TIMEOUT seconds. A timeout or failure
        /// surfaces as an exception from the returned task.
        /// </summary>
        public Task<bool> DeleteProcesedMessage(TextMessage Message)
        {
            return Task.Run(() =>
            {

                DocumentReference doc = FirebaseFirestore.Instance.Collection("Messages").Document(Message.Id);
                TasksClass.Await(doc.Delete(), TIMEOUT, TimeUnit.Seconds);
                return true;
            });
        }

        /// <summary>
        /// Queries Messages for the current user's documents whose AppointmentDate equals today's
        /// local midnight as a Java Date, taking at most one. No match gives null. Any exception,
        /// including a timeout or a missing user, is reported and also gives null, so the caller
        /// cannot tell these cases apart.
        /// </summary>
        public async Task<TextMessage> GetMessage()
        {
            TextMessage toReturn = await Task.Run<TextMessage>(() =>
            {
                try
                {
                    DateTime now = DateTime.Now;
                    Date currentDate = new DateTime(now.Year, now.Month, now.Day).toJavaDate();
                    Query queryUserMessages = FirebaseFirestore.Instance.Collection("Messages").WhereEqualTo("UserID", BaseViewModel.Connection.CurrentUser.ID)
                .WhereEqualTo("AppointmentDate", currentDate).Limit((long)1);
                    var synchDataTAsk = TasksClass.Await(queryUserMessages.Get(), TIMEOUT, TimeUnit.Seconds);
                    QuerySnapshot snapshotUserMessages = synchDataTAsk as QuerySnapshot;

                    List<TextMessage> scheduleMessages = snapshotUserMessages.Documents.Select(doc =>
                    {
                        return doc.toTextMessage();
                    }).ToList<TextMessage>();
                    if (scheduleMessages.Count > 0)
                    {
                        var toRet = scheduleMessages.First<TextMessage>();
                        return toRet;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Service exception: " + this.GetType().ToString() + " E_M: " + ex.ToString() + "  E_E:  " + ex.ToString()));
                    return null;
                }

            });
            return toReturn;
        }

        /// <summary>
        /// Same as GetMessage, but matches an AppointmentDate before today; it also returns null on
        /// no match or on error.
        /// </summary>
        public async Task<TextMessage> GetUnableToProcessedMessage()
        {
            TextMessage toReturn = await Task.Run<TextMessage>(() =>
            {
                try
                {
                    DateTime now = DateTime.Now;
                    Date currentDate = new DateTime(now.Year, now.Month, now.Day).toJavaDate();
                    Query queryUserMessages = FirebaseFirestore.Instance.Collection("Messages").WhereEqualTo("UserID", BaseViewModel.Connection.CurrentUser.ID)
                .WhereLessThan("AppointmentDate", currentDate).Limit((long)1);
                    var synchDataTAsk = TasksClass.Await(queryUserMessages.Get(), TIMEOUT, TimeUnit.Seconds);
                    QuerySnapshot snapshotUserMessages = synchDataTAsk as QuerySnapshot;

                    List<TextMessage> scheduleMessages = snapshotUserMessages.Documents.Select(doc =>
                    {
                        return doc.toTextMessage();
                    }).ToList<TextMessage>();
                    if (scheduleMessages.Count > 0)
                    {
                        var toRet = scheduleMessages.First<TextMessage>();
                        return toRet;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Service exception: " + this.GetType().ToString() + " E_M: " + ex.ToString() + "  E_E:  " + ex.ToString()));
                    return null;
                }

            });
            return toReturn;
        }

        /// <summary>
        /// {5} and {6} in the stored text are replaced with the employee's name and telephone
        /// before sending. The count is raised and saved only after SendSMS returns.
        /// </summary>
        private async Task<bool> SendMessages(TextMessage Message)
        {
            try
            {
                var resultMessage = Message.MessageText.Replace("{5}", Message.EmployeeName).Replace("{6}", Message.EmployeeTelephone);
                await Messaging.Messaging.SendSMS(Message.DestinationTelephoneNumber, resultMessage);
                NUMBER_OF_PROCESSED_SMS++;
                SetSharedValue("NUMBER_OF_PROCESSED_SMS", NUMBER_OF_PROCESSED_SMS);
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Service exception: " + this.GetType().ToString() + " E_M: " + ex.ToString() + "  E_E:  " + ex.ToString()));
                // Reported, then thrown on, so the caller's loop waits and tries again.
                throw;
            }
        }

        /// <summary>
        /// Missing keys read as 0. Both preference methods use the app's default preference file.
        /// </summary>
        public int GetSharedValue(string Name)
        {
            Android.Content.ISharedPreferences prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
            return prefs.GetInt(Name, 0);
        }
        public void SetSharedValue(string Name, int NewValue)
        {
            Android.Content.ISharedPreferences prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
            Android.Content.ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutInt(Name, NewValue);
            // Apply changes the in-memory value at once and writes to disk in the background.
            editor.Apply();
        }
    }
   
}
