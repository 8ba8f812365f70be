/*
 * Loads company services for the services list, sets each service's checkbox visibility from
 * ServiceSelectionMode, and exposes the services three ways. AvailableServices holds all of them
 * sorted by description, ServiceCounter holds their total, and ServicesGrouped holds only as many
 * as the user's licence allows, grouped by AbbreviationKey. LoadItemsCommand passes a forceRefresh
 * flag to the store and uses IsBusy to block overlapping loads. Failures are logged, reported to
 * App Center and shown as a dialog.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using ScheduleUp.ViewModels.BaseViewModels;
using ScheduleUp.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ScheduleUp.ViewModels
{
    public class ServicesViewModel : BaseViewModel
    {
        public ObservableCollection<Grouping<string, CompanyService>> ServicesGrouped { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ServicesViewModel()
        {
            ServicesGrouped = new ObservableCollection<Grouping<string, CompanyService>>();
            LoadItemsCommand = new Command<bool>(async (forceRefresh) => await ExecuteLoadItemsCommand(forceRefresh));
        }
        #region "Title Hint and Selection Mode"

        private SelectionMode _selectionMode;
        public SelectionMode ServiceSelectionMode
        {
            get
            {
                return _selectionMode;
            }
            set
            {
                SetProperty(ref _selectionMode, value);
            }
        }

        private string _servicesHint;
        public string ServicesHint
        {
            get
            {
                return _servicesHint;
            }
            set
            {
                SetProperty(ref _servicesHint, value);
            }
        }

        public List<CompanyService> AvailableServices { get; set; }
        #endregion

        async Task ExecuteLoadItemsCommand(bool forceRefresh)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // The list is cleared first, so a failed load leaves it empty.
                ServicesGrouped.Clear();
                var services = await CompanyServiceStore.GetItemsAsync(forceRefresh);

                foreach (var item in services)
                {
                    // Checkboxes are shown only when the selection mode is None; every other mode
                    // hides them. ServiceSelectionMode must be set before the load for this to
                    // take effect.
                    if (ServiceSelectionMode == SelectionMode.None)
                    {
                        item.IsCheckboxVisible = true;
                    }
                    else { item.IsCheckboxVisible = false; }
                }
                AvailableServices = services.OrderBy(a => a.Description).ToList();
                // ServiceCounter counts every service before the licence cap is applied, and it
                // raises no change notification.
                ServiceCounter = services.Count();
                if (services != null)
                {
                    // The cap is NumberOfServices for any licence other than Basic and
                    // BasicNumberOfServices for Basic. Take is applied in store order, before any
                    // sorting: with 12 services and a cap of 5, the counter is 12 and the grouped
                    // list shows the store's first 5.
                    if (Connection.CurrentUser.Licensing.ActiveLicenseType != LicenseType.Basic)
                    {
                        UpdateServicesGrouped(services.Take(Connection.CurrentUser.Licensing.NumberOfServices));
                    }
                    else { UpdateServicesGrouped(services.Take(Connection.CurrentUser.Licensing.BasicNumberOfServices)); }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
            }
            finally
            {
                IsBusy = false;
            }
        }


        public int ServiceCounter { get; set; }

        #region "References for the Grouping"
        void UpdateServicesGrouped(IEnumerable<CompanyService> services)
        {
            // Ordering by Abbreviation before grouping keeps each group sorted and puts the groups
            // in the order in which their first item appears. The keys are used as they are, with
            // no count appended.
            var sorted =
                from service in services
                orderby service.Abbreviation
                group service by service.AbbreviationKey into serviceGroup
                select new Grouping<string, CompanyService>(serviceGroup.Key, serviceGroup);

            ServicesGrouped.Clear();
            if (sorted.Any())
            {
                foreach (Grouping<string, CompanyService> companyService in sorted)
                {
                    ServicesGrouped.Add(companyService);
                }
            }
        }
        #endregion

        #region "Screen Placeholders and Texts"
        public string NoServicesAddedPlaceholder { get => ApplicationMessages.Screen_Services_NoServicesAreAdded; }

        #endregion
    }

}
