/*
 * Shows a modal calendar page, passes the first tapped date (with its time part dropped) to a
 * callback given at construction, then closes itself.
 */
using System;
using ScheduleUp.Views.BaseViews;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDate : FabContentPage
    {
        /// <summary>
        /// Set on the first tap and never cleared, so later taps before the page finishes closing
        /// neither call the callback again nor pop a second time.
        /// </summary>
        private bool _isSelectionPerformed = false;
        private Action<DateTime> _dateSelected;

        public SelectDate(Action<DateTime> startPfWeekDateSelected)
        {
            InitializeComponent();
            _dateSelected = startPfWeekDateSelected;
        }

        private async void SfCalendar_OnCalendarTapped(object sender, CalendarTappedEventArgs e)
        {
            if (!_isSelectionPerformed)
            {
                _isSelectionPerformed = true;
                _dateSelected(e.DateTime.Date);
                await Navigation.PopModalAsync();
            }
        }
    }
}
