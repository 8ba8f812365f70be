/*
 * Shows the signed-in user's account screen and handles its actions: signing out, deleting the
 * account, toggling the SMS service and roaming switches, and opening the edit, SMS format and
 * language pages. Sign-out and deletion give a callback to the app's authentication manager, and
 * on success both callbacks run clearSessionData, which returns the app to a fresh login page.
 * Each switch change goes through SaveSettings, which checks the SMS permission before saving when
 * needed. When the SMS section is hidden, turning a switch on instead offers to open the download
 * website.
 */
using ScheduleUp.Models;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Collections.Generic;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class MyAccount : FabContentPage
    {
        /// <summary>
        /// Created once in the constructor and set as the BindingContext, so the bindings and every
        /// handler below work on the same instance.
        /// </summary>
        AuthenticatedUserViewModel viewModel;

        public MyAccount()
        {
            InitializeComponent();

            viewModel = new AuthenticatedUserViewModel();
            viewModel.AuthenticatedUser = BaseViewModel.Connection.CurrentUser;
            this.BindingContext = viewModel;
        }

        /// <summary>
        /// Callback for Logout: true clears the session, false shows a failure alert. The alert is
        /// not awaited, so the method returns without waiting for the dialog to close.
        /// </summary>
        private async void OnLogoutComplete(bool loggedOut)
        {
            if (loggedOut)
            {
                await clearSessionData();
            }
            else
            {
                DisplayAlert(
                        ApplicationMessages.Authentication_Title,
                        ApplicationMessages.Authentication_FailedToSignOut,
                        ApplicationMessages.DialogReponse_Continue
                    );
            }
        }

        /// <summary>
        /// Runs each time the page appears, including on return from the pages pushed below, so
        /// announcements are fetched and shown again every time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            List<Announcement> userAnnouncement = await viewModel.GetUserAnnouncements();
            await DisplayAnnouncements(userAnnouncement);
        }

        private async Task clearSessionData()
        {
            // The user is cleared from both the view model and the shared connection before the
            // login page replaces this screen.
            viewModel.AuthenticatedUser = null;
            BaseViewModel.Connection.CurrentUser = null;
            // Each key is removed only if it is present, which resets these two application
            // properties so they do not carry over into the next session.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("LicenseMessgeDisplayed")) Xamarin.Forms.Application.Current.Properties.Remove("LicenseMessgeDisplayed");
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("UserTelephoneMissingDisplayDate")) Xamarin.Forms.Application.Current.Properties.Remove("UserTelephoneMissingDisplayDate");
            await PreferencesUtils.clearAuthenticationType();
            // Replacing MainPage with a new NavigationPage drops this page's navigation stack, so
            // the user cannot go back to the account screen.
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

        /// <summary>
        /// Roaming is reset first, and IsServiceRunning is set to false whatever the user answers,
        /// so both settings end up off. The result is true on every path.
        /// </summary>
        private async Task<bool> OpenWebToDownloadApp()
        {
            viewModel.IsSendSMSInRoaming = false;
            bool validResponse = await DisplayAlert
                  (
                      ApplicationMessages.Screen_MyAccount_SMS,
                      ApplicationMessages.Screen_MyAccount_SMSServiceIsInactive,
                      ApplicationMessages.DialogReponse_Yes,
                      ApplicationMessages.DialogReponse_No
                  );
            if (validResponse) await Browser.OpenAsync(BaseViewModel.WebsiteDownloadURL, BrowserLaunchMode.SystemPreferred);
            viewModel.IsServiceRunning = false;
            return true;
        }

        private async void IsServiceRunning_Toggled(object sender, ToggledEventArgs e)
        {
            // With the SMS section visible, switching the service off also switches roaming off
            // before saving. With it hidden, only an "on" toggle while IsServiceRunning is true
            // leads to the download prompt.
            if (viewModel.IsSmsServiceSectionVisible)
            {
                if (!e.Value) viewModel.IsSendSMSInRoaming = false;
                await SaveSettings();
            }
            else if (e.Value && viewModel.IsServiceRunning) await OpenWebToDownloadApp();
        }

        private async void IsSendSMSInRoaming_Toggled(object sender, ToggledEventArgs e)
        {
            if (viewModel.IsSmsServiceSectionVisible) await SaveSettings();
            else if (e.Value) await OpenWebToDownloadApp();
        }

        private async Task SaveSettings()
        {
            // The permission check runs only when the SMS engine is alive and the service is on.
            // Every other case saves directly, so turning the service off never prompts.
            if (BaseViewModel.IsSMSEngineAlive && viewModel.IsServiceRunning)
            {
                var statusReadSMS = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Sms);
                switch (statusReadSMS)
                {
                    case PermissionStatus.Granted:
                        viewModel.SaveCompanyChange();
                        break;
                    default:
                        // The user is asked before the OS permission request. Declining here, or
                        // refusing the OS request, calls RestoreServiceStatus to undo the change
                        // and then explains that permission is missing.
                        if (await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_NoSMSPermissionTitle, ApplicationMessages.Screen_AppointmentDetails_ConfirmAppointmentDialogMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No))
                        {
                            var permissionRequest = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Sms);
                            // Only Permission.Sms was requested, so its entry is the only one read
                            // from the result.
                            if (permissionRequest[Permission.Sms] == PermissionStatus.Granted)
                            {
                                viewModel.SaveCompanyChange();
                            }
                            else
                            {
                                viewModel.RestoreServiceStatus();
                                await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_NoSMSPermissionTitle, ApplicationMessages.Screen_AppointmentDetails_NoSMSPermissionMessage, ApplicationMessages.DialogReponse_Continue);
                            }
                        }
                        else
                        {
                            viewModel.RestoreServiceStatus();
                            await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_NoSMSPermissionTitle, ApplicationMessages.Screen_AppointmentDetails_NoSMSPermissionMessage, ApplicationMessages.DialogReponse_Continue);
                        }
                        break;
                }
            }
            else viewModel.SaveCompanyChange();

        }

        /// <summary>
        /// Runs when the page appears, like OnAppearing, and calls the same RestoreServiceStatus
        /// that undoes a switch when SMS permission is refused.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            viewModel.RestoreServiceStatus();
        }

        // MARK: - Signout
        private void SignOut_Tapped(object sender, EventArgs e)
        {
            // Logout starts and, without waiting for its callback, a warning is shown if the SMS
            // engine is alive. The warning is also not awaited.
            App.CurrentAuthenticationManager.Logout(OnLogoutComplete);
            if (BaseViewModel.IsSMSEngineAlive) DisplayAlert(ApplicationMessages.SMS_Service_Title, ApplicationMessages.SMS_Service_WarningMessage, ApplicationMessages.DialogReponse_Continue);
        }

        // MARK: - Delete Account
        private async void DeleteAccount_Tapped(Object sender, EventArgs e)
        {
            bool continueDeleteAccount = await DisplayAlert
                (
                    ApplicationMessages.Screen_MyAccount_Delete_Account,
                    ApplicationMessages.Screen_MyAccount_Delete_Account_ConfirmationMessage,
                    ApplicationMessages.DialogReponse_Yes,
                    ApplicationMessages.DialogReponse_No
                );
            if (continueDeleteAccount)
            {
                // The buttons are swapped on this second dialog: "No" is the accept button, so
                // true means the user pressed No.
                bool definitiveMessage = await DisplayAlert
               (
                   ApplicationMessages.Screen_MyAccount_Delete_Account,
                   ApplicationMessages.Screen_MyAccount_Delete_Account_IrreversibleChanges,
                   ApplicationMessages.DialogReponse_No,
                   ApplicationMessages.DialogReponse_Yes
               );
                // Deletion runs only when the second dialog returns false, which means the user
                // pressed Yes after both warnings.
                if (!definitiveMessage)
                    App.CurrentAuthenticationManager.DeleteAccount(viewModel.AuthenticatedUser, OnDeleteAccountComplete);
            }
        }

        /// <summary>
        /// A null or empty message means the deletion succeeded and clears the session. Any other
        /// text is shown in an alert that is not awaited.
        /// </summary>
        private async void OnDeleteAccountComplete(string errorMessage)
        {
            // Do we have an error to broadcast?
            if (!string.IsNullOrEmpty(errorMessage))
            {
                _ = DisplayAlert(ApplicationMessages.Authentication_Title, errorMessage, ApplicationMessages.DialogReponse_Continue);
            }
            else
            {
                await clearSessionData();
            }
        }

        private async void EditAccount_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EditAccountInfo());
        }
        private async void SmsFormatCell_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SmsFormat());
        }

        private async void SelectLanguage_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SelectLanguage());
        }
    }
}
