/*
 * Signs the user in at startup without prompting when an authentication type was saved earlier. On
 * appearing, a background task reads invite data, restores the authentication manager from the
 * saved type and starts a silent login. Its callback either records the user, their purchase
 * parameters and menu, or clears the saved type and opens the login page. An exception in the
 * background task or a null user replaces the main page with a login page on the main thread.
 */
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using ScheduleUp.Views.BaseViews;
using ScheduleUp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SilentLoginPage : ContentPage
    {
        public SilentLoginPage()
        {
            InitializeComponent();
            try
            {
                // The signing-in label shows only when a saved type exists, and any exception is
                // swallowed so the page still builds.
                labelSigningIn.IsVisible = PreferencesUtils.authenticationTypeExists();
                BindingContext = this;
            }
            catch { }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs off the UI thread, so each page switch is marshalled back with
            // BeginInvokeOnMainThread.
            System.Threading.Tasks.Task.Run( async () =>
            {
                try
                {
                    BaseViewModel.InviteId = await DependencyService.Get<IUserStore>().GetIntentData();
                    if(PreferencesUtils.authenticationTypeExists())
                    {
                        // The cast throws if the stored property is missing or of another type,
                        // which lands in the catch and opens the login page.
                        App.SetAuthenticationManager((Models.Authentication.AuthenticationType) Xamarin.Forms.Application.Current.Properties["AuthenticationManagerType"]);
                        App.CurrentAuthenticationManager.SilentLogin(OnSilentLoginComplete);
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.Current.MainPage = new NavigationPage(new LoginPage());
                        });
                    }
                }
                catch(Exception ex)
                {
                    Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login silently"));
                    System.Console.WriteLine(ex.ToString());
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.Current.MainPage = new NavigationPage(new LoginPage());
                    });
                }
            });
        }

        private async void OnSilentLoginComplete(Models.Authentication.AuthenticatedUser authenticatedUser, string errorMessage)
        {
            if (authenticatedUser != null)
            {
                // The stored date is refreshed only after more than seven days: last connected ten
                // days ago updates it, three days ago does not.
                if ((System.DateTime.Now - authenticatedUser.LastConnectedDate).TotalDays > 7)
                {
                    authenticatedUser.LastConnectedDate = System.DateTime.Now;
                    await DependencyService.Get<IUserStore>().UpdateLastLoginDate(authenticatedUser);
                }

                BaseViewModel.Connection.CurrentUser = authenticatedUser;
                await Utils.PreferencesUtils.storeAuthenticationType(authenticatedUser.AuthenticationType);

                BaseViewModel.Connection.Parameters = await DependencyService.Get<ISettingsStore>().GetBuyParameters();
                Helper.LoadMenu(authenticatedUser);
            }
            else
            {
                // Clearing the saved type makes the next launch skip silent login.
                await PreferencesUtils.clearAuthenticationType();
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.Current.MainPage = new NavigationPage(new LoginPage());
                });
            }
        }

        public string SignIn
        {
            get
            {
                return Models.ApplicationMessages.SilentLoginPage_SignIn;
            }
        }
    }
}
