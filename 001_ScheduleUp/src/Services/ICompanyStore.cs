/*
 * Company data store extended with invites: generating an invite link returned as a string pair,
 * fetching one invite by ID, and counting active invites.
 */
using ScheduleUp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ScheduleUp.Services
{
    public interface ICompanyStore : IDataStore<Company>
    {
        Task<KeyValuePair<String, String>> GenerateInviteLink();
        Task<Invite> GetInvite(string id);
        Task<int> CountActiveInvitesForThisUser();
    }
}
