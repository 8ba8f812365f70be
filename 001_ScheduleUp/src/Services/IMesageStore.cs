/*
 * Declares IDataStore over TextMessage and adds no members of its own.
 */
using ScheduleUp.Models;

namespace ScheduleUp.Services
{
    public interface IMesageStore : IDataStore<TextMessage>
    {
    }
}
