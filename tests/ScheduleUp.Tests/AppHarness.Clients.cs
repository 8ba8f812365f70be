using System.Collections.Generic;
using System.Linq;
using Android.Gms.Tasks;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using ScheduleUp.Views.BaseViews;
using Xamarin.Forms;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {
        /// <summary>Taps the page's toolbar item at this index.</summary>
        public static void Tool(Page page, int index)
        {
            ((IMenuItemController)page.ToolbarItems[index]).Activate();
            Run();
        }

        /// <summary>Taps the page's floating button.</summary>
        public static void Fab(FabContentPage page)
        {
            page.FabClicked();
            Run();
        }

        /// <summary>Taps the row of a list that shows this item.</summary>
        public static void TapItem(Element root, object item)
        {
            Find<CollectionView>(root, c => c.IsGrouped ? c.ItemsSource.Cast<IEnumerable<object>>().Any(g => g.Contains(item)) : c.ItemsSource.Cast<object>().Contains(item)).SelectedItem = item;
            Run();
        }

        /// <summary>Taps the icon next to the entry that shows this placeholder.</summary>
        public static void TapIconBy(Element root, string placeholder)
        {
            var row = Find<Entry>(root, e => e.Placeholder == placeholder).Parent;
            var icon = Find<View>(row, v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            icon.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(icon);
            Run();
        }

        /// <summary>The page on screen or the page holding it (a tab's TabbedPage).</summary>
        public static T Shown<T>() where T : Page
        {
            for (Element e = Current; e != null; e = e.Parent)
                if (e is T page) return page;
            Assert(false, $"expected {typeof(T).Name} on screen, found {Current?.GetType().Name}");
            return null;
        }

        /// <summary>The documents of a collection of the current company (Contacts, Services, Appointments).</summary>
        public static List<DocumentSnapshot> CompanyDocs(string collection) =>
            ((QuerySnapshot)TasksClass.Await(FirebaseFirestore.Instance.Collection("Companies")
                .Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection(collection).Get())).Documents.ToList();

        public static List<Client> StoredClients() => CompanyDocs("Contacts").Select(d => d.toClient()).ToList();
    }
}
