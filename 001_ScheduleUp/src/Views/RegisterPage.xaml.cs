/*
 * Registers a new user by email and password through the app's authentication manager, handing it
 * the view model's user and a callback. On success the callback puts the user on the shared
 * connection and saves the authentication type. It then refreshes the client, service and
 * appointment stores one after another, loads parameters and builds the menu. On failure it clears
 * the stored type and shows the error.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Services;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage<AuthenticatedUserViewModel>
    {
        // ---------------------------------------------------------------------
        #region Variables
        #endregion



        // ---------------------------------------------------------------------
        #region Constructors

        public RegisterPage ()
        {
            InitializeComponent ();
        }


        #endregion





        // ---------------------------------------------------------------------
        #region Methods

        private void Register(Object sender, EventArgs e)
        {
            // The manager is chosen first because the next line calls Register on whichever
            // manager is current.
            App.SetAuthenticationManager(AuthenticationType.EmailPassword);
            App.CurrentAuthenticationManager.Register(OnRegisterComplete, ViewModel.AuthenticatedUser);
        }


        /// <summary>
        /// A null user means registration failed. Because the method is async void, callers cannot
        /// await it or catch its exceptions.
        /// </summary>
        async void OnRegisterComplete(AuthenticatedUser authenticatedUser, String errorMessage)
        {
            if (authenticatedUser != null)
            {
                BaseViewModel.Connection.CurrentUser = authenticatedUser;
                await PreferencesUtils.storeAuthenticationType(authenticatedUser.AuthenticationType);

                    // fill data sources:
                    await DependencyService.Get<IClientStore>().RefreshAsync();
                    await DependencyService.Get<ICompanyServiceStore>().RefreshAsync();
                    await DependencyService.Get<IAppointmentStore>().RefreshAsync();

                ConnectionDetails connection = BaseViewModel.Connection;
                // Parameters are fetched only after the three refreshes and set on the same shared
                // connection that holds the user.
                Parameters parameters = await DependencyService.Get<ISettingsStore>().GetBuyParameters();
                connection.Parameters = parameters;

                // The menu is built last, once the user, stores and parameters are in place.
                Helper.LoadMenu(authenticatedUser);
            }
            else
            {
                // Sinon on enlève de memoire l'autentification et on affiche un message d'erreur
                await PreferencesUtils.clearAuthenticationType();
                // The alert's task is not awaited.
                DisplayAlert(ApplicationMessages.Authentication_Title, errorMessage, ApplicationMessages.DialogReponse_Continue);
            }
        }


        #endregion
    }
}
