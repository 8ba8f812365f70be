/*
 * Record of a license purchase: amount and currency, store identifiers and state, purchase date,
 * months added, the computed expiry, company and employee counts, the BlockAllEmployees flag, and
 * the license type both as the enum DatabaseLicenseType and as the integer LicenseType.
 */
using ScheduleUp.ViewModels;
using System;

namespace ScheduleUp.Models
{
    public class LicensePurchaseInfo : BaseModel
    {
        public decimal LicenseValue { get; set; }
        public string CurrencyCode { get; set; }
        public string Id { get; set; }
        public string PurchaseId { get; set; }
        public int PurchaseState { get; set; }
        public string PurchaseToken { get; set; }
        public DateTime PurchaseDate { get; set; }
        public int NewPeriodInMonths { get; set; }
        public ScheduleUp.Models.Licensing.LicenseType DatabaseLicenseType { get; set; }
        public DateTime ExpiryComputedDate { get; set; }
        public int LicenseType { get; set; }
        public int NumberOfCompanies { get; set; }
        public int NumberOfEmployees { get; set; }

        //block all employees
        public bool BlockAllEmployees { get; set; }
        public StateOfThePurchase PurchaseStateInfo { get; set; }
    }


}
