/*
 * Backs the screen for viewing, adding or editing one appointment: edits go to the copy in Item,
 * while OriginalItem keeps the values the screen opened with. The constructor sets the edit,
 * delete and call flags from the appointment, today's date and the current user.
 * ExecuteLoadItemsCommand fills TodayAppointments with the employee's appointments for that day,
 * sorted by time. ComputeFirstTimeSlot, CheckForAppointmentOverlap and the licence count in
 * ValidateModel all read that list. ValidateModel reloads it before its time checks, and
 * AcceptChanges merges the edited copy back into OriginalItem.
 */
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ScheduleUp.Images;
using Microsoft.AppCenter.Crashes;
using System.Runtime.CompilerServices;

namespace ScheduleUp.ViewModels
{
    public class AppointmentDetailViewModel : BaseViewModel
    {

        /// <summary>
        /// The employee's appointments for Item's date, ordered by AppointmentTime. The slot,
        /// overlap and licence checks read whatever the last load left here.
        /// </summary>
        List<Appointment> TodayAppointments = new List<Appointment>();
        public AppointmentDetailViewModel()
        {
        }

        public AppointmentDetailViewModel(Appointment item,bool isAddAppointment = false, bool isViewCurrentAppointments=false)
        {
            // OriginalItem is the baseline that AppointmentHasChanges and
            // AppointmentUpdatingAmountPaidForHistoricalAppointment compare against, and that
            // AcceptChanges merges into.
            OriginalItem = item;
            Item = item.Copy();
            
            DateTime date1 = DateTime.Now;
            // Midnight today, so an appointment earlier today still counts as current. A new
            // appointment is never treated as past, whatever its date.
            DateTime date2 = new DateTime(date1.Year, date1.Month, date1.Day);

            bool past_date = item.AppointmentDate < date2 && !isAddAppointment;
            IsEditMode = !past_date;
            if (ScheduleUp.ViewModels.BaseViewModel.SelectedEmployee != null && ScheduleUp.ViewModels.BaseViewModel.SelectedEmployee.EmployeeLeft)
            {
                IsEditMode = false;
                
            }
            // Captured before the recurring check below, so a future recurring appointment ends up
            // with this true and IsEditMode false.
            IsEditModeWithoutRecursiveFlagApplied = IsEditMode;
            // By operator precedence this reads (employee left) || item.IsRecursive, so any
            // recurring appointment turns edit mode off, even with no selected employee.
            if (ScheduleUp.ViewModels.BaseViewModel.SelectedEmployee != null &&
                ScheduleUp.ViewModels.BaseViewModel.SelectedEmployee.EmployeeLeft || item.IsRecursive)
            {
                IsEditMode = false;
            }
            IsClientView = isViewCurrentAppointments;
            // Delete shows for existing appointments or the current-appointments view. It is then
            // hidden unless the current user owns the company or is the user linked to the
            // appointment's employee.
            IsDeleteButtonVisible = !isAddAppointment || isViewCurrentAppointments;
            if ((IsDeleteButtonVisible && !(Connection.CurrentUser.IsOwnerOnCurrentCompany || item.UserAssociatedWithEmployeeID == Connection.CurrentUser.ID)))
                IsDeleteButtonVisible = false;

            // The bool argument says whether ExecuteLoadItemsCommand should also pick a start slot
            // for a new appointment.
            LoadItemsCommand = new Command<bool>(async (x)=> await ExecuteLoadItemsCommand(x));

            IsCallButtonVisible = !isAddAppointment;
            IsAddAppointment = isAddAppointment;
        }

        public Command LoadItemsCommand
        {
            get; set;
        }

        /// <summary>
        /// Picks a start time from the sorted TodayAppointments: the stop time of the first
        /// appointment whose gap to the next fits Item.TimeDuration, else the last stop time; with
        /// one appointment its stop, with none 08:00. Example with one hour and 9:00-10:00,
        /// 10:00-10:30, 11:30-12:00: 11:00 &lt;= 10:00 fails, then 11:30 &lt;= 11:30 holds, so
        /// 10:30 is returned. Free time before the first appointment is never offered.
        /// </summary>
        private TimeSpan ComputeFirstTimeSlot()
        {
            if (TodayAppointments.Count > 0)
            {
                if (TodayAppointments.Count >= 2)
                {
                    for (int i = 0; i < TodayAppointments.Count - 1; i++)
                    {
                        if (TodayAppointments[i].StopTime.Add(Item.TimeDuration) <= TodayAppointments[i + 1].StartTime)
                        {
                            return TodayAppointments[i].StopTime;
                        }
                    }
                    return TodayAppointments[TodayAppointments.Count - 1].StopTime;
                }
                else
                    return TodayAppointments[0].StopTime;
            }
            else
            {

                return new TimeSpan(8, 0, 0);
            }
        }

        /// <summary>
        /// True when a holiday entry of the employee has AppointmentDate on or before Item's date
        /// and HolidayEndDate on or after it; e.g. an appointment on the 20th inside a holiday from
        /// the 17th to the 22nd. Only holidays starting within the 40 days before the appointment
        /// are fetched, so one that began earlier is not seen.
        /// </summary>
        public async Task<bool> CheckHolidayOverlap()
        {
            var loadItemsDate = Item.AppointmentDate.AddDays(-40);
            var loadItemsStopDate = Item.AppointmentDate.AddDays(1);
            List<DataStoreFilter> storeFilter = new List<DataStoreFilter>();
            storeFilter.Add(new DataStoreFilter("AppointmentDate", loadItemsDate, DataStoreFilterType.gt));
            storeFilter.Add(new DataStoreFilter("AppointmentDate", loadItemsStopDate, DataStoreFilterType.lt));
            storeFilter.Add(new DataStoreFilter("EmployeeID", Item.EmployeeID, DataStoreFilterType.eq));
            storeFilter.Add(new DataStoreFilter("IsHoliday", true, DataStoreFilterType.eq));
            try
            {
                var holidayAppointments = await AppointmentStore.GetItemsAsync(storeFilter,loadItemsDate,loadItemsStopDate);

                foreach (var appointment in holidayAppointments)
                {
                    if (appointment.AppointmentDate <= Item.AppointmentDate && appointment.HolidayEndDate >= Item.AppointmentDate)
                        return true;
                }



            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
                // A failed lookup counts as an overlap, so ValidateModel returns the holiday error
                // rather than going on without the check.
                return true;
            }
            return false;
        }

        /// <summary>
        /// On failure the error is logged and reported, and the list may be left empty or partial.
        /// IsBusy is cleared in finally either way.
        /// </summary>
        public  async Task ExecuteLoadItemsCommand(bool computeTimeSlot)
        {
            
            // While IsBusy is set the call returns at once without reloading, so an awaiting
            // caller such as ValidateModel reads the list as it stands.
            if (IsBusy)
                return;

            IsBusy = true;
            Dictionary<string, object> filters = new Dictionary<string, object>();
            filters.Add("AppointmentDate", Item.AppointmentDate);
            filters.Add("EmployeeID", Item.EmployeeID);
            // Cleared before the fetch, so entries from an earlier date or employee do not survive
            // a reload.
            TodayAppointments.Clear();
            try
            {
                var dayAppointments = await AppointmentStore.GetItemsAsync(filters, Item.AppointmentDate, !computeTimeSlot);

                var recursiveDayAppointments = await GetRecursiveAppointments(Item.EmployeeID, Item.AppointmentDate,false);
                // Recurring entries from the store query are dropped and the occurrences from
                // GetRecursiveAppointments appended instead.
                dayAppointments = dayAppointments.Where(a => a.IsRecursive == false);

                foreach (var appointment in recursiveDayAppointments)
                {
                    dayAppointments = dayAppointments.Concat(new Appointment[] { appointment });
                }
                // The Where/Concat chain is deferred and only runs here, inside the try.
                // ComputeFirstTimeSlot depends on this ordering when it compares neighbouring
                // entries.
                TodayAppointments.AddRange(dayAppointments.OrderBy(a => a.AppointmentTime));

                if (IsAddAppointment && computeTimeSlot)
                {
                    Item.StartTime = ComputeFirstTimeSlot();

                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
            }
            finally
            {
                IsBusy = false;
            }
        }

        Appointment _item;
        public Appointment Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value); }
        }
        
        Appointment _originalItem;
        public Appointment OriginalItem
        {
            get { return _originalItem; }
            set { SetProperty(ref _originalItem, value); }
        }

        public string GetCurrency { get { return StringUtils.getCurrency();} }
        /// <summary>
        /// These read _item when accessed. After the parameterless constructor _item is null, so
        /// they throw until Item is set.
        /// </summary>
        public string ClientOrCompanyName { get { return _item.ClientOrCompanyName;} }
        public string ClientInitials
        {
            get { 
                // Blank names give "?". Otherwise the first two space-separated words are passed
                // on, e.g. "Blue Sky Salon" passes "Blue" and "Sky", and a single word passes an
                // empty second word.
                if(string.IsNullOrWhiteSpace(_item.ClientOrCompanyName) || _item.ClientOrCompanyName.Length == 0)
                {
                    return "?";
                    
                }
                else
                {
                    var clientNameWords=_item.ClientOrCompanyName.Split(' ');
                    return  StringUtils.getInitials(clientNameWords[0], (clientNameWords.Length > 1)?clientNameWords[1]:"");
                }
                 
        }
        }
        public Color ClientInitialsBackgroundColor { get {
                return ColorUtils.getInitialsBackgroundColor(_item.ClientOrCompanyName, false);
            } }
        public Color ClientInitialsTextColor { get {
                return ColorUtils.getInitialsTextColor(_item.ClientOrCompanyName, false);
            } }

        public string AppointmentHint { get { return this.IsAddAppointment ? ApplicationMessages.AppointmentEditHint : ApplicationMessages.AppointmentEditOrDeleteHint; } }
        public ImageSource ImageAppointments { get { return IconImage.ImageAppointments; } }
        public ImageSource ImageServices { get { return IconImage.ImageServices; } }
        public Appointment AcceptChanges()
        {
            OriginalItem.Merge(Item);
            return OriginalItem;
        }
        /// <summary>
        /// True only for an existing appointment whose date, start, stop and price are unchanged
        /// but whose AmountPaid differs. ValidateModel uses it to exempt payment updates from the
        /// one-month limit.
        /// </summary>
        public bool AppointmentUpdatingAmountPaidForHistoricalAppointment()
        {
            if (!IsAddAppointment && OriginalItem.AppointmentDate == Item.AppointmentDate && OriginalItem.StartTime == Item.StartTime && OriginalItem.StopTime == Item.StopTime &&
                OriginalItem.Price == Item.Price && OriginalItem.AmountPaid != Item.AmountPaid)
                return true;

            return false;
        }
        /// <summary>
        /// A new appointment always counts as changed. An existing one counts as changed when its
        /// date, times, amount paid or price differ, or when the two snapshot collections give
        /// different hash codes.
        /// </summary>
        public bool AppointmentHasChanges()
        { 
            if (this.IsAddAppointment)
                return true;

            if(!(OriginalItem.AppointmentDate == Item.AppointmentDate &&
                OriginalItem.StartTime == Item.StartTime &&
                OriginalItem.StopTime == Item.StopTime &&
                OriginalItem.AmountPaid == Item.AmountPaid &&
                OriginalItem.Price == Item.Price &&
                OriginalItem.AppointmentsSnapshots.GetHashCode() == Item.AppointmentsSnapshots.GetHashCode()))
                return true;
            
            return false;
        }

        /// <summary>
        /// The holiday check and the two recurrence checks each return a single error at the first
        /// failure. Later checks add to the list, so one result can hold several entries. For
        /// recurring items HolidayEndDate acts as the recurrence end: more than 15 years ahead or
        /// before the first date is rejected.
        /// </summary>
        public async Task<List<AppointmentValidationModel>> ValidateModel(bool IsAddingNewAppointment)
        {
            var validationResult = new List<AppointmentValidationModel>();

            if(await CheckHolidayOverlap())
            {
                validationResult.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Error,
                    MessageText = ApplicationMessages.Screen_AppointmentDetail_Invalid_HolidayTime
                });
                return validationResult;
            }

            if(Item.IsRecursive)
            {
                if (Item.HolidayEndDate > DateTime.Now.AddYears(15))
                {
                    validationResult.Add(new AppointmentValidationModel()
                    {
                        MessageType = ValidationResultType.Error,
                        MessageText = ApplicationMessages.Screen_AppointmentDetails_MaximumLimitForRecurringAppointments
                    });
                    return validationResult;
                }
            }

            if (Item.IsRecursive && Item.HolidayEndDate < Item.AppointmentDate)
            {
                validationResult.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Error,
                    MessageText = ApplicationMessages.Screen_AppointmentDetails_RecurringAppointmentsEndDate
                });
                return validationResult;
            }

            // Passing false reloads the day without moving StartTime, so the overlap and licence
            // checks use fresh data and the user's chosen time.
            await ExecuteLoadItemsCommand(false);
            if (Item.StartTime > Item.StopTime)
            {
                validationResult.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Error,
                    MessageText = ApplicationMessages.Screen_AppointmentDetail_Invalid_Time_Selection
                });

            }

            DateTime date1 = DateTime.Now;
            DateTime date2 = new DateTime(date1.Year, date1.Month, date1.Day);
            // A past date only warns, and only for a new appointment or a changed date.
            if (IsAddingNewAppointment || (OriginalItem.AppointmentDate != Item.AppointmentDate))
            {
                if (this.Item.AppointmentDate < date2)
                    validationResult.Add(new AppointmentValidationModel()
                    {
                        MessageType = ValidationResultType.Warning,
                        MessageText = ApplicationMessages.Screen_AppointmentDetail_Invalid_Date_Selection
                    });
            }
            // The limit is measured from now minus one month, time of day included. Older dates
            // are an error unless only the amount paid changed.
            if (this.Item.AppointmentDate < date1.AddMonths(-1) && !AppointmentUpdatingAmountPaidForHistoricalAppointment())
                validationResult.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Error,
                    MessageText = ApplicationMessages.Screen_AppointmentDetail_LimitDateExceeded
                });
            string isAppointmentsOverlap = await CheckForAppointmentOverlap();
            if (isAppointmentsOverlap != null)
                validationResult.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Warning,
                    MessageText = isAppointmentsOverlap
                });

            if (Item.ServiceTimeDuration > Item.TimeDuration)
                validationResult.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Warning,
                    MessageText = ApplicationMessages.Screen_AppointmentDetail_InsuficientRequiredTime
                });

            // Owners on a Basic licence get an error when the loaded day holds more appointments
            // than BasicNumberOfAppointments (e.g. 11 against a limit of 10). The check applies
            // only to new appointments or to ones moved to another date.
            if((Connection.CurrentUser.Licensing.ActiveLicenseType == Models.Licensing.LicenseType.Basic) && (Connection.CurrentUser.IsOwnerOnCurrentCompany) && 
                (Connection.CurrentUser.Licensing.BasicNumberOfAppointments < TodayAppointments.Count))
            {
                if(IsAddingNewAppointment || OriginalItem.AppointmentDate != Item.AppointmentDate)
                    validationResult.Add(new AppointmentValidationModel()
                    {
                        MessageType = ValidationResultType.Error,
                        MessageText = ApplicationMessages.Screen_AppointmentDetail_ExeddedTheNumberOfAppointmentsForToday
                    });

            }

            return validationResult;
        }

        /// <summary>
        /// Returns the message for the first other appointment (by Id) whose interval crosses
        /// Item's or has the same bounds, or null. Touching ends pass: against 9:00-10:00,
        /// 9:30-10:30 clashes but 10:00-11:00 does not.
        /// </summary>
        private async Task<string> CheckForAppointmentOverlap()
        {

            foreach (Appointment ap in TodayAppointments)
            {
                if (ap.Id != Item.Id)
                    if ((Item.StartTime < ap.StartTime && ap.StartTime < Item.StopTime) ||
                       (Item.StartTime < ap.StopTime && ap.StopTime < Item.StopTime) ||
                       (Item.StartTime == ap.StartTime && ap.StopTime == Item.StopTime) ||
                       (Item.StartTime == ap.StartTime && ap.StopTime == Item.StopTime) ||
                       (ap.StartTime < Item.StartTime && Item.StartTime < ap.StopTime) ||
                       (ap.StartTime < Item.StopTime && Item.StopTime < ap.StopTime))


                        return string.Format(ApplicationMessages.Screen_AppointmentDetail_OverlapAppointments, (ap.StartTimeFormatted + " - " + ap.StopTimeFormatted));


            }
            return null;
        }

        bool _isDeleteButtonVisible;
        public bool IsDeleteButtonVisible
        {
            get { return _isDeleteButtonVisible; }
            set { SetProperty(ref _isDeleteButtonVisible, value); }
        }

        bool _isCallButtonVisible;
        public bool IsCallButtonVisible
        {
            get { return _isCallButtonVisible; }
            set { SetProperty(ref _isCallButtonVisible, value); }
        }
        bool _isAddAppointment;
        public bool IsAddAppointment
        {
            get { return _isAddAppointment; }
            set { SetProperty(ref _isAddAppointment, value); }
        }

        bool _IsEditMode;
        public bool IsEditMode
        {
            get { return _IsEditMode; }
            set { SetProperty(ref _IsEditMode, value); }
        }
        bool _isEditModeWithoutRecursiveFlagApplied;
        public bool IsEditModeWithoutRecursiveFlagApplied
        {
            get { return _isEditModeWithoutRecursiveFlagApplied; }
            set { SetProperty(ref _isEditModeWithoutRecursiveFlagApplied, value); }
        }
        bool _IsClientView;
        public bool IsClientView
        {
            get { return _IsClientView; }
            set { SetProperty(ref _IsClientView, value); }
        }

    }
}
