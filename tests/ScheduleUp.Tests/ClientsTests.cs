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
using Xunit;
using M = ScheduleUp.Models.ApplicationMessages;

namespace ScheduleUp.Tests
{
    public class ClientsTests
    {
        static TextMessage Message(string id) =>
            ((DocumentSnapshot)TasksClass.Await(FirebaseFirestore.Instance.Collection("Messages").Document(id).Get())).toTextMessage();

        [Fact]
        public void AnOwnerAddsEditsAndDeletesAClient()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.Clients);
            AppHarness.Fab(AppHarness.CurrentPage<ClientsPage>());

            var add = AppHarness.CurrentPage<NewClientPage>();
            AppHarness.Type(add, M.Screen_ClientPage_TelephonePlaceholder, "0722000111");
            AppHarness.Tool(add, 0);
            Assert.Equal(M.ClientBaseViewModel_MissingClientName, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Type(add, M.Screen_ClientPage_FirstNamePlaceholder, "Ion");
            AppHarness.Type(add, M.Screen_ClientPage_LasttNamePlaceholder, "Popa");
            AppHarness.Tool(add, 0);

            var clients = AppHarness.CurrentPage<ClientsPage>();
            var ion = AppHarness.StoredClients().Single(c => c.LastName == "Popa");
            Assert.Equal("0722000111", ion.TelephoneNumber);

            // an appointment in three days queues a confirmation and a reminder for Ion
            var appointment = new Appointment { AppointmentDate = DateTime.Today.AddDays(3), StartTime = new TimeSpan(10, 0, 0), StopTime = new TimeSpan(11, 0, 0),
                ClientID = ion.Id, ClientOrCompanyName = ion.ClientOrCompanyName, Telephone = ion.TelephoneNumber, ServiceDescription = "Cut", Price = "10",
                EmployeeID = BaseViewModel.SelectedEmployee.Id, UserAssociatedWithEmployeeID = BaseViewModel.Connection.CurrentUser.ID };
            var adding = DependencyService.Get<IDataStore<Appointment>>().AddItemAsync(appointment);
            AppHarness.Run();
            Assert.True(adding.Result);
            Assert.NotNull(appointment.FirstTextMessageID);
            Assert.NotNull(appointment.SecondTextMessageID);

            AppHarness.Tap(clients, clients.ViewModel.PersonsGrouped.SelectMany(g => g).Single(c => c.Id == ion.Id));
            var detail = AppHarness.Shown<ClientDetailPage>();
            AppHarness.Type(detail, M.Screen_ClientPage_TelephonePlaceholder, "07-22");
            AppHarness.Tool(detail, 1);
            Assert.Equal(M.ClientBaseViewModel_MissingTelephoneName, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Type(detail, M.Screen_ClientPage_LasttNamePlaceholder, "Popescu");
            AppHarness.Type(detail, M.Screen_ClientPage_TelephonePlaceholder, "0733000222");
            AppHarness.Tool(detail, 1);

            AppHarness.CurrentPage<ClientsPage>();
            Assert.Equal("0733000222", AppHarness.StoredClients().Single(c => c.Id == ion.Id).TelephoneNumber);
            var stored = AppHarness.CompanyDocs("Appointments").Select(d => d.toAppointment()).Single(a => a.Id == appointment.Id);
            Assert.Equal(("Ion Popescu", "0733000222"), (stored.ClientOrCompanyName, stored.Telephone));
            Assert.Equal("0733000222", Message(appointment.FirstTextMessageID).DestinationTelephoneNumber);
            Assert.Equal("0733000222", Message(appointment.SecondTextMessageID).DestinationTelephoneNumber);

            AppHarness.Tap(clients, clients.ViewModel.PersonsGrouped.SelectMany(g => g).Single(c => c.Id == ion.Id));
            AppHarness.Tool(AppHarness.Shown<ClientDetailPage>(), 0);

            AppHarness.CurrentPage<ClientsPage>();
            Assert.DoesNotContain(AppHarness.StoredClients(), c => c.Id == ion.Id);
            stored = AppHarness.CompanyDocs("Appointments").Select(d => d.toAppointment()).Single(a => a.Id == appointment.Id);
            Assert.StartsWith(M.FormerClient, stored.ClientOrCompanyName);
            Assert.Equal("", stored.Telephone);
            Assert.Null(Message(appointment.FirstTextMessageID));
            Assert.Null(Message(appointment.SecondTextMessageID));
        }
    }
}
