/*
 * Link from the current user to a company: its ID and currency, an ownership flag and a remote
 * client ID.
 */
using ScheduleUp.ViewModels;

namespace ScheduleUp.Models
{
    public class LinkedCompany : BaseModel
    {
        public string Id { get; set; }
        public string CompanyID { get; set; }
        public string CompanyCurrency { get; set; }
        public bool IsOwner { get; set; }
        public string RemoteClientID { get; set; }
    }
}
