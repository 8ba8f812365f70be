/*
 * Checks subscriptions through the harness: the licence shown on My subscription, the refusal to
 * extend trial and basic licences, and buying a licence with the in-app billing plugin. For a
 * purchase, the test queues it with AddPurchaseForTest before the buy button is pressed. A pending
 * payment is recorded and keeps the trial until the purchase is marked paid and My subscription is
 * opened again. The theories at the end build the calculator and extend view models directly,
 * under fixed prices that WithPrices swaps into the shared static connection.
 */
using System;
using System.Linq;
using Plugin.InAppBilling;
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xunit;

namespace ScheduleUp.Tests
{
    public class SubscriptionTests
    {
        /// <summary>
        /// These are captions of the rows whose values the tests read with Beside; Company is also
        /// the licence type chosen in the calculator and expected after a purchase.
        /// </summary>
        private static string Type => ApplicationMessages.Screen_MyAccount_Subscription_Title;
        private static string Employees => ApplicationMessages.Screen_MyAccount_NumberOEmployeesMessage;
        private static string Companies => ApplicationMessages.Screen_MyAccount_NumberOCompaniesMessage;
        private static string Company => ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCompanyType;

        [Fact]
        public void MySubscriptionShowsTheLicenceAndCompletesAPurchasePaidLater()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.Subscription);
            var page = AppHarness.CurrentPage<MySubscription>();
            Assert.Equal(("Trial", "20", "1"), (AppHarness.Beside(page, Type), AppHarness.Beside(page, Employees), AppHarness.Beside(page, Companies)));

            // The store takes the order but the payment is still pending: the app records it and keeps the trial.
            AppHarness.TapCell(page, ApplicationMessages.Screen_MyAccount_RenewLicense);
            var calculator = AppHarness.NewLicenceCalculator(Company);
            // The product id embeds the calculator's current total in RON, so the purchase can
            // only be built after NewLicenceCalculator has set the order up.
            var purchase = new InAppBillingPurchase { Id = "GPA.later", ProductId = $"product_{calculator.ViewModel.TotalToPayInRON}", PurchaseToken = Guid.NewGuid().ToString(), State = PurchaseState.PaymentPending };
            CrossInAppBilling.Current.AddPurchaseForTest(purchase);
            AppHarness.Press(calculator, ApplicationMessages.Screen_LicenseCalculator_GetLicense);
            Assert.Equal(ApplicationMessages.PopUp_BuyLicense_NotPaidYet, AppHarness.ShownDialogs().Last().Message);
            Assert.Equal("Trial", AppHarness.Beside(AppHarness.CurrentPage<MySubscription>(), Type));
            // The pending order leaves exactly one purchase record, marked NotPaidYet.
            Assert.Equal(StateOfThePurchase.NotPaidYet, Assert.Single(AppHarness.PurchaseRecords()).PurchaseStateInfo);

            // Once the store has the payment, My subscription finds it and the licence starts.
            purchase.State = PurchaseState.Purchased;
            // Opening another menu item and then My subscription reloads it, while the rows are
            // still read from the page object captured at the start.
            AppHarness.OpenMenu(MenuItemType.MyAccount);
            AppHarness.OpenMenu(MenuItemType.Subscription);
            Assert.Equal((Company, "2", "1"), (AppHarness.Beside(page, Type), AppHarness.Beside(page, Employees), AppHarness.Beside(page, Companies)));
            // The same single record moves to ProcessinLatePayment, and no second record is added.
            Assert.Equal(StateOfThePurchase.ProcessinLatePayment, Assert.Single(AppHarness.PurchaseRecords()).PurchaseStateInfo);
        }

        [Fact]
        public void ATrialIsNotExtendedAndANewLicenceStartsOnlyWhenPaid()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.Subscription);
            AppHarness.TapCell(AppHarness.CurrentPage<MySubscription>(), ApplicationMessages.Screen_MyAccount_RenewLicense);
            AppHarness.TapCell(AppHarness.CurrentPage<ExtendLicensePage>(), ApplicationMessages.Screen_ExtendLicense_ExtendLicense);
            Assert.Equal(ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_Trial_License, AppHarness.ShownDialogs().Last().Message);
            AppHarness.CurrentPage<ExtendLicensePage>();

            var calculator = AppHarness.NewLicenceCalculator(Company);
            // Eleven presses take the calculator from one month to 12, and the twelfth is refused,
            // leaving 12 and showing the limit dialog.
            for (int i = 0; i < 12; i++) AppHarness.PressImage(calculator, "AddMonth");   // one month past the longest period
            Assert.Equal(12, calculator.ViewModel.NumberOfMonths);
            Assert.Equal(string.Format(ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_For_Over_x_Months, 12), AppHarness.ShownDialogs().Last().Message);

            // The billing stand-in answers unpaid: nothing changes.
            AppHarness.Press(calculator, ApplicationMessages.Screen_LicenseCalculator_GetLicense);
            // With no queued purchase the calculator stays open, the trial stays and no purchase
            // record is written, unlike the pending order above.
            AppHarness.CurrentPage<LicenseCalculatorPage>();
            Assert.Equal(LicenseType.Trial, BaseViewModel.Connection.CurrentUser.Licensing.ActiveLicenseType);
            Assert.Empty(AppHarness.PurchaseRecords());

            CrossInAppBilling.Current.AddPurchaseForTest(new InAppBillingPurchase { Id = "GPA.paid", ProductId = $"product_{calculator.ViewModel.TotalToPayInRON}", PurchaseToken = Guid.NewGuid().ToString(), State = PurchaseState.Purchased });
            AppHarness.Press(calculator, ApplicationMessages.Screen_LicenseCalculator_GetLicense);
            var page = AppHarness.CurrentPage<MySubscription>();
            Assert.Equal(Company, AppHarness.Beside(page, Type));
            // The new licence ends 12 months from today, not 12 months after the trial's 100 days,
            // and the expiry is shown as day/month/year.
            Assert.Equal(string.Format("{0:dd/MM/yyyy}", DateTime.Today.AddMonths(12)), AppHarness.Beside(page, ApplicationMessages.Screen_MyAccount_Subscription_Expiry));
            var record = Assert.Single(AppHarness.PurchaseRecords());
            // This is one Paid record for 12 months, at a total of 180 in RON.
            Assert.Equal((StateOfThePurchase.Paid, 12, 180m), (record.PurchaseStateInfo, record.NewPeriodInMonths, calculator.ViewModel.TotalToPayInRON));
        }

        [Fact]
        public void AnEndedTrialFallsToBasicAndIsNotExtended()
        {
            // An earlier trial already over by a day makes the new owner's licence Basic, with
            // room for 1 employee and 1 company.
            AppHarness.RegisterOwner(earlierTrialDaysLeft: -1);
            AppHarness.OpenMenu(MenuItemType.Subscription);
            var page = AppHarness.CurrentPage<MySubscription>();
            Assert.Equal(("Basic", "1", "1"), (AppHarness.Beside(page, Type), AppHarness.Beside(page, Employees), AppHarness.Beside(page, Companies)));
            AppHarness.TapCell(page, ApplicationMessages.Screen_MyAccount_RenewLicense);
            AppHarness.TapCell(AppHarness.CurrentPage<ExtendLicensePage>(), ApplicationMessages.Screen_ExtendLicense_ExtendLicense);
            Assert.Equal(ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_Basic_License, AppHarness.ShownDialogs().Last().Message);
            AppHarness.CurrentPage<ExtendLicensePage>();
        }

        /// <summary>Runs a check with prices chosen here in the app's connection, then puts the connection back.</summary>
        private static void WithPrices(Action check)
        {
            // The shared static connection is saved and put back in finally, so these prices do
            // not outlast the check even when an assertion throws.
            var saved = BaseViewModel.Connection;
            // The expected values below read these as 10 per employee a month, flat per-employee
            // discounts of 3, 9, 18 and 30 at 3, 6, 9 and 12 months, a 1600 cap and a 12-month
            // limit.
            BaseViewModel.Connection = new ConnectionDetails { Parameters = new Parameters { MaximumLicenseValue = 1600, MonthlyPrice = 10,
                Months_3_Discount = 3, Months_6_Discount = 9, Months_9_Discount = 18, Months_12_Discount = 30, MaxNumberOfMonths = 12 } };
            try { check(); } finally { BaseViewModel.Connection = saved; }
        }

        [Theory]
        [InlineData(2, 1, 1, 20, 0)]          // 10 an employee a month
        [InlineData(2, 1, 5, 100, 6)]         // the 3-month discount, once
        [InlineData(2, 1, 7, 140, 18)]        // the 6-month discount instead of the 3-month one
        [InlineData(10, 2, 13, 2600, 600)]    // every employee of both companies; the 12-month discount once for 13 months
        public void ThePriceIsPerEmployeeAndMonthLessTheLargestDiscount(int employees, int companies, int months, int price, int discount)
        {
            WithPrices(() =>
            {
                // Amounts in RON are multiplied by the last argument, 0.5, to give the other
                // totals.
                var calculator = new LicenseCalculatorViewModel(new LicensingInfo { DatabaseLicenseType = LicenseType.Corporate, ExpiryDate = DateTime.Now.AddDays(1) }, 12, "EUR", 0.5m)
                    { NumberOfEmployeesPerCompanyRaw = employees.ToString(), NumberOfCompanies = companies, NumberOfMonths = months };
                // For the last row, 10 employees × 2 companies × 13 months × 10 = 2600, less the
                // 12-month discount 30 × 10 × 2 = 600 taken once, gives 2000 in RON.
                Assert.Equal(price - discount, calculator.TotalToPayInRON);
                Assert.Equal((price * 0.5m, discount * 0.5m, (price - discount) * 0.5m), (calculator.TotalWithoutDiscount, calculator.Discount, calculator.TotalToPay));
                // The cap is compared after scaling: 2000 × 0.5 = 1000 exceeds 1600 × 0.5 = 800,
                // so only the last row is too expensive.
                Assert.Equal((price - discount) * 0.5m > 1600 * 0.5m, calculator.LicenseTooExpensive);
            });
        }

        [Theory]
        [InlineData(0, 12)]    // expiring today: the whole longest period
        [InlineData(1, 11)]
        [InlineData(12, 0)]    // already the longest period ahead
        [InlineData(13, -1)]
        public void TheMonthsThatCanBeAddedEndAtTheLongestPeriodFromToday(int monthsLeft, int canAdd)
        {
            // The months that can be bought are the 12-month limit less the whole months left, so
            // 12 − 1 = 11, and with 13 left the expected result is −1.
            WithPrices(() => Assert.Equal(canAdd, new ExtendLicenseViewModel(new LicensingInfo { ExpiryDate = DateTime.Today.AddMonths(monthsLeft) }).MaxNumberOfMonthsAvailableToBuy));
        }
    }
}
