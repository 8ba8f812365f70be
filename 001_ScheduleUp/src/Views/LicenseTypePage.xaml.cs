/*
 * Lets the user pick one of three license types and opens the license calculator for it. Each tap
 * handler fetches the currency ISO code and markup for the user's main company currency, then
 * pushes a LicenseCalculatorPage built with that currency, the chosen type and the month limit
 * given at construction.
 */
using ScheduleUp.Models.Licensing;
using ScheduleUp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicenseTypePage : BaseViews.ContentPage<LicenseTypeViewModel>
    {
        private AuthenticatedUserViewModel _authenticatedUserViewModel;
        /// <summary>
        /// Upper limit on months to buy, passed unchanged to each calculator view model this page
        /// creates.
        /// </summary>
        private int _maxNumberOfMonthsAvailableToBuy;
        public LicenseTypePage(AuthenticatedUserViewModel authenticatedUserViewModel, int maxNumberOfMonthsAvailableToBuy)
        {
            InitializeComponent();

            _maxNumberOfMonthsAvailableToBuy = maxNumberOfMonthsAvailableToBuy;
            _authenticatedUserViewModel = authenticatedUserViewModel;
        }

        /// <summary>
        /// An async void event handler, so any exception from the lookup or navigation reaches no
        /// awaiting caller.
        /// </summary>
        private async void SingleUserLicense_Tapped(object sender, EventArgs e)
        {
            var (currencyIso, currencyMarkup) = await ViewModel.GetCurrencyInfo(_authenticatedUserViewModel.AuthenticatedUser.MainCompanyCurrencyCode);

            // Navigation waits for the currency lookup, so the calculator gets the currency values
            // when it is constructed.
            await Navigation.PushAsync(new LicenseCalculatorPage(_authenticatedUserViewModel, new LicenseCalculatorViewModel(LicenseType.SingleUser, _maxNumberOfMonthsAvailableToBuy, currencyIso, currencyMarkup), false));
        }

        private async void CompanyLicense_Tapped(object sender, EventArgs e)
        {
            var (currencyIso, currencyMarkup) = await ViewModel.GetCurrencyInfo(_authenticatedUserViewModel.AuthenticatedUser.MainCompanyCurrencyCode);

            await Navigation.PushAsync(new LicenseCalculatorPage(_authenticatedUserViewModel, new LicenseCalculatorViewModel(LicenseType.Company, _maxNumberOfMonthsAvailableToBuy, currencyIso, currencyMarkup), false));
        }

        private async void CorporateLicense_Tapped(object sender, EventArgs e)
        {
            var (currencyIso, currencyMarkup) = await ViewModel.GetCurrencyInfo(_authenticatedUserViewModel.AuthenticatedUser.MainCompanyCurrencyCode);

            // Same flow as the other handlers; only the LicenseType differs.
            await Navigation.PushAsync(new LicenseCalculatorPage(_authenticatedUserViewModel, new LicenseCalculatorViewModel(LicenseType.Corporate, _maxNumberOfMonthsAvailableToBuy, currencyIso, currencyMarkup), false));
        }
    }
}
