/*
 * Code-behind for a page that lists the company's employees as Client objects. From it the user
 * can pick one, invite new ones within a licensed seat count, block or unblock an employee's
 * access, or mark an employee as having left. Each time the page appears it clears the selection,
 * reloads the list through ViewModel and shows the user's announcements. Selecting a row stores
 * the Client in SelectedEmployee, which the block and delete handlers then act on; when an
 * EmployeeSelected callback is set, the page instead works as a picker that hands the choice back
 * and closes. After each block, unblock or delete, the change is saved through ClientStore, both
 * this page's and BaseViewModel's selected employee are cleared, and the list is reloaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class EmployeePage
    {
        /// <summary>
        /// Backing field for EmployeeSelected; when it is null, selecting a row only records the
        /// choice and the page stays open.
        /// </summary>
        private Action<Client> _employeeSelected;

        /// <summary>
        /// The flag is forwarded unchanged to ViewModel.IsFiltering, so how it affects the list
        /// depends on how the view model loads its items.
        /// </summary>
        public EmployeePage(bool isFilteringBlockedEmployee = false)
        {
            InitializeComponent();
            ViewModel.IsFiltering = isFilteringBlockedEmployee;
        }

        /// <summary>
        /// Callers can register the callback, but the getter is private, so only this page can read
        /// or invoke it.
        /// </summary>
        public Action<Client> EmployeeSelected
        {
            private get => _employeeSelected;
            set => _employeeSelected = value;
        }

        /// <summary>
        /// Set by PersonOnItemSelected and reset to null in OnAppearing and after each successful
        /// block, unblock or delete.
        /// </summary>
        public Client SelectedEmployee { get; set; }

        public bool Editable
        {
            get => ViewModel.Editable;
            set => ViewModel.Editable = value;
        }

        /// <summary>
        /// The new modifier hides an inherited AddEmployee member, and each read of this property
        /// builds a new async delegate. Pending invites count against the license: with 5 licensed
        /// seats, 3 employees and 1 invite, 4 &lt; 5, so an invite is offered; with 4 employees and
        /// 1 invite the total is 5, so the invite is refused.
        /// </summary>
        public new Func<Task> AddEmployee => async () =>
        {
            // Active invites are added to the employee count so that pending invitations take up
            // seats before they are accepted.
            var invites = await DependencyService.Get<ICompanyStore>().CountActiveInvitesForThisUser();
            if (ViewModel.NumberOfEmployees + invites < BaseViewModel.Connection.CurrentUser.Licensing.NumberOfEmployees)
            {
                var result = await DisplayAlert(ApplicationMessages.Screen_Employee_InviteTitle,
                                                string.Format(ApplicationMessages.Screen_Employee_InviteMessage, BaseViewModel.InviteExpiryPeriod),
                                                ApplicationMessages.DialogReponse_Yes,
                                                ApplicationMessages.DialogReponse_No);

                if (result)
                {
                    try
                    {
                        // The invite is a key/value pair: its Value fills the first placeholder of
                        // the share text and its Key fills the second.
                        var invite = await DependencyService.Get<ICompanyStore>().GenerateInviteLink();
                        var request = new ShareTextRequest
                        {
                            Text = string.Format(ApplicationMessages.InviteMessage_FirstPart, invite.Value, invite.Key),
                            Title = ApplicationMessages.InviteMessage_Title,
                            Subject = ApplicationMessages.InviteMessage_Subject
                        };

                        await Share.RequestAsync(request);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while generating or sharing the invite is reported to App
                        // Center with its message and full exception text, then the user sees a
                        // generic error; the exception does not leave the delegate.
                        var parameters = ErrorUtils.createCustomMessage("CustomErrorMessage",
                                                                        "Unable to generate new invite: " + ex.Message +
                                                                        "  E_E:  " + ex.ToString());

                        Crashes.TrackError(ex, parameters);


                        await DisplayAlert(ApplicationMessages.DialogTitle_Error,
                            ApplicationMessages.Screen_ClientDetailPage_FailToGenerateNewInvite,
                            ApplicationMessages.DialogReponse_Continue);
                    }

                }
            }
            else
            {
                // When the seat limit is reached, pending invites are reported by count so the
                // user knows the seats are taken by invitations rather than by employees.
                if (invites > 0)
                {
                    await DisplayAlert(ApplicationMessages.Screen_Employee_Title,
                                       string.Format(ApplicationMessages.Screen_Services_EmployeeInvitesAreActive, invites),
                                       ApplicationMessages.DialogReponse_Continue);
                }
                else
                {
                    await DisplayAlert(ApplicationMessages.Screen_Employee_Title,
                                       ApplicationMessages.Screen_Services_EmployeeLicenseExceeded,
                                       ApplicationMessages.DialogReponse_Continue);
                }
            }
        };

        /// <summary>
        /// Clearing the selection first stops an earlier row from being blocked or deleted after
        /// the page returns. The list is reloaded before announcements are fetched and shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            SelectedEmployee = null;

            await ViewModel.ExecuteLoadItemsCommand(false);

            var announcements = await ViewModel.GetUserAnnouncements();

            await DisplayAnnouncements(announcements);
        }

        private async void PersonOnItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // This is null when the selection was cleared or the item is not a Client, and
            // SelectedEmployee then becomes null.
            var person = e.CurrentSelection.FirstOrDefault() as Client;

            if (person == null)
            {
                SelectedEmployee = null;
            }
            else
            {
                SelectedEmployee = person;
            }

            // Without a callback the page is in management mode: the selection just waits for the
            // Block or Delete buttons.
            if (EmployeeSelected == null)
                return;

            if (SelectedEmployee != null)
            {
                EmployeeSelected(SelectedEmployee);
            }

            // In picker mode the modal is closed even when the selection was cleared, and in that
            // case no callback is made.
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Toggles BlockEmployeeAccess on the selected employee. The employee record tied to the
        /// company owner is refused, as is a call made with nothing selected.
        /// </summary>
        private async void Block_Clicked(object sender, EventArgs e)
        {
            if (SelectedEmployee == null)
            {
                await DisplayAlert(ApplicationMessages.Screen_Employee_Delete,
                    ApplicationMessages.Screen_Employee_Delete_No_Item_Selected,
                    ApplicationMessages.DialogReponse_Continue);
            }
            else if (SelectedEmployee.IsEmployeeBasedOnCompanyOwner)
            {
                await DisplayAlert(ApplicationMessages.Screen_Employee_Delete,
                    ApplicationMessages.Screen_Employee_EmployeeIsAssignedToTheCurrentUser,
                    ApplicationMessages.DialogReponse_Continue);
            }
            else
            {
                // The wording follows the current state: an already blocked employee gets the
                // unblock question and title, and the others get the block ones.
                var questionMessage = SelectedEmployee.BlockEmployeeAccess
                    ? ApplicationMessages.Screen_Employee_Unblock_Title
                    : ApplicationMessages.Screen_Employee_Block_Title;

                var title = SelectedEmployee.BlockEmployeeAccess
                    ? ApplicationMessages.Screen_Employee_Unlock
                    : ApplicationMessages.Screen_Employee_Deactivate;

                // Blocking needs only a confirmation. Unblocking also checks the license, because
                // it gives the employee a seat again.
                if (!SelectedEmployee.BlockEmployeeAccess)
                {

                    var result = await DisplayAlert(title,
                                                    questionMessage,
                                                    ApplicationMessages.DialogReponse_Yes,
                                                    ApplicationMessages.DialogReponse_No);

                    if (result)
                    {
                        // The flag is flipped in memory before UpdateItemAsync saves it.
                        SelectedEmployee.BlockEmployeeAccess = !SelectedEmployee.BlockEmployeeAccess;
                        await ViewModel.ClientStore.UpdateItemAsync(SelectedEmployee);

                        if (BaseViewModel.SelectedEmployee != null && BaseViewModel.SelectedEmployee.Id == SelectedEmployee.Id)
                        {
                            BaseViewModel.SelectedEmployee = null;
                        }

                        // Both the page's selection and the shared one are cleared before the
                        // reload, so neither points at the changed employee.
                        SelectedEmployee = null;
                        BaseViewModel.SelectedEmployee = null;
                        await ViewModel.ExecuteLoadItemsCommand(false);
                    }
                }
                else
                {
                    // Unblocking is allowed when the view model reports room for more employees,
                    // or when the employee is already marked as having left.
                    if (ViewModel.CanUnBlockEmployees() || SelectedEmployee.EmployeeLeft)
                    {

                        var result = await DisplayAlert(title,
                                                        questionMessage,
                                                        ApplicationMessages.DialogReponse_Yes,
                                                        ApplicationMessages.DialogReponse_No);

                        if (result)
                        {
                            SelectedEmployee.BlockEmployeeAccess = !SelectedEmployee.BlockEmployeeAccess;
                            await ViewModel.ClientStore.UpdateItemAsync(SelectedEmployee);

                            if (BaseViewModel.SelectedEmployee != null && BaseViewModel.SelectedEmployee.Id == SelectedEmployee.Id)
                            {
                                BaseViewModel.SelectedEmployee = null;
                            }

                            SelectedEmployee = null;
                            BaseViewModel.SelectedEmployee = null;
                            await ViewModel.ExecuteLoadItemsCommand(false);
                        }
                    }
                    else
                    {
                        // When neither condition holds, the alert is shown and the employee stays
                        // blocked.
                        await DisplayAlert(title,
                            ApplicationMessages.Screen_Employee_EmployeeNumberExceeded,
                            ApplicationMessages.DialogReponse_Continue);
                    }
                }
            }
        }

        /// <summary>
        /// Delete does not remove the record. After two confirmations it marks the employee as
        /// having left and clears their personal details. Nothing selected, the owner's own record,
        /// and an employee who has already left are each handled by an alert.
        /// </summary>
        private async void Delete_Clicked(object sender, EventArgs e)
        {
            if (SelectedEmployee == null)
            {
                await DisplayAlert(ApplicationMessages.Screen_Employee_Exclude,
                                   ApplicationMessages.Screen_Employee_Delete_No_Item_Selected, 
                                   ApplicationMessages.DialogReponse_Continue);
            }
            else if (SelectedEmployee.IsEmployeeBasedOnCompanyOwner)
            {
                await DisplayAlert(ApplicationMessages.Screen_Employee_Exclude,
                    ApplicationMessages.Screen_Employee_EmployeeIsAssignedToTheCurrentUser,
                    ApplicationMessages.DialogReponse_Continue);
            }
            else if (!SelectedEmployee.EmployeeLeft)
            {
                var resultDialog = await DisplayAlert(ApplicationMessages.Screen_Employee_DeleteEmployeeTitle,
                    ApplicationMessages.Screen_Employee_DeleteEmployeeQuestionMessage,
                    ApplicationMessages.DialogReponse_Yes,
                    ApplicationMessages.DialogReponse_No);

                if (resultDialog)
                {
                    // The buttons are swapped here: No is the accept button and Yes is the cancel
                    // button, so tapping Yes returns false, which is why the next check is
                    // !result.
                    var result = await DisplayAlert(ApplicationMessages.Screen_Employee_DeleteEmployeeTitle,
                        ApplicationMessages.Screen_MyAccount_Delete_Account_IrreversibleChanges,
                        ApplicationMessages.DialogReponse_No,
                        ApplicationMessages.DialogReponse_Yes);

                    if (!result)
                    {
                        //"Change to former" bool to true
                        //Change  Name and Last name
                        //Change Email to his hashcode
                        //Change phone number empty
                        //Change Address empty.
                        SelectedEmployee.EmployeeLeft = true;
                        SelectedEmployee.FirstName = ApplicationMessages.Screen_Employee_Former;
                        // HashCode must have at least 8 characters, or Substring throws. For a
                        // hash "abcdef123456", LastName becomes CompanyRoleEmployee followed by "
                        // abcdef12".
                        SelectedEmployee.LastName = ApplicationMessages.CompanyRoleEmployee + " " + SelectedEmployee.HashCode.Substring(0, 8);
                        // The email is replaced by the hash code, so the record no longer holds
                        // the address.
                        SelectedEmployee.Email = SelectedEmployee.HashCode;
                        SelectedEmployee.TelephoneNumber = string.Empty;
                        SelectedEmployee.Address = string.Empty;
                        SelectedEmployee.Address2 = string.Empty;

                        // The company is loaded by the current user's MainCompanyID and passed to
                        // DeleteEmployeeItemAsync together with the employee; the anonymized
                        // record is then saved with UpdateItemAsync.
                        var companyDAO = await DependencyService.Get<ICompanyStore>().GetItemAsync(BaseViewModel.Connection.CurrentUser.MainCompanyID);
                        await DependencyService.Get<IClientStore>().DeleteEmployeeItemAsync(SelectedEmployee, companyDAO);

                        await ViewModel.ClientStore.UpdateItemAsync(SelectedEmployee);

                        if (BaseViewModel.SelectedEmployee != null && BaseViewModel.SelectedEmployee.Id == SelectedEmployee.Id)
                        {
                            BaseViewModel.SelectedEmployee = null;
                        }

                        SelectedEmployee = null;
                        BaseViewModel.SelectedEmployee = null;
                        await ViewModel.ExecuteLoadItemsCommand(false);
                    }
                }
            }
            else
            {
                // An employee already marked as having left cannot be excluded again, so only this
                // alert is shown.
                await DisplayAlert(ApplicationMessages.Screen_Employee_DeleteEmployeeTitle,
                    ApplicationMessages.Screen_Employee_EmployeeExcluded,
                    ApplicationMessages.DialogReponse_Continue);
            }
        }

    }
}
