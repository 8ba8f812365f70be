/*
 * Code-behind for a view that shows a Client taken from its BindingContext and reacts to taps on
 * its edit, phone and email controls. Each handler casts the binding context to Client. The phone
 * and email handlers open the device dialer or mail composer when that field has text. Otherwise
 * they fall through, as the edit handler does, to a shared check that shows an alert only for
 * clients flagged as employees based on the company owner.
 */
using ScheduleUp.Models;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientView : ContentView
    {
        public ClientView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Declared async void, so callers start the alert without awaiting it; nothing is shown
        /// when vm is null or the flag is false.
        /// </summary>
        private async void DisplayUnableToEditEmployeeMessage(Client vm)
        {
            if (vm != null && vm.IsEmployeeBasedOnCompanyOwner)
            {
                await Application.Current.MainPage.DisplayAlert(ApplicationMessages.Screen_ClientDetailPage_ClientView_CannotEditUserTitle, ApplicationMessages.Screen_ClientDetailPage_ClientView_CannotEditUserMessage, ApplicationMessages.DialogReponse_OK);
            }
        }

        private async void EditClientData(object sender, EventArgs e)
        {
            Client vm = this.BindingContext as Client;

            DisplayUnableToEditEmployeeMessage(vm);
        }

        private void OpenPhoneApp(object sender, EventArgs e)
        {
            Client vm = this.BindingContext as Client;

            if (!string.IsNullOrEmpty(vm.TelephoneNumber))
            {
                // The "tel:" scheme hands the number to the platform's phone app unchanged, so
                // "555 0100" becomes "tel:555 0100".
                Device.OpenUri(new Uri("tel:" + vm.TelephoneNumber));
            }
            else
            {
                DisplayUnableToEditEmployeeMessage(vm);
            }
        }

        private async void OpenEmailApp(object sender, EventArgs e)
        {
            Client vm = this.BindingContext as Client;

            if (!string.IsNullOrEmpty(vm.Email))
            {
                try
                {
                    // Subject and body stay empty so the composer opens with only the recipient
                    // filled in.
                    var message = new EmailMessage
                    {
                        Subject = "",
                        Body = "",
                        To = new List<string> { vm.Email },
                    };
                    await Email.ComposeAsync(message);
                }
                catch (FeatureNotSupportedException fbsEx)
                {
                    // Email is not supported on this device
                    await Application.Current.MainPage.DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Authentication_CannotSendEmail(vm.Email), ApplicationMessages.DialogReponse_Continue);
                }
                catch (Exception ex)
                {
                    // Some other exception occurred
                    await Application.Current.MainPage.DisplayAlert(ApplicationMessages.DialogTitle_Error, ApplicationMessages.Authentication_CannotSendEmail(vm.Email), ApplicationMessages.DialogReponse_Continue);
                }
            }
            else
            {
                DisplayUnableToEditEmployeeMessage(vm);
            }
        }
    }
}
