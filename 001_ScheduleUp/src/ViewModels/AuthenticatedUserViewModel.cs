/*
 * Backs the account, SMS-settings and login screens for one signed-in user: most members return
 * localized text from ApplicationMessages, and the rest track authentication, license display and
 * the SMS service toggles. Assigning AuthenticatedUser drives the state: it copies the user's SMS
 * flags into IsServiceRunning and IsSendSMSInRoaming, or, on null, clears the shared
 * SelectedEmployee and fires the static StopSMSService handler. Toggles edited on the view model
 * reach Connection.CurrentUser and the store only through SaveCompanyChange, and
 * RestoreServiceStatus copies the stored flags back to discard edits. UpdateLicense saves a
 * purchase and then refreshes the menus and the expiry-date visibility.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;


namespace ScheduleUp.ViewModels
{
    public class AuthenticatedUserViewModel : BaseViewModel
    {
        public AuthenticatedUserViewModel()
        {
            // Starts with an empty user object rather than null, so IsAuthenticated is true and
            // IsNotAuthenticated is false until the setter is given null.
            _authenticatedUser = new AuthenticatedUser();
            // Records this launch with Xamarin.Essentials version tracking; StringCurrentVersion
            // reads the current version from the same API.
            VersionTracking.Track();
        }

        /// <summary>
        /// The AuthenticatedUser setter writes this field directly and not through the
        /// IsLicenseExpiryDateVisible setter, so that path raises no change notification for it.
        /// UpdateLicense goes through the property and also raises the notification explicitly.
        /// </summary>
        private bool _isLicenseExpiryDateVisible;

        

        private AuthenticatedUser _authenticatedUser;

        public AuthenticatedUser AuthenticatedUser
        {
            get { return _authenticatedUser; }
            set
            {
                SetProperty(ref _authenticatedUser, value);
                // Both flags are derived from the backing field and have no setters, so they must
                // be raised here for bindings to read them again.
                RaisePropertyChanged(nameof(IsAuthenticated));
                RaisePropertyChanged(nameof(IsNotAuthenticated));
                // SetProperty has already stored value here, or found it equal to the stored one,
                // so this test is the same as testing value.
                if(AuthenticatedUser != null)  
                {
                    // The values go through the property setters so that each flag raises its own
                    // change notification for the SMS settings view.
                    IsServiceRunning = value.IsServiceRunning;
                    IsSendSMSInRoaming = value.IsSendSMSInRoaming;
                }

                //Reset the current employee within any user session.
                else
                {
                    // SelectedEmployee is static and shared by every view model, so signing out
                    // clears the previous session's employee for all screens.
                    SelectedEmployee = null;

                    // Invoked with a null sender and null args, unlike SaveCompanyChange, which
                    // passes this as the sender; nothing is raised if no handler is attached.
                    if (StopSMSService != null)
                        StopSMSService(null, null);
                }

                //Determine whether to hide or show the license exipiry date.
                if (value != null)
                    _isLicenseExpiryDateVisible = AuthenticatedUser.Licensing.ActiveLicenseType != ScheduleUp.Models.Licensing.LicenseType.Trial;

            }
        }

        public bool IsAuthenticated
        {
            get { return _authenticatedUser != null; }
        }

        public bool IsNotAuthenticated
        {
            get { return _authenticatedUser == null; }
        }

        public string TabUserTitle { get { return ApplicationMessages.Screen_MyAccount_User; } }

        public string TabSMSTitle { get { return ApplicationMessages.Screen_MyAccount_SMS; } }

        public string MyAccountTitle { get { return ApplicationMessages.MyAccountViewModel_Title; } }

        public string MySubscriptionTitle { get { return ApplicationMessages.MySubscriptionViewModel_Title; } }

        public string SignOutMessage { get { return ApplicationMessages.Screen_MyAccount_Sign_Out; } }

        public string SelectLanguageMessage { get { return ApplicationMessages.Screen_MyAccount_SelectLanguage; } }

        public string LicenseDetailsMessage { get { return ApplicationMessages.Screen_MyAccount_LicenseDetails; } }

        public string SubscriptionMessage { get { return ApplicationMessages.Screen_MyAccount_Subscription_Title; } }

        public string SubscriptionExpiryDateMessage { get { return ApplicationMessages.Screen_MyAccount_Subscription_Expiry; } }

        public string NumberOfEmployeesMessage { get { return ApplicationMessages.Screen_MyAccount_NumberOEmployeesMessage; } }

        public string NumberOfCompaniesMessage { get { return ApplicationMessages.Screen_MyAccount_NumberOCompaniesMessage; } }

        public bool IsLicenseExpiryDateVisible
        {
            get { return _isLicenseExpiryDateVisible; }
            set { SetProperty(ref _isLicenseExpiryDateVisible, value); }
        }
        public string SubscriptionExpiredMessage { get { return ApplicationMessages.Screen_MyAccount_Subscription_Expired; } }

        public string DeleteAccountMessage { get { return ApplicationMessages.Screen_MyAccount_Delete_Account; } }

        public string RegisterPageTitle { get { return ApplicationMessages.Screen_RegisterPage_Title; } }

        /// <summary>
        /// Reads the static flag on each get; a later change to IsSMSEngineAlive is not announced,
        /// so the view sees it only when it reads this property again.
        /// </summary>
        public bool IsSmsServiceSectionVisible { get { return BaseViewModel.IsSMSEngineAlive; } }

        /// <summary>
        /// Returns the store's result unchanged. Only on true are the current user's menu items
        /// rebuilt and the expiry-date visibility recomputed, so a false result leaves the screen
        /// as it was.
        /// </summary>
        public async Task<bool> UpdateLicense(LicensePurchaseInfo Info)
        {
           bool response = await UserStore.UpdateLicense(_authenticatedUser, Info);

            if (response)
            {
                var user = Connection.CurrentUser;
                user.RefreshMenuItems();
                // Trial licenses hide the expiry date; every other license type shows it.
                IsLicenseExpiryDateVisible = AuthenticatedUser.Licensing.ActiveLicenseType != ScheduleUp.Models.Licensing.LicenseType.Trial;
                // SetProperty raises nothing when the value is unchanged, so this extra
                // notification makes the view refresh either way.
                RaisePropertyChanged(nameof(IsLicenseExpiryDateVisible));
            }

            return response;
        }

        public bool IsGSMServiceAvailable
        {
            // The inverse of the static IsGSMServiceMissing flag, read on each get.
            get {return !IsGSMServiceMissing;}
        }

        /// <summary>
        /// SMS Service
        /// 
        /// </summary>
        /// 

        public string SMSServiceStatus
        {
            get { return ApplicationMessages.Screen_MyAccount_SMS_Service_Status;}
        }

        public string SMSServiceStatusDescription
        {
            get { return ApplicationMessages.Screen_MyAccount_SMS_Service_Status_Description; }
        }

        public string FirstSMSMessage
        {
            get { return ApplicationMessages.Screen_MyAccount_SMS_Service_First_Message; }
        }

        public string SecondSMSMessage
        {
            get { return ApplicationMessages.Screen_MyAccount_SMS_Service_Second_Message; }
        }

        public string CancelationSMSMessage
        {
            get { return ApplicationMessages.Screen_MyAccount_SMS_Service_Cancelation_Message; }
        }

        public string SMSMessageInRoaming
        {
            get { return ApplicationMessages.Screen_MyAccount_SMS_Service_Roaming; }
        }

        public string SMSMessageInRoamingDescription
        {
            get { return ApplicationMessages.Screen_MyAccount_SMS_Service_Roaming_Description; }
        }

        /// <summary>
        /// End of the SMS Section.
        /// </summary>
        /// 

        /// Edit user page:

        public string AccountTitle
        {
            get { return ApplicationMessages.Screen_MyAccount_AccountTitle; } 
        }

        public string ClientMessagingTitle
        {
            get { return ApplicationMessages.Screen_MyAccount_ClientMessagingTitle; }
        }

        public string CurrentAccountText
        {
            get { return ApplicationMessages.Screen_MyAccount_CurrentAccount; }
        }

        public string EditUserInfo
        {
            get { return ApplicationMessages.Screen_MyAccount_Edit; }
        }

        public string SMSFormat
        {
            get { return ApplicationMessages.Screen_MyAccount_ViewSMSMessagesFormat; }
        }

        public string RenewLicenseText
        {
            get { return ApplicationMessages.Screen_MyAccount_RenewLicense; }
        }

        /// <summary>
        /// Discards unsaved toggle edits by copying the saved flags from Connection.CurrentUser
        /// back into the bound properties.
        /// </summary>
        public void RestoreServiceStatus()
        {
            IsServiceRunning = Connection.CurrentUser.IsServiceRunning;
            IsSendSMSInRoaming = Connection.CurrentUser.IsSendSMSInRoaming;
        }

        /// <summary>
        /// This method is async void, so callers cannot await it or see its errors. Every failure
        /// is handled inside: it is logged, reported to App Center Crashes, and shown as a
        /// save-failed dialog.
        /// </summary>
        public async void SaveCompanyChange()
        {
            try
            {
                // The edited toggles are written onto the shared current user before the save. If
                // the store update throws, the user object still holds the new flags and the
                // start/stop step below does not run.
                Connection.CurrentUser.IsServiceRunning = IsServiceRunning;
                Connection.CurrentUser.IsSendSMSInRoaming = IsSendSMSInRoaming;
                await UserStore.UpdateItemAsync(Connection.CurrentUser);

                // The service is started or stopped only after the update completes, following the
                // flag that was just saved.
                if (Connection.CurrentUser.IsServiceRunning)
                {
                    if (StartSMSService != null)
                        StartSMSService(this, null);
                }

                else
                    StopSMSService?.Invoke(this, null);

            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());

                // Attaches the view-model type, the exception message and the full exception text
                // as a custom property of the crash report.
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));

                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title,
                       ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
            }
        }

        private bool _isServiceRunning;
        public bool IsServiceRunning
        {
            get { return _isServiceRunning; }
            set { SetProperty(ref _isServiceRunning, value); }
        }

        private bool _isSendSMSInRoaming;
        public bool IsSendSMSInRoaming
        {
            get { return _isSendSMSInRoaming; }
            set { SetProperty(ref _isSendSMSInRoaming, value); }
        }

        private bool _isLoginEnabled = true;
        public bool IsLoginEnabled
        {
            get { return _isLoginEnabled; }
            set
            {
                SetProperty(ref _isLoginEnabled, value);
                // IsConnectingToServerVisible is the negation of this flag and has no backing
                // field, so it is raised here; disabling login shows the connecting indicator.
                RaisePropertyChanged(nameof(IsConnectingToServerVisible));
            }
        }

        public bool IsConnectingToServerVisible { get { return !_isLoginEnabled; } }

        public string StringLogIn { get { return ApplicationMessages.LoginPage_LogIn; } }

        public string StringOr { get { return ApplicationMessages.LoginPage_OR; } }

        public string StringLogInWithGoogle { get { return ApplicationMessages.LoginPage_LogInWithGoogle; } }

        public string StringLogInWithFacebook { get { return ApplicationMessages.LoginPage_LogInWithFacebook; } }

        public string StringCurrentVersion { get { return VersionTracking.CurrentVersion; }}

        public string StringGooglePlayNotInstalled { get { return ApplicationMessages.GooglePlayNotInstalled; } }

        /// <summary>
        /// Read from the static flag on each get; no notification is raised when that flag changes.
        /// </summary>
        public bool BoolGooglePlayNotInstalledVisible { get { return !IsGooglePlayInstalled; } }

        public string StringNoAccount { get { return ApplicationMessages.LoginPage_NoAccount; } }

        public string StringEmailPlaceholder { get { return ApplicationMessages.Screen_ClientPage_EmailPlaceholder; } }

        public string StringPasswordPlaceholder { get { return ApplicationMessages.LoginPage_PasswordPlaceholder; } }

        public string StringFirstNamePlaceholder { get { return ApplicationMessages.Screen_ClientPage_FirstNamePlaceholder; } }

        public string StringLastNamePlaceholder { get { return ApplicationMessages.Screen_ClientPage_LasttNamePlaceholder; } }

        public string StringReTypePasswordPlaceholder { get { return ApplicationMessages.RegisterPage_ReTypePasswordPlaceholder; } }

        public string StringForgotPasswordPlaceholder { get { return ApplicationMessages.Authentication_ForgotPassword; } }

    }
}
