/*
 * Shows one appointment through an AppointmentDetailViewModel and handles the delete, save, call,
 * text, service-info and repeat-toggle actions from its XAML. Deleting branches on whether the
 * stored appointment recurs and whether its date is still ahead. A recurring appointment has
 * snapshots trimmed, and the record is then updated if any snapshots remain or deleted if none do.
 * Saving runs the view model's validation, stops on the first error, asks the user to confirm each
 * warning, rebuilds snapshots, then updates or adds through AppointmentStore. Store failures are
 * sent to App Center Crashes and shown in an alert.
 */
using ScheduleUp.Models;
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
    public partial class AppointmentDetailPage : ContentPage<AppointmentDetailViewModel>
    {
     
        /// <summary>
        /// The base constructor receives the view model, so ViewModel is already set when the
        /// toolbar check below reads it.
        /// </summary>
        public AppointmentDetailPage(AppointmentDetailViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // InitializeComponent must run first because the toolbar items come from the XAML.
            // RemoveAt(0) takes out whichever item is declared first, so the delete button has to
            // stay first in the XAML.
            if (!ViewModel.IsDeleteButtonVisible) {
                ToolbarItems.RemoveAt(0);
            }
            // Prepares the picker state on the editable Item before the page is shown.
            viewModel.Item.InitializePicker();
            Title = ApplicationMessages.Screen_AppointmentDetails_AppointmentScreenTitle;
        }

      
        /// <summary>
        /// Reads OriginalItem.IsRecursive, the stored state, and not Item.IsRecursive. Toggling
        /// repeat on this page therefore does not change which delete path runs until the change is
        /// saved.
        /// </summary>
        async void DeleteItem_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.OriginalItem.IsRecursive) {
                // A recurring occurrence dated after the current local time offers two choices:
                // cut the whole series or remove one date. Past or current occurrences only offer
                // removing the one date.
                if (ViewModel.Item.AppointmentDate > DateTime.Now) {
                    // DisplayAlert returns true for the accept button, which is "all recursive",
                    // and false for the cancel button, which is "just this one". Either answer is
                    // followed by a second yes/no confirmation.
                    if (await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_DeleteDialogTitle, ApplicationMessages.Screen_AppointmentDetails_DeleteFutureRecursiveAppointments, ApplicationMessages.Screen_AppointmentDetails_DeleteFutureRecursiveAppointments_AllRecursive, ApplicationMessages.Screen_AppointmentDetails_DeleteFutureRecursiveAppointments_JustThisOne)) {
                        if (await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_DeleteDialogTitle, ApplicationMessages.Screen_AppointmentDetails_DeleteDialogMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No)) {
                            // The series end is moved to this occurrence's date. Snapshots after
                            // it are then dropped relative to that same date, so both changes
                            // agree on where the series stops.
                            ViewModel.Item.HolidayEndDate = ViewModel.Item.AppointmentDate;
                            ViewModel.Item.DeleteFutureSnapshot(ViewModel.Item.AppointmentDate);
                            try
                            {
                                // If any snapshots are left, the trimmed item is committed with
                                // AcceptChanges and updated. If none are left, the whole stored
                                // record is deleted instead. For example, cutting a series at its
                                // first occurrence leaves zero snapshots, so the record is
                                // removed.
                                if (ViewModel.Item.AppointmentsSnapshots.Count > 0) {
                                    await ViewModel.AppointmentStore.UpdateItemAsync(ViewModel.AcceptChanges());
                                }
                                else
                                {
                                    await ViewModel.AppointmentStore.DeleteItemAsync(ViewModel.OriginalItem);
                                }
                                // The page closes only after the store call has finished without
                                // throwing.
                                await Navigation.PopAsync();
                            }
                            catch (Exception ex)
                            {
                                // Handle exception that could occur in the viewModel during save/add      
                                if (ex.ToString().Contains("Firebase.Firestore.FirebaseFirestoreException") && ex.ToString().Contains("NOT_FOUND:"))
                                {
                                    // Detection relies on matching text in the exception's string
                                    // form. A Firestore NOT_FOUND means the record is already
                                    // gone, so the user is told and the page still closes, with
                                    // nothing tracked.
                                    await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToSaveAppointmentData, ApplicationMessages.DialogReponse_Continue);
                                    await Navigation.PopAsync();
                                }
                                else
                                {
                                    // Any other failure is tracked and shown, and the page stays
                                    // open. Item's snapshots have already been trimmed in memory
                                    // at this point.
                                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                                    await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The "just this one" choice leaves HolidayEndDate untouched and removes
                        // only this date's snapshot.
                        if (await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_DeleteDialogTitle, ApplicationMessages.Screen_AppointmentDetails_DeleteDialogMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No)) {
                            ViewModel.Item.DeleteSingleSnapshot(ViewModel.Item.AppointmentDate);
                            try
                            {
                                if (ViewModel.Item.AppointmentsSnapshots.Count > 0) {
                                    await ViewModel.AppointmentStore.UpdateItemAsync(ViewModel.AcceptChanges());
                                }
                                else
                                {
                                    await ViewModel.AppointmentStore.DeleteItemAsync(ViewModel.OriginalItem);
                                }
                                await Navigation.PopAsync();
                            }
                            catch (Exception ex)
                            {
                                // Handle exception that could occur in the viewModel during save/add
                                Console.Error.WriteLine(e);
                                // Unlike the series branch, a NOT_FOUND error gets no special case
                                // here. It is tracked like any other failure and the page stays
                                // open.
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                                await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                            }
                        }
                    }
                }
                else
                {
                    // An occurrence that is not in the future cannot end the series from here.
                    // Only its own snapshot is removed, using the same update-or-delete rule as
                    // above.
                    if (await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_DeleteDialogTitle, ApplicationMessages.Screen_AppointmentDetails_DeleteDialogMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No)) {
                        ViewModel.Item.DeleteSingleSnapshot(ViewModel.Item.AppointmentDate);
                        try
                        {
                            if (ViewModel.Item.AppointmentsSnapshots.Count > 0) {
                                await ViewModel.AppointmentStore.UpdateItemAsync(ViewModel.AcceptChanges());
                            }
                            else
                            {
                                await ViewModel.AppointmentStore.DeleteItemAsync(ViewModel.OriginalItem);
                            }
                            await Navigation.PopAsync();
                        }
                        catch (Exception ex)
                        {
                            // Handle exception that could occur in the viewModel during save/add
                            Console.Error.WriteLine(e);
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                            await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                        }
                    }
                }
            }
            else
            {
                // A non-recurring appointment is deleted outright once the user confirms, with no
                // snapshot handling.
                if (await DisplayAlert(ApplicationMessages.Screen_AppointmentDetails_DeleteDialogTitle, ApplicationMessages.Screen_AppointmentDetails_DeleteDialogMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No)) {
                    // Deleting OriginalItem, not Item, means unsaved edits on the page play no
                    // part in what is removed.
                    Appointment itemToRemove = ViewModel.OriginalItem;
                    try
                    {
                        await ViewModel.AppointmentStore.DeleteItemAsync(itemToRemove);
                        await Navigation.PopAsync();
                    }
                    catch (Exception ex)
                    {
                        // Handle exception that could occur in the viewModel during save/add
                        Console.Error.WriteLine(e);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                        await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);

                    }
                }
            }
            
        }


       
        /// <summary>
        /// Flow: check for changes, validate, block on the first error, confirm each warning,
        /// rebuild snapshots, then update or add depending on IsAddAppointment.
        /// </summary>
        private async void SaveItem_Clicked(object sender, EventArgs e)
        {

            // Nothing changed: the page closes with nothing validated or saved.
            if (!ViewModel.AppointmentHasChanges())
            {
                // With no changes the page goes back to the navigation root instead of one level,
                // and no validation runs.
                await Navigation.PopToRootAsync();
                return;
            }

            // validation messages/warnings about the model and the current changes in total
            List<AppointmentValidationModel> messages = await ViewModel.ValidateModel(ViewModel.IsAddAppointment);

            // if there is no error -  please check the warnings about the current changes in model
            if(messages.Where(a => a.MessageType == ValidationResultType.Error).Count() == 0)
            {
                // item validated -  every warning needs confirmation
                IEnumerable<AppointmentValidationModel> itemsToConfirm = messages.Where(a => a.MessageType == ValidationResultType.Warning);
                // Warnings are asked one at a time in list order. The first "No" returns at once,
                // so nothing is rebuilt or saved.
                foreach (AppointmentValidationModel warningArguments in itemsToConfirm)
                {
                    if (!await DisplayAlert(ApplicationMessages.DialogTitle_Warning, warningArguments.MessageText, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No))
                    {
                        return;
                    }
                }

                // Snapshots are rebuilt only after every warning is accepted and before
                // AcceptChanges. The saved item therefore carries occurrences that match the
                // edited schedule.
                ViewModel.Item.BuildAppointmentSnapshots();

                // Editing path: the existing record is updated in place and the page pops one
                // level.
                if (!ViewModel.IsAddAppointment)
                {
                    // We don't need to create nad save a new appointment instance
                    Appointment returnedItem = ViewModel.AcceptChanges();
                    try
                    {
                        await ViewModel.AppointmentStore.UpdateItemAsync(returnedItem);
                        await Navigation.PopAsync();
                    } catch (Exception ex)
                    {
                        // Handle exception that could occur in the viewModel during save/add      
                        if(ex.ToString().Contains("Firebase.Firestore.FirebaseFirestoreException") && ex.ToString().Contains("NOT_FOUND:"))
                        {
                            // NOT_FOUND on update means the record vanished while it was being
                            // edited. The user is informed and the page closes anyway without
                            // tracking.
                            await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToSaveAppointmentData, ApplicationMessages.DialogReponse_Continue);
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                            await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                        }
                    }
                }
                else
                {
                    // Add path: the record is stored as new. A failure here has no NOT_FOUND
                    // special case.
                    Appointment returnedItem = ViewModel.AcceptChanges();
                    try
                    {
                        await ViewModel.AppointmentStore.AddItemAsync(returnedItem);
                        // ask for permission if the information is saved
                        if (BaseViewModel.IsSMSEngineAlive && BaseViewModel.Connection.CurrentUser.IsServiceRunning)
                        {
                            // The SMS permission prompt appears only after a successful add, and
                            // only when the SMS engine is alive and the current user's service is
                            // running. It is skipped if permission is already granted.
                            if(await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Sms) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                if (await DisplayAlert(
                                    ApplicationMessages.Screen_AppointmentDetails_ConfirmAppointmentDialogTitle,
                                    ApplicationMessages.Screen_AppointmentDetails_ConfirmAppointmentDialogMessage,
                                    ApplicationMessages.DialogReponse_Yes,
                                    ApplicationMessages.DialogReponse_No))
                                {
                                    // The system permission request runs only if the user agreed
                                    // to the app's own explanation dialog first. Declining still
                                    // continues to navigation.
                                    await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Sms);
                                }
                            }
                        }
                        // After adding, the page returns to the navigation root, not to the
                        // previous page.
                        await Navigation.PopToRootAsync();
                    }
                    catch (Exception ex)
                    {
                        // Handle exception that could occur in the viewModel during save/add
                        Console.Error.WriteLine(e);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                        await DisplayAlert(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
                     }
                }
            }
            else
            {
                // Errors are checked before any warning is shown, so one error hides all warnings.
                // Only the first error in the list is displayed and the page stays open for
                // correction.
                AppointmentValidationModel errorEvent = messages.Where(a => a.MessageType == ValidationResultType.Error).First();
                await DisplayAlert(ApplicationMessages.DialogTitle_Error, errorEvent.MessageText, ApplicationMessages.DialogReponse_Continue);
            }
        }

        /// <summary>
        /// A missing telephone number is reported before the dialer is touched.
        /// </summary>
        private async void OnCallClick(object sender, EventArgs e)
        {
            try
            {
                if(String.IsNullOrEmpty(ViewModel.Item.Telephone))
                {
                    await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_NewBusinesses_Title_Missing_Company_Wrong_Telephone_Number, ApplicationMessages.DialogReponse_Continue);
                    return;
                }
                var phoneDialer = Plugin.Messaging.CrossMessaging.Current.PhoneDialer;
                // If the messaging plugin says calls are unsupported, a tel: URI is handed to the
                // platform instead. Exceptions from either path end in the "phone not supported"
                // alert.
                if (phoneDialer.CanMakePhoneCall)
                    phoneDialer.MakePhoneCall(ViewModel.Item.Telephone);
                else
                {
                    Device.OpenUri(new Uri("tel:" + ViewModel.Item.Telephone));
                }
                    
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(e);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_AppointmentDetails_PhoneNotSupported, ApplicationMessages.DialogReponse_Continue);
            }
           
        }

        /// <summary>
        /// Runs every time the page appears, including on return from other pages. Items are
        /// reloaded first and announcements are fetched and shown afterwards, in that order.
        /// </summary>
        protected override async void OnAppearing()
        {
            await ViewModel.ExecuteLoadItemsCommand(true);
            var announcements = await ViewModel.GetUserAnnouncements();      
            await DisplayAnnouncements(announcements);
        }

        /// <summary>
        /// Unlike the call handler, SMS capability is checked before the telephone number. On a
        /// device without SMS support, the alert shown is "not supported" even when no number is
        /// set.
        /// </summary>
        private async void OnSMSClick(object sender, EventArgs e)
        {
            try
            {
                var smsMessenger = Plugin.Messaging.CrossMessaging.Current.SmsMessenger;
                if (smsMessenger.CanSendSms)
                {

                    if (String.IsNullOrEmpty(ViewModel.Item.Telephone))
                    {
                        await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_NewBusinesses_Title_Missing_Company_Wrong_Telephone_Number, ApplicationMessages.DialogReponse_Continue);
                        return;
                    }
                    // Opens the SMS composer for the number with an empty message body.
                    smsMessenger.SendSms(ViewModel.Item.Telephone, "");
                }
                else
                {
                    await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_AppointmentDetails_PhoneNotSupported, ApplicationMessages.DialogReponse_Continue);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(e);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                await DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Screen_AppointmentDetails_PhoneNotSupported, ApplicationMessages.DialogReponse_Continue);
            }
        }

              

        async void ViewServiceDetails(object sender, EventArgs e)
        {
            // Shows the service description in a simple alert with one button.
            await DisplayAlert(ApplicationMessages.Screen_ServiceDetail_Title, ViewModel.Item.ServiceDescription, ApplicationMessages.DialogReponse_Continue);
         }

        private void RepeatLabel_Clicked(object sender, EventArgs e)
        {
            // Toggles repetition only on the editable Item. The stored appointment changes only
            // when the item is saved.
            ViewModel.Item.IsRecursive = !ViewModel.Item.IsRecursive;
        }
    }
}
