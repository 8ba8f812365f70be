/*
 * Drives the purchase of a database license from the license calculator screen. The tap handler
 * calls BuyLicense, which checks the view model's validity and expiry limit, asks the user to
 * confirm, and then buys a consumable product through the Plugin.InAppBilling API. On a completed
 * or pending purchase it sends a LicensePurchaseInfo built from the view model to the
 * authenticated user's view model and pops back to the root page. The billing connection opened
 * during a purchase is closed in a finally block whatever the outcome.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using ScheduleUp.ViewModels;
using Plugin.InAppBilling;
using System;
using System.Threading.Tasks;
using ScheduleUp.Views.BaseViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicenseCalculatorPage : ContentPage<LicenseCalculatorViewModel>
    {
        /// <summary>
        /// Receives the license update after a successful or pending store purchase, and supplies
        /// the current licensed employee and company counts.
        /// </summary>
        private AuthenticatedUserViewModel _authenticatedUserViewModel;

        public LicenseCalculatorPage(AuthenticatedUserViewModel authenticatedUserViewModel, LicenseCalculatorViewModel viewModel, bool extendLicense = false) : base(viewModel)
        {
            InitializeComponent();
            _authenticatedUserViewModel = authenticatedUserViewModel;
            ExtendLicense = extendLicense;
        }

        /// <summary>
        /// Async void event handler. Any exception that escapes BuyLicense is not observed by the
        /// caller.
        /// </summary>
        private async void GetLincense_Tapped(object sender, EventArgs e)
        {
            await BuyLicense();
        }

        private bool ExtendLicense { get; set; }

        /// <summary>
        /// Public so it can also be started from outside the tap handler. Each early return before
        /// the try leaves the store untouched, so no disconnect is needed on those paths.
        /// </summary>
        public async Task BuyLicense()
        {
            // ShowLicenseInvalid is async void, so this method returns before the user dismisses
            // the dialog.
            if (ViewModel.LicenseInvalid)
            {
                ShowLicenseInvalid();
                return;
            }

            // The limit is counted from today. With MaxNumberOfMonths = 12, any new expiry on or
            // after today plus 12 months is refused, so an expiry one day before that limit is
            // still allowed.
            if (ViewModel.NewExpiryDateOfTheLicense >= DateTime.Today.AddMonths(BaseViewModel.Connection.Parameters.MaxNumberOfMonths))
            {
                UnableToExtendLicenseMoreThanMaximumNumberOfMonths();return;
            }

            // Only a confirmed dialog enters the try, so the billing connection is never opened on
            // cancel.
            if (await ConfirmBuyingLicense())
            {
                try
                {
                    // Trial users skip the extra warning because they have no paid subscription to
                    // replace.
                    if (BaseViewModel.Connection.CurrentUser.Licensing.DatabaseLicenseType != LicenseType.Trial)
                    {
                        // Warns when the new license differs from the current one in type, company
                        // count or employees per company. The same type with the same counts
                        // counts as a plain extension and needs no second prompt.
                        if (BaseViewModel.Connection.CurrentUser.Licensing.DatabaseLicenseType != ViewModel.NewDatabaseLicenseType ||
                            (BaseViewModel.Connection.CurrentUser.Licensing.DatabaseLicenseType == ViewModel.NewDatabaseLicenseType &&
                             (BaseViewModel.Connection.CurrentUser.Licensing.DatabaseLicenseNumberOfCompanies != ViewModel.NumberOfCompanies ||
                              BaseViewModel.Connection.CurrentUser.Licensing.DatabaseLicenseNumberOfEmployees != ViewModel.NumberOfEmployeesPerCompany)))
                        {
                            if (!await DisplayAlert(ApplicationMessages.PopUp_BuyLicense_Title, string.Format(ApplicationMessages.Screen_MyAccount_Buy_Other_Subscription),
                                ApplicationMessages.DialogReponse_Continue, ApplicationMessages.DialogReponse_Cancel))
                            {
                                // Returning inside the try still runs the finally block, which
                                // calls DisconnectAsync before ConnectAsync has been called.
                                return;
                            }
                        }
                    }

                    // The store product is chosen by the RON total. A total of 50 gives the id
                    // "product_50", so a store product must exist for each total the calculator
                    // can produce.
                    string productId = $"product_{ViewModel.TotalToPayInRON.ToString()}";
                    bool isConnected = await CrossInAppBilling.Current.ConnectAsync(true);
                    if (!isConnected)
                    {
                        await DisplayAlert(ApplicationMessages.PopUp_BuyLicense_Title, ApplicationMessages.Screen_MyAccount_Buy_New_Subscription_Error, ApplicationMessages.DialogReponse_Continue);
                        return;
                    }

                    // The product is bought as an in-app purchase item rather than a subscription.
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase);

                    // A null purchase or any state other than Purchased or PaymentPending records
                    // nothing and leaves the page open.
                    if (purchase != null)
                    {
                        if (purchase.State == PurchaseState.Purchased)
                        {
                            // On Android the purchase is consumed first so the same product id can
                            // be bought again for a later license. If consumption fails, no
                            // license update is sent, yet the page still pops to root below.
                            if (Device.RuntimePlatform != Device.iOS)
                            {
                                //Consume only if not iOS
                                bool consumed = await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);
                                if (consumed)
                                {
                                    string _id = purchase.Id;
                                    string _purchaseToken = purchase.PurchaseToken;
                                    PurchaseState _purchaseState = purchase.State;

                                    // BlockAllEmployees is true when the new license covers fewer
                                    // employees or companies than the current one. For example,
                                    // going from 20 employees to 10 sets it to true.
                                    await _authenticatedUserViewModel.UpdateLicense(new LicensePurchaseInfo
                                    {
                                        LicenseValue = ViewModel.TotalToPay,
                                        CurrencyCode = ViewModel.CurrencyCode,
                                        DatabaseLicenseType = ViewModel.NewDatabaseLicenseType,
                                        PurchaseDate = DateTime.Now,
                                        PurchaseId = _id,
                                        PurchaseToken = _purchaseToken,
                                        PurchaseState = (int)_purchaseState,
                                        NewPeriodInMonths = ViewModel.NumberOfMonths,
                                        NumberOfEmployees = ViewModel.NumberOfEmployeesPerCompany,
                                        NumberOfCompanies = ViewModel.NumberOfCompanies,
                                        PurchaseStateInfo = StateOfThePurchase.Paid,
                                        BlockAllEmployees = _authenticatedUserViewModel.AuthenticatedUser.Licensing.NumberOfEmployees > ViewModel.NumberOfEmployeesPerCompany ||
                                                            _authenticatedUserViewModel.AuthenticatedUser.Licensing.NumberOfCompanies > ViewModel.NumberOfCompanies
                                    });
                                }
                            }
                            else
                            {
                                //For iOS we don't need to consume so just perform server action
                                string _id = purchase.Id;
                                string _purchaseToken = purchase.PurchaseToken;
                                PurchaseState _purchaseState = purchase.State;

                                // Same payload as the consumed branch, marked Paid.
                                await _authenticatedUserViewModel.UpdateLicense(new LicensePurchaseInfo
                                {
                                    LicenseValue = ViewModel.TotalToPay,
                                    CurrencyCode = ViewModel.CurrencyCode,
                                    DatabaseLicenseType = ViewModel.NewDatabaseLicenseType,
                                    PurchaseDate = DateTime.Now,
                                    PurchaseId = _id,
                                    PurchaseToken = _purchaseToken,
                                    PurchaseState = (int)_purchaseState,
                                    NewPeriodInMonths = ViewModel.NumberOfMonths,
                                    NumberOfEmployees = ViewModel.NumberOfEmployeesPerCompany,
                                    NumberOfCompanies = ViewModel.NumberOfCompanies,
                                    PurchaseStateInfo = StateOfThePurchase.Paid,
                                    BlockAllEmployees = _authenticatedUserViewModel.AuthenticatedUser.Licensing.NumberOfEmployees > ViewModel.NumberOfEmployeesPerCompany ||
                                                        _authenticatedUserViewModel.AuthenticatedUser.Licensing.NumberOfCompanies > ViewModel.NumberOfCompanies
                                });
                            }

                            // Reached after both platform branches, so the user leaves the
                            // calculator once the store reports Purchased.
                            await Navigation.PopToRootAsync();
                        }
                        else if (purchase.State == PurchaseState.PaymentPending) //When Purchased state is not instantaneously
                        {
                            // A pending payment, for example a delayed payment method, is still
                            // recorded so the server knows about the token. It is marked
                            // NotPaidYet, and BlockAllEmployees is not set.
                            string _id = purchase.Id;
                            string _purchaseToken = purchase.PurchaseToken;
                            PurchaseState _purchaseState = purchase.State;

                            await _authenticatedUserViewModel.UpdateLicense(new LicensePurchaseInfo
                            {
                                LicenseValue = ViewModel.TotalToPay,
                                CurrencyCode = ViewModel.CurrencyCode,
                                DatabaseLicenseType = ViewModel.NewDatabaseLicenseType,
                                PurchaseDate = DateTime.Now,
                                PurchaseId = _id,
                                PurchaseToken = _purchaseToken,
                                PurchaseState = (int)_purchaseState,
                                NewPeriodInMonths = ViewModel.NumberOfMonths,
                                NumberOfEmployees = ViewModel.NumberOfEmployeesPerCompany,
                                NumberOfCompanies = ViewModel.NumberOfCompanies,
                                PurchaseStateInfo = StateOfThePurchase.NotPaidYet
                            });

                            // Tells the user the license is not active yet before returning to the
                            // root page.
                            await DisplayAlert(ApplicationMessages.PopUp_BuyLicense_Title, ApplicationMessages.PopUp_BuyLicense_NotPaidYet, ApplicationMessages.DialogReponse_Continue);
                            await Navigation.PopToRootAsync();
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure lands here, including failures from connecting, purchasing,
                    // consuming, the license update or navigation. The user sees the same generic
                    // error each time.
                    await DisplayAlert(ApplicationMessages.PopUp_BuyLicense_Title, ApplicationMessages.Screen_MyAccount_Buy_New_Subscription_Error, ApplicationMessages.DialogReponse_Continue);
                }
                finally
                {
                    // Runs after every outcome inside the try, including the cancel and
                    // not-connected returns.
                    await CrossInAppBilling.Current.DisconnectAsync();
                }
            }
        }

        /// <summary>
        /// The wording depends on the view model's ExtendingLicense flag. Returns true only when
        /// the user picks Continue.
        /// </summary>
        private async Task<bool> ConfirmBuyingLicense()
        {
            string message = ViewModel.ExtendingLicense ? ApplicationMessages.Screen_LicenseCalculator_Extend_Subscription : ApplicationMessages.Screen_LicenseCalculator_Buy_New_Subscription;
            return await DisplayAlert(ApplicationMessages.PopUp_BuyLicense_Title, message, ApplicationMessages.DialogReponse_Continue, ApplicationMessages.DialogReponse_Cancel);
        }

        /// <summary>
        /// Fire-and-forget dialog called from BuyLicense without awaiting.
        /// </summary>
        public async void ShowLicenseInvalid()
        {
            await DisplayAlert(ApplicationMessages.Screen_LicenseCalculator_DialogTitle, ApplicationMessages.Screen_LicenseCalculator_LicenseNotValid, ApplicationMessages.DialogReponse_OK);
        }

        /// <summary>
        /// Fills the maximum number of months into the message so the text matches the limit
        /// checked in BuyLicense.
        /// </summary>
        public async void UnableToExtendLicenseMoreThanMaximumNumberOfMonths()
        {
            await DisplayAlert(ApplicationMessages.Screen_LicenseCalculator_DialogTitle, 
                               string.Format(ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_For_Over_x_Months, BaseViewModel.Connection.Parameters.MaxNumberOfMonths), 
                               ApplicationMessages.DialogReponse_OK);
        }
    }
}
