/*
 * Exercises the text-message flow. It covers reviewing and sending today's queued messages from
 * the messages page, and the background SMSService that My Account's switch starts and stops. It
 * also covers the reminder notification posted after boot and how the saved templates are filled
 * in when an appointment queues its texts. Messages are queued through AppHarness, while sends are
 * read from the messaging plugin's Sent list and notifications from NotificationManager. Several
 * checks depend on the clock, and the tests branch on the time of day instead of fixing it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Plugin.Messaging;
using ScheduleUp.Droid;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Forms;
using Xunit;

namespace ScheduleUp.Tests
{
    public class MessagesTests
    {
        /// <summary>
        /// Reads the Sent list under a lock on that list, so the search does not overlap with
        /// writers that lock it too.
        /// </summary>
        static bool Sent(string to, string body) { lock (CrossMessaging.Current.Sent) return CrossMessaging.Current.Sent.Any(s => s.To == to && s.Body == body); }

        [Fact]
        public void TodaysMessagesAreReviewedSentByHandAndDeleted()
        {
            AppHarness.RegisterOwner();
            // Two messages for today and one for tomorrow are queued, and only today's two appear
            // on the page. Placeholders {5} and {6} stay in the stored text and are expected to be
            // filled with the owner's name and number only when the message is sent.
            var first = AppHarness.QueueMessage(DateTime.Today, "See you at 10, call {5} at {6}", "0700002401");
            var second = AppHarness.QueueMessage(DateTime.Today, "Second", "0700002402");
            AppHarness.QueueMessage(DateTime.Today.AddDays(1), "Tomorrow");
            var page = (MessagesPage)AppHarness.OpenMenu(MenuItemType.Messages);
            var list = AppHarness.Find<CollectionView>(page);
            var shown = ((MessagesViewModel)page.BindingContext).MessagesGrouped.SelectMany(g => g).ToList();
            Assert.Equal(new[] { "Second", "See you at 10, call {5} at {6}" }, shown.Select(m => m.MessageText).OrderBy(t => t));

            // Sending with nothing selected must show the no-selection dialog.
            AppHarness.PressToolbarItem(page, "baseline_send");
            Assert.Equal(ApplicationMessages.Screen_Messages_NoMessageSelected, AppHarness.ShownDialogs().Last().Message);

            // Selecting the first message and sending it must hand the filled text to the
            // messaging plugin under that message's telephone number.
            list.SelectedItem = shown.First(m => m.Id == first.Id);
            AppHarness.PressToolbarItem(page, "baseline_send");
            Assert.True(Sent("0700002401", "See you at 10, call Ana Pop at 0711111111"));

            list.SelectedItem = shown.First(m => m.Id == second.Id);
            // Deleting the second message must remove it from Firestore and from the grouped list,
            // leaving only the first.
            AppHarness.PressToolbarItem(page, "baseline_delete");
            Assert.False(AppHarness.MessageExists(second.Id));
            Assert.Equal(new[] { first.Id }, ((MessagesViewModel)page.BindingContext).MessagesGrouped.SelectMany(g => g).Select(m => m.Id));
        }

        [Fact]
        public void TheMyAccountSwitchRunsTheServiceThatSendsTodaysMessageInTheDaytimeWindow()
        {
            AppHarness.RegisterOwner();
            // The service's private static field is set to 10 by reflection for this test. The
            // finally block writes 18100 into it, since a static field outlives the test.
            var pause = typeof(SMSService).GetField("TIME_DELAY_SLEEP_CONSTANT", BindingFlags.NonPublic | BindingFlags.Static);
            pause.SetValue(null, 10);
            try
            {
                // A new owner's switch is on, so opening My Account starts the service; off, then on, starts a new one.
                var serviceSwitch = AppHarness.FindInTable<Switch>(AppHarness.OpenMenu(MenuItemType.MyAccount));
                serviceSwitch.IsToggled = false;
                AppHarness.Run();
                // The message is queued while the switch is off, so the service started by turning
                // the switch on again is the one that has to find it.
                var message = AppHarness.QueueMessage(DateTime.Today, "Reminder from {5}, {6}", "0700002501");
                serviceSwitch.IsToggled = true;
                AppHarness.Run();

                // The expected outcome depends on the clock. Strictly between 09:00 and 21:30 the
                // message must be sent and deleted. At any other time, for example 22:00, only the
                // night-mode notification is expected, and the message must remain.
                var now = DateTime.Now.TimeOfDay;
                if (now > new TimeSpan(9, 0, 0) && now < new TimeSpan(21, 30, 0))
                {
                    AppHarness.WaitFor(() => !AppHarness.MessageExists(message.Id), "the pass to send and delete the message");
                    Assert.True(Sent("0700002501", "Reminder from Ana Pop, 0711111111"));
                }
                else
                {
                    AppHarness.WaitFor(() => NotificationManager.Active.TryGetValue(SMSService.SERVICE_RUNNING_NOTIFICATION_ID, out var n) && n.Text == ApplicationMessages.SMS_Service_Nigth_Mode, "night mode");
                    Assert.True(AppHarness.MessageExists(message.Id));
                }

                // Turning the switch off must remove the running-service notification, and the
                // test waits for this rather than checking at once.
                serviceSwitch.IsToggled = false;
                AppHarness.Run();
                AppHarness.WaitFor(() => !NotificationManager.Active.ContainsKey(SMSService.SERVICE_RUNNING_NOTIFICATION_ID), "the service to stop");
            }
            finally { pause.SetValue(null, 18100); }
        }

        [Fact]
        public void TheServicePicksTodaysMessageOfTheSignedInUser()
        {
            AppHarness.RegisterOwner();
            AppHarness.QueueMessage(DateTime.Today.AddDays(-1), "Yesterday");
            AppHarness.QueueMessage(DateTime.Today.AddDays(1), "Tomorrow");
            AppHarness.QueueMessage(DateTime.Today, "Someone else's", userId: "another-user");
            // GetMessage must pass over yesterday's, tomorrow's and another user's messages,
            // returning null, and then return the one queued for today by the signed-in user.
            var service = new SMSService();
            Assert.Null(Task.Run(() => service.GetMessage()).Result);

            var today = AppHarness.QueueMessage(DateTime.Today, "Today");
            Assert.Equal(today.Id, Task.Run(() => service.GetMessage()).Result.Id);
        }

        [Fact]
        public void AfterTheBootTheReminderIsPostedOnceInEachWindow()
        {
            AppHarness.RegisterOwner();
            int Reminders() { lock (NotificationManager.Posted) return NotificationManager.Posted.Count(p => p.Notification.Title == ApplicationMessages.Notify_Title && p.Notification.Text == ApplicationMessages.Notify_Message); }
            var before = Reminders();
            var now = DateTime.Now.TimeOfDay;
            // Each reminder window starts at 9, 14 or 19 o'clock and lasts an hour and a half. At
            // 14:45 one reminder is expected; at 16:00, none.
            var inAWindow = new[] { 9, 14, 19 }.Any(hour => now >= TimeSpan.FromHours(hour) && now < TimeSpan.FromHours(hour + 1.5));

            // The phone starts twice, as the host delivers its start.
            ScheduleUp.AndroidHost.Program.Boot();
            // Booting twice in a window must still add at most one reminder, so the second start
            // may not post it again.
            ScheduleUp.AndroidHost.Program.Boot();
            Assert.Equal(inAWindow ? 1 : 0, Reminders() - before);
        }

        /// <summary>
        /// Adds an appointment three days ahead and waits until the harness holds more queued texts
        /// than before, then returns all of them. Callers search the result with Contains, since
        /// earlier texts are still in it.
        /// </summary>
        static string[] QueueAppointmentTexts()
        {
            var before = AppHarness.QueuedTexts().Length;
            var appointment = new Appointment { AppointmentDate = DateTime.Today.AddDays(3), StartTime = new TimeSpan(10, 0, 0), StopTime = new TimeSpan(11, 0, 0),
                Telephone = "0700002701", ClientOrCompanyName = "Ion", Price = "50", UserAssociatedWithEmployeeID = BaseViewModel.Connection.CurrentUser.ID };
            Task.Run(() => DependencyService.Get<IAppointmentStore>().AddItemAsync(appointment)).Wait();
            AppHarness.WaitFor(() => AppHarness.QueuedTexts().Length > before, "the appointment's messages");
            return AppHarness.QueuedTexts();
        }

        // The owner's first company, named as MainPage names it.
        static string Company => new Client { Type = ClientType.Company, FirstName = string.Format(ApplicationMessages.Screen_NewBusinesses_MyCompany, BaseViewModel.Connection.CurrentUser.DisplayName) }.ClientOrCompanyName;

        [Fact]
        public void TheSavedTemplateIsTheOneQueuedMessagesUseAndTheDefaultComesBack()
        {
            AppHarness.RegisterOwner();
            var myAccount = AppHarness.OpenMenu(MenuItemType.MyAccount);
            // The path runs My Account, then the SMS format page, then the reminder edit page.
            // Tapping the company-name cell appends that placeholder to the editor text.
            AppHarness.TapCell(myAccount, ApplicationMessages.Screen_MyAccount_ViewSMSMessagesFormat);
            AppHarness.TapCell(AppHarness.Current, ApplicationMessages.Screen_MyAccount_SMSReminderEdit);
            var edit = AppHarness.CurrentPage<SmsFormatEdit>();
            AppHarness.FindInTable<Editor>(edit).Text = "Hello from ";
            AppHarness.TapCell(edit, ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName);
            AppHarness.PressToolbarItem(edit, "baseline_save");

            var overview = AppHarness.CurrentPage<SmsFormat>();
            Assert.Equal("Hello from " + ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName, ((SmsFormatViewModel)overview.BindingContext).ReminderMessage);
            // The overview shows the cell's label where the user record stores {3}, and a queued
            // reminder has the company name in that spot.
            Assert.Equal("Hello from {3}", Stored().MessageForAppointmentReminder);
            // The appointment's reminder carries the edited template, its confirmation the default one.
            Assert.Contains("Hello from " + Company, QueueAppointmentTexts());

            AppHarness.TapCell(overview, ApplicationMessages.Screen_MyAccount_SMSReminderEdit);
            // Deleting on the edit page must put the default reminder template back in the stored
            // user.
            AppHarness.PressToolbarItem(AppHarness.CurrentPage<SmsFormatEdit>(), "baseline_delete");
            AppHarness.CurrentPage<SmsFormat>();
            Assert.Equal(ApplicationMessages.Screen_Appointment_Appointment_Message, Stored().MessageForAppointmentReminder);
        }

        static ScheduleUp.Models.Authentication.AuthenticatedUser Stored() => ScheduleUp.Droid.Extensions.FirestoreConverters.toAuthenticatedUser((Firebase.Firestore.DocumentSnapshot)
            Android.Gms.Tasks.TasksClass.Await(Firebase.Firestore.FirebaseFirestore.Instance.Collection("Users").Document(BaseViewModel.Connection.CurrentUser.ID).Get()));

        [Fact]
        public void AQueuedTemplateFillsTheAppointmentsPlaceholdersAndKeepsTheEmployeesForSending()
        {
            AppHarness.RegisterOwner();
            // A template made only of placeholders 0 to 7, split by bars, shows what each one
            // becomes at queue time. The order is long weekday, SMS date, time range, company,
            // default address, {5} and {6} left as they are, and the price 50.
            BaseViewModel.Connection.CurrentUser.MessageForAppointmentConfirmation = "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}";
            var day = DateTime.Today.AddDays(3);
            // The expected date text comes from the Appointment formatter, so the assertion does
            // not hard-code a date format.
            var date = new Appointment { AppointmentDate = day }.GetFormattedAppointmentDateForSMS;
            Assert.Contains($"{ApplicationMessages.Model_Appointment_Weekdays_Long[(int)day.DayOfWeek]}|{date}|10:00 - 11:00|{Company}|{ApplicationMessages.DefaultAddress}|{{5}}|{{6}}|50",
                QueueAppointmentTexts());
        }
    }
}
