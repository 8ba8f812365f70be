/*
 * Drives the client screens end to end through AppHarness and checks both the dialogs shown and
 * what Firestore holds. Each test registers a fresh owner, opens a menu page, and moves between
 * pages by typing into fields found by their placeholder, pressing toolbar items by index and
 * tapping the floating button. The main test links a client to an appointment and its two queued
 * text messages. That way, editing or deleting the client is checked against the appointment
 * documents and the Messages collection. The import tests fill the contact plugin's list and set a
 * permission answer before the page asks for them.
 */
using System;
using System.Linq;
using Android.Gms.Tasks;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Forms;
using Plugin.ContactService;
using Plugin.ContactService.Shared;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;
using M = ScheduleUp.Models.ApplicationMessages;

namespace ScheduleUp.Tests
{
    public class ClientsTests
    {
        /// <summary>
        /// Blocks on the Firestore get for one Messages document and converts it with
        /// toTextMessage. The deletion checks at the end expect the result to be null once the
        /// document is gone.
        /// </summary>
        static TextMessage Message(string id) =>
            ((DocumentSnapshot)TasksClass.Await(FirebaseFirestore.Instance.Collection("Messages").Document(id).Get())).toTextMessage();

        [Fact]
        public void AnOwnerAddsEditsAndDeletesAClient()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.Clients);
            // The floating button on the clients list opens the new-client page, where toolbar
            // item 0 saves.
            AppHarness.Fab(AppHarness.CurrentPage<ClientsPage>());

            var add = AppHarness.CurrentPage<NewClientPage>();
            AppHarness.Type(add, M.Screen_ClientPage_TelephonePlaceholder, "0722000111");
            // The first save has a telephone but no name, so the missing-name dialog is expected
            // and the page stays open for the name to be typed.
            AppHarness.Toolbar(add, 0);
            Assert.Equal(M.ClientBaseViewModel_MissingClientName, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Type(add, M.Screen_ClientPage_FirstNamePlaceholder, "Ion");
            AppHarness.Type(add, M.Screen_ClientPage_LasttNamePlaceholder, "Popa");
            AppHarness.Toolbar(add, 0);

            var clients = AppHarness.CurrentPage<ClientsPage>();
            // The new client is found by last name among the stored clients. Its Id then links the
            // appointment and every later lookup.
            var ion = AppHarness.StoredClients().Single(c => c.LastName == "Popa");
            Assert.Equal("0722000111", ion.TelephoneNumber);

            // an appointment in three days queues a confirmation and a reminder for Ion
            var appointment = new Appointment { AppointmentDate = DateTime.Today.AddDays(3), StartTime = new TimeSpan(10, 0, 0), StopTime = new TimeSpan(11, 0, 0),
                ClientID = ion.Id, ClientOrCompanyName = ion.ClientOrCompanyName, Telephone = ion.TelephoneNumber, ServiceDescription = "Cut", Price = "10",
                EmployeeID = BaseViewModel.SelectedEmployee.Id, UserAssociatedWithEmployeeID = BaseViewModel.Connection.CurrentUser.ID };
            // The harness is run before the task's result is read. Both text-message ids must then
            // be set on the appointment object itself, because they are used below to fetch the
            // messages.
            var adding = DependencyService.Get<IDataStore<Appointment>>().AddItemAsync(appointment);
            AppHarness.Run();
            Assert.True(adding.Result);
            Assert.NotNull(appointment.FirstTextMessageID);
            Assert.NotNull(appointment.SecondTextMessageID);

            // The tapped row is taken from the view model's groups, so the tap matches an item the
            // list actually holds and opens that client's detail page.
            AppHarness.Tap(AppHarness.Find<CollectionView>(clients), clients.ViewModel.PersonsGrouped.SelectMany(g => g).Single(c => c.Id == ion.Id));
            var detail = AppHarness.TopPage<ClientDetailPage>();
            AppHarness.Type(detail, M.Screen_ClientPage_TelephonePlaceholder, "07-22");
            // On the detail page toolbar item 1 saves and item 0 deletes. Saving a malformed
            // telephone is expected to raise the missing-telephone dialog.
            AppHarness.Toolbar(detail, 1);
            Assert.Equal(M.ClientBaseViewModel_MissingTelephoneName, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Type(detail, M.Screen_ClientPage_LasttNamePlaceholder, "Popescu");
            AppHarness.Type(detail, M.Screen_ClientPage_TelephonePlaceholder, "0733000222");
            AppHarness.Toolbar(detail, 1);

            AppHarness.CurrentPage<ClientsPage>();
            // The edit must reach three places: the client record, the appointment's stored name
            // and telephone, and the destination number of both queued messages.
            Assert.Equal("0733000222", AppHarness.StoredClients().Single(c => c.Id == ion.Id).TelephoneNumber);
            var stored = AppHarness.CompanyDocs("Appointments").Select(d => d.toAppointment()).Single(a => a.Id == appointment.Id);
            Assert.Equal(("Ion Popescu", "0733000222"), (stored.ClientOrCompanyName, stored.Telephone));
            Assert.Equal("0733000222", Message(appointment.FirstTextMessageID).DestinationTelephoneNumber);
            Assert.Equal("0733000222", Message(appointment.SecondTextMessageID).DestinationTelephoneNumber);

            AppHarness.Tap(AppHarness.Find<CollectionView>(clients), clients.ViewModel.PersonsGrouped.SelectMany(g => g).Single(c => c.Id == ion.Id));
            // Toolbar item 0 on the detail page deletes the client.
            AppHarness.Toolbar(AppHarness.TopPage<ClientDetailPage>(), 0);

            AppHarness.CurrentPage<ClientsPage>();
            // Deleting the client keeps its appointment but relabels it. The stored name must
            // start with the former-client text, the telephone is emptied, and both queued
            // messages must be gone.
            Assert.DoesNotContain(AppHarness.StoredClients(), c => c.Id == ion.Id);
            stored = AppHarness.CompanyDocs("Appointments").Select(d => d.toAppointment()).Single(a => a.Id == appointment.Id);
            Assert.StartsWith(M.FormerClient, stored.ClientOrCompanyName);
            Assert.Equal("", stored.Telephone);
            Assert.Null(Message(appointment.FirstTextMessageID));
            Assert.Null(Message(appointment.SecondTextMessageID));
        }
    

        [Fact]
        public void AnOwnerImportsClientsFromThePhonesContacts()
        {
            AppHarness.RegisterOwner();
            // The list is cleared first so the picker shows exactly the two contacts added here.
            CrossContactService.Current.Contacts.Clear();
            CrossContactService.Current.Contacts.Add(new Contact { Name = "Dana", Number = "0744000001" });
            CrossContactService.Current.Contacts.Add(new Contact { Name = "Mihai", Email = "mihai@example.com" });
            AppHarness.OpenMenu(MenuItemType.Clients);
            var clients = AppHarness.CurrentPage<ClientsPage>();

            // A denied contacts permission must stop the import with the no-permission dialog.
            // Removing the answer afterwards lets the next toolbar press reach the picker.
            CrossPermissions.Current.Answers[Permission.Contacts] = PermissionStatus.Denied;
            AppHarness.Toolbar(clients, 0);
            Assert.Equal(M.Screen_NewBusinesses_ImportContactsNoPermissionsGrantedMessage, AppHarness.ShownDialogs().Last().Message);
            CrossPermissions.Current.Answers.Remove(Permission.Contacts);

            AppHarness.Toolbar(clients, 0);
            var picker = AppHarness.CurrentPage<ImportSelectedContacts>();
            // Both contacts are listed, one with only a number and one with only an email, each
            // contact's name ending up as the first name.
            Assert.Equal(new[] { "Dana", "Mihai" }, picker.ViewModel.PersonsGrouped.SelectMany(g => g).Select(c => c.FirstName));
            // Pressing the floating button with nothing selected is refused. Toolbar item 0 is
            // then expected to select the contacts, since both are stored after the second press.
            AppHarness.Fab(picker);
            Assert.Equal(M.Screen_ClientPage_ImportContacts_NoContactSelected, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Toolbar(picker, 0);
            AppHarness.Fab(picker);

            AppHarness.CurrentPage<ClientsPage>();
            var stored = AppHarness.StoredClients();
            Assert.Equal("0744000001", stored.Single(c => c.FirstName == "Dana").TelephoneNumber);
            Assert.Equal("mihai@example.com", stored.Single(c => c.FirstName == "Mihai").Email);
        }

        [Fact]
        public void TheImportSkipsContactsThatAreAlreadyClients()
        {
            AppHarness.RegisterOwner();
            CrossContactService.Current.Contacts.Clear();
            CrossContactService.Current.Contacts.AddRange(new[] {
                new Contact { Name = "Ana Bis", Number = "0711" },  // same number as Ana: skipped
                new Contact { Name = "Bob" },                       // no number, same first name as Bob: skipped
                new Contact { Name = "Bob", Number = "0799" },      // a number no client has: new
                new Contact { Number = "0700" },                    // no name: skipped
                new Contact { Name = "Ana", Number = "0722" } });   // a number no client has: new
            // The view model is built directly with its existing clients, so the duplicate rules
            // are checked without any page.
            var import = new ImportSelectedContactsViewModel { ExistingClients = new[] {
                new Client { FirstName = "Ana", TelephoneNumber = "0711" }, new Client { FirstName = "Bob", TelephoneNumber = "" } } };
            import.ExecuteLoadItemsCommand(false).Wait();
            // Only the two contacts with a name and a number no client has survive, in the order
            // the assertion gives.
            Assert.Equal(new[] { "Ana 0722", "Bob 0799" }, import.PersonsGrouped.SelectMany(g => g).Select(c => c.FirstName + " " + c.TelephoneNumber));
        }

        [Fact]
        public void AnOwnerCallsAndEmailsAClient()
        {
            AppHarness.RegisterOwner();
            // The client is written straight to the store, with its hash code updated before the
            // add, bypassing the new-client page.
            var ion = new Client { FirstName = "Ion", TelephoneNumber = "0755000333", Email = "ion@example.com", Type = ClientType.Person, UserWhoOwnsTheClientID = BaseViewModel.Connection.CurrentUser.ID };
            ion.UpdateClientHashCode();
            Assert.True(DependencyService.Get<IClientStore>().AddItemAsync(ion).Result);
            AppHarness.OpenMenu(MenuItemType.Clients);
            var clients = AppHarness.CurrentPage<ClientsPage>();
            AppHarness.Tap(AppHarness.Find<CollectionView>(clients), clients.ViewModel.PersonsGrouped.SelectMany(g => g).Single(c => c.Id == ion.Id));
            var detail = AppHarness.TopPage<ClientDetailPage>();

            // The icon beside the telephone field must open a tel: URI with the number, and the
            // icon beside the email field must compose a mail to the client's address. The harness
            // records these in Screen.OpenedUris and Email.Composed.
            AppHarness.TapIconBy(detail, M.Screen_ClientPage_TelephonePlaceholder);
            Assert.Equal("tel:0755000333", Screen.OpenedUris.Last().ToString());
            AppHarness.TapIconBy(detail, M.Screen_ClientPage_EmailPlaceholder);
            Assert.Equal(new[] { "ion@example.com" }, Email.Composed.Last().To);
        }
    }
}
