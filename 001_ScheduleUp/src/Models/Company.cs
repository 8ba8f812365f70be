/*
 * Bindable company record that wraps its contact details in a Client, with owner and main-company
 * flags, a currency, and texts for the business screens. Validate checks CompanyData and Currency
 * in a fixed order. It returns the first failure as a (false, message) pair, or (true, empty
 * string) when everything passes. Setting IsMainCompany to true fires IsMainCompanyChanged so
 * listeners can react.
 */
using ScheduleUp.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ScheduleUp.Models
{
    public class Company: ViewModels.BaseModel
    {
        public string Id { get; set; }
        public Client CompanyData { get; set; }
        public string Owner { get; set; }
        public bool IsOwnersCompany { get; set; }
        
        private bool _isScreenEnable = true;
        public bool IsScreenEnable { get => _isScreenEnable; set => SetProperty(ref _isScreenEnable, value); }
        /// <summary>
        /// Asks CurrencyStore for the list on every read instead of holding it.
        /// </summary>
        public List<string> Currencies { get => CurrencyStore.GetCurrencies(); }
        public string CurrencyDefaultMessage { get => ApplicationMessages.Screen_NewBusinesses_CurrencyDefaultMessage; }

        public Invite ExternalInvite { get; set; }

        private bool _isMainCompany;
        public bool IsMainCompany
        {
            get => _isMainCompany;
            set
            {
                SetProperty(ref _isMainCompany, value);
                // Fires on every assignment of true, even when the value was already true, because
                // the result of SetProperty is not checked; setting false never fires. The sender
                // is this company and the arguments are null.
                if (_isMainCompany && IsMainCompanyChanged != null)
                    IsMainCompanyChanged(this, null);
            }
        }

        private string _currency;
        /// <summary>
        /// Null assignments are ignored, so once set the currency cannot be cleared to null; an
        /// empty string is still accepted and later fails Validate.
        /// </summary>
        public string Currency { get => _currency; set { if (value != null) SetProperty(ref _currency, value); } }
        public string Role { get => this.IsOwnersCompany ? ApplicationMessages.CompanyRoleOwner:ApplicationMessages.CompanyRoleEmployee; }
        public string RoleDescription { get => ApplicationMessages.Screen_Businesses_UserRoleDescription; }

        public EventHandler IsMainCompanyChanged;

        public async Task<KeyValuePair<bool,string>> Validate()
        {
            if (this.CompanyData.FirstName == null || this.CompanyData.FirstName == string.Empty)
            {
                return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_Missing_Company_Name);
            }
            if ((this.CompanyData.TelephoneNumber == null || this.CompanyData.TelephoneNumber == string.Empty))
            {
                return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_Missing_Company_Telephone);
            }

            // An address counts as present when either line has text.
            if ((this.CompanyData.Address == null || this.CompanyData.Address == string.Empty))
            {
                if ((this.CompanyData.Address2 == null || this.CompanyData.Address2 == string.Empty))
                {
                    return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_Missing_Company_Address);
                }
            }

            if ((this.CompanyData.TelephoneNumber == null || this.CompanyData.TelephoneNumber == string.Empty))
            {
                return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_Missing_Company_Telephone);
            }

            // Only ASCII digits pass, so "0722 123" fails on the space and a leading + fails too.
            foreach (char c in this.CompanyData.TelephoneNumber)
            {
                if (c < '0' || c > '9')
                {
                    return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_Title_Missing_Company_Wrong_Telephone_Number);
                }
            }

            if ((this.Currency == null || this.Currency == string.Empty))
            {
                return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_Missing_Company_Currency);
            }

            return new KeyValuePair<bool, string>(true, string.Empty);
        } 
    }
}
