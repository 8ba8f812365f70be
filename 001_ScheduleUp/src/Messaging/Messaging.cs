/*
 * SMS and e-mail leave the app through Plugin.Messaging, and the SMS permission is read through
 * Plugin.Permissions. Neither send method checks permission or reports success. Each does nothing
 * when the platform says it cannot send, so the caller only learns that the task finished.
 */
using ScheduleUp.Models;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;
using ScheduleUp.Utils;
using Xamarin.Forms;

namespace ScheduleUp.Messaging
{
    /// <summary>
    /// Sends SMS through Plugin.Messaging on a worker thread, and opens the e-mail composer on the
    /// main thread.
    /// </summary>
    public class Messaging
    {

        public static Task SendSMS(String TelephoneNumber, String SMSContent)
        {
            return Task.Run(() =>
            {
                var messenger = CrossMessaging.Current.SmsMessenger;

                // When background sending is unsupported, the task completes without sending and
                // without raising an error.
                if (messenger.CanSendSmsInBackground)
                {
                    messenger.SendSmsInBackground(TelephoneNumber, SMSContent);
                }
                return;
            });
        }

        public static async Task<Boolean> CheckForSendSMSPermisions()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Sms);
            // Any status other than Granted, such as Denied or Unknown, yields false; the
            // permission is only read here, never requested.
            if (status != PermissionStatus.Granted)
                return false;
            else
                return true;
        }

        public static Task SendEmail(String EmailAddress, String Subject, String EmailBody)
        {
            return Device.InvokeOnMainThreadAsync(() => 
            {
                var messenger = CrossMessaging.Current.EmailMessenger;

                // The same silent skip applies: with no usable e-mail client the task still
                // completes normally.
                if (messenger.CanSendEmail)
                {
                    messenger.SendEmail(EmailAddress, Subject, EmailBody);
                }

                return;
            });          
        }
    }
}
