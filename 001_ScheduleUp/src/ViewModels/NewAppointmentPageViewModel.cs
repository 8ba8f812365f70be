/*
 * Backs the new-appointment screen. It holds the Appointment being created, and when
 * LoadItemsCommand runs it fills ClientItems and ServicesItems from ClientStore and
 * CompanyServiceStore. Choosing a client copies that client's name into the appointment. Choosing
 * a service by index sets the appointment's stop time, price and description from that service, so
 * the service list must be loaded before the index can have any effect. Validate checks only that
 * a client has been chosen.
 */
using ScheduleUp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class NewAppointmentPageViewModel : BaseViewModel
    {
        public Appointment Item { get; set; }
        public ObservableCollection<CompanyService> ServicesItems { get; set; }
        public ObservableCollection<Client> ClientItems { get; set; }

        private Client _selectedClient;
        public Client SelectedClient
        {
            get
            {
                return _selectedClient;
            }
            set
            {
                SetProperty(ref _selectedClient, value);

                // Clearing the selection leaves any name already copied into Item unchanged.
                if (value != null)
                {
                    Item.ClientOrCompanyName = value.ClientOrCompanyName;
                }
            }
        }

        private int _selectedServiceIndex;
        public int SelectedServiceIndex
        {
            get
            {
                return _selectedServiceIndex;
            }
            set
            {
                SetProperty(ref _selectedServiceIndex, value);

                // Indexes outside the loaded list are stored but change nothing on Item. This
                // covers -1 for no selection and any index set before the services have arrived.
                if (ServicesItems.Count > 0 && value >= 0 && value < ServicesItems.Count)
                {
                    // The stop time is the start time plus the service's length: a 10:00 start
                    // with a 45-minute service gives 10:45.
                    Item.StopTime = Item.StartTime.Add(ServicesItems[value].TimePeriod);
                    Item.Price = ServicesItems[value].Price;
                    Item.ServiceDescription = ServicesItems[value].Description;
                }
            }
        }
        public NewAppointmentPageViewModel(Appointment newAppointment)
        {
            Item = newAppointment;
            // The page title is the appointment date written as day/month/four-digit year.
            this.Title = Item.AppointmentDate.ToString("dd/MM/yyyy");
            ClientItems = new ObservableCollection<Client>();
            ServicesItems = new ObservableCollection<CompanyService>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }


        /// <summary>
        /// Returns true as soon as a client is selected; the service and the times are not checked
        /// here.
        /// </summary>
        public bool Validate()
        {
            // Validate the appointment record
            if (this.SelectedClient == null)
            {
                return false;
            }

            return true;
        }

        #region "Load Items and pass them into corresponding lists"
        public Command LoadItemsCommand { get; set; }
        async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // Both lists are emptied first. If loading clients fails, the method returns
                // before services are fetched, so ServicesItems stays empty.
                ClientItems.Clear();
                ServicesItems.Clear();

                // Get the clients
                IEnumerable<Client> clients = null;
                try
                {
                    clients = await ClientStore.GetItemsAsync();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                    DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
                    // Returning here still runs the outer finally block, so IsBusy is reset.
                    return;
                }

                // Clients are grouped by Type and sorted by name within each type. The services
                // below keep the order in which the store returns them.
                foreach (Client client in clients.OrderBy(a => a.Type).ThenBy(a => a.ClientOrCompanyName))
                {
                    ClientItems.Add(client);
                }

                // Get the services
                IEnumerable<CompanyService> serviceItems = null;
                try
                {
                    serviceItems = await CompanyServiceStore.GetItemsAsync();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                    DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
                    return;
                }
                foreach (CompanyService service in serviceItems)
                {
                    ServicesItems.Add(service);
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the two fetches, such as errors while filling the
                // collections, and handles them with the same log entry, App Center report and
                // dialog.
                Console.Error.WriteLine(ex.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
