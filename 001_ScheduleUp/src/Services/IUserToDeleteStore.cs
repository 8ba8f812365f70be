/*
 * Declares IDataStore over UserToDelete and adds no members of its own.
 */
using ScheduleUp.Models.Authentication;

namespace ScheduleUp.Services
{
    public interface IUserToDeleteStore : IDataStore<UserToDelete>
    {
    }
}
