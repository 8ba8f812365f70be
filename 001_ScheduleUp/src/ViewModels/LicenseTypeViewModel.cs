/*
 * Supplies the three license-type labels and their descriptions for binding, and looks up stored
 * currency information for a currency code.
 */
using ScheduleUp.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ScheduleUp.ViewModels
{
    public class LicenseTypeViewModel : BaseViewModel
    {
        private ObservableCollection<string> _licenseTypes;

        public ObservableCollection<string> LicenseTypes
        {
            get { return _licenseTypes; }
            set { SetProperty(ref _licenseTypes, value); }
        }

        public LicenseTypeViewModel()
        {
            // The order is single user, company, corporate: the same strings exposed by
            // SingleUser, Company and Corporate below.
            _licenseTypes = new ObservableCollection<string>() {
                ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseUserType,
                ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCompanyType,
                ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCorporationType
            };
        }

        #region Utils

        /// <summary>
        /// A null or empty code falls back to "USD"; the tuple is returned as
        /// SettingsStore.GetItemAsync gives it.
        /// </summary>
        public async Task<Tuple<string,decimal>> GetCurrencyInfo(string currencyCode)
        {
            if (string.IsNullOrEmpty(currencyCode)) currencyCode = "USD";
            return await SettingsStore.GetItemAsync(currencyCode);
        }

        #endregion

        #region ApplicationMessages

        /// <summary>
        /// Each of these properties returns a localized string from ApplicationMessages, so the
        /// labels follow the application's language.
        /// </summary>
        public string ScreenTitle { get { return ApplicationMessages.Screen_LicenseType_Title; } }
        public string SingleUser { get => ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseUserType; }
        public string SingleUserDescription { get => ApplicationMessages.Screen_LicenseType_SingleDescription; }
        public string Company { get => ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCompanyType; }
        public string CompanyDescription { get => ApplicationMessages.Screen_LicenseType_CompanyDescription; }
        public string Corporate { get => ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCorporationType; }
        public string CorporateDescription { get => ApplicationMessages.Screen_LicenseType_CorporateDescription; }

        #endregion
    }
}
