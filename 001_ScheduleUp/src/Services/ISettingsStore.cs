/*
 * Settings store whose items are string and decimal pairs, plus a call returning buy Parameters.
 */
using ScheduleUp.Models;
using System;
using System.Threading.Tasks;

namespace ScheduleUp.Services
{
    public interface ISettingsStore : IDataStore<Tuple<string, decimal>>
    {
        Task<Parameters> GetBuyParameters();
    }
}
