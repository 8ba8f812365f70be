/*
 * Code-behind for a tabbed appointments page: each time it appears it loads appointments, shows
 * pending license and profile alerts, shows announcements, and keeps one 30-second timer that
 * refreshes the view model until the page disappears. Switching tabs moves the view model's
 * selected date by the tab distance and reloads. Picking a start-of-week date jumps back to the
 * first tab without shifting the date, and picking an employee updates both this view model and
 * the shared static selection. Guard flags ignore repeat taps while a modal push is in progress.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentsPage : CustomTabsTabbedPage
    {
        AppointmentViewModel _viewModel;
        /// <summary>
        /// Last tab seen, kept so a tab change can be turned into a signed offset; null means the
        /// next change is only recorded.
        /// </summary>
        Page _previousPage;
        /// <summary>
        /// Read by the timer callback on each tick; clearing it makes the next tick return false,
        /// which stops the timer.
        /// </summary>
        bool timerRunning;
        /// <summary>
        /// Keeps a second timer from starting. If the page reappears within 30 seconds,
        /// timerRunning is true again before the old tick runs, so that timer simply keeps going.
        /// </summary>
        bool timerAdded;

        public AppointmentsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new AppointmentViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _viewModel.ExecuteLoadItemsCommand();
            await DisplayLicenseExpiryMessage();

            var announcements = await _viewModel.GetUserAnnouncements();
            await DisplayAnnouncements(announcements);

            timerRunning = true;

            if (!timerAdded)
            {
                timerAdded = true;
                Device.StartTimer(TimeSpan.FromSeconds(30), () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _viewModel.RefresUI();
                        });

                        if (!timerRunning)
                        {
                            timerAdded = false;
                        }

                        return timerRunning;
                    });
            }

            // Announcements are fetched again after the timer is set up; the first fetch deleted those
            // it showed, so only ones added since are shown.
            announcements = await _viewModel.GetUserAnnouncements();
            await DisplayAnnouncements(announcements);
        }

        protected override void OnDisappearing()
        {
            timerRunning = false;
        }

        /// <summary>
        /// Shows each non-null message as its own alert, awaiting each so they appear one after
        /// another; the result is always true.
        /// </summary>
        private async Task<bool> DisplayLicenseExpiryMessage()
        {
            var licenseMessage = _viewModel.GetBasicLicenseInfoMessage;
            if (licenseMessage != null)
            {
                await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_LicensePeriod_Title,
                                   licenseMessage,
                                   ApplicationMessages.DialogReponse_Continue);
            }

            licenseMessage = _viewModel.GetExpiryLicenseInfoMessage;
            if (licenseMessage != null)
            {
                await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_LicensePeriod_Title,
                                   licenseMessage,
                                   ApplicationMessages.DialogReponse_Continue);
            }

            var userTelephoneMissing = _viewModel.GetUserTelephoneMissingMessage;
            if (userTelephoneMissing != null)
            {
                await DisplayAlert(ApplicationMessages.Screen_MyAccount_Edit,
                                   userTelephoneMissing,
                                   ApplicationMessages.DialogReponse_Continue);
            }

            return true;
        }

        async void OnAppointmentSelected(object sender, SelectionChangedEventArgs e)
        {
            var appointment = e.CurrentSelection.FirstOrDefault() as Appointment;
            if (appointment == null)
                return;

            ((CollectionView)sender).SelectedItem = null;

            // Holiday entries are listed but never open a detail page.
            if (appointment.IsHoliday)
            {
                return;
            }

            await Navigation.PushAsync(new AppointmentDetailPage(new AppointmentDetailViewModel(appointment, false, false)));
        }

        protected override async void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            if (_previousPage == null)
            {
                _previousPage = CurrentPage;
                return;
            }

            // Example: going from tab 1 to tab 4 gives 3, and going back from 4 to 1 gives -3.
            int increment = Children.IndexOf(CurrentPage) - Children.IndexOf(_previousPage);
            _viewModel.UpdateSelectedDate(increment);
            _previousPage = CurrentPage;
            await _viewModel.ExecuteLoadItemsCommand();
        }

        bool _changeWeekTapped;
        private async void SelectStartOfWeekDate_Clicked(object sender, EventArgs e)
        {
            // Called by SelectDate with the chosen date. Clearing _previousPage first makes the
            // tab change raised by the next line only record the page, so the new week start is
            // not shifted. Setting it again afterwards covers the case where the first tab was
            // already current and no change is raised.
            void ResetTabPages(DateTime startOfWeekDate)
            {
                 _viewModel.StartOfWeekDate = startOfWeekDate;
                 _previousPage = null;
                 CurrentPage = Children[0];
                 _previousPage = CurrentPage;
            }

            if (_changeWeekTapped)
            {
                return;
            }
            // The flag is cleared once the push completes, so only taps made during the push are
            // ignored.
            try
            {
                _changeWeekTapped = true;
                await Navigation.PushModalAsync(new SelectDate(ResetTabPages));
            }
            finally
            {
                _changeWeekTapped = false;
            }
        }
        
       /// <summary>
       /// Expression-bodied, so each read returns a new delegate. A new appointment starts from the
       /// selected date and the current employee; if there is no current employee, or that employee
       /// has left, only a warning is shown.
       /// </summary>
       public Func<Task> AddAppointment => async () =>
        {
            if (_viewModel.CurrentEmployee !=null)
            {
                if (!_viewModel.CurrentEmployee.EmployeeLeft)
                {
                    var newAppointment = new Appointment {AppointmentDate = _viewModel.SelectedDate, EmployeeID = _viewModel.CurrentEmployee.Id,
                                                          UserAssociatedWithEmployeeID =_viewModel.CurrentEmployee.UserBindedToThisEmployee};
                    await Navigation.PushAsync (new ClientsPage (newAppointment));
                }
                else
                {
                    await DisplayAlert(ApplicationMessages.DialogTitle_Warning, ApplicationMessages.Appointment_UserAssociatedWithEmployeeWasDeleted,
                                       ApplicationMessages.DialogReponse_Continue);
                }
            }
            else
            {
                await DisplayAlert(ApplicationMessages.Screen_Appointment_Missing_Employees_Title,
                                   ApplicationMessages.Screen_Appointment_Missing_Employees_Message,
                                   ApplicationMessages.DialogReponse_Continue);
            }

        };

        bool _isSelectEmployeeTapped;
        private async void SelectEmployee_Clicked(object sender, EventArgs e)
        {
            if (_isSelectEmployeeTapped)
            {
                return;
            }
            try
            {
                _isSelectEmployeeTapped = true;
                var employeePage = new EmployeePage(true);
                employeePage.Editable = false;
                // Sets both the page's view model and the static BaseViewModel selection, so other
                // view models reading the static value see the same employee.
                employeePage.EmployeeSelected = (Client employee) =>
                {
                    _viewModel.SelectedEmployee = employee;
                    BaseViewModel.SelectedEmployee = employee;
                };

                await Navigation.PushModalAsync(employeePage);
            }
            finally
            {
                _isSelectEmployeeTapped = false;
            }
        }
    }
}
