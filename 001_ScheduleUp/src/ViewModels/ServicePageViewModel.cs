/*
 * Holds one CompanyService for the service detail screen and adds, updates or deletes it through
 * CompanyServiceStore. IsValidRecord decides whether the entered description and price are
 * acceptable. EditState and IsAddingFromAppointmentPage are only stored and notified here, for the
 * page to act on. Each store call catches its own exception, logs it, reports it to App Center and
 * shows a failure dialog, so the returned task completes normally.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Enums;
using ScheduleUp.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class ServicePageViewModel : BaseViewModel
    {
        private CompanyService _item;
        public CompanyService Item
        {
            get
            {
                return _item;
            }
            set
            {
                SetProperty(ref _item, value);
            }
        }

        /// <summary>
        /// Backing field for IsAddingFromAppointmentPage below.
        /// </summary>
        private bool _isAddingFromAppointmentPage;
        public bool IsValidRecord
        {
            get
            {
                // Item must be set before this property is read. A record is valid when the
                // description is not blank and the price parses as a decimal under the current
                // culture and is zero or more: "0" passes, while "-1" and "abc" fail.
                if ((string.IsNullOrWhiteSpace(Item.Description) == false)
                    && (string.IsNullOrWhiteSpace(Item.Price) == false))
                {
                    decimal validDecimal = 0;
                    if (decimal.TryParse(Item.Price, out validDecimal) == true)
                    {
                        if (validDecimal >= 0)
                        { return true; }

                    }
                }
                return false;
            }
        }

        public bool IsAddingFromAppointmentPage
        {
            get
            {
                return _isAddingFromAppointmentPage;
            }
            set
            {
                SetProperty(ref _isAddingFromAppointmentPage, value);
            }
        }

        private EditState _editState;
        /// <summary>
        /// This value is stored with change notification only; nothing in this class branches on
        /// it.
        /// </summary>
        public EditState EditState
        {
            get
            {
                return _editState;
            }
            set
            {
                SetProperty(ref _editState, value);

            }
        }

        public async Task AddNewService()
        {
            try
            {
                // The service is added exactly as held in Item; this method does not consult
                // IsValidRecord.
                await CompanyServiceStore.AddItemAsync(Item);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
            }
        }

        public async Task UpdateService()
        {
            try
            {
                await CompanyServiceStore.UpdateItemAsync(Item);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
            }
        }

        public async Task DeleteService()
        {
            try
            {
                // The store receives only Item.Id.
                await CompanyServiceStore.DeleteItemAsync(Item.Id);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToDeleteData, ApplicationMessages.DialogReponse_Continue);
            }
        }

        #region "Text Place Holders"
        public string ServiceDescriptionPlaceholder { get => ApplicationMessages.ServicePageViewModel_ServicePlaceholder; }
        /// <summary>
        /// The price placeholder reuses the appointment-price text.
        /// </summary>
        public string ServicePricePlaceholder { get => ApplicationMessages.Screen_AppointmentDetails_AppointmentPrice; }
        public string ServiceDuration { get => ApplicationMessages.Screen_ServiceDetail_Duration; }

        private string _serviceHint;
        /// <summary>
        /// Unlike the fixed placeholders above, the hint is set from outside and raises change
        /// notification.
        /// </summary>
        public string ServiceHint
        {
            get => _serviceHint;
            set
            {
                SetProperty(ref _serviceHint, value);
            }
        }


        #endregion
    }
}
