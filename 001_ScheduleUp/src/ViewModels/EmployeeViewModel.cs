/*
 * Loads employee clients from the client store, optionally without blocked ones, and groups them
 * by a name key into PersonsGrouped for the view. LoadItemsCommand runs ExecuteLoadItemsCommand,
 * which skips overlapping runs through IsBusy, builds a filter dictionary, fetches, counts
 * employees who have not left, and rebuilds the groups through UpdatePersonsGrouped. Editable
 * drives AddVisibility and IsBlockEmployeeHintVisible, which have no setters and are refreshed by
 * notifications raised in its setter. CanUnBlockEmployees reads the current groups, so its answer
 * depends on the last load and on whether IsFiltering was on.
 */
using Plugin.Messaging;
using ScheduleUp.Models;
using ScheduleUp.Models.Enums;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels.BaseViewModels;
using ScheduleUp.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using static ScheduleUp.ViewModels.BaseViewModel;

namespace ScheduleUp.ViewModels
{
    public class EmployeeViewModel : BaseViewModel
    {
        public ObservableCollection<Grouping<string, Client>> PersonsGrouped { get; set; }
        public Command LoadItemsCommand { get; set; }
        /// <summary>
        /// The setter raises notifications for both derived properties; without them, views bound
        /// to those properties would keep stale values.
        /// </summary>
        public bool Editable
        {
            get
            {
                return _editable;
            }
            set
            {
                SetProperty(ref _editable, value);
                RaisePropertyChanged("AddVisibility");
                RaisePropertyChanged("IsBlockEmployeeHintVisible");
            }
        }

        /// <summary>
        /// When true, the store filter also asks for BlockEmployeeAccess false, and the shown list
        /// becomes the result of BlockEmployees.
        /// </summary>
        public bool IsFiltering { get; set; }
        private bool _editable = true;

        public EmployeeViewModel()
        {
            Title = ApplicationMessages.Screen_Employee_Title;
            PersonsGrouped = new ObservableCollection<Grouping<string, Client>>();
            
            LoadItemsCommand = new Command<bool>(async (forceRefresh) =>
            {
                await ExecuteLoadItemsCommand(forceRefresh);
            });
        }

        public ViewStates AddVisibility
        {
            get
            {
                if (!_editable)
                {
                    return ViewStates.Gone;
                }
                else
                {
                    return ViewStates.Visible;
                }
               
            }
        }

        public bool IsBlockEmployeeHintVisible
        {
            get
            {
                if (!_editable)
                {
                    return false;
                }
                else
                {
                    return true;
                }                 
            }
        }

        public int NumberOfEmployees { get; set; }

        /// <summary>
        /// Counts clients in the current groups that are neither blocked nor gone, then compares
        /// with the license limit using a strict greater-than. For example, a limit of 5 with 4
        /// active returns true, and with 5 active it returns false, so unblocking is allowed only
        /// while a slot is free.
        /// </summary>
        public  bool CanUnBlockEmployees()
        {
            int numberOfActiveEmployees = 0;
            foreach (Grouping<string, Client> results in PersonsGrouped)
            {
                foreach (Client result in results)
                {
                    if (!result.BlockEmployeeAccess && !result.EmployeeLeft)
                    {
                        numberOfActiveEmployees = ++numberOfActiveEmployees;
                    }
                }
            }

            if (Connection.CurrentUser.Licensing.NumberOfEmployees > numberOfActiveEmployees)
            {
                return true;
            }

            return false;
        }

        public async System.Threading.Tasks.Task ExecuteLoadItemsCommand(bool forceRefresh)
        {
            // A load already in progress makes later calls return at once, so refreshes are
            // dropped rather than queued.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Cleared before the fetch, so the list stays empty while waiting and also if the
                // fetch throws, which is reported below.
                PersonsGrouped.Clear();
                var filter = new System.Collections.Generic.Dictionary<string, object>();
                filter.Add("IsEmployee", true);

                if (IsFiltering == true)
                {
                    filter.Add("BlockEmployeeAccess", false);
                }

                var items = await ClientStore.GetItemsAsync(filter, forceRefresh);
                // Counted from the fetched items before the BlockEmployees step, so with filtering
                // off it includes blocked employees who have not left.
                NumberOfEmployees = items.Where(a => a.EmployeeLeft == false).Count();
                // BlockEmployees is awaited on every load, but its result replaces the items only
                // when IsFiltering is true.
                var filteredEmployee = await BlockEmployees(items);
                if (IsFiltering == true)
                {
                    items = filteredEmployee;
                }
                if (items != null)
                {
                    UpdatePersonsGrouped(items);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                // Reports the error to App Center with the view model's type name, the message and
                // the full exception text, then tells the user that data could not be loaded.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Keeps only ClientType.Person entries, sorts them by name and groups them by
        /// ClientOrCompanyNameKey. Grouping keeps the order in which keys first appear, so groups
        /// follow the sorted names. The query is deferred, so Any and the loop each run it.
        /// </summary>
        private void UpdatePersonsGrouped(System.Collections.Generic.IEnumerable<Client> clients)
        {

            var sorted =
                from person in clients
                where person.Type == (ClientType.Person)
                orderby person.ClientOrCompanyName
                group person by person.ClientOrCompanyNameKey into personGroup
                select new Grouping<string, Client>(personGroup.Key, personGroup);

            // The list is cleared again here because other changes may have reached it while the
            // fetch was awaited.
            PersonsGrouped.Clear();
            if (sorted.Any())
            {
                foreach (var sortedItem in sorted)
                {
                    PersonsGrouped.Add(sortedItem);
                }
            }
        }

        public string BlockEmployeeHint { get{return ApplicationMessages.Screen_Employee_HelpMessage;} }
    }
}
