/*
 * Backs the detail screen of one client or employee. Item is built by Copy from the client passed
 * in, and AcceptChanges merges Item back into that client. Each load clears its collection,
 * queries the appointment store by ClientID, groups the results by AbbreviationKey and then
 * recomputes its totals. The totals' setters raise change events for the text properties derived
 * from them. Both loads share IsBusy, so a load started while the other is running returns without
 * doing anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Models;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels.BaseViewModels;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class ClientDetailViewModel : ClientBaseViewModel
    {
        public ObservableCollection<Grouping<string, Appointment>> AppointmentsGrouped { get; set; }

        public ObservableCollection<Grouping<string, Appointment>> HolidaysGrouped { get; set; }

        public Command LoadItemsCommand { get; set; }

        public Command LoadHolidayCommand { get; set; }

        private Client item;

        public Client Item
        {
            get => item;
            set => SetProperty(ref item, value);
        }

        public Client OriginalItem { get; set; }

        /// <summary>
        /// Calls Merge on OriginalItem with Item and returns OriginalItem, which is the instance
        /// the constructor received.
        /// </summary>
        public Client AcceptChanges()
        {
            this.OriginalItem.Merge(this.item);
            return this.OriginalItem;
        }

        private int _appointementCount;

        private decimal _totalAmount;

        private decimal _totalHolidays;

        private decimal _totalPaid;

        /// <summary>
        /// List of all appointment which have been done for the current client
        /// </summary>
        ObservableCollection<Appointment> _clientAppointments = new ObservableCollection<Appointment>();

        public ClientDetailViewModel(Client item = null)
        {
            Title = item?.ClientOrCompanyName;

            OriginalItem = item;
            Item = OriginalItem.Copy();

            // The delete button is hidden for employees. It is also hidden when the user neither
            // owns the current company nor owns this client. For example, a non-owner whose ID
            // matches UserWhoOwnsTheClientID still sees it.
            if ((Connection.CurrentUser.IsOwnerOnCurrentCompany == false && item.UserWhoOwnsTheClientID != Connection.CurrentUser.ID) || item.IsEmployee)
            {
                IsDeleteButtonVisible = false;
            }
            else
            {
                IsDeleteButtonVisible = true;
            }

            AppointmentsGrouped = new ObservableCollection<Grouping<string, Appointment>>();
            HolidaysGrouped = new ObservableCollection<Grouping<string, Appointment>>();

            LoadItemsCommand = new Command(async () => await ExecuteLoadHistoryCommand(true));

            LoadHolidayCommand = new Command(async () => await ExecuteLoadHolidayCommand(true));
        }

        public bool IsDeleteButtonVisible { get; set; }


        /// <summary>
        /// Checks that the current item has all required field
        /// Does not save the data
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            return IsValidEntry(Item);
        }

        #region Properties

        /// <summary>
        /// Shows the outstanding amount: for TotalAmount 100 and TotalPaid 40, the difference 60
        /// goes to getPriceInCurrency. It has no field of its own, so the TotalAmount and TotalPaid
        /// setters raise its change event.
        /// </summary>
        public string TotalNotPaidYetAmountAsString => StringUtils.getPriceInCurrency((_totalAmount - _totalPaid).ToString());

        public int AppointementCount
        {
            get => _appointementCount;
            set { SetProperty(ref _appointementCount, value); }
        }

        public decimal TotalAmount
        {
            get => _totalAmount;
            set
            {
                SetProperty(ref _totalAmount, value);
                // SetProperty notifies only for this property, so the computed strings that depend
                // on it are raised by name here.
                RaisePropertyChanged("TotalAmountAsString");
                RaisePropertyChanged("TotalNotPaidYetAmountAsString");
            }
        }

        public decimal TotalPaid
        {
            get => _totalPaid;
            set
            {
                SetProperty(ref _totalPaid, value);
                RaisePropertyChanged("TotalNotPaidYetAmountAsString");
                RaisePropertyChanged("TotalPaidAsString");
            }
        }

        public string TotalAmountAsString => StringUtils.getPriceInCurrency(TotalAmount.ToString());

        public string TotalHolidaysDescription { get => ApplicationMessages.DaysInCurrentYear; }

        public decimal TotalHolidays
        {
            get => _totalHolidays;
            set
            {
                SetProperty(ref _totalHolidays, value);
                RaisePropertyChanged("TotalHolidaysAsString");
            }
        }

        public string TotalHolidaysAsString => $"{TotalHolidays} {ApplicationMessages.Days}";

        public string TotalPaidAsString => StringUtils.getPriceInCurrency(TotalPaid.ToString());

        public string TabAppointments =>  ApplicationMessages.Screen_ClientDetailPage_TabAppointments;

        /// <summary>
        /// Reads the item field, so the tab label follows the IsEmployee flag of the edited Item.
        /// </summary>
        public string TabClient => item.IsEmployee ? ApplicationMessages.Screen_ClientDetailPage_TabEmployee : ApplicationMessages.Screen_ClientDetailPage_TabClient;

        public string TabVacation =>  ApplicationMessages.Screen_ClientDetailPage_TabVacation;

        public string TotalMoney => ApplicationMessages.Screen_ClientDetailPage_TotalMoney;

        public string ToReceiveMoney => ApplicationMessages.Screen_ClientDetailPage_ToReceiveMoney;


        #endregion

        #region Computations

        /// <summary>
        /// Computes the total amount for the client
        /// and the total amount paid by the client
        /// </summary>
        public void ComputeTotals()
        {
            // TotalPaid is set before TotalAmount, and each setter raises the outstanding-amount
            // event, so the last event sees both new values. For example, Price values "20", "abc"
            // and "15" give TotalAmount 35, because the unparsable one counts as 0.
            if (this.AppointmentsGrouped != null)
            {
                TotalPaid = AppointmentsGrouped
                    .Sum(a => a.Sum(b => ConverDecimalValue(b.AmountPaid)));

                TotalAmount = AppointmentsGrouped
                    .Sum(a => a.Sum(b => ConverDecimalValue(b.Price)));
            }
        }

        /// <summary>
        /// Parses a string to a decimal
        /// Returns 0, if the string can not be parsed
        /// </summary>
        /// <param name="ValueToProcess"></param>
        /// <returns></returns>
        private decimal ConverDecimalValue(string ValueToProcess)
        {
            // TryParse sets Result to 0 when it fails and its return value is ignored, so null or
            // non-numeric text yields 0 instead of an exception.
            decimal Result = 0;

            decimal.TryParse(ValueToProcess, out Result);

            return Result;
        }

        /// <summary>
        /// Computes the total of holiday days within the current year
        /// Only holidays starting and ending in the current year are counted
        /// </summary>
        public void ComputeHolidayTotals()
        {
            // A holiday counts only if both AppointmentDate and HolidayEndDate fall in the current
            // year, so one running from late December into January is left out. Price values are
            // summed into TotalHolidays, which is shown with the Days label. Convert.ToDecimal
            // throws on non-numeric text, and the holiday load's inner catch receives that
            // exception.
            int CurrentYear = DateTime.Now.Year;

            if (this.HolidaysGrouped != null)
            {
                TotalHolidays = HolidaysGrouped
                    .Sum(a => a.Where(h => h.AppointmentDate.Year == CurrentYear && h.HolidayEndDate.Year == CurrentYear).Sum(b => Convert.ToDecimal(b.Price)));
            }
        }

        #endregion

        #region LoadData

        /// <summary>
        /// Loads the appointment history of the client and updates data in UI
        /// </summary>
        /// <param name="ForceRefresh">Not used, data is always updated from database</param>
        /// <returns>The asynchron task</returns>
        public async Task ExecuteLoadHistoryCommand(bool ForceRefresh)
        {
           

            // This shares IsBusy with the holiday load, so while either load runs this call
            // returns at once and loads nothing.
            if (IsBusy)
                return;


            this.IsBusy = true;

            // Totals are reset before the query, so they read zero during the load and after a
            // failure.
            AppointementCount = 0;

            TotalAmount = 0;

            TotalPaid = 0;

            try
            {
                
                AppointmentsGrouped.Clear();

                var qw = new Dictionary<string, object>();
                qw.Add("ClientID", this.Item.Id);

                IEnumerable<Appointment> appointments = null;

                try
                {
                    appointments = await AppointmentStore.GetItemsAsync(qw, true);
                    // Holidays are dropped here because ExecuteLoadHolidayCommand loads them on
                    // their own.
                    appointments = appointments.Where(a => a.IsHoliday == false);

                    // These queries stay deferred: the chain is built up here and only enumerated
                    // when UpdateAppointmentsGrouped groups it.
                    var recursivAppointments = appointments.Where(a => a.IsRecursive == true);
                    appointments = appointments.Where(a => a.IsRecursive == false);

                    foreach(Appointment rapp in recursivAppointments )
                    {
                        // Each recurring appointment is expanded into its snapshots from 15 years
                        // before now to 15 years after. Those snapshots are appended to the
                        // non-recurring appointments.
                        var appSnaps = rapp.GetSnapshots(DateTime.Now.AddYears(-15), DateTime.Now.AddYears(15));
                        if(appSnaps != null)
                        {
                            appointments = appointments.Concat(appSnaps);
                        }
                    }

                    if (appointments != null)
                    {
                        UpdateAppointmentsGrouped(appointments);
                    }

                    // Returning inside the try still runs the finally, which clears IsBusy.
                    return;
                }
                catch (Exception ex)
                {
                    // A failed load is written to the console and reported to App Center Crashes
                    // with the type name, message and full exception text. It is then shown to the
                    // user as a dialog.
                    Console.Error.WriteLine(ex.ToString());
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));

                    DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
                    return;
                }
            }
            catch (Exception)
            {
                // Catches failures outside the store call, such as a null Item, and returns
                // without showing a message.
                return;
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Loads the holidays of the client and updates data in UI
        /// </summary>
        /// <param name="ForceRefresh">Not used, data is always updated from database</param>
        /// <returns>The asynchrone task</returns>
        public async Task ExecuteLoadHolidayCommand(bool ForceRefresh)
        {
            if (IsBusy)
                return;


            IsBusy = true;

            try
            {
                HolidaysGrouped.Clear();

                var qw = new Dictionary<string, object>();
                // Only this client's appointments flagged IsHoliday are requested, the counterpart
                // of the filter in the history load.
                qw.Add("ClientID", this.Item.Id);
                qw.Add("IsHoliday", true);

                IEnumerable<Appointment> items = null;

                try
                {
                    items = await AppointmentStore.GetItemsAsync(qw, true);

                    if (items != null)
                    {
                        UpdateHolidaysGrouped(items);
                    }

                    return;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));

                    DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sorting newest first before grouping means each group lists its appointments newest
        /// first. Grouping keeps first-seen order, so groups appear in order of their most recent
        /// appointment. ComputeTotals runs afterwards so the totals match the regrouped data.
        /// </summary>
        private void UpdateAppointmentsGrouped(IEnumerable<Appointment> appointments)
        {
            var sortedGroup = from appointment in appointments.OrderByDescending(a => a.AppointmentDate)
                              group appointment by appointment.AbbreviationKey
                                  into appointmentGroup
                              select new Grouping<string, Appointment>(appointmentGroup.Key, appointmentGroup);

            AppointmentsGrouped.Clear();

            if (sortedGroup.Any())
            {
                foreach (var person in sortedGroup)
                    AppointmentsGrouped.Add(person);
            }

            ComputeTotals();
        }

        /// <summary>
        /// Groups holidays the same way as appointments, then recomputes the holiday-day total.
        /// </summary>
        private void UpdateHolidaysGrouped(IEnumerable<Appointment> appointments)
        {
            var sortedGroup = from appointment in appointments.OrderByDescending(a => a.AppointmentDate)
                              group appointment by appointment.AbbreviationKey
                                  into appointmentGroup
                              select new Grouping<string, Appointment>(appointmentGroup.Key, appointmentGroup);

            HolidaysGrouped.Clear();

            if (sortedGroup.Any())
            {
                foreach (var person in sortedGroup)
                    HolidaysGrouped.Add(person);
            }

            ComputeHolidayTotals();
        }

        #endregion

        #region empty Messages

        public string NoAppointmentsHistory => ApplicationMessages.Screen_Appointments_NoAppointmentsForThisClient;

        public string NoHolidayHistory => ApplicationMessages.Screen_Appointments_NoHolidayForThisClient;

        public string ClientCreationHint => ApplicationMessages.ClientEditHint;

        #endregion

    }

}
