/*
 * Prepares the app at startup. It registers a component license, picks the UI language, creates
 * the shared connection details used by view models, and shows the silent login page first. It
 * also starts analytics and crash reporting, with a key set chosen by whether the package name
 * contains "development". The language comes from a stored preference, or on first run from the
 * device culture, and the derived choice is saved for later launches. Authentication works in two
 * steps: InitAuthentication stores the three authenticators passed in, and
 * SetAuthenticationManager later copies one of them into CurrentAuthenticationManager, so calling
 * it before InitAuthentication yields null.
 */
using ScheduleUp.Models;
using ScheduleUp.Services.Authentication;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp
{
    public partial class App : Application
    {
        /// <summary>
        /// These three stay null until InitAuthentication assigns them and are only reachable
        /// through SetAuthenticationManager.
        /// </summary>
        private static IAuthenticator GoogleManager;
        private static IAuthenticator FacebookManager;
        private static IAuthenticator EmailPasswordAuthenticator;
        /// <summary>
        /// Read by other code as the active login provider; it is null until
        /// SetAuthenticationManager handles a known type.
        /// </summary>
        public static IAuthenticator CurrentAuthenticationManager;


        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }
        public App()
        {
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("{Your Syncfusion license key here}");
            InitializeComponent();
            SetUpLanguage();
            BaseViewModel.Connection = new ConnectionDetails();
            MainPage = new SilentLoginPage();
            // The package name decides between the development and production key sets.
            if (AppInfo.PackageName.Contains("development"))
                Microsoft.AppCenter.AppCenter.Start("android={Your development Android App secret here};" +
          "uwp={Your UWP App secret here};" +
          "ios={Your iOS App secret here}",
          typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
            else
                Microsoft.AppCenter.AppCenter.Start("android={Your Android App secret here};" +
          "uwp={Your UWP App secret here};" +
          "ios={Your iOS App secret here}",
          typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

        }
        public void SetUpLanguage()
        {
            // -1 is the default, meaning no choice has been saved yet; any saved value is cast
            // straight back to LanguageType.
            var selectedLangunage = Preferences.Get("ApplicationLanguage", -1);
            if (selectedLangunage > -1)
                ApplicationMessages.SelectedLanguage = (LanguageType)selectedLangunage;
            else
            {
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower())
                {
                    case "ro":
                        ApplicationMessages.SelectedLanguage = LanguageType.Romanian;
                        break;
                    case "en":
                        // For example, "en-US" gives UnitedStates, while "en-GB" or "en-AU" gives
                        // English.
                        if (CultureInfo.CurrentCulture.ToString().ToLower() == "en-us")
                            ApplicationMessages.SelectedLanguage = LanguageType.UnitedStates;
                        else
                            ApplicationMessages.SelectedLanguage = LanguageType.English;
                        break;
                    case "fr":
                        ApplicationMessages.SelectedLanguage = LanguageType.French;
                        break;
                    case "de":
                        ApplicationMessages.SelectedLanguage = LanguageType.German;
                        break;
                    case "es":
                        ApplicationMessages.SelectedLanguage = LanguageType.Spanish;
                        break;
                    case "hu":
                        ApplicationMessages.SelectedLanguage = LanguageType.Hungarian;
                        break;
                    case "pt":
                        ApplicationMessages.SelectedLanguage = LanguageType.Portuguese;
                        break;
                    case "it":
                        ApplicationMessages.SelectedLanguage = LanguageType.Italian;
                        break;
                    // Any other two-letter code, such as "nl", falls back to English.
                    default:
                        ApplicationMessages.SelectedLanguage = LanguageType.English;
                        break;
                }
                // Saving happens only on this first-run branch, so once a language is stored,
                // later changes to the device culture no longer affect it.
                Preferences.Set("ApplicationLanguage", (int)ApplicationMessages.SelectedLanguage);
            }
        }

        public static void InitAuthentication(IAuthenticator googleManager, IAuthenticator facebookManager, IAuthenticator emailPasswordAuthenticator)
        {
            GoogleManager = googleManager;
            FacebookManager = facebookManager;
            EmailPasswordAuthenticator = emailPasswordAuthenticator;

        }
        public static void SetAuthenticationManager(Models.Authentication.AuthenticationType authenticationType)
        {
            switch (authenticationType)
            {
                case Models.Authentication.AuthenticationType.Facebook:
                    CurrentAuthenticationManager = FacebookManager;
                    break;
                case Models.Authentication.AuthenticationType.Google:
                    CurrentAuthenticationManager = GoogleManager;
                    break;
                case Models.Authentication.AuthenticationType.EmailPassword:
                    CurrentAuthenticationManager = EmailPasswordAuthenticator;
                    break;
                // Unknown types leave CurrentAuthenticationManager holding whatever it held
                // before.
                default:
                    break;
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
    internal class Droid
    {
    }
}
