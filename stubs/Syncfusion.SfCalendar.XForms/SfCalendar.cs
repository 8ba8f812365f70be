// Stand-in for the Syncfusion calendar control (SfCalendar) for Xamarin.Forms: a View that holds
// what the page sets; Tap is what a user's tap on a day does. Nothing is drawn.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : View
    {
        public bool ShowLeadingAndTrailingDays { get; set; }
        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        public event EventHandler<CalendarTappedEventArgs> OnCalendarTapped;

        /// <summary>A tap on the day <paramref name="date"/>.</summary>
        public void Tap(DateTime date) => OnCalendarTapped?.Invoke(this, new CalendarTappedEventArgs { DateTime = date });
    }

    public class MonthViewSettings
    {
        public Color DateSelectionColor { get; set; }
        public Color TodaySelectionBackgroundColor { get; set; }
    }

    public class CalendarTappedEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }
}
