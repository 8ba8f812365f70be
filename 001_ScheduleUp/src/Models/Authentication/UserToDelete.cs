using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using System;

namespace ScheduleUp.Models.Authentication
{
    /// <summary>
    /// A pending account deletion, identified by user ID and e-mail, with the time it was
    /// requested.
    /// </summary>
    public class UserToDelete : BaseModel
    {
        string _id;

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string Email;

        public DateTime DeletionRequestDate;

        public bool FirebaseAccountDeleted;
    }
}
