/*
 * Edits a holiday that is stored as an appointment, and lets the user delete it or save a new or
 * changed one through the view model's AppointmentStore. Saving first checks for changes, then
 * runs the view model's validation: any error stops the save, and each warning needs a
 * confirmation. The save then writes the holiday's inclusive day count into Price and adds or
 * updates the item. Store calls leave the page only when they succeed. Failures are mostly
 * reported to App Center and shown in an alert, and the page stays open.
 */
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HolidayDetailPage : ContentPage<HolidayDetailViewModel>
    {
        public HolidayDetailPage(HolidayDetailViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            if (!ViewModel.IsDeleteButtonVisible)
            {
                // Removes whichever toolbar item sits at index 0, so the delete item has to stay
                // first in the toolbar for this to hide the right one.
                ToolbarItems.RemoveAt(0);
            }
            Title = ApplicationMessages.Screen_ClientDetailPage_HolidayDetails;
        }

        async void DeleteItem_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert(ApplicationMessages.Screen_HolidayDetails_DeleteDialogTitle, ApplicationMessages.Screen_HolidayDetails_DeleteDialogMessage,ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

            if (answer == true)
            {
                // Deletes OriginalItem rather than the edited Item, so unsaved edits on the form
                // play no part in the delete.
                var deleteAppointment = ViewModel.OriginalItem;

                try
                {
                    await ViewModel.AppointmentStore.DeleteItemAsync(deleteAppointment);
                    // The page is popped only after the delete succeeds. On failure the catch
                    // keeps the user here.
                    await Navigation.PopAsync();
                }
                catch (Exception error)
                {
                    Console.Error.WriteLine(error.ToString());
                    // The App Center report carries the page's type name, the exception message
                    // and the full exception text.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(error, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + error.Message + "  E_E:  " + error.ToString()));
                    await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                }
            }
        }

        async void SaveItem_Clicked(object sender, EventArgs e)
        {

            // With no changes the page goes back to the root page, while a successful save pops
            // only this page.
            if (!ViewModel.HolidayHasChanges())
            {
                //Entry form has not been changed. Return to the start page without saving data
                await Navigation.PopToRootAsync();
                return;
            }

            //Validate entry form. If no validation errors were found save data to local database.
            List<AppointmentValidationModel> validationResult = await ViewModel.ValidateModel(ViewModel.IsAddAppointment);
            IEnumerable<AppointmentValidationModel> errorResult = validationResult.Where(a => a.MessageType == ValidationResultType.Error);
            // Errors are checked first, so warnings are shown only when there are no errors.
            if (errorResult.Count() == 0)
            {
                IEnumerable<AppointmentValidationModel> warningResult = validationResult.Where(a => a.MessageType == ValidationResultType.Warning);

                // Warnings are shown one at a time in list order. The first No returns without
                // saving, so every warning must be accepted.
                foreach (AppointmentValidationModel item in warningResult)
                {
                    bool answer = await DisplayAlert(ApplicationMessages.DialogTitle_Warning, item.MessageText, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);
                    if (answer == false)
                    {
                        return;
                    }
                }

                // Stores the inclusive day count as text: a start at midnight and an end at
                // midnight two days later gives 2 + 1 = 3. An end at noon that second day gives
                // 2.5 + 1 = 3.5, which rounds up to "4". It is set before AcceptChanges is called.
                ViewModel.Item.Price = ((int)Math.Ceiling((ViewModel.Item.HolidayEndDate - ViewModel.Item.AppointmentDate).TotalDays + 1)).ToString();

                if (!ViewModel.IsAddAppointment) // Update item
                {
                    Appointment updatedItem = ViewModel.AcceptChanges();
                    try
                    {
                        await ViewModel.AppointmentStore.UpdateItemAsync(updatedItem);
                        await Navigation.PopAsync();
                    }
                    catch (Exception error)
                    {
                        // A Firestore NOT_FOUND error is found by matching the exception text. It
                        // gets its own message, the page is left, and nothing is sent to App
                        // Center.
                        if (error.ToString().Contains("Firebase.Firestore.FirebaseFirestoreException") && error.ToString().Contains("NOT_FOUND:"))
                        {
                            await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToSaveAppointmentData, ApplicationMessages.DialogReponse_Continue);
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            // Any other update failure is reported, and the page stays open so the
                            // save can be tried again.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(error, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + error.Message + "  E_E:  " + error.ToString()));
                            await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                        }
                    }
                }
                else // Add new item to ViewModel.ItemList
                {
                    Appointment newItem = ViewModel.AcceptChanges();
                    try
                    {

                        await ViewModel.AppointmentStore.AddItemAsync(newItem);
                        await Navigation.PopAsync();
                    }
                    catch (Exception error)
                    {
                        Console.Error.WriteLine(error.ToString());
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(error, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + error.Message + "  E_E:  " + error.ToString()));
                        await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                    }
                }
            }
            else
            {
                // Only the first validation error is shown, so further errors appear on later save
                // attempts.
                AppointmentValidationModel item = errorResult.First();
                await DisplayAlert(ApplicationMessages.DialogTitle_Error, item.MessageText, ApplicationMessages.DialogReponse_Continue);
            }
        }
    }
}
