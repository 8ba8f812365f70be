/*
 * Shows the client list in one of two modes, chosen by whether an appointment is passed to the
 * constructor. Without one, the page adds an import-contacts toolbar button and opens a client's
 * details on selection. Adding or importing is first checked against the Basic license contact
 * limit. With an appointment, selecting a client copies its name, telephone and id into that
 * appointment and pushes a services page, so the same appointment object travels forward through
 * navigation. On each appearance the view model reloads clients, then fetches and shows
 * announcements, in that order.
 */
using Plugin.ContactService;
using Plugin.ContactService.Shared;
using Plugin.Messaging;
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Models.Enums;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using Syncfusion.SfSchedule.XForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class ClientsPage : ContentPage<ClientsViewModel>
    {
        /// <summary>
        /// The appointment being filled in when this page is used to pick a client; null means
        /// plain browsing mode, and every handler below branches on it.
        /// </summary>
        private ScheduleUp.Models.Appointment _passedAppointmentModel;

        public ClientsPage(ScheduleUp.Models.Appointment PassedAppointment = null)
        {
            this.InitializeComponent();


            _passedAppointmentModel = PassedAppointment;

            // The import button exists only in browsing mode, because importing adds clients
            // rather than picking one for an appointment.
            if (_passedAppointmentModel == null)
            {
                var importPersons = new ToolbarItem();
                importPersons.IconImageSource = "baseline_import_contacts_black_24";
                importPersons.Clicked += ImportPersonItem_Clicked;
                ((IList<ToolbarItem>)this.ToolbarItems).Add(importPersons);
            }

            if (_passedAppointmentModel != null)
            {
                this.ViewModel.Title = ApplicationMessages.Screen_ClientPage_SelectClients;
                // IsAddingItems is set only in picking mode; browsing leaves it at the view
                // model's default.
                this.ViewModel.IsAddingItems = true;
                this.ViewModel.ViewClientsHint = ApplicationMessages.ViewClientsAddAppointmentHint;
            }
            else
            {
                this.ViewModel.Title = ApplicationMessages.Screen_ClientPage_Clients;
                this.ViewModel.ViewClientsHint = ApplicationMessages.ViewClientsImportHint;

            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Loading is awaited before announcements are requested, so any announcement dialogs
            // appear only after the list load finishes.
            await this.ViewModel.ExecuteLoadItemsCommand(false);

            var announcements = await this.ViewModel.GetUserAnnouncements();
            await this.DisplayAnnouncements(announcements);

        }

        private async void PersonOnItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // CurrentSelection is empty when the selection is cleared, as at the deselect below,
            // so item is null and the early return stops a second navigation.
            var item = e.CurrentSelection.FirstOrDefault() as ScheduleUp.Models.Client;

            if (item == null)
                return;

            if (_passedAppointmentModel == null)
            {
                var client_detail_page = new ClientDetailPage(new ScheduleUp.ViewModels.ClientDetailViewModel(item));
                await this.Navigation.PushAsync(client_detail_page);
                // Clearing the selection lets the same client be tapped again later; the change
                // re-enters this handler, which the null check ends.
                CollectionViewPersons.SelectedItem = null; // deselect item after navigation
            }

            else
            {
                // The passed appointment is changed in place and handed on, so whoever holds the
                // same object sees the chosen client.
                _passedAppointmentModel.ClientOrCompanyName = item.ClientOrCompanyName;
                _passedAppointmentModel.Telephone = item.TelephoneNumber;
                _passedAppointmentModel.ClientID = item.Id;

                await this.Navigation.PushAsync(new ServicesPage(_passedAppointmentModel));
            }

        }

        /// <summary>
        /// Because this is an expression-bodied property, each read returns a new delegate.
        /// </summary>
        public Func<Task> AddPerson => (async () =>
        {

            if (_passedAppointmentModel == null)
            {
                // Adding is blocked only when all three hold: a Basic license, the user owns the
                // current company, and the count is strictly above the allowance. With an
                // allowance of 50, 50 contacts still passes and 51 is blocked.
                if (BaseViewModel.Connection.CurrentUser.Licensing.ActiveLicenseType == LicenseType.Basic && BaseViewModel.Connection.CurrentUser.IsOwnerOnCurrentCompany && ViewModel.NumberOfContacts > BaseViewModel.Connection.CurrentUser.Licensing.BasicNumberOfContacts)
                {
                    await DisplayAlert(ApplicationMessages.Screen_ClientPage_Clients, ApplicationMessages.Screen_Contacts_CompanyLicenseExceeded, ApplicationMessages.DialogReponse_Continue);
                    return;
                }

                await this.Navigation.PushAsync(new NewClientPage(isPerson: true, isEmployee: false, isAddNewClientFromAppointmentScreen: false));
            }
            else
            {
                // In picking mode the license check is skipped and the new-client page is told it
                // was opened from the appointment flow.
                await this.Navigation.PushAsync(new NewClientPage(isPerson: true, isEmployee: false, isAddNewClientFromAppointmentScreen: true));
            }

        });

    


    private async void ImportPersonItem_Clicked(object sender, EventArgs e)
        {

            // Same limit rule as in AddPerson, checked before the import prompt is shown.
            if (BaseViewModel.Connection.CurrentUser.Licensing.ActiveLicenseType == LicenseType.Basic && BaseViewModel.Connection.CurrentUser.IsOwnerOnCurrentCompany && ViewModel.NumberOfContacts > BaseViewModel.Connection.CurrentUser.Licensing.BasicNumberOfContacts)
            {
                await DisplayAlert(ApplicationMessages.Screen_ClientPage_Clients, ApplicationMessages.Screen_Contacts_CompanyLicenseExceeded, ApplicationMessages.DialogReponse_Continue);
                return;
            }

            if (await this.DisplayAlert(ApplicationMessages.Screen_NewBusinesses_ImportContactsTitle, ApplicationMessages.Screen_NewBusinesses_ImportContactsMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No))
            {

                // The permission is requested only when it is not already granted; both granted
                // paths show the progress circle and push the same import page.
                if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Contacts) == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    this.ViewModel.IsCircleVisible = true;

                    // The import page receives the view model's current Clients collection.
                    var page_contacts = new ImportSelectedContacts(this.ViewModel.Clients);
                    await this.Navigation.PushAsync(page_contacts);
                }
                else
                {
                    var result_Permissions = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Contacts);
                    if (result_Permissions[Plugin.Permissions.Abstractions.Permission.Contacts] == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        this.ViewModel.IsCircleVisible = true;

                        var page_contacts = new ImportSelectedContacts(this.ViewModel.Clients);
                        await this.Navigation.PushAsync(page_contacts);
                    }
                    else
                    {
                        await this.DisplayAlert(ApplicationMessages.Screen_NewBusinesses_ImportContactsTitle, ApplicationMessages.Screen_NewBusinesses_ImportContactsNoPermissionsGrantedMessage, ApplicationMessages.DialogReponse_Continue);
                    }
                }
            }

        }

        private async void Phone_Clicked(object sender, EventArgs e)
        {
            // The number is read from the visual tree: the sender's parent Grid, its second child
            // StackLayout, then that layout's second child Label. This runs before the try block,
            // so a layout change that breaks the casts or indexes is not caught below.
            var phoneNumber = ((Label)((StackLayout)((Grid)((Grid)sender).Parent).Children[1]).Children[1]).Text;

            try
            {
                if (string.IsNullOrEmpty(phoneNumber))
                {
                    await this.DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_NewBusinesses_Title_Missing_Company_Wrong_Telephone_Number, ApplicationMessages.DialogReponse_Continue);
                    return;
                }


                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                // The plugin dialer is preferred; when it cannot call, a tel: URI is opened
                // instead.
                if (phoneDialer.CanMakePhoneCall)
                    phoneDialer.MakePhoneCall(phoneNumber);
                else
                {
                    Device.OpenUri(new Uri(string.Concat("tel:", phoneNumber)));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                // Failures are written to the console and to App Center with the page type and
                // message, then the user sees a phone-not-supported alert.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                await this.DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_AppointmentDetails_PhoneNotSupported, ApplicationMessages.DialogReponse_Continue);
            }

        }

    }
}
