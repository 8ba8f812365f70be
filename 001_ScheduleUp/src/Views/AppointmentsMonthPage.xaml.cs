/*
 * Shows a view model's appointments in a Syncfusion month schedule and lets the user pick a day,
 * switch employee, start a new appointment or open an existing one. The page appearing, a change
 * of visible dates and a new employee choice each reload through UpdateMonthSchedule, which runs
 * the view model's load command with false. The date of the last tapped cell is kept in the view
 * model's UserSelectedDate and becomes the date of any appointment that AddAppointment creates.
 * Each inline day list is styled by whether it has appointments.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Enums;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentsMonthPage : ContentPage<AppointmentsMonthlyViewModel>
    {
        Appointment _newAppointment;
        Appointment _selectedAppointment;
        private bool _isEmployeeClicked;

        public AppointmentsMonthPage()
        {
            InitializeComponent();
            schedule.Locale = ApplicationMessages.TwoDigitCountryCodes;
            schedule.OnMonthInlineLoadedEvent += Schedule_OnMonthInlineLoadedEvent;
            var today = DateTime.Now;
            // Seeds midnight of today, so AddAppointment has a date even before any cell is
            // tapped.
            ViewModel.UserSelectedDate = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);
        }

        private void Schedule_OnMonthInlineLoadedEvent(object sender, MonthInlineLoadedEventArgs e)
        {
            List<Appointment> data = new List<Appointment>();
            // A null appointment list leaves data empty, so the day gets the empty-day style.
            if(e.appointments != null)
            {
                data = e.appointments.Cast<Appointment>().ToList();
            }
            var style = new MonthInlineViewStyle();
            // Days with appointments get white 14pt text with 24-hour times; empty days get bold
            // black time text at size 20.
            if (data != null && data.Count > 0)
            {
                style.TextColor = Color.White;
                style.FontSize = 14;
                style.TimeTextSize = 15;
                style.TimeTextFormat = "HH:mm";
            }
            else
            {
                style.FontAttributes = FontAttributes.Bold;
                style.TimeTextColor = Color.Black;
                style.TimeTextSize = 20;
            }
            e.monthInlineViewStyle = style;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Waits 550 ms before loading; announcements are fetched and shown only after the
            // schedule reload finishes.
            await Task.Delay(TimeSpan.FromMilliseconds(550));
            await UpdateMonthSchedule();

            List<Announcement> unreadAnnouncements = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(unreadAnnouncements);
        }

        async void SelectEmployee_Clicked(object sender, EventArgs e)
        {
            // Ignores taps while a push is in progress. The flag is cleared once PushModalAsync
            // completes, not when the modal closes.
            if (_isEmployeeClicked) return;
            try
            {
                _isEmployeeClicked = true;

                var employeePage = new EmployeePage(true);
                employeePage.Editable = false;
                employeePage.EmployeeSelected = async (employee) =>
                {
                    ViewModel.SelectedEmployee = employee;
                    // Sets the selection both on this view model and through the BaseViewModel
                    // type, then reloads the month for the new employee.
                    BaseViewModel.SelectedEmployee = employee;
                    await UpdateMonthSchedule();
                };

                await Navigation.PushModalAsync(employeePage);
            }
            finally
            {
                _isEmployeeClicked = false;
            }
        }

        async Task UpdateMonthSchedule()
        {
            await ViewModel.ExecuteLoadItemsCommand(false);
        }

        async void schedule_VisibleDatesChangedEvent(object sender, VisibleDatesChangedEventArgs e)
        {
            ViewModel.StartDate = e.visibleDates.First();
            // Takes the middle visible date, for example index 21 of 42 dates, which lies in the
            // displayed month even when the first and last cells spill into neighbouring months.
            ViewModel.MonthDate = e.visibleDates.ElementAt(e.visibleDates.Count / 2);
            await UpdateMonthSchedule();
        }

        /// <summary>
        /// Each read returns a new delegate. An appointment is drafted only if there is a current
        /// employee and that employee has not left; otherwise a warning is shown.
        /// </summary>
        public Func<Task> AddAppointment =>
            async () =>
            {
                if (ViewModel.CurrentEmployee != null)
                {
                    if (!ViewModel.CurrentEmployee.EmployeeLeft)
                    {
                        // Pre-fills the draft with the selected day and the employee's IDs before
                        // it goes to ClientsPage.
                        _newAppointment = new Appointment() { AppointmentDate = ViewModel.UserSelectedDate, EmployeeID = ViewModel.CurrentEmployee.Id, UserAssociatedWithEmployeeID = ViewModel.CurrentEmployee.UserBindedToThisEmployee };
                        await Navigation.PushAsync(new ClientsPage(_newAppointment));
                    }
                    else
                    {
                        await DisplayAlert(ApplicationMessages.DialogTitle_Warning, ApplicationMessages.Appointment_UserAssociatedWithEmployeeWasDeleted, ApplicationMessages.DialogReponse_Continue);
                    }
                }
                else
                {
                    await DisplayAlert(ApplicationMessages.Screen_Appointment_Missing_Employees_Title, ApplicationMessages.Screen_Appointment_Missing_Employees_Message, ApplicationMessages.DialogReponse_Continue);
                }
            };

        void schedule_CellTapped(object sender, CellTappedEventArgs e)
        {
            ViewModel.UserSelectedDate = e.Datetime;
        }

        private async void InlineAppointmentTapped(object sender, MonthInlineAppointmentTappedEventArgs e)
        {
            // Items that are not Appointment instances become null and are ignored, and holiday
            // entries open no details.
            _selectedAppointment = e.Appointment as Appointment;
            if (_selectedAppointment != null)
            {
                if (_selectedAppointment.IsHoliday)
                {
                    return;
                }
                await Navigation.PushAsync(new AppointmentDetailPage(new AppointmentDetailViewModel(_selectedAppointment, false, false)));
            }
        }
    }
}
