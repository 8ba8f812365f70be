/*
 * Invite record naming the company, the user who created it and when it expires.
 */
using System;

namespace ScheduleUp.Models
{
    public class Invite
    {
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string UserWhoCreatedTheInviteId { get; set; }
        public DateTime InviteExpiryDate { get; set; }
    }
}
