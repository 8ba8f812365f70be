/*
 * Loads the user's companies into a bindable list under the license's company quota, and saves
 * which company is the main one. Each listed company has its IsMainCompanyChanged event wired to a
 * handler that clears the flag on the others. SaveCompanyChange then saves the owned companies,
 * points the current user at the chosen main company, clears the shared selected employee, saves
 * the user and refreshes the data-store caches.
 */
using ScheduleUp.Models;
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
    public class BusinessViewModel : BaseViewModel
    {

        private int _currentIndex;

        public ObservableCollection<Company> Businesses { get; set; }

        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; }
        }

        public Command LoadItemsCommand { get; set; }

        public BusinessViewModel()
        {

            Title = ApplicationMessages.MenuItem_BusinessDescription;
            Businesses = new ObservableCollection<Company>();
            // The first load starts through the command and is not awaited, so Businesses is still
            // empty when the constructor returns and fills in later.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            LoadItemsCommand.Execute(null);

        }

        /// <summary>
        /// Keeps a single main company in the list: when one company raises the event, each other
        /// company that Equals finds unequal to the sender has its flag cleared.
        /// </summary>
        private void MainCompanyChangedEventHandler(object sender, EventArgs e)
        {
            var ChangedCompany = (Company)sender;

            foreach (Company Item in Businesses)
            {
                if (!Item.Equals(sender))
                    Item.IsMainCompany = false;
            }
        }

        public async Task SaveCompanyChange()
        {
            try
            {
                bool response = false;

                // The save is refused unless at least one listed company is marked as main; the
                // else branch below shows a dialog instead.
                foreach (Company Item in Businesses)
                {
                    if (Item.IsMainCompany)
                    {
                        response = true;
                        break;
                    }
                }

                if (response == true)
                {
                    // Only the owner's companies are written; unowned companies in the list are
                    // not saved, whether or not they are main.
                    var Companies = new List<Company>(Businesses.Where(a => a.IsOwnersCompany == true));

                    await CompanyStore.UpdateItemCollectionAsync(Companies);

                    foreach (Company Item in Businesses)
                    {

                        // The first main company in list order becomes the user's main company and
                        // currency source.
                        if (Item.IsMainCompany)
                        {
                            Connection.CurrentUser.MainCompanyID = Item.Id;
                            Connection.CurrentUser.MainCompanyCurrencyCode = Item.Currency;
                            Connection.CurrentUser.RefreshMenuItems();
                            break;
                        }

                    }

                    /// Reset the selected employee to the TabbedPage.
                    SelectedEmployee = null;

                    await UserStore.UpdateItemAsync(Connection.CurrentUser);

                    // The caches are refreshed only after both saves succeed, so a failure in
                    // either save skips the refresh.
                    await ResetDataStoreCache();

                }

                else
                    DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_Businesses_Title_Message,
                    ApplicationMessages.Screen_Businesses_Missing_Main_Company, ApplicationMessages.DialogReponse_Continue);
            }

            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));

                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title,
                       ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);

                return;
            }

        }

        public int NumberOfExistingCompanies { get; set; }

        public string CompaniesHint { get { return ApplicationMessages.ViewCompaniesHint; } }

        async Task ExecuteLoadItemsCommand()
        {
            // The IsBusy guard stops loads from overlapping: a second call made during a load
            // returns at once and changes nothing.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // The list is cleared before the fetch, so a failed fetch leaves it empty.
                Businesses.Clear();

                IEnumerable<Company> items;

                try
                {
                    items = await CompanyStore.GetItemsAsync();
                }

                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));

                    DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title,
                        ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
                    return;
                }

                // The license quota of owned companies that may be listed; the main company uses
                // one slot only when the user owns it.
                var NumberOfCompanies = Connection.CurrentUser.Licensing.NumberOfCompanies;

                ///Get the main company.
                var MainCompany = items.Where(a => a.IsMainCompany == true).FirstOrDefault();

                // FirstOrDefault takes only the first company marked as main, and any others
                // marked as main match neither query below, so they are left out. A null here
                // means no company is main, and no slot is used.
                if (MainCompany != null)
                {
                    if (MainCompany.IsOwnersCompany)
                        NumberOfCompanies--;

                    Connection.CurrentUser.MainCompanyCurrencyCode = MainCompany.Currency;
                    MainCompany.IsMainCompanyChanged += MainCompanyChangedEventHandler;

                    Businesses.Add(MainCompany);

                }

                /// Get bound companies.
                var BoundCompanies = items.Where(a => a.IsMainCompany == false && a.IsOwnersCompany == true);

                // Example: a quota of 2 with an owned main company and three other owned companies
                // leaves 2 − 1 = 1 slot, so one bound company is listed and two are skipped. The
                // unowned companies below are listed without any quota.
                foreach (Company Item in BoundCompanies)
                {
                    if (NumberOfCompanies > 0)
                    {
                        NumberOfCompanies--;
                        Item.IsMainCompanyChanged += MainCompanyChangedEventHandler;

                        Businesses.Add(Item);
                    }

                }

                /// Get unbound companies.
                var UnboundCompanies = items.Where(a => a.IsMainCompany == false && a.IsOwnersCompany == false);

                foreach (Company Item in UnboundCompanies)
                {
                    {
                        Item.IsMainCompanyChanged += MainCompanyChangedEventHandler;
                        Businesses.Add(Item);
                    }
                }

                // Counts the owned companies actually listed, including the main one when it is
                // owned; skipped companies are not counted.
                NumberOfExistingCompanies = Businesses.Where(a => a.IsOwnersCompany == true).Count();

                /// Pushes any changes in the view model back to the view.
                RaisePropertyChanged(nameof(Businesses));
            }
            catch (Exception)
            {
                // Any other failure ends the load silently, keeping whatever was added so far; the
                // finally block still clears IsBusy.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
