/*
 * Builds one employee's week in seven reusable DaySchedule slots. The constructor creates the
 * slots once. ExecuteLoadItemsCommand clears them and refills each one with the week's one-off
 * appointments for that day plus that day's repeating ones, sorted by time. StartOfWeekDate resets
 * SelectedDate, and SelectedDate drives the month text. The employee is cached in
 * BaseViewModel.SelectedEmployee and is looked up by the signed-in user's email only while that
 * cache is null. The info messages go through ShowOnce, which remembers what was last shown in
 * Application.Current.Properties.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

namespace ScheduleUp.ViewModels
{
    /// <summary>
    /// Week view: one DaySchedule (one tab) for each of the 7 days from StartOfWeekDate, for the
    /// selected employee, like AppointmentsMonthlyViewModel does for a month.
    /// </summary>
    public class AppointmentViewModel : BaseViewModel
    {
        private DateTime _startOfWeekDate;
        private DateTime _selectedDate;
        /// <summary>
        /// Backs both SelectedEmployee, which is write-only to the outside, and CurrentEmployee,
        /// which is read-only, so the setter must raise every property derived from it.
        /// </summary>
        private Client _selectedEmployee;

        public AppointmentViewModel()
        {
            // Slot i always stands for StartOfWeekDate plus i days. Loads clear and refill each
            // slot's Appointments rather than replacing the collection, so bindings to the slots
            // keep working.
            WeekSchedule = new ObservableCollection<DaySchedule>(Enumerable.Range(0, 7).Select(i => new DaySchedule()));
            // Goes through the property, so the time part is dropped and SelectedDate is moved to
            // today as well.
            StartOfWeekDate = DateTime.Today;

            // The bool parameter is passed on as forceRefresh to the appointment store query.
            LoadItemsCommand = new Command<bool>(async (bool forceRefresh) => await ExecuteLoadItemsCommand(forceRefresh));
        }

        public Command LoadItemsCommand { get; set; }

        /// <summary>
        /// The same 7 days stay for the life of the page (one tab each); a load refills them.
        /// </summary>
        public ObservableCollection<DaySchedule> WeekSchedule { get; }

        /// <summary>
        /// A new week starts on its first tab, so the selected date moves to it.
        /// </summary>
        public DateTime StartOfWeekDate
        {
            get { return _startOfWeekDate; }
            set
            {
                // Truncating to midnight matters because the query bounds and the per-day match in
                // ExecuteLoadItemsCommand are computed from this value.
                SetProperty(ref _startOfWeekDate, value.Date);
                // Runs after SetProperty so SelectedDate gets the truncated date; this assignment
                // also raises Month and MonthAndYear.
                SelectedDate = _startOfWeekDate;
            }
        }

        /// <summary>
        /// The day of the tab shown.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                SetProperty(ref _selectedDate, value);
                // Month and MonthAndYear have no backing fields; they are computed from
                // SelectedDate, so this setter is the only place that notifies them.
                RaisePropertyChanged(nameof(Month));
                RaisePropertyChanged(nameof(MonthAndYear));
            }
        }

        public void UpdateSelectedDate(int increment)
        {
            // A negative increment moves backwards, and AddDays crosses month and year ends, e.g.
            // Jan 31 + 1 gives Feb 1 and the month text changes with it. StartOfWeekDate is left
            // unchanged.
            SelectedDate = SelectedDate.AddDays(increment);
        }

        public String Month
        {
            get
            {
                // DateTime.Month runs from 1 to 12, so March (3) reads index 2, Month_Long_3. The
                // array is rebuilt on each read, so the text follows the language currently
                // selected.
                return new String[] {
                    ApplicationMessages.Month_Long_1, ApplicationMessages.Month_Long_2, ApplicationMessages.Month_Long_3,
                    ApplicationMessages.Month_Long_4, ApplicationMessages.Month_Long_5, ApplicationMessages.Month_Long_6,
                    ApplicationMessages.Month_Long_7, ApplicationMessages.Month_Long_8, ApplicationMessages.Month_Long_9,
                    ApplicationMessages.Month_Long_10, ApplicationMessages.Month_Long_11, ApplicationMessages.Month_Long_12
                }[SelectedDate.Month - 1];
            }
        }

        public String MonthAndYear { get { return Month + " " + SelectedDate.Year.ToString(); } }

        public Client CurrentEmployee { get { return _selectedEmployee; } }

        public Client SelectedEmployee
        {
            // Bindings read the employee through CurrentEmployee; this getter is private, and the
            // setter raises the dependent properties by their string names.
            private get { return _selectedEmployee; }
            set
            {
                SetProperty(ref _selectedEmployee, value);
                RaisePropertyChanged("CurrentEmployee");
                RaisePropertyChanged("CurrentEmployeeInitials");
                RaisePropertyChanged("CurrentEmployeeInitialsBackgroundColor");
                RaisePropertyChanged("CurrentEmployeeInitialsTextColor");
            }
        }

        public String CurrentEmployeeInitials
        {
            get
            {
                // Concatenating two null names gives an empty string, so an employee with both
                // names missing or blank also shows "?".
                if (this.CurrentEmployee == null || String.IsNullOrWhiteSpace(this.CurrentEmployee.FirstName + this.CurrentEmployee.LastName))
                {
                    return "?";
                }
                return StringUtils.getInitials(this.CurrentEmployee.FirstName, this.CurrentEmployee.LastName);
            }
        }

        public Color CurrentEmployeeInitialsBackgroundColor
        {
            // Without an employee the colors are fixed grays; otherwise both colors are derived
            // from the same "First Last" string.
            get { return this.CurrentEmployee == null ? Color.LightGray : ColorUtils.getInitialsBackgroundColor(this.CurrentEmployee.FirstName + " " + this.CurrentEmployee.LastName, false); }
        }

        public Color CurrentEmployeeInitialsTextColor
        {
            get { return this.CurrentEmployee == null ? Color.DimGray : ColorUtils.getInitialsTextColor(this.CurrentEmployee.FirstName + " " + this.CurrentEmployee.LastName, false); }
        }

        /// <summary>
        /// Read by the RefreshView. A pull turns its spinner on by itself, so the end of every load
        /// raises this, even when nothing changed, to turn it off.
        /// </summary>
        public bool ReallyIsBusy { get { return IsBusy; } }

        /// <summary>
        /// Once per sign-in (sign-out clears the flag): the licence has expired and the Basic
        /// limits apply.
        /// </summary>
        public string GetBasicLicenseInfoMessage
        {
            get
            {
                // Connection.CurrentUser and its Licensing are read without null checks, so these
                // getters need a signed-in user whose licensing is loaded.
                if (Connection.CurrentUser.Licensing.ActiveLicenseType != LicenseType.Basic)
                    return null;
                // The Basic and expiry messages share one key but store different values ("Basic"
                // or the expiry date text), so a change between the two states shows the new
                // message again.
                return ShowOnce("LicenseMessgeDisplayed", nameof(LicenseType.Basic), ApplicationMessages.Screen_MyAccount_Subscription_Expired);
            }
        }

        /// <summary>
        /// Once per sign-in: the licence ends within 30 days.
        /// </summary>
        public string GetExpiryLicenseInfoMessage
        {
            get
            {
                var licensing = Connection.CurrentUser.Licensing;
                // Null for Basic or for an expiry more than 30 days ahead. An expiry 20 days ahead
                // passes, and so does a non-Basic licence that has already expired.
                if (licensing.ActiveLicenseType == LicenseType.Basic || licensing.ExpiryDate > DateTime.Now.AddDays(30))
                    return null;
                return ShowOnce("LicenseMessgeDisplayed", licensing.ExpiryDateFormatted, ApplicationMessages.Screen_ExtendLicense_LicenseExpiresOn + " " + licensing.ExpiryDateFormatted);
            }
        }

        /// <summary>
        /// Once a day while the user's own telephone is missing.
        /// </summary>
        public string GetUserTelephoneMissingMessage
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(Connection.CurrentUser.Telephone))
                    return null;
                // The stored value is today's date in yyyy-MM-dd form, so on the next day it no
                // longer matches and the message is shown again.
                return ShowOnce("UserTelephoneMissingDisplayDate", DateTime.Today.ToString("yyyy-MM-dd"), ApplicationMessages.ClientBaseViewModel_MissingTelephoneName);
            }
        }

        /// <summary>
        /// Returns the message only when the key is absent or holds a different value, and records
        /// shownFor before returning it. Reading a message getter therefore consumes it: a second
        /// read gives null.
        /// </summary>
        private string ShowOnce(string key, string shownFor, string message)
        {
            var properties = Application.Current.Properties;
            if (properties.ContainsKey(key) && shownFor.Equals(properties[key]))
                return null;
            properties[key] = shownFor;
            return message;
        }

        /// <summary>
        /// Called every 30 seconds: the statuses depend on the time of day.
        /// </summary>
        public void RefresUI()
        {
            // Updates every appointment in all seven slots, including those of days before the
            // selected one.
            foreach (DaySchedule day in WeekSchedule)
                foreach (Appointment appointment in day.Appointments)
                    appointment.UpdateAppointmentStatus();
        }

        public async Task ExecuteLoadItemsCommand(bool forceRefresh = false)
        {
            // A call made while a load is running returns at once without waiting or queuing, so
            // its forceRefresh has no effect.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // The query matches a client marked as employee, not blocked, with the signed-in
                // user's email. If it finds nothing, CurrentEmployee stays null and all seven days
                // come out empty.
                if (BaseViewModel.SelectedEmployee == null)
                {
                    Dictionary<String, Object> queryEmployeeWithEMail = new Dictionary<string, object>();
                    queryEmployeeWithEMail.Add("IsEmployee", true);
                    queryEmployeeWithEMail.Add("BlockEmployeeAccess", false);
                    queryEmployeeWithEMail.Add("Email", BaseViewModel.Connection.CurrentUser.Email);
                    BaseViewModel.SelectedEmployee = await ClientStore.GetItemAsync(queryEmployeeWithEMail);
                }
                // Copies the shared employee through the setter so that the initials and colors
                // are raised for this page.
                SelectedEmployee = BaseViewModel.SelectedEmployee;

                var startDate = this.StartOfWeekDate;
                var weekAppointments = new List<Appointment>();
                if (CurrentEmployee != null)
                {
                    // Same bounds as the month view: after the day before StartOfWeekDate, before
                    // the 8th day.
                    var queryAppointmentsOfWeek = new List<DataStoreFilter>();
                    // With StartOfWeekDate on Monday the 10th, this keeps dates after Sunday the
                    // 9th at 00:00 and before Monday the 17th at 00:00.
                    queryAppointmentsOfWeek.Add(new DataStoreFilter("AppointmentDate", startDate.AddDays(-1), DataStoreFilterType.gt));
                    queryAppointmentsOfWeek.Add(new DataStoreFilter("AppointmentDate", startDate.AddDays(7), DataStoreFilterType.lt));
                    queryAppointmentsOfWeek.Add(new DataStoreFilter("EmployeeID", this.CurrentEmployee.Id, DataStoreFilterType.eq));

                    // Only one-off rows are kept here; repeating appointments come from
                    // GetRecursiveAppointments, one snapshot per day.
                    weekAppointments = (await AppointmentStore.GetItemsAsync(queryAppointmentsOfWeek, startDate.AddDays(-1), startDate.AddDays(7), forceRefresh))
                                       .Where(a => a.IsRecursive == false).ToList();
                }

                for (int i = 0; i < 7; i++)
                {
                    // This is midnight, because StartOfWeekDate is truncated, so comparing it with
                    // AppointmentDate.Date matches by calendar day.
                    var day = startDate.AddDays(i);
                    var dayAppointments = weekAppointments.Where(a => a.AppointmentDate.Date == day).ToList();
                    if (CurrentEmployee != null)
                        dayAppointments.AddRange(await GetRecursiveAppointments(this.CurrentEmployee.Id, day, false));

                    // Every slot is cleared, so a day that now has no appointments is emptied
                    // rather than keeping last week's items.
                    WeekSchedule[i].Appointments.Clear();
                    foreach (Appointment appointment in dayAppointments.OrderBy(a => a.AppointmentTime))
                    {
                        WeekSchedule[i].Appointments.Add(appointment);
                    }
                }

                // Sets the statuses right after a load instead of waiting for the next timer tick.
                RefresUI();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                // A failure anywhere in the lookup or the refill is logged, sent to App Center,
                // and shown in a dialog. Slots already refilled before the failure keep their new
                // content.
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue, null);
            }
            finally
            {
                // Runs after success or failure alike. Raising ReallyIsBusy here is what stops a
                // pull-to-refresh spinner.
                IsBusy = false;
                RaisePropertyChanged(nameof(ReallyIsBusy));
            }
        }
    }
}
