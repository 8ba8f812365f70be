/*
 * Extends the generic store for appointments with cache reset, date-based queries and deletion by
 * item, and defines an immutable field, value and type filter.
 */
using ScheduleUp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ScheduleUp.Services
{
    public interface IAppointmentStore : IDataStore<Appointment>
    {
       
        Task ResetCacheAsync(string ClientID);
        Task<IEnumerable<Appointment>> GetItemsAsync(Dictionary<string, object> filters, DateTime targetDate, bool forceRefresh = false);

        /// <summary>
        /// The default body returns null rather than a task, so only types that implement this
        /// overload give a result that can be awaited.
        /// </summary>
        public Task<IEnumerable<Appointment>> GetItemsAsync(IEnumerable<DataStoreFilter> filters, DateTime? startDate, DateTime? stopDate, bool forceRefresh = false) { return null; }

        Task<bool> DeleteItemAsync(Appointment Item);

    }

    public class DataStoreFilter
    {

        private readonly object _filterValue;
        private readonly DataStoreFilterType _filterType;
        private readonly string _fieldName;

        public DataStoreFilter(string fieldName, object value, DataStoreFilterType type)
        {
            _fieldName = fieldName;
            _filterValue = value;
            _filterType = type;
        }

        public object Value { get => _filterValue; }

        /// <summary>
        /// Exposes the filter type boxed as object, so readers cast back to DataStoreFilterType.
        /// </summary>
        public object Type { get => _filterType; }

        public string FieldName { get => _fieldName; }

    }

}
