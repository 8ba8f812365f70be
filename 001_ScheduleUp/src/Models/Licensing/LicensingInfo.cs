/*
 * Holds the stored license and derives what is in force now: ActiveLicenseType is the stored
 * DatabaseLicenseType until ExpiryDate passes and Basic after that. The company and employee
 * counts, the license name and the CanSpecify flags all read through ActiveLicenseType. An expired
 * license therefore falls back to limits of one company and one employee, while the stored values
 * stay untouched in the Database properties.
 */
using System;
using System.Runtime.Serialization;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;

namespace ScheduleUp.Models.Licensing
{
    public class LicensingInfo: BaseModel
    {
        public int CacheResetInterval { get; set; }

        private int _numberOfCompanies = 1;
        public int NumberOfCompanies {
            get {
                // Counts apply only while the stored license is still in force; an expired
                // Corporate license with 5 companies has Basic as its active type and so gives 1
                // here, while DatabaseLicenseNumberOfCompanies still returns 5.
                if (this.DatabaseLicenseType == this.ActiveLicenseType)
                    return _numberOfCompanies;
                else
                    return 1;
            }
            set => SetProperty(ref this._numberOfCompanies, value); 
        }
        public int NumberOfEmployees {
            get {
                if (this.DatabaseLicenseType == this.ActiveLicenseType)
                    return this.DatabaseLicenseNumberOfEmployees;
                else
                    return 1;
            }
            // The setter writes DatabaseLicenseNumberOfEmployees and announces NumberOfEmployees
            // itself, since that auto property raises nothing.
            set {
                DatabaseLicenseNumberOfEmployees = value;
                RaisePropertyChanged(nameof(this.NumberOfEmployees));
            }
        }

        public int DatabaseLicenseNumberOfCompanies => _numberOfCompanies;
        public int DatabaseLicenseNumberOfEmployees { get; set; }

        public int NumberOfServices { get; set; }

        public int BasicNumberOfServices { get => 5; }
        public int BasicNumberOfAppointments { get => 1; }
        public int BasicNumberOfContacts { get => 50; }
        public int BasicNumberOfCompanies { get => 1; }
        public int BasicNumberOfEmployees { get => 1; }

        private DateTime _expiryDate;
        public DateTime ExpiryDate 
        {
            get => _expiryDate;
            set 
            {
                SetProperty(ref this._expiryDate, value); 
                this.RaisePropertyChanged(nameof(this.ExpiryDateFormatted));
            }
        }
        public string ExpiryDateFormatted {
            get {
                string expiryDate = string.Empty;
                try
                {
                    // The / in the custom format is the culture's date separator, so the output is
                    // a two-digit day, a two-digit month and a four-digit year in that order.
                    expiryDate = string.Format("{0:dd/MM/yyyy}", this.ExpiryDate) ?? "";
                }
                catch
                {
                }
                return expiryDate;
            }
        }

        private LicenseType _databaseLicenseType;
        public LicenseType DatabaseLicenseType { 
            get => _databaseLicenseType; 
            set {
                SetProperty(ref _databaseLicenseType, value);
                // Only a DatabaseLicenseType change announces the derived values; ExpiryDate
                // changes and the clock passing the expiry do not, so bindings see the switch to
                // Basic only when they read again.
                RaisePropertyChanged(nameof(this.ActiveLicenseType));
                RaisePropertyChanged(nameof(this.LicenseName));
                RaisePropertyChanged(nameof(this.CanSpecifyNumberOfEmployees));
                RaisePropertyChanged(nameof(this.CanSpecifyNumberOfCompanies));
            } 
        }

        public bool CanSpecifyNumberOfEmployees { get => this.ActiveLicenseType == LicenseType.Company || this.ActiveLicenseType == LicenseType.Corporate; }
        public bool CanSpecifyNumberOfCompanies { get => this.ActiveLicenseType == LicenseType.Corporate; }
        
        /// <summary>
        /// Kept out of data-contract serialization because it is recomputed from the clock on each
        /// read.
        /// </summary>
        [IgnoreDataMember]
        public LicenseType ActiveLicenseType { 
            get {
                DateTime now = DateTime.Now;
                // The comparison uses local time and is strict, so an ExpiryDate equal to now
                // already counts as expired.
                if(this.ExpiryDate > now)
                    return DatabaseLicenseType;
                return LicenseType.Basic;
            }
        }

        public string LicenseName { get => getLicenseName(this.ActiveLicenseType); }
        public string DatabaseLicenseName { get => getLicenseName(this.DatabaseLicenseType); }

        private string getLicenseName(LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.SingleUser:
                    return ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseUserType;
                case LicenseType.Company:
                    return ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCompanyType;
                case LicenseType.Corporate:
                    return ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCorporationType;
                default:
                    return Enum.GetName(typeof(LicenseType), this.ActiveLicenseType);
            }
        }
    }
}
