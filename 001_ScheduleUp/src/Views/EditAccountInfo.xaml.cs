/*
 * Code-behind for a page that edits account data through its view model: Save validates, then
 * calls UpdateData and closes the page on success, or shows an error dialog and stays open on
 * failure.
 */
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Models;
using ScheduleUp.Utils;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]

    public partial class EditAccountInfo : BaseViews.ContentPage<ViewModels.EditAccountInfoViewModel>
    {
        public EditAccountInfo()
        {
            this.InitializeComponent();
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            // When validation fails, the view model's ErrorMessage is shown instead and UpdateData
            // is never attempted.
            if (ViewModel.Validate())
            {
                try
                {
                    await ViewModel.UpdateData();
                }
                catch (Exception ex)
                {
                    System.Console.Error.WriteLine(ex.ToString());

                    // The error goes both to standard error and to App Center, with the message
                    // and full exception text attached.
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Unable to update the user: " + ex.Message + "  E_E:  " + ex.ToString()));

                    await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_MyAccount_ErrorOnUpdatingData, ApplicationMessages.DialogReponse_Continue);
                    // The page stays open with the user's edits, so the save can be tried again.
                    return;
                }

                // Reached only when UpdateData finished without throwing.
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(ApplicationMessages.DialogTitle_Error, ViewModel.ErrorMessage, ApplicationMessages.DialogReponse_Continue);
            }
        }

        /// <summary>
        /// Closes the page without validating or calling UpdateData.
        /// </summary>
        async void Cancel_Clicked(object sender, EventArgs e) {
            await Navigation.PopAsync();
        }
    }
}
