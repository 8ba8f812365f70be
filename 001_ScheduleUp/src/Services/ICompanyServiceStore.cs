/*
 * Declares IDataStore over CompanyService and adds no members of its own.
 */
using ScheduleUp.Models;

namespace ScheduleUp.Services
{
    public interface ICompanyServiceStore : IDataStore<CompanyService>
    {
    }
}
