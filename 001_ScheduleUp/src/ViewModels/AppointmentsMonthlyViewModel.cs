/*
 * Backs a monthly appointment view for one employee and exposes that employee's initials and
 * colours for display. The load command resolves which employee to show, either from the shared
 * BaseViewModel.SelectedEmployee or by looking up the signed-in user's email in ClientStore. It
 * then fetches six weeks of appointments starting at StartDate and replaces MonthSchedule with the
 * sorted result. Because SelectedEmployee takes precedence over the stored current employee, both
 * setters raise change notifications for every derived display property.
 */
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;

namespace ScheduleUp.ViewModels
{
    public class AppointmentsMonthlyViewModel : BaseViewModel
    {
        /// <summary>
        /// StartDate sets the range of the appointment query, while _monthDate only feeds the
        /// MonthAndYear label, so the two can differ.
        /// </summary>
        private DateTime _startDate;
        private DateTime _monthDate;
        private DateTime _userSelectedDate;
        private ObservableCollection<Appointment> _monthSchedule;
        private Client _currentEmployee;
        private Client _selectedEmployee;

        public AppointmentsMonthlyViewModel()
        {
            this.StartDate = DateTime.Now;
            this.MonthSchedule = new ObservableCollection<Appointment>();

            // The bool parameter is passed through as forceRefresh to
            // AppointmentStore.GetItemsAsync.
            LoadItemsCommand = new Command<bool>(async (bool forceRefresh) => await ExecuteLoadItemsCommand(forceRefresh));
        }

        public Command LoadItemsCommand { get; set; }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { SetProperty(ref _startDate, value); }
        }

        public DateTime MonthDate
        {
            // The getter is private, so bindings only write it; the setter raises MonthAndYear
            // because that label is computed from this value.
            private get { return _monthDate; }
            set
            {
                _monthDate = value;
                RaisePropertyChanged("MonthAndYear");
            }
        }

        public DateTime UserSelectedDate
        {
            get { return _userSelectedDate; }
            set
            {
                _userSelectedDate = value;
                RaisePropertyChanged("UserSelectedDate");
            }
        }

        public String MonthAndYear
        {
            get {
                // The array is rebuilt from ApplicationMessages on every read, so the label
                // follows whatever those messages currently return.
                var monthNames = new String[] {
                    ApplicationMessages.Month_Long_1, ApplicationMessages.Month_Long_2, ApplicationMessages.Month_Long_3,
                    ApplicationMessages.Month_Long_4, ApplicationMessages.Month_Long_5, ApplicationMessages.Month_Long_6,
                    ApplicationMessages.Month_Long_7, ApplicationMessages.Month_Long_8, ApplicationMessages.Month_Long_9,
                    ApplicationMessages.Month_Long_10, ApplicationMessages.Month_Long_11, ApplicationMessages.Month_Long_12
                };
                // Month is 1-based and the array 0-based, so month 3 reads index 2, Month_Long_3,
                // followed by a space and the four-digit year; an unset _monthDate has month 1 and
                // shows Month_Long_1.
                return monthNames[_monthDate.Month-1] + " " + _monthDate.Year.ToString();
            }
        }

        public ObservableCollection<Appointment> MonthSchedule
        {
            get { return _monthSchedule; }
            set { SetProperty(ref _monthSchedule, value); }
        }

        public Client CurrentEmployee
        {
            // A non-null SelectedEmployee always wins, so the value stored through the private
            // setter only shows while SelectedEmployee is null.
            get
            {
                if (this.SelectedEmployee != null)
                {
                    return this.SelectedEmployee;
                }
                else
                {
                    return this._currentEmployee;
                }
            }
            private set
            {
                SetProperty(ref _currentEmployee, value);
                // The initials and both colours are computed from CurrentEmployee, so views bound
                // to them are told to re-read whenever it changes.
                RaisePropertyChanged("CurrentEmployeeInitials");
                RaisePropertyChanged("CurrentEmployeeInitialsBackgroundColor");
                RaisePropertyChanged("CurrentEmployeeInitialsTextColor");
            }
        }
        public String CurrentEmployeeInitials
        {
            get
            {
                // Concatenating a null first or last name yields an empty string, so the
                // whitespace test returns "?" when either name is missing and the other is blank.
                if (this.CurrentEmployee == null || String.IsNullOrWhiteSpace(this.CurrentEmployee.FirstName + this.CurrentEmployee.LastName) || (this.CurrentEmployee.FirstName + this.CurrentEmployee.LastName).Length == 0)
                {
                    return "?";
                }
                return StringUtils.getInitials(this.CurrentEmployee.FirstName, this.CurrentEmployee.LastName);
            }
        }

        public Color CurrentEmployeeInitialsBackgroundColor
        {
            get 
            { 
                // With no employee the badge falls back to fixed grey tones instead of calling
                // ColorUtils.
                if (this.CurrentEmployee == null)
                { 
                    return Color.LightGray;
                } 
                else 
                {
                    return ColorUtils.getInitialsBackgroundColor(this.CurrentEmployee.FirstName + " " + this.CurrentEmployee.LastName, false);
                }
            }
        }

        public Color CurrentEmployeeInitialsTextColor
        {
            get 
            { 
                if (this.CurrentEmployee == null)
                { 
                    return Color.DimGray;
                } 
                else 
                {
                    return ColorUtils.getInitialsTextColor(this.CurrentEmployee.FirstName + " " + this.CurrentEmployee.LastName, false);
                }
            }
        }

        public Client SelectedEmployee
        {
            // Only bindings or callers write it; reads go through CurrentEmployee, which is why
            // this setter also notifies CurrentEmployee and its three derived properties.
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

    async public Task ExecuteLoadItemsCommand(bool forceRefresh)
        {
            // A load already in progress makes a second call return at once, and the finally block
            // clears IsBusy on every exit path, including the early returns.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Dictionary<String, Object> queryEmployeeWithEMail = new Dictionary<string, object>();

                // The shared static selection is reused when present, so the email lookup runs
                // only when nothing has been chosen yet.
                if (BaseViewModel.SelectedEmployee != null)
                {
                    SelectedEmployee = BaseViewModel.SelectedEmployee;
                    CurrentEmployee = BaseViewModel.SelectedEmployee;
                }
                else
                {

                    queryEmployeeWithEMail.Add("IsEmployee", true);
                    queryEmployeeWithEMail.Add("BlockEmployeeAccess", false);
                    queryEmployeeWithEMail.Add("Email", BaseViewModel.Connection.CurrentUser.Email);

                    try
                    {
                        // Both are cleared first because SelectedEmployee overrides
                        // CurrentEmployee; leaving an old selection set would hide the employee
                        // fetched on the next line.
                        SelectedEmployee = null;
                        CurrentEmployee = null;
                        CurrentEmployee = await ClientStore.GetItemAsync(queryEmployeeWithEMail);
                        // When no employee matches the signed-in user's email, the schedule is
                        // emptied instead of keeping the previous employee's appointments.
                        if (CurrentEmployee == null)
                        {
                            MonthSchedule.Clear();
                            return;
                        }
                        else
                        {
                            // Storing the result in the static property lets later loads, in this
                            // or any other view model that reads it, skip the lookup.
                            BaseViewModel.SelectedEmployee = CurrentEmployee;
                            SelectedEmployee = CurrentEmployee;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup is written to the console, reported to App Center with
                        // the class name and exception text, and shown to the user, and no
                        // appointments are loaded.
                        Console.Error.WriteLine(ex.ToString());
                        Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                        DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue, null);
                        return;
                    }

                }

                // Both dates drop the time of day and the filters are strict; for a StartDate on
                // day D the query keeps AppointmentDate after midnight of D-1 and before midnight
                // of D+42, a span of 42 days or six weeks.
                var startDateForCalendar = new DateTime(this.StartDate.Year, this.StartDate.Month, this.StartDate.Day).AddDays(-1);
                var startDate = new DateTime(this.StartDate.Year, this.StartDate.Month, this.StartDate.Day);
                var endDateForCalendar = startDate.AddDays(42);
                var queryAppointmentsOfMonth = new List<DataStoreFilter>();
                queryAppointmentsOfMonth.Add(new DataStoreFilter("AppointmentDate", startDateForCalendar, DataStoreFilterType.gt));
                queryAppointmentsOfMonth.Add(new DataStoreFilter("AppointmentDate", endDateForCalendar, DataStoreFilterType.lt));
                queryAppointmentsOfMonth.Add(new DataStoreFilter("EmployeeID", this.CurrentEmployee.Id, DataStoreFilterType.eq));

                try
                {
                    var monthAppointments = await AppointmentStore.GetItemsAsync(queryAppointmentsOfMonth, startDateForCalendar, endDateForCalendar, forceRefresh);
                    var newMonthSchedule = new ObservableCollection<Appointment>();

                    // Appointments flagged IsRecursive are removed from the store result, and the
                    // list from GetRecursiveAppointments is appended in their place.
                    monthAppointments = monthAppointments.Where(a => a.IsRecursive == false);

                    var allRecursiveAppointments = await GetRecursiveAppointments(this.CurrentEmployee.Id, this.StartDate, true);

                    foreach (Appointment recursiveAppointment in allRecursiveAppointments)
                    {
                        // Concat only chains the sequences lazily; nothing is enumerated until the
                        // OrderBy loop below.
                        monthAppointments = monthAppointments.Concat(new[] { recursiveAppointment });
                    }

                    foreach (Appointment appointment in monthAppointments.OrderBy(a => a.AppointmentTime))
                    {
                        newMonthSchedule.Add(appointment);
                    }

                    // The sorted appointments are collected in a new collection and assigned in
                    // one step, so bindings receive a single property change instead of one per
                    // added item.
                    MonthSchedule = newMonthSchedule;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                    DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue, null);
                    return;
                }
            }
            catch (Exception ex)
            {
                // This outer handler catches failures outside the two inner blocks, such as
                // reading the current user's email or building the filters from
                // CurrentEmployee.Id.
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue, null);
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
