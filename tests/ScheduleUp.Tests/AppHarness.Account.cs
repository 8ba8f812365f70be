using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ScheduleUp.Models;
using ScheduleUp.Views;
using Xamarin.Forms;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {
        /// <summary>Picks the menu entry with this title (the side menu of MainPage), then runs the main thread.</summary>
        public static void OpenMenu(string title)
        {
            var menu = Find<CollectionView>(((MainPage)Application.Current.MainPage).Master);
            menu.SelectedItem = ((IEnumerable)menu.ItemsSource).Cast<HomeMenuItem>().Single(i => i.Title == title);
            Run();
        }

        /// <summary>Taps the table cell whose label shows this text, then runs the main thread.</summary>
        public static void Tap(Page page, string text)
        {
            var cell = Cells(page).First(c => c.View is Label label && label.Text == text);
            ((ITableViewController)Find<TableView>(page)).Model.RowSelected(cell);
            Run();
        }

        /// <summary>The cells of the page's table, which are not among its logical descendants.</summary>
        public static IEnumerable<ViewCell> Cells(Page page) => Find<TableView>(page).Root.SelectMany(s => s).OfType<ViewCell>();

        /// <summary>Taps the row of a list that shows this item, then runs the main thread.</summary>
        public static void TapRow(ListView list, object item)
        {
            list.NotifyRowTapped(((IList)list.ItemsSource).IndexOf(item), null);
            Run();
        }

        /// <summary>Presses the page's first toolbar item (the save icon), then runs the main thread.</summary>
        public static void PressToolbar(Page page)
        {
            ((IMenuItemController)page.ToolbarItems[0]).Activate();
            Run();
        }
    }
}
