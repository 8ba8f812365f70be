/*
 * Client data store adding a deletion call that also takes a Company.
 */
using System.Threading.Tasks;
using ScheduleUp.Models;

namespace ScheduleUp.Services
{
    public interface IClientStore : IDataStore<Client>
    {
        Task<bool> DeleteEmployeeItemAsync(Client item, Company comp);
    }
}
