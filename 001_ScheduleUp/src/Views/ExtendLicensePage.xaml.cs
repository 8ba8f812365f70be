/*
 * Shows the license-renewal choices and routes the user either to buying a new license or to
 * extending the current one. The constructor builds the page's view model from the signed-in
 * user's licensing data and keeps the user view model for the tap handlers. The extend handler
 * compares the license type on record with the active type and the months still available, shows a
 * message for each blocked case, and only then fetches currency details to open the calculator
 * page.
 */
using ScheduleUp.Models.Licensing;
using ScheduleUp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ScheduleUp.Models;
using Xamarin.Essentials;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtendLicensePage : BaseViews.ContentPage<ExtendLicenseViewModel>
    {
        /// <summary>
        /// Kept so both handlers can read the user's licensing and pass the same user on to the
        /// pages they push.
        /// </summary>
        private AuthenticatedUserViewModel _authenticatedUserViewModel;

        public ExtendLicensePage(AuthenticatedUserViewModel authenticatedUserViewModel) : 
                base(new ExtendLicenseViewModel(authenticatedUserViewModel.AuthenticatedUser.Licensing))
        {
            InitializeComponent();
            _authenticatedUserViewModel = authenticatedUserViewModel;
        }

        protected async override void OnAppearing()
        {          
            base.OnAppearing();
        }

        private async void NewLicense_Tapped(object sender, EventArgs e)
        {
            // Falls back to 12 months when the connection or its parameters are null.
            await Navigation.PushAsync(new LicenseTypePage(_authenticatedUserViewModel,
                BaseViewModel.Connection?.Parameters?.MaxNumberOfMonths ?? 12));
        } 


        private async void ExtendLicense_Tapped(object sender, EventArgs e)
        {
            LicensingInfo license = _authenticatedUserViewModel.AuthenticatedUser.Licensing;
            // Each blocking branch clears this; the Yes/No branch sets it from the answer, so only
            // Yes continues.
            bool goToNext = true;

            // The license-type checks come before the months check, so a Trial or Basic case shows
            // its own message even when no months are left.
            if (license.DatabaseLicenseType == LicenseType.Trial && license.ActiveLicenseType == LicenseType.Trial)
            {
                await DisplayAlert(ApplicationMessages.Screen_MyAccount_RenewLicense,
                ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_Trial_License,
                 ApplicationMessages.DialogReponse_OK);
                goToNext = false;
            }
            else if (license.DatabaseLicenseType == LicenseType.Trial && license.ActiveLicenseType == LicenseType.Basic)
            {
                await DisplayAlert(ApplicationMessages.Screen_MyAccount_RenewLicense,
                ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_Basic_License,
                 ApplicationMessages.DialogReponse_OK);
                goToNext = false;
            }
            else if (license.DatabaseLicenseType != LicenseType.Trial && license.ActiveLicenseType == LicenseType.Basic)
            {
                // The name of the license on record is inserted into the prompt.
                string message = string.Format(ApplicationMessages.Screen_LicenseCalculator_Extend_Last_License_Instead,
                    license.DatabaseLicenseName);
                goToNext = await DisplayAlert(ApplicationMessages.Screen_MyAccount_RenewLicense,
                message,
                 ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);
            } 
            else if (ViewModel.MaxNumberOfMonthsAvailableToBuy <= 0)
            {
                await DisplayAlert(ApplicationMessages.Screen_MyAccount_RenewLicense,
                string.Format(ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_For_Over_x_Months,
                BaseViewModel.Connection.Parameters.MaxNumberOfMonths),
                 ApplicationMessages.DialogReponse_OK);
                goToNext = false;
            }

            if (goToNext)
            {
                // The currency lookup runs only after every check has passed, and its results go
                // to the calculator view model with the months limit.
                var (currencyDescription, conversionRate) = await ViewModel.GetCurrencyInfo(_authenticatedUserViewModel.AuthenticatedUser.MainCompanyCurrencyCode);

                await Navigation.PushAsync(new LicenseCalculatorPage(_authenticatedUserViewModel,
                new LicenseCalculatorViewModel(_authenticatedUserViewModel.AuthenticatedUser.Licensing,
                ViewModel.MaxNumberOfMonthsAvailableToBuy,
                currencyDescription,
                conversionRate), true));
            }
        }
    }
}
