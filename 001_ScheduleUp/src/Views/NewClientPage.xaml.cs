/*
 * Screen for entering a new client. The constructor passes the three flags to the view model, and
 * each time the page appears it fetches and shows the user's announcements. Save validates the
 * view model's item, calls UpdateClientHashCode on it, stores it through ClientStore and then
 * closes the page. If the store throws, the error is logged and reported to App Center Crashes,
 * and an alert is shown.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScheduleUp.ViewModels;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Utils;
using Xamarin.Forms.Internals;
using ScheduleUp.Models;
using System.ComponentModel;
using ScheduleUp.Views.BaseViews;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewClientPage : ContentPage<NewClientPageViewModel>
    {

        public NewClientPage(bool isPerson, bool isEmployee, bool isAddNewClientFromAppointmentScreen)
        {
            InitializeComponent();
            // Runs in the constructor, so the flags are set before OnAppearing or any button
            // handler can run.
            ViewModel.init(isPerson, isEmployee, isAddNewClientFromAppointmentScreen);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            //notifications
            var announcements = await ViewModel.GetUserAnnouncements();
            // Announcements are fetched again on every appearance, including a return to this page
            // from another one.
            await DisplayAnnouncements(announcements);
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.Validate())
            {
                try
                {
                    ViewModel.Item.UpdateClientHashCode();                    
                    await ViewModel.ClientStore.AddItemAsync(ViewModel.Item);                   
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.ToString());
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Unable to create new client: " + ex.Message + "  E_E:  " + ex.ToString()));
                    await DisplayAlert(ApplicationMessages.DialogTitle_Error,ApplicationMessages.Screen_NewClientPage_Clients, ApplicationMessages.DialogReponse_Continue);
                    // The page stays open with the input, so the save can be tried again.
                    return;
                }

                // Only reached when AddItemAsync completed without throwing.
                await Navigation.PopAsync();
            }
            else
            {
                // On failed validation nothing is stored, and the page stays open with the message
                // the view model set.
                await DisplayAlert(ApplicationMessages.DialogTitle_Error, ViewModel.ErrorMessage, ApplicationMessages.DialogReponse_Continue);
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            // The page is pushed on the navigation stack, as Save assumes.
            await Navigation.PopAsync();
        }
    }
}
