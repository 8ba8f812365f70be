/*
 * Holds a license and works out how many months of extension can still be bought. The constructor
 * that takes a LicensingInfo stores it and computes MaxNumberOfMonthsAvailableToBuy once, and
 * setting Licensing later does not recompute it. GetCurrencyInfo looks up currency data in
 * SettingsStore. The remaining properties pass message strings through to the view.
 */
using ScheduleUp.Models.Licensing;
using ScheduleUp.Utils;
using System;
using System.Threading.Tasks;
using ScheduleUp.Models;

namespace ScheduleUp.ViewModels
{
	public class ExtendLicenseViewModel : BaseViewModel
	{
		private LicensingInfo _licensingInfo;
		public ExtendLicenseViewModel()
		{
		}

		public ExtendLicenseViewModel(LicensingInfo licensingInfo) : this()   
		{
			_licensingInfo = licensingInfo;
            MaxNumberOfMonthsAvailableToBuy = CalculateMaxNumberOfMonthsAvailableToBuy(licensingInfo);
        }

        public async Task<Tuple<string, decimal>> GetCurrencyInfo(string currencyCode)
        {
            // A null or empty code falls back to "USD".
            if (string.IsNullOrEmpty(currencyCode))
            {
                currencyCode = "USD";
            }
            return await SettingsStore.GetItemAsync(currencyCode);
        }
        public LicensingInfo Licensing 
        {
			get { return _licensingInfo; }
			set
            {
                SetProperty(ref _licensingInfo, value);
                RaisePropertyChanged("IsLicenseExpiryDateVisible");
			} 
		}

        public int MaxNumberOfMonthsAvailableToBuy { get; private set; }
        public bool IsLicenseExpiryDateVisible
        {
            get
            {
                // Visible when the license type differs from the enum's default value; this reads
                // _licensingInfo, so a license must be set first.
                if (_licensingInfo.ActiveLicenseType != default(LicenseType))
                {
                    return true;
                }
                return false;
            }
        }
        public string GetNewLicense { get { return ApplicationMessages.Screen_ExtendLicense_GetNewLicense; } }
        public string GetNewLicenseDescription { get { return ApplicationMessages.Screen_ExtendLicense_GetNewLicenseDescription; } }
        public string ExtendCurrentLicense { get { return ApplicationMessages.Screen_ExtendLicense_ExtendLicense; } }
        public string LicenseTypeMessage { get { return ApplicationMessages.Screen_MyAccount_Subscription_Title; } }
        public string LicenseExpiresOn { get { return ApplicationMessages.Screen_ExtendLicense_LicenseExpiresOn; } }
        public string ScreenTitle { get { return ApplicationMessages.Screen_ExtendLicense_Title; } }

        /// <summary>
        /// Starts at -1 and counts up while expiry plus the next month count is still before today
        /// plus max+1 months. With max 12 and expiry today, counts 0 through 12 pass and 13 fails,
        /// giving 12. If the expiry is already past that limit, the result stays -1.
        /// </summary>
        private static int CalculateMaxNumberOfMonthsAvailableToBuy(LicensingInfo licensingInfo)
        {
            try
            {
                var MaxNoOfMagMonth = BaseViewModel.Connection?.Parameters?.MaxNumberOfMonths ?? 12;
                var dateUpTOWhichWeNeedToExtendLicense = DateTime.Today.AddMonths(MaxNoOfMagMonth+1);
                int numberOfMonthsAvailableToExtendLicense = -1;
                while (licensingInfo.ExpiryDate.AddMonths(numberOfMonthsAvailableToExtendLicense + 1) < dateUpTOWhichWeNeedToExtendLicense)
                {
                    numberOfMonthsAvailableToExtendLicense = numberOfMonthsAvailableToExtendLicense + 1;
                }
                return numberOfMonthsAvailableToExtendLicense;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex,
                                                ErrorUtils.createCustomMessage("CustomErrorMessage",
                                                "E_L: " + typeof(ExtendLicenseViewModel).ToString()
                                                + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
                // On failure, returns the configured maximum, or 12, instead of a computed value.
                return Connection?.Parameters?.MaxNumberOfMonths ?? 12;
            }
        }
    }
}
