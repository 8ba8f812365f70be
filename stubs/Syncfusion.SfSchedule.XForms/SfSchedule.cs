// Stand-in for the Syncfusion schedule control (SfSchedule) for Xamarin.Forms: a View that holds
// what the pages set and raises the events they handle. Nothing is drawn; ShowMonth, TapCell and
// TapInlineAppointment are what a user's swipe and taps would do on the month view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public enum ScheduleView { MonthView }

    public enum AppointmentDisplayMode { Appointment }

    public class SfSchedule : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfSchedule));

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public ScheduleView ScheduleView { get; set; }
        public bool ShowAppointmentsInline { get; set; }
        public double HeaderHeight { get; set; }
        public string Locale { get; set; }
        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();
        public ScheduleAppointmentMapping AppointmentMapping { get; set; }

        public event EventHandler<VisibleDatesChangedEventArgs> VisibleDatesChangedEvent;
        public event EventHandler<CellTappedEventArgs> CellTapped;
        public event EventHandler<MonthInlineAppointmentTappedEventArgs> MonthInlineAppointmentTapped;
        public event EventHandler<MonthInlineLoadedEventArgs> OnMonthInlineLoadedEvent;

        /// <summary>The month view shows the month of <paramref name="date"/>: six weeks from the Sunday on or before its first day.</summary>
        public void ShowMonth(DateTime date)
        {
            var first = new DateTime(date.Year, date.Month, 1);
            // The grid always starts on a Sunday and ignores Locale, whereas the library starts it
            // on its FirstDayOfWeek setting, which this stub lacks. For a month whose first day is
            // a Wednesday (DayOfWeek 3), the grid opens three days earlier.
            first = first.AddDays(-(int)first.DayOfWeek);
            VisibleDatesChangedEvent?.Invoke(this, new VisibleDatesChangedEventArgs { visibleDates = Enumerable.Range(0, 42).Select(d => first.AddDays(d)).ToList() });
        }

        /// <summary>A tap on a day cell; with ShowAppointmentsInline the day's appointments open below it.</summary>
        public MonthInlineViewStyle TapCell(DateTime date)
        {
            CellTapped?.Invoke(this, new CellTappedEventArgs { Datetime = date });
            if (!ShowAppointmentsInline)
                return null;
            var args = new MonthInlineLoadedEventArgs { appointments = AppointmentsOn(date) };
            OnMonthInlineLoadedEvent?.Invoke(this, args);
            return args.monthInlineViewStyle;
        }

        /// <summary>A tap on an appointment shown inline under a day.</summary>
        public void TapInlineAppointment(object appointment) =>
            MonthInlineAppointmentTapped?.Invoke(this, new MonthInlineAppointmentTappedEventArgs { Appointment = appointment });

        List<object> AppointmentsOn(DateTime date)
        {
            // Appointments match only on the calendar day they start, because EndTimeMapping is
            // never read. An appointment spanning several days is listed under its first day only.
            // With no mapping or no DataSource, the list is null.
            string start = AppointmentMapping?.StartTimeMapping;
            if (DataSource == null || start == null)
                return null;
            return DataSource.Cast<object>()
                .Where(a => a.GetType().GetProperty(start)?.GetValue(a) is DateTime time && time.Date == date.Date).ToList();
        }
    }

    public class MonthViewSettings
    {
        public AppointmentDisplayMode AppointmentDisplayMode { get; set; }
        public int AppointmentDisplayCount { get; set; }
        public int AppointmentIndicatorCount { get; set; }
        public Color TodayBackground { get; set; }
        public MonthLabelSettings MonthLabelSettings { get; set; } = new MonthLabelSettings();
    }

    public class MonthLabelSettings
    {
        public string DayFormat { get; set; }
    }

    public class ScheduleAppointmentMapping
    {
        public string SubjectMapping { get; set; }
        public string ColorMapping { get; set; }
        public string StartTimeMapping { get; set; }
        public string EndTimeMapping { get; set; }
    }

    public class MonthInlineViewStyle
    {
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public double TimeTextSize { get; set; }
        public string TimeTextFormat { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Color TimeTextColor { get; set; }
    }

    public class VisibleDatesChangedEventArgs : EventArgs
    {
        public List<DateTime> visibleDates { get; set; }
    }

    public class CellTappedEventArgs : EventArgs
    {
        public DateTime Datetime { get; set; }
    }

    public class MonthInlineAppointmentTappedEventArgs : EventArgs
    {
        public object Appointment { get; set; }
    }

    public class MonthInlineLoadedEventArgs : EventArgs
    {
        public IEnumerable appointments { get; set; }
        public MonthInlineViewStyle monthInlineViewStyle { get; set; }
    }
}
