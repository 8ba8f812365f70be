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
        /// <summary>Taps the row of a list that shows this item, then runs the main thread.</summary>
        public static void TapRow(ListView list, object item)
        {
            list.NotifyRowTapped(((IList)list.ItemsSource).IndexOf(item), null);
            Run();
        }

    }
}
