/*
 * Builds a new Company for the current user, either from scratch or by linking to an existing
 * company through an invite code. PopulateWithData looks up the invite and, when the invite is
 * unexpired and its company exists, copies that company's contact data and currency and disables
 * the screen. It also stores the invite, which Validate depends on. Validate returns a pair: a
 * bool saying whether to proceed and a string holding either the company name or a message.
 * SaveCompanyChange adds and links the new company, then resets the cached store data.
 */
using ScheduleUp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class NewBusinessViewModel : BaseViewModel
    {
        public Company NewBusiness { get; set; }
        /// <summary>
        /// CurrentIndex raises no change notification, unlike the two visibility flags below.
        /// </summary>
        private int _currentIndex = 0;
        public int CurrentIndex { get => _currentIndex; set => _currentIndex = value; }
        private bool _isCircleVisible;
        public bool IsCircleVisible { get { return _isCircleVisible; } set { SetProperty(ref _isCircleVisible, value); } }
        private bool _isSaveVisible;
        public bool IsSaveButtonVisible { get { return _isSaveVisible; } set { SetProperty(ref _isSaveVisible, value); } }

        public NewBusinessViewModel()
        {
            Title = ApplicationMessages.Screen_NewBusinesses_TitleMessage;
            NewBusiness = new Company();
            // CompanyData is created here as a Company-type client so the form has an object to
            // bind to. The owner is the signed-in user, and the currency starts at the default.
            NewBusiness.CompanyData = new Client();
            NewBusiness.CompanyData.Type = ClientType.Company;
            NewBusiness.Owner = Connection.CurrentUser.ID;
            NewBusiness.Currency = ApplicationMessages.DefaultCurrency;
        }
        private Invite _invite;
        public string CreateNewCompanyHint { get => ApplicationMessages.ViewAddNewCompanyHint; }
        public async Task<bool> PopulateWithData()
        {
            // The invite is kept in _invite even when it turns out to be expired or its company is
            // missing. A later Validate then takes the invite path and refuses it.
            _invite = await DependencyService.Get<Services.ICompanyStore>().GetInvite(NewBusiness.CompanyData.InviteCode);

            var now = DateTime.Now;
            // Expiry is compared with the device's local time; an invite whose expiry equals the
            // current time counts as expired.
            if (_invite != null && _invite.InviteExpiryDate > now)
            {
                var company = await CompanyStore.GetItemAsync(_invite.CompanyId);

                if (company != null)                {
                    NewBusiness.CompanyData.FirstName = company.CompanyData.FirstName;
                    NewBusiness.CompanyData.TelephoneNumber = company.CompanyData.TelephoneNumber;
                    NewBusiness.CompanyData.Email = company.CompanyData.Email;
                    NewBusiness.CompanyData.Address = company.CompanyData.Address;
                    NewBusiness.Currency = company.Currency;
                    NewBusiness.ExternalInvite = _invite;
                    NewBusiness.IsScreenEnable = false;

                    return true;
                }
            }

            return false;
        }
        public async Task<KeyValuePair<bool, string>> Validate()
        {
            if (_invite != null)
            {
                var mainCompanyData = await CompanyStore.GetItemAsync(_invite.CompanyId);

                if (mainCompanyData != null)
                {
                    // Re-reads the invite and company so ExternalInvite reflects the current
                    // invite before the duplicate check; an expired invite is refused.
                    if (!await PopulateWithData())
                        return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_InvalidInvitationCode);
                    // When the user's Companies list is present, each entry of AllCompanies is
                    // compared with the invited company. A match means the link already exists.
                    if (Connection.CurrentUser.Companies != null)
                    {
                        foreach (var company in Connection.CurrentUser.AllCompanies)
                        {
                            if (company.CompanyID == NewBusiness.ExternalInvite.CompanyId)
                            {
                                return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_LinkAlreadyExists);
                            }
                        }
                    }
                    if (Connection.CurrentUser.BlockedCompanies != null)
                    {
                        foreach (var company in Connection.CurrentUser.BlockedCompanies)
                        {
                            if (company.CompanyID == NewBusiness.ExternalInvite.CompanyId)
                            {
                                // A company the user is blocked from gets its own message, which
                                // names the company, instead of the plain duplicate message.
                                return new KeyValuePair<bool, string>(false, string.Format(ApplicationMessages.Screen_NewBusinesses_LinkAlreadyExistsButUserAccessIsDenied, mainCompanyData.CompanyData.ClientOrCompanyName));
                            }
                        }
                    }
                    // On success, the string carries the invited company's name rather than an
                    // error message.
                    return new KeyValuePair<bool, string>(true, mainCompanyData.CompanyData.ClientOrCompanyName);
                }
                return new KeyValuePair<bool, string>(false, ApplicationMessages.Screen_NewBusinesses_InvalidInvitationCode);
            }

            // Validate the company data
            return await NewBusiness.Validate();
        }

        public async Task SaveCompanyChange()
        {
            try
            {
                // get the Companies
                List<Company> companies = new List<Company>(await CompanyStore.GetItemsAsync());
                if (companies.Count > 0)
                {
                    // Each fetched company has IsMainCompany cleared before the whole list is
                    // passed to UserStore together with the new company.
                    foreach (var company in companies)
                    {
                        company.IsMainCompany = false;
                    }
                }

                // Add it to the user profile
                await UserStore.AddNewCompanyAndLinkItToTheUserCompanyAsync(Connection.CurrentUser, NewBusiness, companies);

                // Null the selected employee
                SelectedEmployee = null;
                // The cached store data is reset after linking, so later reads are not served from
                // data cached before the change.
                await ResetDataStoreCache();
            }
            catch (Exception ex)
            {
                // Errors from fetching, linking or resetting are logged, reported to App Center
                // and shown as a save failure. The task then completes without an exception.
                Console.Error.WriteLine(ex.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToAddOrSaveData, ApplicationMessages.DialogReponse_Continue);
            }

        }
    }
}
