using System.Collections.Generic;
using System.Linq;
using Android.Gms.Tasks;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using Xamarin.Forms;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {
        /// <summary>Taps the icon next to the entry that shows this placeholder.</summary>
        public static void TapIconBy(Element root, string placeholder)
        {
            var row = Find<Entry>(root, e => e.Placeholder == placeholder).Parent;
            TapView(Find<View>(row, v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));
        }

        /// <summary>The documents of a collection of the current company (Contacts, Services, Appointments).</summary>
        public static IList<DocumentSnapshot> CompanyDocs(string collection) =>
            Documents($"Companies/{BaseViewModel.Connection.CurrentUser.MainCompanyID}/{collection}");

        public static List<Client> StoredClients() => CompanyDocs("Contacts").Select(d => d.toClient()).ToList();
    }
}
