/*
 * Lets the user switch the app's display language from a list of tappable cells, after a
 * confirmation dialog. The chosen language is written to the static
 * ApplicationMessages.SelectedLanguage, to device preferences and to the current user's
 * DefaultLanguage, which the view model then saves. Afterwards the navigation stack is discarded
 * and the app restarts from SilentLoginPage.
 */
using ScheduleUp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScheduleUp.Models;

using Xamarin.Essentials;

namespace ScheduleUp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectLanguage : ScheduleUp.Views.BaseViews.ContentPage<SelectLanguageViewModel>
	{
		public SelectLanguage()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Leaves the page without touching the language setting.
        /// </summary>
        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void AboutContact_Tapped(object sender, EventArgs e)
        {
            // Declining the dialog returns before any state changes.
            if (!await DisplayAlert(ApplicationMessages.Screen_MyAccount_SelectLanguage, ApplicationMessages.Screen_MyAccount_SelectLanguageWarningMessage, ApplicationMessages.DialogReponse_Continue, ApplicationMessages.DialogReponse_Cancel))
                return;

            var cell = (sender as ViewCell);
            // The language is picked by matching the tapped cell's label text to English names;
            // text matching no case leaves SelectedLanguage as it was, and the save and restart
            // below still run with that value.
            switch ((cell.View as Label).Text)
            {
                case "Romanian":
                    ApplicationMessages.SelectedLanguage = LanguageType.Romanian;
                    // Stored as the enum's integer under the "ApplicationLanguage" key, so the
                    // choice persists across launches.
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.Romanian);
                    break;

                case "English":
                    ApplicationMessages.SelectedLanguage = LanguageType.English;
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.English);
                    break;

                case "German":
                    ApplicationMessages.SelectedLanguage = LanguageType.German;
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.German);
                    break;

                case "French":
                    ApplicationMessages.SelectedLanguage = LanguageType.French;
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.French);
                    break;

                case "Italian":
                    ApplicationMessages.SelectedLanguage = LanguageType.Italian;
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.Italian);
                    break;

                case "Spanish":
                    ApplicationMessages.SelectedLanguage = LanguageType.Spanish;
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.Spanish);
                    break;

                case "Hungarian":
                    ApplicationMessages.SelectedLanguage = LanguageType.Hungarian;
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.Hungarian);
                    break;

                case "Portuguese":
                    ApplicationMessages.SelectedLanguage = LanguageType.Portuguese;
                    Preferences.Set("ApplicationLanguage", (int)LanguageType.Portuguese);
                    break;
            }

            // Copies the same integer into the user record so SaveChanges persists it with the
            // account.
            BaseViewModel.Connection.CurrentUser.DefaultLanguage = (int)ApplicationMessages.SelectedLanguage;
            await ViewModel.SaveChanges();

            await Navigation.PopToRootAsync();

            // A new NavigationPage replaces the whole stack, so later pages are created again
            // after the language change.
            Application.Current.MainPage = new NavigationPage(new SilentLoginPage());
        }
    }
}
