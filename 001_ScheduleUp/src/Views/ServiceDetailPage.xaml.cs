/*
 * A page for adding a new service or editing an existing one, with the mode chosen by which
 * constructor is used. The constructor sets the view model's EditState, and the Save handler uses
 * it to choose between adding and updating. After a successful save or a confirmed delete, the
 * page returns to the previous page. User announcements are loaded each time the page appears.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ScheduleUp.Views.BaseViews;
using ScheduleUp.ViewModels;
using ScheduleUp.Models;
using ScheduleUp.Models.Enums;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class ServiceDetailPage : ContentPage<ServicePageViewModel>
    {
        /// <summary>
        /// Opens an existing service from the supplied view model in update mode with the edit
        /// hint.
        /// </summary>
        public ServiceDetailPage(ServicePageViewModel newServicePageViewModel) : base(newServicePageViewModel)
        {
            InitializeComponent();

            Title = ApplicationMessages.Screen_ServiceDetail_Title;
            // default to editing, the service will be set to update as it is create
            ViewModel.EditState = EditState.Update;
            ViewModel.ServiceHint = ApplicationMessages.ServiceEditHint;
        }

        /// <summary>
        /// Starts a blank service in add mode, with a default time period of 30 minutes.
        /// </summary>
        public ServiceDetailPage() 
        {
            InitializeComponent();

            Title = ApplicationMessages.Screen_ServiceDetail_Title_Add;

            // forced to use this due to having to bind to fields
            ViewModel.Item = new CompanyService() { TimePeriod = new TimeSpan(0, 30, 0) };
            ViewModel.EditState = EditState.Add;
            // Removes the toolbar item by position, so it relies on delete being the first toolbar
            // item in the XAML.
            ToolbarItems.RemoveAt(0); // You cannot delete a service you have not set yet

            ViewModel.ServiceHint = ApplicationMessages.ClientCreationHint;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs every time the page appears, including when returning to it, so announcements
            // may be fetched more than once.
            var results = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(results);
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void Delete_Clicked(object sender, EventArgs e)
        {
            var deleteService = await DisplayAlert(ApplicationMessages.Screen_ServiceDetail_Delete, ApplicationMessages.Screen_ServiceDetail_Delete_Title, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

            // Answering No leaves the service and the page unchanged.
            if(deleteService == false)
            {
                return;
            }
            await ViewModel.DeleteService();
            await Navigation.PopAsync();
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.IsValidRecord == true)
            {
                if(ViewModel.EditState == EditState.Add)
                {
                    await ViewModel.AddNewService();
                }
                else
                {
                    await ViewModel.UpdateService();
                }
                
                // Navigates back only after the awaited add or update has finished.
                await Navigation.PopAsync();
            }
            else
            {
                // An invalid record keeps the page open, and the alert title matches the current
                // mode.
                var message = ViewModel.EditState == EditState.Add ? ApplicationMessages.Screen_ServiceDetail_Title_Add : ApplicationMessages.Screen_ServiceDetail_Title_Edit;
                await DisplayAlert(message, ApplicationMessages.Screen_ServiceDetail_Invalid, ApplicationMessages.DialogReponse_Continue);
            }
        }
    }
}
