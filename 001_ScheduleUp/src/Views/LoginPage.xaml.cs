/*
 * Code-behind for the login page that starts sign-in with Google, Facebook or email and password,
 * then handles the result. Each start disables login on the view model, picks an authentication
 * manager on App, and passes OnLoginComplete as the callback. That callback turns login back on in
 * a finally block, whether sign-in worked or not. On success it refreshes a stale last-login date,
 * publishes the user, saves the authentication type, resets cached data, loads parameters and
 * builds the menu.
 */
using System;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage<AuthenticatedUserViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        public void SignInWithGoogle_Clicked(object sender, EventArgs e)
        {
            // Disabling login first stops a second tap from starting another login while this one
            // runs; OnLoginComplete turns it back on.
            ViewModel.IsLoginEnabled = false;

            // SetAuthenticationManager must run before CurrentAuthenticationManager is read,
            // because Login is called on whichever manager it set.
            App.SetAuthenticationManager(AuthenticationType.Google);
            App.CurrentAuthenticationManager.Login(OnLoginComplete);
        }

        public void LogInWithFacebook_Clicked(object sender, EventArgs e)
        {
            ViewModel.IsLoginEnabled = false;

            App.SetAuthenticationManager(AuthenticationType.Facebook);
            App.CurrentAuthenticationManager.Login(OnLoginComplete);
        }

        private async void OnLoginComplete(AuthenticatedUser authenticatedUser, string errorMessage)
        {
            try
            {
                if (authenticatedUser != null)
                {
                    // Despite its name, this variable holds the current time.
                    DateTime sixMonthBeforeNow = DateTime.Now;
                    // The store is only written when more than 7 days have passed: a last
                    // connection 10 days ago gives 10 > 7 and updates; one 3 days ago skips the
                    // call.
                    if ((sixMonthBeforeNow - authenticatedUser.LastConnectedDate).TotalDays > 7)
                    {
                        authenticatedUser.LastConnectedDate = sixMonthBeforeNow;

                        await DependencyService.Get<IUserStore>().UpdateLastLoginDate(authenticatedUser);
                    }

                    ViewModel.AuthenticatedUser = authenticatedUser;
                    // Connection.CurrentUser is set before the cache reset and parameter load
                    // below.
                    BaseViewModel.Connection.CurrentUser = authenticatedUser;
                    await PreferencesUtils.storeAuthenticationType(authenticatedUser.AuthenticationType);

                    await ViewModel.ResetDataStoreCache();

                    BaseViewModel.Connection.Parameters = await DependencyService.Get<ISettingsStore>().GetBuyParameters();
                    Helper.LoadMenu(authenticatedUser);
                }
                else
                {
                    // A failed login clears the saved authentication type.
                    await PreferencesUtils.clearAuthenticationType();
                    // The alert is not awaited, so the finally block turns login back on without
                    // waiting for the user to dismiss it.
                    _ = DisplayAlert(ApplicationMessages.Authentication_Title, errorMessage, ApplicationMessages.DialogReponse_Continue);
                }
            }
            finally
            {
                ViewModel.IsLoginEnabled = true;
            }
        }

        private void LoginWithUserAndPass(object sender, EventArgs e)
        {
            ViewModel.IsLoginEnabled = false;

            App.SetAuthenticationManager(AuthenticationType.EmailPassword);
            // The email and password come from the view model's AuthenticatedUser, which holds the
            // entered values.
            App.CurrentAuthenticationManager.Login(OnLoginComplete, ViewModel.AuthenticatedUser.Email, ViewModel.AuthenticatedUser.Password);
        }

        private async void Register(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegisterPage());
        }

        private async void ForgotPassword_Tapped(object sender, EventArgs e)
        {
            // Taps are ignored while a login is in progress.
            if (ViewModel.IsLoginEnabled)
            {
                // A blank or whitespace email shows an alert and returns before any manager is
                // chosen.
                if (String.IsNullOrWhiteSpace(ViewModel.AuthenticatedUser.Email))
                {
                    await DisplayAlert(ApplicationMessages.Authentication_ResetPassword_Title, ApplicationMessages.Authentication_EmptyResetPassword_Content, ApplicationMessages.DialogReponse_OK);
                    return;
                }

                App.SetAuthenticationManager(AuthenticationType.EmailPassword);
                bool result = await DisplayAlert(ApplicationMessages.Authentication_ResetPassword_Title, ApplicationMessages.Authentication_ResetPassword_Content(ViewModel.AuthenticatedUser.Email), ApplicationMessages.DialogReponse_Continue, ApplicationMessages.DialogReponse_Cancel);

                // A reset is only requested when the user picks Continue, since Cancel returns
                // false.
                if (result)
                    App.CurrentAuthenticationManager.ResetPassword(OnResetPasswordComplete, ViewModel.AuthenticatedUser.Email);
            }
        }

        private async void OnResetPasswordComplete(string message)
        {
            // The manager's message is shown unchanged.
            await DisplayAlert(ApplicationMessages.Authentication_ResetPassword_Title, message, ApplicationMessages.DialogReponse_OK);
        }
    }
}
