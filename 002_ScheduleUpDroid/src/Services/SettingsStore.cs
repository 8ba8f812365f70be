using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.Services;
using Firebase.Firestore;


[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Droid.Services.SettingsStore))]
namespace ScheduleUp.Droid.Services
{
    /// <summary>
    /// Read-only store over the shared "Settings" collection. Only GetBuyParameters and
    /// GetItemAsync(string) read data; every other member throws NotSupportedException.
    /// </summary>
    public class SettingsStore : CacheStore, ISettingsStore
    {
        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        /// <returns>Will always throw a exception </returns>
        public Task<bool> AddItemAsync(Tuple<string, decimal> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        /// <returns>Will always throw a exception </returns>
        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotSupportedException();
        }

        public Task<Parameters> GetBuyParameters()
        {
            // The snapshot is fetched synchronously inside Task.Run, so the caller gets a task
            // instead of running the lookup itself.
            return Task.Run(() =>
            {
                // Purchase prices live in the single document Settings/prices, which all users
                // share.
                var doc = FirebaseFirestore.Instance.Collection("Settings")
                                                    .Document("prices");
                var snapshot = GetDocumentSnapshot(doc);
                return snapshot.toBuyParameters();
                
            });
        }

        /// <summary>
        /// The id is not a document id. The document read is always Settings/conversion_rates, and
        /// the id selects which rate to take from it.
        /// </summary>
        public Task<Tuple<string, decimal>> GetItemAsync(string id)
        {
            return Task.Run(() =>
            {
                var doc = FirebaseFirestore.Instance.Collection("Settings")
                                                    .Document("conversion_rates");
                var snapshot = GetDocumentSnapshot(doc);
                // The id is passed on to toConversionRate, which picks the rate for that key out
                // of the shared document.
                return snapshot.toConversionRate(id);
                
            });
        }

        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        /// <returns>Will always throw a exception </returns>
        public Task<Tuple<string, decimal>> GetItemAsync(Dictionary<string, object> filters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        /// <returns>Will always throw a exception </returns>
        public Task<IEnumerable<Tuple<string, decimal>>> GetItemsAsync(bool forceRefresh = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        /// <returns>Will always throw a exception </returns>
        public Task<IEnumerable<Tuple<string, decimal>>> GetItemsAsync(Dictionary<string, object> filters, bool forceRefresh = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        public Task RefreshAsync()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        /// <returns>Will always throw a exception </returns>
        public Task<bool> UpdateItemAsync(Tuple<string, decimal> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method should not be used and it only exist so the type will be compatible with another store 
        /// </summary>
        /// <returns>Will always throw a exception </returns>
        public Task<bool> UpdateItemCollectionAsync(List<Tuple<string, decimal>> items)
        {
            throw new NotSupportedException();
        }
    }
}
