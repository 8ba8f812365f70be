// Stand-in for Plugin.Messaging on the stand-in phone: every SMS, e-mail and call is recorded in
// CrossMessaging.Current.Sent (tests read it) and printed; nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public class SentMessage
    {
        public string Kind { get; set; }   // "SMS", "Email" or "Call"
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool InBackground { get; set; }
    }

    public class CrossMessaging
    {
        public static CrossMessaging Current { get; } = new CrossMessaging();

        public List<SentMessage> Sent { get; } = new List<SentMessage>();
        public SmsTask SmsMessenger { get; }
        public EmailTask EmailMessenger { get; }
        public PhoneCallTask PhoneDialer { get; }

        CrossMessaging()
        {
            SmsMessenger = new SmsTask(this);
            EmailMessenger = new EmailTask(this);
            PhoneDialer = new PhoneCallTask(this);
        }

        internal void Record(SentMessage message)
        {
            lock (Sent) Sent.Add(message);
            Console.WriteLine($"{message.Kind}{(message.InBackground ? " (background)" : "")} to {message.To}: {message.Subject}{(message.Subject == null ? "" : ": ")}{message.Body}");
        }
    }

    public class SmsTask
    {
        readonly CrossMessaging owner;
        internal SmsTask(CrossMessaging owner) => this.owner = owner;

        /// <summary>
        /// These flags are settable and true by default so tests can switch them, whereas the
        /// library's Can flags are read-only and report what the device can do.
        /// </summary>
        public bool CanSendSms { get; set; } = true;
        public bool CanSendSmsInBackground { get; set; } = true;

        public void SendSms(string recipient, string message) =>
            owner.Record(new SentMessage { Kind = "SMS", To = recipient, Body = message });

        public void SendSmsInBackground(string recipient, string message) =>
            owner.Record(new SentMessage { Kind = "SMS", To = recipient, Body = message, InBackground = true });
    }

    public class EmailTask
    {
        readonly CrossMessaging owner;
        internal EmailTask(CrossMessaging owner) => this.owner = owner;

        public bool CanSendEmail { get; set; } = true;

        public void SendEmail(string to, string subject, string message) =>
            owner.Record(new SentMessage { Kind = "Email", To = to, Subject = subject, Body = message });
    }

    public class PhoneCallTask
    {
        readonly CrossMessaging owner;
        internal PhoneCallTask(CrossMessaging owner) => this.owner = owner;

        public bool CanMakePhoneCall { get; set; } = true;

        public void MakePhoneCall(string number) =>
            owner.Record(new SentMessage { Kind = "Call", To = number });
    }
}
