using System.Globalization;
using ScheduleUp.Resources.i18n;

namespace ScheduleUp.Models
{
    /// <summary>
    /// The texts of the app. The plain texts are the static properties of the generated
    /// AppResources (Resources/i18n/AppResources*.resx), reached through this class; here are
    /// only the language choice, the lists and the texts built around a value.
    /// </summary>
    public class ApplicationMessages : AppResources
    {
        private static LanguageType _selectedLanguage;

        /// <summary>
        /// The language the texts are read in.
        /// </summary>
        public static LanguageType SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                _selectedLanguage = value;
                Culture = new CultureInfo(CultureName(value));
            }
        }

        private static string CultureName(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.Romanian: return "ro";
                case LanguageType.UnitedStates: return "en-US";
                case LanguageType.German: return "de";
                case LanguageType.French: return "fr";
                case LanguageType.Italian: return "it";
                case LanguageType.Spanish: return "es";
                case LanguageType.Hungarian: return "hu";
                case LanguageType.Portuguese: return "pt";
                default: return "en";
            }
        }

        /// <summary>
        /// Short day names, Monday first.
        /// </summary>
        public static new string[] Model_Appointment_Weekdays => AppResources.Model_Appointment_Weekdays.Split('|');

        /// <summary>
        /// Day names indexed by DayOfWeek (Sunday first).
        /// </summary>
        public static new string[] Model_Appointment_Weekdays_Long => AppResources.Model_Appointment_Weekdays_Long.Split('|');

        /// <summary>
        /// Words (with their spaces) left out of a service description when it is abbreviated.
        /// </summary>
        public static new string[] Model_CompanyServie_Prepositions => AppResources.Model_CompanyServie_Prepositions.Split('|');

        public static new string Authentication_ResetPassword_Content(string email) => string.Format(AppResources.Authentication_ResetPassword_Content, email);
        public static new string Authentication_UserCollision(string message) => string.Format(AppResources.Authentication_UserCollision, message);
        public static new string Authentication_WeakPassword(string message) => string.Format(AppResources.Authentication_WeakPassword, message);
        public static new string Authentication_InvalidEmail(string message) => string.Format(AppResources.Authentication_InvalidEmail, message);
        public static new string Authentication_NoSuchUser(string message) => string.Format(AppResources.Authentication_NoSuchUser, message);
        public static new string Authentication_CannotSendEmail(string email) => string.Format(AppResources.Authentication_CannotSendEmail, email);
    }
}
