using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.Views;
using ScheduleUp.Views.BaseViews;
using Xamarin.Forms;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {
        /// <summary>The week page on screen (the parent of the day tab shown).</summary>
        public static AppointmentsPage WeekPage => (AppointmentsPage)Current.Parent;

        /// <summary>A client of the owner's company with this telephone, kept in the app's client store.</summary>
        public static Client AddClient(string first, string telephone)
        {
            var client = new Client { FirstName = first, LastName = "Test", TelephoneNumber = telephone, Type = ClientType.Person };
            Task.Run(() => DependencyService.Get<IClientStore>().AddItemAsync(client)).Wait();
            return client;
        }

        /// <summary>Runs an async call of the app off the main thread and returns its result.</summary>
        public static T Off<T>(Func<Task<T>> call) => Task.Run(call).Result;

        /// <summary>The messages queued in the Firestore stand-in for this telephone number.</summary>
        public static List<TextMessage> QueuedMessages(string telephone) =>
            Documents("Messages", "DestinationTelephoneNumber", telephone).Select(d => d.toTextMessage()).ToList();

        /// <summary>The owner's appointments kept in Companies/{MainCompanyID}/Appointments.</summary>
        public static List<Appointment> StoredAppointments() => CompanyDocs("Appointments").Select(d => d.toAppointment()).ToList();
    }
}
