/*
 * Lists the company's services and works in one of two modes, chosen by whether an appointment is
 * passed to the constructor. Without an appointment, owners tap a service to edit it, and the add
 * action opens a blank service detail page if the license's service count allows it. With an
 * appointment, the add action totals every service marked IsMultipleServiceSelected into the
 * appointment's price, durations and description, then opens the appointment detail page. Each
 * time the page appears it reloads the services and shows the user's announcements.
 */
using Plugin.InAppBilling;
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Models.Enums;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ScheduleUp.ViewModels.BaseViewModel;

namespace ScheduleUp.Views
{
    [System.ComponentModel.DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServicesPage : ContentPage<ServicesViewModel>
    {
        /// <summary>
        /// Null in browse mode. When set, it is changed in place by AddServiceWithContext and then
        /// handed to the appointment detail page.
        /// </summary>
        Appointment _passedAppointmentModel;

        public ServicesPage(Appointment PassedAppointment = null)
        {
            InitializeComponent();

            _passedAppointmentModel = PassedAppointment;

            if (_passedAppointmentModel != null)
            {
                ViewModel.Title = ApplicationMessages.Screen_Services_Title_Select;
                ViewModel.ServicesHint = ApplicationMessages.ViewServicesAddAppointmentHint;
                // With SelectionMode.None, tapping raises no SelectionChanged, so OnItemSelected
                // stays idle and services are picked through their IsMultipleServiceSelected flags
                // instead.
                ViewModel.ServiceSelectionMode = SelectionMode.None;
            }
            else
            {
                ViewModel.Title = ApplicationMessages.Screen_Services_Title;
                ViewModel.ServicesHint = ApplicationMessages.ViewServicesHint;
                ViewModel.ServiceSelectionMode = SelectionMode.Single;
            }
        }

        async void OnItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // Only the first current selection counts. A cleared selection or a non-CompanyService
            // item gives null and nothing happens.
            var item = e.CurrentSelection.FirstOrDefault() as CompanyService;
            if (item == null)
                return;
            else
            {

                // Only an owner of the current company gets the detail page for the tapped
                // service. Anyone else sees an alert.
                if (Connection.CurrentUser.IsOwnerOnCurrentCompany)
                {
                    ServicePageViewModel servicePage = new ServicePageViewModel();
                    servicePage.Item = item;

                    await Navigation.PushAsync(new ServiceDetailPage(servicePage));
                }
                else
                {
                    // service user cant add/edit services, sorry
                    await DisplayAlert(ApplicationMessages.Screen_Services_Title, ApplicationMessages.Screen_Services_UnableToAddService, ApplicationMessages.DialogReponse_Continue);
                }
            }

        }

        public Func<System.Threading.Tasks.Task> AddService => AddServiceWithContext;

        async System.Threading.Tasks.Task AddServiceWithContext()
        {
            if (_passedAppointmentModel != null)
            {
                // At least one service must be flagged. Otherwise an alert is shown and the
                // appointment is left untouched.
                if (ViewModel.AvailableServices.Count(a => a.IsMultipleServiceSelected == true) == 0)
                {
                    // save not allowed,
                    await DisplayAlert(ApplicationMessages.Screen_Services_Title_Select, ApplicationMessages.Screen_Services_NoServiceSelected, ApplicationMessages.DialogReponse_Continue);
                    return;
                }
                else
                {
                    // The totals are reset before summing so that a second run does not add onto
                    // the totals of an earlier one.
                    _passedAppointmentModel.AmountPaid = string.Empty;
                    _passedAppointmentModel.Price = string.Empty;
                    _passedAppointmentModel.ServiceTimeDuration = new TimeSpan(0);
                    _passedAppointmentModel.TimeDuration = new TimeSpan(0);
                    _passedAppointmentModel.ServiceDescription = string.Empty;

                    foreach (var service in ViewModel.AvailableServices)
                    {
                        if (service.IsMultipleServiceSelected == true)
                        {
                            // this service is selected,
                            // get tiem duration of the sercice

                            try
                            {
                                var currentPrice = 0;
                                var newPrice = 0;
                                // TryParse yields 0 on failure, so a blank or non-numeric price
                                // adds nothing. For example, "" and "25" give "25", and then "25"
                                // and "abc" still give "25".
                                int.TryParse(_passedAppointmentModel.Price, out currentPrice);
                                int.TryParse(service.Price, out newPrice);
                                _passedAppointmentModel.Price = (currentPrice + newPrice).ToString();
                            }
                            catch { }

                            // Both durations grow by the same TimePeriod, so a 30-minute and a
                            // 45-minute service give 1:15 for each.
                            _passedAppointmentModel.ServiceTimeDuration += service.TimePeriod;
                            _passedAppointmentModel.TimeDuration += service.TimePeriod;
                            _passedAppointmentModel.ServiceDescription += service.Description + ", ";
                            // A selected service is guaranteed to exist here, so AmountPaid always
                            // ends as "0".
                            _passedAppointmentModel.AmountPaid = "0";
                        }
                    }

                    // remove the last ", ";
                    try
                    {
                        if (_passedAppointmentModel.ServiceDescription != null && _passedAppointmentModel.ServiceDescription.Length > 0)
                        {
                            // Each selected service appends ", ", so this trims the final
                            // separator. For example, "Cut, Wash, " becomes "Cut, Wash".
                            _passedAppointmentModel.ServiceDescription = _passedAppointmentModel.ServiceDescription.Substring(0, _passedAppointmentModel.ServiceDescription.Length - 2);
                        }
                    }
                    catch { }

                    // move to new page
                    await Navigation.PushAsync(new AppointmentDetailPage(new AppointmentDetailViewModel(_passedAppointmentModel, true, false)));
                }
            }
            else // Opens for edit / New service
            {
                // Only owners may add services. A non-Basic license has no limit. A Basic license
                // allows a new service only while ServiceCounter is below BasicNumberOfServices,
                // so with a limit of 5 and 5 existing services the exceeded alert is shown.
                if (Connection.CurrentUser.IsOwnerOnCurrentCompany)
                {
                    // check if user limit is exceeded
                    if (Connection.CurrentUser.Licensing.ActiveLicenseType != LicenseType.Basic || // if its not basic then he should ahve unlimited
                        (Connection.CurrentUser.Licensing.ActiveLicenseType == LicenseType.Basic && ViewModel.ServiceCounter < Connection.CurrentUser.Licensing.BasicNumberOfServices)) //if its basic, but below license, add to list
                    {
                        await Navigation.PushAsync(new ServiceDetailPage());
                    }
                    else
                    {
                        await DisplayAlert(ApplicationMessages.Screen_Services_Title, ApplicationMessages.Screen_Services_ServicesLicenseExceeded, ApplicationMessages.DialogReponse_Continue);
                    }
                }
                else
                {
                    // service user cant add/edit services, sorry
                    await DisplayAlert(ApplicationMessages.Screen_Services_Title, ApplicationMessages.Screen_Services_UnableToAddService, ApplicationMessages.DialogReponse_Continue);
                }
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The list reloads on every appearance, so changes made on a detail page show up when
            // the user navigates back.
            ViewModel.LoadItemsCommand.Execute(false);
            // The announcements are fetched and then displayed after the base appearing logic has
            // run.
            var announcements = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(announcements);
        }
    }
}
