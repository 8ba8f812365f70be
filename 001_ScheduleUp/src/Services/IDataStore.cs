/*
 * Generic asynchronous data-store contract over model type T, with add, update, delete, read and
 * refresh calls. Filtered reads take a dictionary of string keys to values. DataStoreFilterType
 * names the comparisons eq, gt, gte, lt and lte, though this interface never references it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ScheduleUp.Services
{
    public enum DataStoreFilterType
    {
        eq,
        gt,
        gte,
        lt,
        lte
    }

    public interface IDataStore<T>
    {
        Task<Boolean> AddItemAsync(T item);
        Task<Boolean> UpdateItemAsync(T item);
        Task<Boolean> UpdateItemCollectionAsync(List<T> items);
        Task<Boolean> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<T> GetItemAsync(Dictionary<string, object> filters);
        Task<IEnumerable<T>> GetItemsAsync(Boolean forceRefresh = false);
        Task<IEnumerable<T>> GetItemsAsync(Dictionary<string, object> filters, Boolean forceRefresh = false);

        Task RefreshAsync();
    }
}
