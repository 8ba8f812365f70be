/*
 * Loads every client from the client store for the contacts list and shows only persons, grouped
 * by ClientOrCompanyNameKey. Clients and NumberOfContacts keep the full result and its count. They
 * are set before a Basic-license owner's list is cut to the licensed number. IsBusy keeps loads
 * from overlapping, and failures are reported and shown as an error dialog.
 */
using ScheduleUp.Models;
using ScheduleUp.ViewModels.BaseViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Utils;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class ClientsViewModel : BaseViewModel
    {
        private bool _isAddingItems = false;
        private bool _isCircleVisible;
        private string _viewClientsHint;

        public ObservableCollection<Grouping<string, Client>> PersonsGrouped { get; set; }

        public Command LoadItemsCommand { get; set; }

        public ClientsViewModel()
        {
            PersonsGrouped = new ObservableCollection<Grouping<string, Client>>();

            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(true));
        }

        public bool IsAddingItems
        {
            get => _isAddingItems;
            set => SetProperty(ref _isAddingItems, value);
        }

        public bool IsCircleVisible
        {
            get => _isCircleVisible;
            set => SetProperty(ref _isCircleVisible, value);
        }

        public string ViewClientsHint
        {
            get => _viewClientsHint;
            set => SetProperty(ref _viewClientsHint, value);
        }

        /// <summary>
        /// Holds the full store result from the last load, before the license limit is applied.
        /// </summary>
        public IEnumerable<Client> Clients;
        
        public int NumberOfContacts { get; set; }



        /// <summary>
        /// Loads all data from the Client store based on the "RefreshRequired" parameter
        /// And updates all children View/Table Cells
        /// </summary>
        public async Task ExecuteLoadItemsCommand(bool RefreshRequired)
        {

            // A load that is already running makes this call return without changing anything.
            if (IsBusy == true)
                return;

            IsCircleVisible = false;

            this.IsBusy = true;

            try
            {
                PersonsGrouped.Clear();

                var results = (await this.ClientStore.GetItemsAsync(RefreshRequired));
                this.Clients = results;

                // The count comes from the full list, so it can exceed the number shown when the
                // license limit applies.
                this.NumberOfContacts = results.Count();
                

                // For a company owner on a Basic license, only the first BasicNumberOfContacts
                // clients are kept; for example, 40 clients with a limit of 25 leave 25. The limit
                // is taken before UpdatePersonsGrouped drops companies, so companies count toward
                // it.
                if (Connection.CurrentUser.Licensing.ActiveLicenseType == Models.Licensing.LicenseType.Basic)
                {
                    if (Connection.CurrentUser.IsOwnerOnCurrentCompany)
                    {
                        results = results.Take(Connection.CurrentUser.Licensing.BasicNumberOfContacts);
                    }
                }

                if (results != null)
                {
                    UpdatePersonsGrouped(results);
                }

                return;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                // The failure goes to App Center Crashes and an error dialog is shown, and the
                // finally still clears IsBusy.
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to get clients. " + "E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_ClientPage_ErrorMessage, ApplicationMessages.DialogReponse_Continue);
            }
            finally
            {
                IsBusy = false;
            }
        }


        private void UpdatePersonsGrouped(IEnumerable<Client> clients)
        {
            // Companies are excluded. Persons sorted by ClientOrCompanyName are grouped by
            // ClientOrCompanyNameKey, and groups appear in the order their first member appears in
            // the sorted list.
            var sortedGroup = from person in clients
                        .Where(person => person.Type == ClientType.Person)
                        .OrderBy(person => person.ClientOrCompanyName)
                                  group person by person.ClientOrCompanyNameKey
                                  into personGroup
                                  select new Grouping<string, Client>(personGroup.Key, personGroup);

            PersonsGrouped.Clear();

            if (sortedGroup.Any())
            {
                foreach (var person in sortedGroup)
                    PersonsGrouped.Add(person);
            }
        }


    }
}
