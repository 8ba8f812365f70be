/*
 * Shows the signed-in user's subscription page and, each time it appears, displays the user's
 * announcements and then reconciles payment-pending license purchases. Pending records from the
 * user store are matched by purchase token against purchases reported by the in-app billing
 * plugin. Purchased matches are completed, canceled or unmatched ones are deleted, and any other
 * state is left pending. Tapping buy shows a notice and then opens the extend-license page, which
 * shares this page's view model.
 */
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScheduleUp.Views.BaseViews;
using Plugin.InAppBilling;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class MySubscription : BaseViews.FabContentPage
    {
        AuthenticatedUserViewModel viewModel;

        public MySubscription()
        {
            InitializeComponent();

            viewModel = new AuthenticatedUserViewModel();
            // The user comes from the shared connection and is set before the binding context, so
            // bindings see it on first evaluation.
            viewModel.AuthenticatedUser = BaseViewModel.Connection.CurrentUser;

            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Announcements are awaited and shown before payment checks start, so the two never
            // run at once.
            List<Announcement> announcements = await viewModel.GetUserAnnouncements();
            await DisplayAnnouncements(announcements);

            await CheckPayments();
        }

        private async Task CheckPayments()
        {
            IEnumerable<LicensePurchaseInfo> databaseTransactions = await viewModel.UserStore.GetPaymentPendingTransactions();
            if (databaseTransactions.Any())
            {
                // The billing service is connected only when at least one pending record exists.
                await CrossInAppBilling.Current.ConnectAsync(true);

                IEnumerable<InAppBillingPurchase> purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);

                // If the store reports no purchases, every pending record is kept as is, including
                // ones that would otherwise count as unmatched.
                if (purchases.Any())
                {
                    foreach (LicensePurchaseInfo dt in databaseTransactions)
                    {
                        InAppBillingPurchase transaction = purchases.Where(p => p.PurchaseToken == dt.PurchaseToken).FirstOrDefault();

                        if (transaction != null)
                        {
                            if (transaction.State == PurchaseState.Purchased)
                            {
                                if (Device.RuntimePlatform != Device.iOS)
                                {
                                    // On platforms other than iOS the purchase is consumed first,
                                    // and the record is completed only if consuming returns true.
                                    // Otherwise it stays pending and is retried on the next
                                    // appearance.
                                    if (await CrossInAppBilling.Current.ConsumePurchaseAsync(transaction.ProductId, transaction.PurchaseToken))
                                    {
                                        await viewModel.UserStore.CompletePaymentPendingTransactions(dt);
                                    }
                                }
                                else
                                    await viewModel.UserStore.CompletePaymentPendingTransactions(dt);
                            }
                            else if (transaction.State == PurchaseState.Canceled)
                            {
                                await viewModel.UserStore.DeletePaymentPendingTransactions(dt);
                            }
                        }
                        else
                        {
                            // A pending record whose token matches none of the returned purchases
                            // is removed.
                            await viewModel.UserStore.DeletePaymentPendingTransactions(dt);
                        }
                    }
                }
                // Reached whether or not purchases were returned, provided no call above threw.
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        private async void BuyLicense_Tapped(object sender, EventArgs e)
        {
            await BuyLicense();
        }

        public Func<Task> BuyLicense
        {
            get
            {

                // Each read of the property builds a new delegate. The alert is awaited, so
                // navigation happens only after it is dismissed.
                return new Func<Task>(async () =>
                {
                    await DisplayAlert(ApplicationMessages.Screen_ExtendLicense_Title, ApplicationMessages.Screen_LicenseCalculator_EconomyMessage, ApplicationMessages.DialogReponse_Continue);
                    ExtendLicensePage extendLicense = new ExtendLicensePage(viewModel);
                    await Navigation.PushAsync(extendLicense);
                });
            }
        }
    }
}
