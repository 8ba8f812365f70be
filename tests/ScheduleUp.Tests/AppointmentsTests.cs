/*
 * Drives the appointment screens end to end through AppHarness. Each fact registers a fresh owner,
 * then books either straight into the app's IAppointmentStore with Book or through the detail
 * page, and checks the week tabs, the month schedule, the stored records and the queued text
 * messages. Book and Check read BaseViewModel.SelectedEmployee and BaseViewModel.Connection, so
 * RegisterOwner must run before them. The two recurrence tests work on bare Appointment objects
 * and start no app at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using H = ScheduleUp.Tests.AppHarness;

namespace ScheduleUp.Tests
{
    public class AppointmentsTests
    {
        /// <summary>
        /// Picks the localized long month name by index d.Month - 1, so March gives index 2 and
        /// Month_Long_3. The resources are read at call time, so the name follows
        /// ApplicationMessages.SelectedLanguage, which AppHarness.Start resets to English.
        /// </summary>
        static string MonthName(DateTime d) =>
            new[] { ApplicationMessages.Month_Long_1, ApplicationMessages.Month_Long_2, ApplicationMessages.Month_Long_3, ApplicationMessages.Month_Long_4,
                    ApplicationMessages.Month_Long_5, ApplicationMessages.Month_Long_6, ApplicationMessages.Month_Long_7, ApplicationMessages.Month_Long_8,
                    ApplicationMessages.Month_Long_9, ApplicationMessages.Month_Long_10, ApplicationMessages.Month_Long_11, ApplicationMessages.Month_Long_12 }[d.Month - 1];

        /// <summary>
        /// Reads tab i's appointments from the DaySchedule it is bound to and copies them into a
        /// list, so the test keeps a fixed view even if the page reloads later.
        /// </summary>
        static List<Appointment> Tab(AppointmentsPage week, int i) => ((DaySchedule)week.Children[i].BindingContext).Appointments.ToList();

        [Fact]
        public void TheWeekShowsADayPerTabAndJumpsToAnotherDate()
        {
            H.RegisterOwner();
            var week = H.WeekPage;
            var vm = (AppointmentViewModel)week.BindingContext;
            // A week is seven tabs, one per day. The page title is the month name alone, while the
            // view model's label adds the year.
            Assert.Equal(7, week.Children.Count);
            Assert.Equal(MonthName(DateTime.Today), week.Title);
            Assert.Equal(MonthName(DateTime.Today) + " " + DateTime.Today.Year, vm.MonthAndYear);

            // A swipe to the third tab moves the selected day (where the add button books) two days on, and reloads.
            var booked = Book(DateTime.Today.AddDays(1), 9);
            // Only the selected day moves. Tab 1 still holds tomorrow's booking and tabs 2 to 6
            // are empty, so the week itself was not shifted.
            ShowTab(week, 2);
            Assert.Equal(DateTime.Today.AddDays(2), vm.SelectedDate);
            Assert.Equal(booked.Id, Tab(week, 1).Single().Id);
            Assert.All(Enumerable.Range(2, 5), i => Assert.Empty(Tab(week, i)));

            // The month label opens the calendar; a day picked there starts the week.
            var target = DateTime.Today.AddDays(40);
            // The label is looked up by its text, which must equal MonthAndYear. Tapping it pushes
            // the SelectDate page.
            H.TapView(H.Find<Label>(NavigationPage.GetTitleView(week), l => l.Text == vm.MonthAndYear));
            H.Find<SfCalendar>(H.CurrentPage<SelectDate>()).Tap(target.AddHours(9));
            H.Run();
            Assert.Same(week, H.WeekPage);
            // The same page object is reused and its first tab becomes current. All seven tabs are
            // empty because tomorrow's booking lies 39 days before the new week start.
            Assert.Same(week.Children[0], week.CurrentPage);
            Assert.Equal(target, vm.StartOfWeekDate);
            Assert.Equal(MonthName(target) + " " + target.Year, vm.MonthAndYear);
            Assert.All(Enumerable.Range(0, 7), i => Assert.Empty(Tab(week, i)));
        }

        [Fact]
        public void AnOwnerBooksAClientForAServiceAndTheTextsAreQueued()
        {
            H.RegisterOwner();
            // A random six-digit tail gives each client its own number, so QueuedMessages finds
            // only this test's texts.
            var client = H.AddClient("Ion", "0722" + new Random().Next(100000, 999999));
            var week = H.WeekPage;
            // Tab 3 makes today plus 3 the selected day, which is the date the add button books on
            // (checked at 209).
            ShowTab(week, 3);

            // The add button leads through client selection, then service selection (one service
            // ticked), and then to the detail page.
            H.Fab(week);
            var clients = H.CurrentPage<ClientsPage>();
            H.Tap(H.Find<SelectableItemsView>(clients), clients.ViewModel.Clients.Single(c => c.Id == client.Id));
            var services = H.CurrentPage<ServicesPage>();
            services.ViewModel.AvailableServices.Single().IsMultipleServiceSelected = true;
            H.Fab(services);

            var detail = H.CurrentPage<AppointmentDetailPage>();
            var day = DateTime.Today.AddDays(3);
            Assert.Equal(day, detail.ViewModel.Item.AppointmentDate);
            Assert.Equal("Ion Test", detail.ViewModel.Item.ClientOrCompanyName);
            Assert.Equal("100", detail.ViewModel.Item.Price);
            var times = H.Descendants(detail).OfType<TimePicker>().ToList();
            // Setting the start to 10:00 moves the stop to 10:30, a 30-minute slot, as the next
            // assert shows.
            times[0].Time = new TimeSpan(10, 0, 0);
            Assert.Equal(new TimeSpan(10, 30, 0), times[1].Time);

            // The harmless mistake: a stop before the start is refused and nothing is stored.
            times[1].Time = new TimeSpan(9, 0, 0);
            H.PressToolbarItem(detail, "save");
            // A refused save leaves the detail page on top and shows the invalid-time message in a
            // dialog.
            Assert.Equal(ApplicationMessages.Screen_AppointmentDetail_Invalid_Time_Selection, Dialogs.Last.Message);
            Assert.Same(detail, H.Current);

            times[1].Time = new TimeSpan(11, 0, 0);
            H.PressToolbarItem(detail, "save");
            Assert.Same(week, H.WeekPage);
            var stored = H.StoredAppointments().Single(a => a.ClientID == client.Id);
            // The stored record keeps the day and the corrected 10:00 to 11:00 times.
            Assert.Equal((day, new TimeSpan(10, 0, 0), new TimeSpan(11, 0, 0)), (stored.AppointmentDate, stored.StartTime, stored.StopTime));
            Assert.Contains(Tab(week, 3), a => a.Id == stored.Id);

            var messages = H.QueuedMessages(client.TelephoneNumber);
            // Both types are sorted before comparing, so the order in which they were queued does
            // not matter. The reminder is dated the day before the appointment.
            Assert.Equal(new[] { MessageType.Confirmation, MessageType.Reminder }, messages.Select(m => m.MessageType).OrderBy(t => t));
            Assert.Equal(day.AddDays(-1), messages.Single(m => m.MessageType == MessageType.Reminder).AppointmentDate);
        }

        /// <summary>An appointment of the owner's employee kept through the app's store (as a booking made earlier).</summary>
        static Appointment Book(DateTime day, int hour, Client client = null, Action<Appointment> more = null)
        {
            // A booking for the selected employee under the signed-in user, priced and paid at 50.
            // With no client, the name is "Walk-in" and the telephone and client id stay null.
            var a = new Appointment { AppointmentDate = day, EmployeeID = BaseViewModel.SelectedEmployee.Id, ServiceDescription = "Cut",
                                      UserAssociatedWithEmployeeID = BaseViewModel.Connection.CurrentUser.ID, Price = "50", AmountPaid = "50",
                                      ClientOrCompanyName = client?.ClientOrCompanyName ?? "Walk-in", Telephone = client?.TelephoneNumber, ClientID = client?.Id };
            // Every booking is a 30-minute slot starting on the hour, e.g. hour 14 gives 14:00 to
            // 14:30.
            a.StartTime = new TimeSpan(hour, 0, 0);
            a.StopTime = new TimeSpan(hour, 30, 0);
            // The caller's changes run before the snapshots are built, so recurrence or holiday
            // fields set there shape the occurrences.
            more?.Invoke(a);
            a.BuildAppointmentSnapshots();
            // The store's AddItemAsync task is handed to H.Off, as every store and validation call
            // in these tests is.
            H.Off(() => DependencyService.Get<ScheduleUp.Services.IAppointmentStore>().AddItemAsync(a));
            return a;
        }

        static void ShowTab(AppointmentsPage week, int i)
        {
            // Setting CurrentPage acts as a swipe. Run then drains the main thread so the reload
            // it starts is done before the asserts.
            week.CurrentPage = week.Children[i];
            H.Run();
        }

        [Fact]
        public void TheMonthShowsItsSixWeeksAndTheRecurringAppointments()
        {
            H.RegisterOwner();
            // A recurring booking that began 14 days ago and runs until today plus 100, so it
            // crosses the whole month view.
            var weekly = Book(DateTime.Today.AddDays(-14), 12, null, a => { a.IsRecursive = true; a.HolidayEndDate = DateTime.Today.AddDays(100); });
            var later = Book(DateTime.Today.AddDays(60), 9);

            H.OpenMenu(MenuItemType.AppointmentsPerMonth);
            var month = H.CurrentPage<AppointmentsMonthPage>();
            var schedule = H.Find<Syncfusion.SfSchedule.XForms.SfSchedule>(month);
            // The schedule is moved to the current month explicitly. Run lets its data load before
            // DataSource is read.
            schedule.ShowMonth(DateTime.Today);
            H.Run();

            // The view starts on the Sunday on or before the 1st. For example, if the 1st is a
            // Wednesday, DayOfWeek is 3 and first goes back three days.
            var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            first = first.AddDays(-(int)first.DayOfWeek);
            var shown = schedule.DataSource.Cast<Appointment>().ToList();
            Assert.Equal(MonthName(DateTime.Today) + " " + DateTime.Today.Year, month.ViewModel.MonthAndYear);
            // Besides the bookings, the schedule holds an entry described by
            // TestAppointmentMessage, dated today at its own start time.
            Assert.Contains(shown, a => a.ServiceDescription == ApplicationMessages.TestAppointmentMessage && a.From == DateTime.Today.Add(a.StartTime));
            // Today plus 60 always lies past the 42 days shown, since first is at most today and
            // first plus 42 is at most today plus 42.
            Assert.DoesNotContain(shown, a => a.Id == later.Id);
            // Every occurrence between the day before first and first plus 42 must appear once, in
            // date order.
            Assert.Equal(weekly.AppointmentsSnapshots.Select(s => s.AppointmentDate).Where(d => d >= first.AddDays(-1) && d <= first.AddDays(42)),
                         shown.Where(a => a.Id == weekly.Id).Select(a => a.AppointmentDate).OrderBy(d => d));

            // A tap on today opens its appointments inline; the add button then books on that day.
            var style = schedule.TapCell(DateTime.Today);
            Assert.Equal(Color.White, style.TextColor);
            Assert.Equal(DateTime.Today, month.ViewModel.UserSelectedDate);
            // Tapping today's inline occurrence opens the detail page for that one occurrence,
            // dated today rather than on the series' first day.
            schedule.TapInlineAppointment(shown.Single(a => a.Id == weekly.Id && a.AppointmentDate == DateTime.Today));
            Assert.Equal((weekly.Id, DateTime.Today), (H.CurrentPage<AppointmentDetailPage>().ViewModel.Item.Id, H.CurrentPage<AppointmentDetailPage>().ViewModel.Item.AppointmentDate));
        }
    
        /// <summary>
        /// After 21:00 texts are dated tomorrow, otherwise today. At 21:30 it gives tomorrow; at
        /// exactly 21:00:00 the comparison is not greater, so today.
        /// </summary>
        static DateTime TextDay => new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second) > new TimeSpan(21, 0, 0) ? DateTime.Today.AddDays(1) : DateTime.Today;

        [Fact]
        public void AnOwnerReschedulesRecordsAPaymentAndCancels()
        {
            H.RegisterOwner();
            var client = H.AddClient("Maria", "0733" + new Random().Next(100000, 999999));
            var booked = Book(DateTime.Today.AddDays(2), 14, client);
            var week = H.WeekPage;
            ShowTab(week, 2);

            H.Tap(H.Find<SelectableItemsView>(week.Children[2]), Tab(week, 2).Single(a => a.Id == booked.Id));
            var detail = H.CurrentPage<AppointmentDetailPage>();
            var day = DateTime.Today.AddDays(4);
            // The first DatePicker is the appointment date; moving it from today plus 2 to today
            // plus 4 reschedules the booking.
            H.Descendants(detail).OfType<DatePicker>().First().Date = day;
            H.Descendants(detail).OfType<Entry>().ElementAt(1).Text = "20";   // the amount still due
            H.PressToolbarItem(detail, "save");
            Assert.Same(week, H.WeekPage);
            var stored = H.StoredAppointments().Single(a => a.Id == booked.Id);
            Assert.Equal((day, "20"), (stored.AppointmentDate, stored.AmountPaid));
            var texts = H.QueuedMessages(client.TelephoneNumber);
            // Rescheduling leaves exactly two texts for the number, and the reminder follows the
            // new day.
            Assert.Equal(2, texts.Count);
            Assert.Equal(day.AddDays(-1), texts.Single(m => m.MessageType == MessageType.Reminder).AppointmentDate);

            // The moved booking now appears on tab 4, today plus 4.
            ShowTab(week, 4);
            H.Tap(H.Find<SelectableItemsView>(week.Children[4]), Tab(week, 4).Single(a => a.Id == booked.Id));
            detail = H.CurrentPage<AppointmentDetailPage>();
            // The harmless mistake: the delete is not confirmed, so nothing goes.
            H.Answer(d => d.Cancel ?? d.Accept);
            H.PressToolbarItem(detail, "delete");
            Assert.Single(H.StoredAppointments(), a => a.Id == booked.Id);

            H.Answer(d => d.Accept);
            H.PressToolbarItem(detail, "delete");
            Assert.Same(week, H.WeekPage);
            Assert.DoesNotContain(H.StoredAppointments(), a => a.Id == booked.Id);
            // After the confirmed delete, the client's queue holds a single text, the
            // cancellation, dated TextDay.
            var cancel = H.QueuedMessages(client.TelephoneNumber).Single();
            Assert.Equal((MessageType.Cancelation, TextDay), (cancel.MessageType, cancel.AppointmentDate));
        }

        [Fact]
        public void AnOwnerMakesAnAppointmentWeeklyThenCancelsOneAndAllLaterOnes()
        {
            H.RegisterOwner();
            var booked = Book(DateTime.Today.AddDays(1), 16);
            var week = H.WeekPage;
            ShowTab(week, 1);
            H.Tap(H.Find<SelectableItemsView>(week.Children[1]), Tab(week, 1).Single(a => a.Id == booked.Id));
            var detail = H.CurrentPage<AppointmentDetailPage>();
            // Tapping the no-repeat label turns repetition on.
            H.TapView(H.Find<Label>(detail, l => l.Text == ApplicationMessages.Screen_AppointmentDetails_NoRepeatMessage));
            Assert.Equal(1, H.Find<Picker>(detail).SelectedIndex);   // weeks
            // The last DatePicker is the end of the series. Weekly from today plus 1 until today
            // plus 22 gives days 1, 8, 15 and 22, the end day included.
            H.Descendants(detail).OfType<DatePicker>().Last().Date = DateTime.Today.AddDays(22);
            H.PressToolbarItem(detail, "save");
            var days = H.StoredAppointments().Single(a => a.Id == booked.Id).AppointmentsSnapshots.Select(s => (s.AppointmentDate - DateTime.Today).Days);
            Assert.Equal(new[] { 1, 8, 15, 22 }, days);

            // Picks day inDays in the calendar, so the week starts there and the occurrence sits
            // on tab 0, then opens it and deletes with the given answer.
            void Cancel(int inDays, Func<Dialog, string> answer)
            {
                H.TapView(H.Find<Label>(NavigationPage.GetTitleView(week)));
                H.Find<SfCalendar>(H.CurrentPage<SelectDate>()).Tap(DateTime.Today.AddDays(inDays));
                H.Run();
                H.Tap(H.Find<SelectableItemsView>(week.Children[0]), Tab(week, 0).Single(a => a.Id == booked.Id));
                H.Answer(answer);
                H.PressToolbarItem(H.CurrentPage<AppointmentDetailPage>(), "delete");
            }
            // The dialog whose Cancel reads "just this one" is answered that way, so only day 8
            // goes. Any other dialog is accepted.
            Cancel(8, d => d.Cancel == ApplicationMessages.Screen_AppointmentDetails_DeleteFutureRecursiveAppointments_JustThisOne ? d.Cancel : d.Accept);
            Assert.Equal(new[] { 1, 15, 22 }, H.StoredAppointments().Single(a => a.Id == booked.Id).AppointmentsSnapshots.Select(s => (s.AppointmentDate - DateTime.Today).Days));
            // Accepting the recurring delete on day 15 removes that occurrence and every later
            // one, so only day 1 is left, and the series still starts on day 1.
            Cancel(15, d => d.Accept);
            var left = H.StoredAppointments().Single(a => a.Id == booked.Id);
            Assert.Equal(new[] { 1 }, left.AppointmentsSnapshots.Select(s => (s.AppointmentDate - DateTime.Today).Days));
            Assert.Equal(DateTime.Today.AddDays(1), left.AppointmentDate);
        }
    
        /// <summary>What AppointmentDetailPage's save finds wrong with a new booking of the owner on this day and time.</summary>
        static List<(ValidationResultType, string)> Check(DateTime day, int fromHour, int fromMinute, int toHour, int toMinute)
        {
            // The appointment is built but not stored, so the only other bookings validation can
            // see are those Book added.
            var a = new Appointment { AppointmentDate = day, EmployeeID = BaseViewModel.SelectedEmployee.Id, ClientOrCompanyName = "New" };
            a.StartTime = new TimeSpan(fromHour, fromMinute, 0);
            a.StopTime = new TimeSpan(toHour, toMinute, 0);
            var vm = new AppointmentDetailViewModel(a, true, false);
            // ValidateModel's task runs through H.Off. Each message is reduced to its type and
            // text so the asserts can compare tuples.
            return H.Off(() => vm.ValidateModel(true)).Select(m => (m.MessageType, m.MessageText)).ToList();
        }

        [Fact]
        public void ABookingIsRefusedOnAHolidayTooFarBackOrOverTheBasicCapAndWarnedOfOverlapsAndPastDays()
        {
            // The owner's e-mail had a trial that has ended, so the owner is on Basic, which caps the appointments of a day.
            H.RegisterOwner(earlierTrialDaysLeft: -1);
            var today = DateTime.Today;
            // A holiday from today plus 3 to today plus 6. The hour does not matter for a holiday.
            Book(today.AddDays(3), 0, null, a => { a.IsHoliday = true; a.HolidayEndDate = today.AddDays(6); });
            Book(today.AddDays(10), 10);   // 10:00 - 10:30
            var error = ValidationResultType.Error;
            var warning = ValidationResultType.Warning;

            // Day 5 falls inside the holiday and is refused. Day 7 is after its end and passes.
            Assert.Equal(new[] { (error, ApplicationMessages.Screen_AppointmentDetail_Invalid_HolidayTime) }, Check(today.AddDays(5), 9, 0, 10, 0));
            Assert.Empty(Check(today.AddDays(7), 9, 0, 10, 0));
            // A 10:15 to 11:00 booking overlaps 10:00 to 10:30, which gives a warning quoting the
            // existing range, not an error.
            Assert.Equal(new[] { (warning, string.Format(ApplicationMessages.Screen_AppointmentDetail_OverlapAppointments, "10:00 - 10:30")) },
                         Check(today.AddDays(10), 10, 15, 11, 0));
            Assert.Empty(Check(today.AddDays(10), 10, 30, 11, 0));   // touching is no overlap
            // A past day only warns, but 40 days back is refused outright.
            Assert.Equal(new[] { (warning, ApplicationMessages.Screen_AppointmentDetail_Invalid_Date_Selection) }, Check(today.AddDays(-1), 9, 0, 10, 0));
            Assert.Contains((error, ApplicationMessages.Screen_AppointmentDetail_LimitDateExceeded), Check(today.AddDays(-40), 9, 0, 10, 0));
            Assert.Contains((error, ApplicationMessages.Screen_AppointmentDetail_Invalid_Time_Selection), Check(today.AddDays(7), 11, 0, 10, 0));

            // With two bookings on day 10, a third there is refused under Basic, while day 11,
            // still empty, passes.
            Book(today.AddDays(10), 14);
            Assert.Empty(Check(today.AddDays(11), 9, 0, 10, 0));
            Assert.Equal(new[] { (error, ApplicationMessages.Screen_AppointmentDetail_ExeddedTheNumberOfAppointmentsForToday) }, Check(today.AddDays(10), 16, 0, 17, 0));
        }

        /// <summary>
        /// repeatType 0 to 3 step by days, weeks, months and years, and the end date is included,
        /// e.g. every 2 days from 10 to 16 March gives 10, 12, 14 and 16. A non-numeric interval
        /// such as "x" leaves only the first day.
        /// </summary>
        [Theory]
        [InlineData(0, "2", "2030-03-16", "2030-03-10 2030-03-12 2030-03-14 2030-03-16")]
        [InlineData(1, "1", "2030-03-30", "2030-03-10 2030-03-17 2030-03-24")]
        [InlineData(1, "2", "2030-04-06", "2030-03-10 2030-03-24")]
        [InlineData(2, "1", "2030-06-10", "2030-03-10 2030-04-10 2030-05-10 2030-06-10")]
        [InlineData(3, "1", "2032-03-10", "2030-03-10 2031-03-10 2032-03-10")]
        [InlineData(1, "x", "2030-06-10", "2030-03-10")]
        public void ARecurringAppointmentExpandsToOneOccurrenceEachIntervalUntilItsEnd(int repeatType, string interval, string until, string expected)
        {
            var a = new Appointment { AppointmentDate = new DateTime(2030, 3, 10), IsRecursive = true, SelectedRepetitonTypeIndex = repeatType,
                                      RepetitionInterval = interval, HolidayEndDate = DateTime.Parse(until), Price = "30", AmountPaid = "30" };
            a.BuildAppointmentSnapshots();
            Assert.Equal(expected, string.Join(" ", a.AppointmentsSnapshots.Select(s => s.AppointmentDate.ToString("yyyy-MM-dd"))));

            // The occurrences of a range are copies on their own day; the series keeps its first day.
            var inRange = a.GetSnapshots(new DateTime(2030, 3, 11), DateTime.Parse(until));
            Assert.Equal(a.AppointmentsSnapshots.Skip(1).Select(s => s.AppointmentDate), inRange.Select(o => o.AppointmentDate));
            Assert.Equal(new DateTime(2030, 3, 10), a.AppointmentDate);
        }

        [Fact]
        public void AMonthlyOrYearlyAppointmentKeepsTheDayItStartedOn()
        {
            string Occurrences(DateTime start, int repeatType, DateTime until)
            {
                var a = new Appointment { AppointmentDate = start, IsRecursive = true, SelectedRepetitonTypeIndex = repeatType, RepetitionInterval = "1", HolidayEndDate = until };
                a.BuildAppointmentSnapshots();
                return string.Join(" ", a.AppointmentsSnapshots.Select(s => s.AppointmentDate.ToString("yyyy-MM-dd")));
            }
            // Each month is counted from the start day, not from the previous occurrence. 31
            // January gives 28 February and then 31 March again; 31 May is past the 1 May end.
            Assert.Equal("2030-01-31 2030-02-28 2030-03-31 2030-04-30", Occurrences(new DateTime(2030, 1, 31), 2, new DateTime(2030, 5, 1)));
            // A 29 February start falls on 28 February in common years and returns to 29 February
            // in the leap year 2032.
            Assert.Equal("2028-02-29 2029-02-28 2030-02-28 2031-02-28 2032-02-29", Occurrences(new DateTime(2028, 2, 29), 3, new DateTime(2032, 3, 1)));
        }

        [Fact]
        public void ABookingQueuesAConfirmationAndAReminderTheDayBeforeAndACancellationWhenDeleted()
        {
            H.RegisterOwner();
            var store = DependencyService.Get<ScheduleUp.Services.IAppointmentStore>();
            var today = DateTime.Today;
            List<TextMessage> TextsFor(DateTime day, int hour, Action<Appointment> more = null)
            {
                var client = H.AddClient("Dan", "0744" + new Random().Next(100000, 999999));
                Book(day, hour, client, more);
                return H.QueuedMessages(client.TelephoneNumber);
            }
            // Formats each text as type and days from today, sorted by type. For example, a
            // booking on day 5 gives "Confirmation:0 Reminder:4" before 21:00.
            string Of(List<TextMessage> texts) => string.Join(" ", texts.OrderBy(m => m.MessageType).Select(m => $"{m.MessageType}:{(m.AppointmentDate - today).Days}"));
            var textDay = (TextDay - today).Days;

            Assert.Equal($"Confirmation:{textDay} Reminder:4", Of(TextsFor(today.AddDays(5), 10)));
            // A booking tomorrow gets no reminder, since its reminder day would be today.
            Assert.Equal($"Confirmation:{textDay}", Of(TextsFor(today.AddDays(1), 10)));
            // Past days and holidays queue no texts at all.
            Assert.Equal("", Of(TextsFor(today.AddDays(-1), 10)));
            Assert.Equal("", Of(TextsFor(today.AddDays(5), 10, a => { a.IsHoliday = true; a.HolidayEndDate = today.AddDays(6); })));
            // A booking today at 23:00 is only possible before 23:00. Its confirmation is dated
            // today even when TextDay would be tomorrow.
            if (DateTime.Now.Hour < 23)
                Assert.Equal("Confirmation:0", Of(TextsFor(today, 23)));

            var client = H.AddClient("Eva", "0755" + new Random().Next(100000, 999999));
            var booked = Book(today.AddDays(5), 10, client);
            // Deleting straight through the store, without the page, still replaces the queued
            // texts with a single cancellation.
            H.Off(() => store.DeleteItemAsync(booked));
            Assert.Equal($"Cancelation:{textDay}", Of(H.QueuedMessages(client.TelephoneNumber)));
        }
    }
}
