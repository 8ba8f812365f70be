/*
 * Checks, for each non-English language, that selecting it changes the texts and that its resource
 * set holds a non-empty value for every key in the neutral resources. The selected language is
 * global state, so the finally block puts the previous one back for later tests.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using ScheduleUp.Models;
using ScheduleUp.Resources.i18n;
using Xunit;

namespace ScheduleUp.Tests
{
    public class LanguageTests
    {
        [Theory]
        [InlineData(LanguageType.Romanian)]
        [InlineData(LanguageType.German)]
        [InlineData(LanguageType.French)]
        [InlineData(LanguageType.Italian)]
        [InlineData(LanguageType.Spanish)]
        [InlineData(LanguageType.Hungarian)]
        [InlineData(LanguageType.Portuguese)]
        public void EachLanguageHoldsEveryTextTranslated(LanguageType language)
        {
            var previous = ApplicationMessages.SelectedLanguage;
            try
            {
                // A menu text that differs from its English form shows that the language switch
                // took effect before the resource sets are read.
                ApplicationMessages.SelectedLanguage = LanguageType.English;
                var english = ApplicationMessages.MenuItem_About;
                ApplicationMessages.SelectedLanguage = language;
                Assert.NotEqual(english, ApplicationMessages.MenuItem_About);

                // With tryParents false, only the culture's own resources are loaded, so a key
                // that would fall back to the neutral text counts as missing. GetString returns
                // null for an absent key, and IsNullOrEmpty also catches empty values.
                var neutral = AppResources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
                var translated = AppResources.ResourceManager.GetResourceSet(AppResources.Culture, true, false);
                Assert.NotNull(translated);
                var missing = neutral.Cast<DictionaryEntry>().Select(e => (string)e.Key)
                    .Where(key => string.IsNullOrEmpty(translated.GetString(key))).ToList();
                Assert.Empty(missing);
            }
            finally
            {
                ApplicationMessages.SelectedLanguage = previous;
            }
        }
    }
}
