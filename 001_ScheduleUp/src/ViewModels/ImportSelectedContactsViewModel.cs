/*
 * Builds the device contacts that are not already clients, shows them grouped for selection, and
 * returns the selected ones within license limits. ExistingClients must be set before loading.
 * ExecuteLoadItemsCommand reads the device contacts, clears the import flag on existing clients,
 * and matches each contact by phone number, or by first name when it has no number. Each unmatched
 * contact becomes a new Person client owned by the current user. These new clients are grouped
 * into PersonsGrouped for the view, ToogleStatus flips all their selections, and
 * GetClientsToImport returns the selected ones, capped for a Basic license owner.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using Plugin.ContactService;
using Plugin.ContactService.Shared;
using ScheduleUp.Services;
using ScheduleUp.ViewModels.BaseViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using ScheduleUp.Utils;

namespace ScheduleUp.ViewModels
{
    public class ImportSelectedContactsViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds only the clients built by the last load; it is cleared at the start of each load
        /// and read by ToogleStatus and GetClientsToImport.
        /// </summary>
        private List<Client> _newClientsInTheAgenda = new List<Client>();
        /// <summary>
        /// A null value makes the load's foreach throw, which the outer catch turns into the error
        /// dialog.
        /// </summary>
        public IEnumerable<Client> ExistingClients;

        public ObservableCollection<Grouping<string, Client>> PersonsGrouped { get; set; }

        public Command LoadItemsCommand { get; set; }

        /// <summary>
        /// Starts false, so the first ToogleStatus selects everything.
        /// </summary>
        bool AreAllItemsSelected { get; set; }

        private bool _isCircleVisible;

        public bool IsCircleVisible
        {
            get
            {
                return _isCircleVisible;
            }
            set
            {
                SetProperty(ref _isCircleVisible, value);
            }
        }

        private string _viewClientsHint;

        public string ViewClientsHint
        {
            get { return _viewClientsHint; }
            set { SetProperty(ref _viewClientsHint, value); }
        }

        public string NoContactsPlaceholder
        {
            get
            {
                return ApplicationMessages.Screen_Import_NoContactsAreAdded;
            }
        }

        public ImportSelectedContactsViewModel()
        {
            PersonsGrouped = new ObservableCollection<Grouping<string, Client>>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(true));
        }

        public async Task ExecuteLoadItemsCommand(bool RefreshRequired)
        {
            // A second call made while a load is running returns at once.
            if (IsBusy)
                return;

            IsBusy = true;
            IsCircleVisible = true;

            try
            {
                _newClientsInTheAgenda.Clear();
                PersonsGrouped.Clear();

                // .Result blocks the calling thread until the list arrives, and any failure
                // surfaces as an AggregateException caught by the outer handler.
                var _deviceContacts = CrossContactService.Current.GetContactListAsync().Result;

                foreach (Client c in ExistingClients)
                {
                    c.IsSelectedForImport = false;
                }

                foreach (Contact ct in _deviceContacts)
                {
                    try
                    {
                        // Contacts without a name are skipped entirely.
                        if (ct.Name == null)
                            continue;

                        Client item = null;

                        // Matching uses exact string equality against existing clients only, so
                        // two device contacts with the same new number both become new clients.
                        if (ct.Number != null)
                        {
                            item = ExistingClients.Where(c => c.TelephoneNumber == ct.Number).FirstOrDefault();
                        }
                        else
                        {
                            item = ExistingClients.Where(c => c.FirstName == ct.Name).FirstOrDefault();
                        }

                        if (item == null)
                        {
                            Client newClient = new Client();
                            newClient.FirstName = ct.Name;
                            // A missing number or email is stored as an empty string.
                            newClient.TelephoneNumber = ct.Number != null ? ct.Number : string.Empty;
                            newClient.Email = ct.Email != null ? ct.Email : string.Empty;
                            newClient.Type = ClientType.Person;
                            newClient.UserWhoOwnsTheClientID = Connection.CurrentUser.ID;
                            // Called after every field is filled, so the value it computes
                            // reflects them.
                            newClient.UpdateClientHashCode();
                            _newClientsInTheAgenda.Add(newClient);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex.ToString());
                        Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage",
                            "E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                        continue;
                    }
                }

                if (_newClientsInTheAgenda != null)
                    UpdatePersonsGrouped(_newClientsInTheAgenda);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage",
                    "Failed to get clients. E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.DialogTitle_Error,
                    ApplicationMessages.Screen_ClientPage_ErrorMessage,
                    ApplicationMessages.DialogReponse_Continue);
            }
            finally
            {
                IsBusy = false;
                IsCircleVisible = false;
            }
        }

        private void UpdatePersonsGrouped(IEnumerable<Client> clients)
        {
            // Sorting before grouping gives groups in order of their first name-sorted member,
            // with members sorted inside each group. Only Person clients are kept. The query is
            // lazy and is evaluated by Any and again by the foreach.
            var sortedGroup = (
                from person in clients.Where(person => person.Type == ClientType.Person).OrderBy(person => person.ClientOrCompanyName)
                group person by person.ClientOrCompanyNameKey into personGroup
                select new Grouping<string, Client>(personGroup.Key, personGroup));

            PersonsGrouped.Clear();

            if (sortedGroup.Any())
            {
                foreach (var group in sortedGroup)
                    PersonsGrouped.Add(group);
            }

        }

        /// <summary>
        /// Ignores individual choices: after one client is picked by hand, the first call selects
        /// all and the next clears all.
        /// </summary>
        public void ToogleStatus()
        {
            AreAllItemsSelected = !AreAllItemsSelected;

            foreach (Client c in _newClientsInTheAgenda)
            {
                c.IsSelectedForImport = AreAllItemsSelected;
            }
        }

        public List<Client> GetClientsToImport()
        {
            // With limit 50: 45 existing clients allow up to 5 selected; exactly 50 still allows 1
            // because of Math.Max; 51 returns an empty list.
            if (Connection.CurrentUser.Licensing.ActiveLicenseType == LicenseType.Basic && Connection.CurrentUser.IsOwnerOnCurrentCompany)
            {
                if (ExistingClients.Count() > Connection.CurrentUser.Licensing.BasicNumberOfContacts)
                    return new List<Client>();

                return _newClientsInTheAgenda.Where(c => c.IsSelectedForImport).Take(Math.Max(Connection.CurrentUser.Licensing.BasicNumberOfContacts - ExistingClients.Count(),1)).ToList();
            }
            else
            {
                // Other licenses, and Basic users who are not owners, get every selected client
                // with no cap.
                return _newClientsInTheAgenda.Where(c => c.IsSelectedForImport).ToList();
            }
        }
    }
}
