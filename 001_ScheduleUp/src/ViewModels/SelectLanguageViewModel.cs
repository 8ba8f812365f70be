/*
 * Supplies the language-selection screen with its title, a highlight colour for each language
 * option, and a save that persists the current user's profile. Each colour property calls
 * GetCellColor. That method returns light blue for the language equal to
 * ApplicationMessages.SelectedLanguage and transparent for every other language, so at most one of
 * the eight rows is highlighted.
 */
using System;
using Xamarin.Forms;
using ScheduleUp.Models;
using ScheduleUp.Services;

namespace ScheduleUp.ViewModels
{
    public class SelectLanguageViewModel : ClientBaseViewModel
    {
        public SelectLanguageViewModel()
        {
            Title = ApplicationMessages.MyAccount_SelectLanguage;
        }
        /// <summary>
        /// Exceptions from the save are not caught here. The caller awaits it, so the reload that
        /// follows reads the saved account.
        /// </summary>
        public async System.Threading.Tasks.Task SaveChanges()
        {
            await UserStore.UpdateUserProfileInfo(Connection.CurrentUser);
        }

        Color GetCellColor(LanguageType LanguageType)
        {
            if (LanguageType == ApplicationMessages.SelectedLanguage)
            {
                return Color.FromRgb(203, 227, 245);
            }
            else
            {
                return Color.Transparent;
            }
        }
        /// <summary>
        /// The colours are computed on every read and raise no change notification themselves, so a
        /// binding shows a new selection only when it reads them again.
        /// </summary>
        public Color RomanianColor
        {
            get { return GetCellColor(LanguageType.Romanian); }
        }
        public Color EnglishColor
        {
            get { return GetCellColor(LanguageType.English); }
        }

        public Color GermanColor
        {
            get { return GetCellColor(LanguageType.German); }
        }

        public Color FrenchColor
        {

            get { return GetCellColor(LanguageType.French); }
        }

        public Color ItalianColor
        {
            get { return GetCellColor(LanguageType.Italian); }
        }

        public Color SpanishColor
        {
            get { return GetCellColor(LanguageType.Spanish); }
        }

        public Color HungarianColor
        {
            get { return GetCellColor(LanguageType.Hungarian); }
        }

        public Color PortugueseColor
        {
            get { return GetCellColor(LanguageType.Portuguese); }
        }
    }
}
