/*
 * User data store over AuthenticatedUser, extended with account-level calls. These cover unlinking
 * a company, adding a company and linking it to the user, intent data, trial days and license
 * updates. They also cover announcements, profile and last-login updates, and pending payment
 * transactions. Every member is asynchronous and returns a Task.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ScheduleUp.Services
{
    public interface IUserStore : IDataStore<AuthenticatedUser>
    {
        Task<Boolean> DeleteLinkedCompanyAsync(string id);
        /// <summary>
        /// Receives the previous company list alongside the user and the new company.
        /// </summary>
        Task<bool> AddNewCompanyAndLinkItToTheUserCompanyAsync(AuthenticatedUser user, Company item, List<Company> oldCompanies);

        Task<string> GetIntentData();
        Task<string> GenerateIntentData(string CrewID);
        /// <summary>
        /// Trial information comes back as a Boolean paired with an int count.
        /// </summary>
        Task<KeyValuePair<Boolean,int>> GetRemainningTrialDays(AuthenticatedUser user);
        Task<Boolean> UpdateLicense(AuthenticatedUser user,LicensePurchaseInfo info);

        Task<List<Announcement>> GetAnnouncementsAsync(AuthenticatedUser user);
        Task<Boolean> DeleteAnnouncementsAsync(AuthenticatedUser user, List<Announcement> announcements);

        Task<Boolean> UpdateUserProfileInfo(AuthenticatedUser user);
        Task<Boolean> UpdateLastLoginDate(AuthenticatedUser user);

        Task<IEnumerable<LicensePurchaseInfo>> GetPaymentPendingTransactions();
        Task<Boolean> CompletePaymentPendingTransactions(LicensePurchaseInfo LicenseInfo);
        Task<Boolean> DeletePaymentPendingTransactions(LicensePurchaseInfo LicenseInfo);
    }
}
