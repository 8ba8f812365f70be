using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Plugin.InAppBilling;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Forms;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {

                /// <summary>The text of the label that follows the label showing this caption in the page's table.</summary>
        public static string Beside(Page page, string caption)
        {
            var labels = Cells(page).SelectMany(c => Descendants(c.View).OfType<Label>()).ToList();
            int i = labels.FindIndex(l => l.Text == caption);
            Assert(i >= 0 && i + 1 < labels.Count, $"no '{caption}' on {page.GetType().Name}");
            return labels[i + 1].Text;
        }

        /// <summary>Presses the image button of this x:Name, then runs the main thread.</summary>
        public static void PressImage(Page page, string name)
        {
            ((IButtonController)page.FindByName<ImageButton>(name)).SendClicked();
            Run();
        }

        /// <summary>From the licence page: Get a new license, then the licence type; returns the calculator.</summary>
        public static LicenseCalculatorPage NewLicenceCalculator(string licenceType)
        {
            TapCell(CurrentPage<ExtendLicensePage>(), ApplicationMessages.Screen_ExtendLicense_GetNewLicense);
            TapCell(CurrentPage<LicenseTypePage>(), licenceType);
            return CurrentPage<LicenseCalculatorPage>();
        }

        /// <summary>The signed-in user's Users/{id}/PurchaseInfo records.</summary>
        public static List<LicensePurchaseInfo> PurchaseRecords() =>
            ((QuerySnapshot)TasksClass.Await(FirebaseFirestore.Instance.Collection("Users").Document(BaseViewModel.Connection.CurrentUser.ID)
                .Collection("PurchaseInfo").Get())).Documents.Select(d => d.toLicensePurchaseInfo()).ToList();

        /// <summary>
        /// Buys a new licence of this type, as the calculator first offers it, through My subscription; the
        /// store answers paid through its test call. Ends on My subscription.
        /// </summary>
        public static void BuyLicence(string licenceType)
        {
            OpenMenu(MenuItemType.Subscription);
            TapCell(CurrentPage<MySubscription>(), ApplicationMessages.Screen_MyAccount_RenewLicense);
            var calculator = NewLicenceCalculator(licenceType);
            CrossInAppBilling.Current.AddPurchaseForTest(new InAppBillingPurchase { Id = "GPA." + Guid.NewGuid().ToString("N"), ProductId = $"product_{calculator.ViewModel.TotalToPayInRON}",
                PurchaseToken = Guid.NewGuid().ToString(), State = PurchaseState.Purchased });
            Press(calculator, ApplicationMessages.Screen_LicenseCalculator_GetLicense);
            CurrentPage<MySubscription>();
        }
    }
}
