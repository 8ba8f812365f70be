/*
 * Shows one client or employee record in a tabbed page with a floating action button, and lets the
 * user save or delete records that are not employees. The constructor binds the view model, adds
 * the toolbar buttons and drops one tab depending on who is viewing. Each time the page appears it
 * recomputes totals, clears list selections, and loads history, holidays and announcements through
 * the view model. Switching tabs toggles the button and reloads that tab's list, while selecting a
 * row or running AddHoliday pushes a detail page.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Models;
using ScheduleUp.Models.Enums;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ClientDetailPage : FabTabbedPage
    {
        /// <summary>
        /// Serves as the binding context and supplies the item, original item, store, validation
        /// and loaders that every handler here uses.
        /// </summary>
        private readonly ClientDetailViewModel viewModel;

        public ClientDetailPage(ClientDetailViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;

            // Employee records get no toolbar buttons, so they cannot be saved or deleted from
            // this page.
            if (!viewModel.Item.IsEmployee)
            {
                // The delete button depends on the view model's flag, but the save button is added
                // for every non-employee record.
                if (viewModel.IsDeleteButtonVisible)
                {
                    var deleteItemToolbarItem = new ToolbarItem
                    {
                        IconImageSource = "baseline_delete_black_24"
                    };
                    deleteItemToolbarItem.Clicked += DeleteItem_Clicked;
                    ToolbarItems.Add(deleteItemToolbarItem);
                }

                var saveItemToolbarItem = new ToolbarItem
                {
                    IconImageSource = "baseline_save_black_24"
                };
                saveItemToolbarItem.Clicked += SaveItem_Clicked;
                ToolbarItems.Add(saveItemToolbarItem);

            }

            // The tab at index 2 is kept only for an employee viewed by the company owner or by
            // the user bound to that employee. A plain client, or an employee seen by any other
            // user, loses it. The fixed index relies on the order of tabs declared in XAML.
            if (!viewModel.Item.IsEmployee ||
                !(BaseViewModel.Connection.CurrentUser.IsOwnerOnCurrentCompany || viewModel.Item.UserBindedToThisEmployee == BaseViewModel.Connection.CurrentUser.ID))
            {
                Children.RemoveAt(2);
            }
        }

        /// <summary>
        /// Runs again when a pushed detail page is popped, so totals are recomputed and lists
        /// reloaded after edits. Clearing the selections lets the same row be tapped again, because
        /// SelectionChanged fires only when the selection actually changes.
        /// </summary>
        protected override async void OnAppearing()
        {
            viewModel.ComputeTotals();
            viewModel.ComputeHolidayTotals();

            //odtancujheme vyber na "History" page
            ItemsListView.SelectedItem = null;
            //odtancujheme vyber na "Obdobu_v_mene" page
            HolidayListView.SelectedItem = null;

            // nahrame historiu appointmentsDates
            await viewModel.ExecuteLoadHistoryCommand(ForceRefresh:false);

            //po prihlaseni sa naplnia a nahra aj "Statistics_v_mene" page
            await viewModel.ExecuteLoadHolidayCommand(ForceRefresh:false);

            //nacitame announcements a zobrazime prislusny pocet stran
            var userAnnouncements = await viewModel.GetUserAnnouncements();
            // Announcements are fetched and shown only after the history and holiday loads have
            // finished.
            await DisplayAnnouncements(userAnnouncements);
        }

        async void DeleteItem_Clicked(object sender, EventArgs e)
        {

            // The owner-based check comes first, so a record carrying both flags gets the
            // owner-specific message. These checks and the delete call use OriginalItem rather
            // than the edited Item.
            if (viewModel.OriginalItem.IsEmployeeBasedOnCompanyOwner)
            {
                //chcel vymazat employee based on owner
                await DisplayAlert(ApplicationMessages.Screen_ClientDetailPage_DeleteClient,
                    ApplicationMessages.Screen_ClientDetailPage_ContactIsAssignedToTheCurrentUser,
                    ApplicationMessages.DialogReponse_Continue);
                return;
            }

            if (viewModel.OriginalItem.IsEmployee)
            {
                //chcel vymazat employee
                await DisplayAlert(ApplicationMessages.Screen_ClientDetailPage_DeleteClient,
                    ApplicationMessages.Screen_ClientDetailPage_ClientInUse, ApplicationMessages.DialogReponse_Continue);
                return;
            }

            var yesorno = await DisplayAlert(ApplicationMessages.Screen_ClientDetailPage_DeleteClient,
                ApplicationMessages.Screen_ClientDetailPage_ConfirmDeleteClient, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);


            // Choosing No does nothing. The page is popped only after the delete succeeds; on
            // failure it stays open after the error is logged, reported to App Center and shown.
            if (yesorno)
            {
                try
                {
                    await viewModel.ClientStore.DeleteItemAsync(viewModel.OriginalItem.Id);
                    await Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    // tracking non-critical error
                    var trackingError = ErrorUtils.createCustomMessage("CustomErrorMessage", "Unable to delete client: " + ex.Message + "  E_E:  " + ex.ToString());
                    Crashes.TrackError(ex, trackingError);
                    await DisplayAlert(ApplicationMessages.DialogTitle_Error,
                        ApplicationMessages.Screen_ClientDetailPage_FailDeleteClient, ApplicationMessages.DialogReponse_Continue);
                }
            }
        }

        async void SaveItem_Clicked(object sender, EventArgs e)
        {

            // On failure nothing is stored and the view model's ErrorMessage is shown instead. The
            // hash is refreshed before AcceptChanges produces the client that is sent to the
            // store.
            if (viewModel.Validate())
            {
                try
                {
                    //update Hashcode
                    viewModel.Item.UpdateClientHashCode();

                    //netreba to schitavat este raz:
                    Client updatedClient = viewModel.AcceptChanges();

                    await viewModel.ClientStore.UpdateItemAsync(updatedClient);

                    if (updatedClient.IsEmployee)
                    {
                        //emploee clients must be reloaded next time MainView will be visible
                        BaseViewModel.SelectedEmployee = null;
                    }

                    // Reached only after the store update has succeeded; any exception skips it
                    // and the page stays open.
                    await Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    // tracking non-critical error
                    var trackingError = ErrorUtils.createCustomMessage("CustomErrorMessage", "Unable to update client: " + ex.Message + "  E_E:  " + ex.ToString());
                    Crashes.TrackError(ex, trackingError);
                    await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_ClientDetailPage_FailToUpdateClient, ApplicationMessages.DialogReponse_Continue);
                }
            }
            else
            {
                await DisplayAlert(ApplicationMessages.DialogTitle_Error, viewModel.ErrorMessage, ApplicationMessages.DialogReponse_Continue);
            }

        }

        /// <summary>
        /// Tabs are matched by their Title against the localized message strings, so a title that
        /// matches neither falls through to the details branch. The floating button is visible only
        /// on the vacation tab.
        /// </summary>
        async void BrowseClientsDetailsPage_CurrentPageChanged(object sender, EventArgs e)
        {
           //Stranka "Zaznamy_v_mene"
           if (BrowseClientsDetailsPage.CurrentPage.Title == ApplicationMessages.Screen_ClientDetailPage_TabAppointments)
           {
               FabVisibility = ViewStates.Gone;
               await viewModel.ExecuteLoadHistoryCommand(ForceRefresh:false);
           }
           // stranka "Obdobie_v_mene"
           else if (BrowseClientsDetailsPage.CurrentPage.Title == ApplicationMessages.Screen_ClientDetailPage_TabVacation)
           {
                FabVisibility = ViewStates.Visible;
                await viewModel.ExecuteLoadHolidayCommand(ForceRefresh:false);
            }
            // stranka "Detaily"
            else
            {
                FabVisibility = ViewStates.Gone;
            }
        }

        async void OnItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, including the reset done in OnAppearing, yields null and
            // returns without navigating.
            if (!(e.CurrentSelection.FirstOrDefault() is Appointment item))
                return;

            await Navigation.PushAsync(new AppointmentDetailPage(new AppointmentDetailViewModel(item, false, false)));
        }

        async void OnHolidaySelected(object sender, SelectionChangedEventArgs e)
        {
            if (!(e.CurrentSelection.FirstOrDefault() is Appointment item))
                return;

            // The view model gets false here, while AddHoliday passes true for a new item.
            await Navigation.PushAsync(new HolidayDetailPage(new HolidayDetailViewModel(item, false)));
        }

        /// <summary>
        /// Each get returns a new delegate. It builds a holiday as an Appointment starting and
        /// ending tomorrow, covering 00:00:00 to 23:59:59. DateTime.Now.AddDays keeps the time of
        /// day, so opening it at 15:00 gives both dates as 15:00 on the next day. EmployeeID and
        /// ClientID both take the record's Id.
        /// </summary>
        public Func<Task> AddHoliday
        {
            get
            {
                return async () =>
                {
                    //Holiday tu reprezenujeme ako Appointment so specialnym IsHoliday flagom,
                    var newItem = new Appointment
                    {
                        ServiceDescription = ApplicationMessages.Screen_ClientDetailPage_Holiday,
                        AppointmentDate = DateTime.Now.AddDays(1),
                        HolidayEndDate = DateTime.Now.AddDays(1),
                        StartTime = new TimeSpan(0, 0, 0),
                        StopTime = new TimeSpan(23, 59, 59),
                        IsHoliday = true,
                        EmployeeID = viewModel.Item.Id,
                        UserAssociatedWithEmployeeID = viewModel.Item.UserBindedToThisEmployee,
                        ClientOrCompanyName = viewModel.Item.ClientOrCompanyName,
                        ClientID = viewModel.Item.Id
                    };
                    await Navigation.PushAsync(new HolidayDetailPage(new HolidayDetailViewModel(newItem, true)));
                };
            }
        }
    }
}
