/*
 * Holds state shared by all view models in static fields: the connection with its current user,
 * the selected employee, and handler slots that other code fills to show dialogs, refresh the week
 * view, and start or stop the SMS service. Instances add data-store accessors resolved through
 * DependencyService and shared operations built on them. Failures in these operations are logged
 * to the console and App Center Crashes. Dialogs reach the UI only through
 * MessageProcessorEventHandler, as a list of strings.
 */
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels.BaseViewModels;
using Syncfusion.SfSchedule.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ScheduleUp.Utils;
using Microsoft.AppCenter.Crashes;

namespace ScheduleUp.ViewModels
{
    public class BaseViewModel : DatalessBaseViewModel
    {
  
        public static bool IsDevelopmentEnvironment = false;

        /// <summary>
        /// NEW WEBSITE URL.
        /// </summary>
        /// 

         public static string WebsiteURL = "https://www.appointment-planner.example";

         public static string WebsiteDownloadURL = "https://www.appointment-planner.example";

         public static string AppIdInStore = "com.example.appointmentplanner";

         public static string ContactEmailAddress = "contact@appointment-planner.example";

        public static string DynamicLink;

        public static string PackageName;

        public static int InviteExpiryPeriod = 48; // In hours.

        public static int TrialDays = 100; /// Trial time executes from when a license is created.

        /// <summary>
        /// Null until it is assigned elsewhere. GetUserAnnouncements and BlockEmployees dereference
        /// Connection.CurrentUser, and only GetUserAnnouncements catches the exception that results
        /// when it is unset.
        /// </summary>
        public static ConnectionDetails Connection = null;

        public static bool ReadOnlyFromCache = false;

        public static string InviteId;

        public static bool IsSMSEngineAlive = true;

        public static bool IsGSMServiceMissing = false;

        public static bool IsGooglePlayInstalled = true;

        public static EventHandler MessageProcessorEventHandler = null;

        public static EventHandler RefreshUiForWeekAppointmentEventHandler = null;

        /// <summary>
        /// Static, so a choice made on one screen is seen by all view models; signing out and
        /// changing the main company reset it to null.
        /// </summary>
        public static Client SelectedEmployee = null;

        /// <summary>
        /// Callers check these slots for null before invoking them, so an unset slot means the SMS
        /// service is simply not started or stopped.
        /// </summary>
        public static EventHandler StartSMSService = null;

        public static EventHandler StopSMSService = null;

        public BaseViewModel()
        {}

        /// <summary>
        /// Only full internet access counts; constrained, local-only or no access all return false.
        /// </summary>
        public static bool IsInternetAvailable()
        {
            var current = Connectivity.NetworkAccess;

            if (current == NetworkAccess.Internet)
                return true;

            return false;
        }

        #region Data store services

        /// <summary>
        /// These accessors are expression-bodied, so DependencyService is queried on every access
        /// rather than once per view model.
        /// </summary>
        public IUserStore UserStore => DependencyService.Get<IUserStore>();

        public IAppointmentStore AppointmentStore => DependencyService.Get<IAppointmentStore>();

        public IDataStore<Client> ClientStore => DependencyService.Get<IDataStore<Client>>();

        public IDataStore<CompanyService> CompanyServiceStore => DependencyService.Get<IDataStore<CompanyService>>();

        public IDataStore<Company> CompanyStore => DependencyService.Get<IDataStore<Company>>();

        public IDataStore<TextMessage> MessageStore => DependencyService.Get<IDataStore<TextMessage>>();

        public IDataStore<Tuple<string, decimal>> SettingsStore => DependencyService.Get<IDataStore<Tuple<string, decimal>>>();

        #endregion

        #region Data store operations

        /// <summary>
        /// With no handler attached, the message is dropped silently. The handler receives the
        /// strings as the sender argument with null event args, in the order title, content, first
        /// option, second option: three entries when Option2 is null and four otherwise.
        /// </summary>
        public void DisplayInformationMessageFromViewModelOnUserInterface(string Title,
                string Content, string Option1, string Option2 = null)
        {
            if (MessageProcessorEventHandler != null)
            {
                List<string> Data = new List<string>{ Title, Content, Option1 };
                if(Option2 != null)
                    Data.Add(Option2);

                MessageProcessorEventHandler(Data, null);
            }
        }

        /// <summary>
        /// This function refreshes the user announcemnts in a new session.
        /// </summary>
        /// <returns>1. All the Announcements that the user had at his disposal from the moment he closed the app.
        ///          2. An empty list, if:
        ///                 a. The user didn've registered yet
        ///                 b. There exceptions.
        /// </returns>
        public async Task<List<Models.Announcement>> GetUserAnnouncements()
        {
            try
            {
                var Announcements = await UserStore.GetAnnouncementsAsync(Connection.CurrentUser);

                if(Announcements.Count > 0)
                {
                    // Announcements are removed from the store before they are returned, so each
                    // one is delivered once. If this delete throws, the catch returns an empty
                    // list and the announcements stay stored.
                    await UserStore.DeleteAnnouncementsAsync(Connection.CurrentUser,Announcements);

                    var OrderedAnnouncements = new List<Models.Announcement>();

                    // Sorted oldest first by the date each announcement was added.
                    foreach(Models.Announcement Announcement in Announcements.OrderBy(a => a.AnnouncementDateAdded))
                    {
                        OrderedAnnouncements.Add(Announcement);
                    }

                    return OrderedAnnouncements;
                }
    
                else
                    return Announcements;
            }

            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));

                // Unlike GetRecursiveAppointments, this failure path shows no dialog and returns
                // an empty list rather than null.
                return new List<Models.Announcement>();
            }
        }

        /// <summary>
        /// This function refreshes all appointments in a new session.
        /// </summary>
        /// <param name="CurrentEmployeeId"> 1. Empty if Employee is this user. 
        /// <param name="CurrentEmployeeId"> 2. The employee (own or client) id. 
        /// <param name="StartDate"> The start date of the month or week. 
        /// <returns>1. All the appointments that the user had at his disposal from the moment he closed the app.
        ///          2. A null list, if:
        ///                 a. The user didn've registered yet
        ///                 b. There are any exceptions (the calling method must display an appropriate message).
        /// </returns>
        public async Task<List<Models.Appointment>> GetRecursiveAppointments(string CurrentEmployeeId, DateTime StartDate, bool IsMonthView)
        {
            var filters = new List<DataStoreFilter>();
            filters.Add(new DataStoreFilter("EmployeeID", CurrentEmployeeId, DataStoreFilterType.eq));
            filters.Add(new DataStoreFilter("IsRecursive", true, DataStoreFilterType.eq));
            // The store filter keeps records whose HolidayEndDate is after the day before
            // StartDate; StartDate's time of day is carried into this bound.
            filters.Add(new DataStoreFilter("HolidayEndDate", StartDate.AddDays(-1), DataStoreFilterType.gt));

            try
            {
                var recursiveAppointments = await AppointmentStore.GetItemsAsync(filters, null, null);

                var recursiveAppointmentSnapshots = new List<Models.Appointment>();

                foreach(Models.Appointment rAppointment in recursiveAppointments)
                {
                    if(IsMonthView)
                    {
                        // Month view expands each series over a window from start day D−1 to D+42,
                        // which covers six full weeks. The upper bound drops StartDate's time of
                        // day, and the lower bound keeps it.
                        var snapshots = rAppointment.GetSnapshots(StartDate.AddDays(-1), new DateTime(StartDate.Year, StartDate.Month,StartDate.Day).AddDays(42));

                        if(snapshots != null)
                             recursiveAppointmentSnapshots.AddRange(snapshots);
                    }

                    else
                    {
                        // Week view asks each series for a single snapshot at StartDate; a series
                        // that returns null adds nothing.
                        var snapshot = rAppointment.GetSnapshot(StartDate);

                        if (snapshot != null)
                            recursiveAppointmentSnapshots.Add(snapshot);
                    }
                }

                return recursiveAppointmentSnapshots;
            }

            catch(Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + Connection?.CurrentUser?.ID + "  E_E:  " + ex.ToString()));

                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title,
                       ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
                // Null, not an empty list, signals failure, so callers must tell the two apart;
                // the dialog has already been shown.
                return null;
            }
        }

        /// <summary>
        /// Changes data only when the current user owns the current company. In that case the input
        /// must contain the owner's own employee record, or First throws and the exception leaves
        /// this method uncaught.
        /// </summary>
        public async Task<IEnumerable<Client>> BlockEmployees(IEnumerable<Client> Employees)
        {
            

            if(Connection.CurrentUser.IsOwnerOnCurrentCompany)
            {
               var OwnerEmployee = Employees.Where(a => a.UserBindedToThisEmployee == Connection.CurrentUser.ID).First();

                /// Get the other employees.
               var OtherEmployees = Employees.Where(a => a.UserBindedToThisEmployee != Connection.CurrentUser.ID && a.BlockEmployeeAccess == false && a.EmployeeLeft == false);

               // The +1 counts the owner. Example: a license for 3 employees with 4 active others
               // gives 4 + 1 = 5 > 3, so all four are blocked and saved one at a time, not just
               // the excess. With 2 others, 3 > 3 is false and no one is touched.
               if(OtherEmployees.Count() + 1 > Connection.CurrentUser.Licensing.NumberOfEmployees)
               {
                    /// Block the other employees, since the owner is unable to get any other employee registered to this client.
                    foreach (Client Item in OtherEmployees)
                    {
                        Item.BlockEmployeeAccess = true;
                        await ClientStore.UpdateItemAsync(Item);
                    }
               }
            }

            // The filter runs lazily after any blocking, so it excludes the employees just blocked
            // as well as those blocked before.
            return Employees.Where(a => a.BlockEmployeeAccess == false);

        }

        /// <summary>
        /// Refreshes only the client, company-service and appointment stores, awaiting each one in
        /// turn; the user, company, message and settings stores are not refreshed.
        /// </summary>
        public async Task ResetDataStoreCache()
        {
            ///Clean the cache.
            await ClientStore.RefreshAsync();
            await CompanyServiceStore.RefreshAsync();
            await AppointmentStore.RefreshAsync();
        }

        #endregion

    }
}
