/*
 * Tests the services screens and licence caps through AppHarness. An owner adds, edits and deletes
 * a service, with the Services documents in Firestore checked after each step. An employee, signed
 * in after a fresh start, is then refused when adding a service. The second test fills the stores
 * past the basic limits and expects the services and clients pages to refuse new entries.
 */
using System;
using System.Linq;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Forms;
using Xunit;
using M = ScheduleUp.Models.ApplicationMessages;

namespace ScheduleUp.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Returns null once the service document is deleted, which the final check of the first
        /// test relies on.
        /// </summary>
        static CompanyService Stored(string id) => AppHarness.CompanyDocs("Services").Select(d => d.toCompanyService()).SingleOrDefault(s => s.Id == id);

        [Fact]
        public void AnOwnerAddsEditsAndDeletesAServiceAndAnEmployeeMayNot()
        {
            var (_, employee) = AppHarness.OwnerWithEmployee();
            AppHarness.OpenMenu(MenuItemType.Services);
            AppHarness.Fab(AppHarness.CurrentPage<ServicesPage>());

            var add = AppHarness.CurrentPage<ServiceDetailPage>();
            AppHarness.Type(add, M.ServicePageViewModel_ServicePlaceholder, "Colour");
            // A non-numeric price must be rejected with the invalid-service dialog before the
            // numeric price is saved.
            AppHarness.Type(add, M.Screen_AppointmentDetails_AppointmentPrice, "twelve");
            AppHarness.Toolbar(add, 0);
            Assert.Equal(M.Screen_ServiceDetail_Invalid, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Type(add, M.Screen_AppointmentDetails_AppointmentPrice, "12");
            AppHarness.Toolbar(add, 0);

            var services = AppHarness.CurrentPage<ServicesPage>();
            var colour = services.ViewModel.ServicesGrouped.SelectMany(g => g).Single(s => s.Description == "Colour");
            Assert.Equal("12", Stored(colour.Id).Price);

            AppHarness.Tap(AppHarness.Find<CollectionView>(services), colour);
            var edit = AppHarness.CurrentPage<ServiceDetailPage>();
            AppHarness.Type(edit, M.Screen_AppointmentDetails_AppointmentPrice, "15");
            // Toolbar item 1 saves an edit and item 0 deletes, as on the client detail page.
            AppHarness.Toolbar(edit, 1);
            AppHarness.CurrentPage<ServicesPage>();
            Assert.Equal("15", Stored(colour.Id).Price);

            AppHarness.Tap(AppHarness.Find<CollectionView>(services), services.ViewModel.ServicesGrouped.SelectMany(g => g).Single(s => s.Id == colour.Id));
            AppHarness.Toolbar(AppHarness.CurrentPage<ServiceDetailPage>(), 0);
            AppHarness.CurrentPage<ServicesPage>();
            Assert.Null(Stored(colour.Id));

            // Restarting and signing in with the employee's password brings up the main page as
            // that employee, whose add attempt must be refused.
            AppHarness.Start();
            AppHarness.SignIn(employee, "secret1");
            AppHarness.ShownMainPage();
            AppHarness.Fab(AppHarness.OpenMenu(MenuItemType.Services));
            Assert.Equal(M.Screen_Services_UnableToAddService, AppHarness.ShownDialogs().Last().Message);
        }

        [Fact]
        public void ABasicLicenceCapsServicesAndClients()
        {
            // A negative earlier trial count is expected to leave this owner on the basic licence.
            AppHarness.RegisterOwner(earlierTrialDaysLeft: -1);
            var serviceStore = DependencyService.Get<ICompanyServiceStore>();
            // Counts are read from the store on each pass, so items already there count toward the
            // totals. Services stop at five, and clients stop at 51, because that loop runs while
            // the count is 50 or less.
            while (serviceStore.GetItemsAsync(true).Result.Count() < 5)
                serviceStore.AddItemAsync(new CompanyService { Description = "S", Price = "1", TimePeriod = TimeSpan.FromMinutes(30) }).Wait();
            var clientStore = DependencyService.Get<IClientStore>();
            while (clientStore.GetItemsAsync(true).Result.Count() <= 50)
                clientStore.AddItemAsync(new Client { FirstName = "C", Type = ClientType.Person, HashCode = "0123456789" }).Wait();

            AppHarness.OpenMenu(MenuItemType.Services);
            AppHarness.Fab(AppHarness.CurrentPage<ServicesPage>());
            Assert.Equal(M.Screen_Services_ServicesLicenseExceeded, AppHarness.ShownDialogs().Last().Message);
            AppHarness.CurrentPage<ServicesPage>();

            AppHarness.OpenMenu(MenuItemType.Clients);
            var clients = AppHarness.CurrentPage<ClientsPage>();
            // The clients page shows 50 of the 51 stored clients. Both the floating button and
            // toolbar item 0, which imports contacts, must show the licence-exceeded dialog.
            Assert.Equal(50, clients.ViewModel.PersonsGrouped.SelectMany(g => g).Count());
            AppHarness.Fab(clients);
            Assert.Equal(M.Screen_Contacts_CompanyLicenseExceeded, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Toolbar(clients, 0);
            Assert.Equal(M.Screen_Contacts_CompanyLicenseExceeded, AppHarness.ShownDialogs().Last().Message);
            AppHarness.CurrentPage<ClientsPage>();
        }
    }
}
