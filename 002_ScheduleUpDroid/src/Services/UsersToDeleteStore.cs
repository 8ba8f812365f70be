using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using ScheduleUp.Services;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Droid.Extensions;

using Firebase.Firestore;
using Source = Firebase.Firestore.Source;

[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Droid.Services.UsersToDeleteStore))]
namespace ScheduleUp.Droid.Services
{
	/// <summary>
	/// Records accounts waiting to be deleted in the "UsersToDelete" collection. It supports
	/// adding, overwriting by id and finding one record by email; everything else throws
	/// NotSupportedException.
	/// </summary>
	class UsersToDeleteStore : CacheStore, IUserToDeleteStore
	{
		public Task<bool> AddItemAsync(UserToDelete item)
		{
			return Task.Run(() =>
			{
				var batch = FirebaseFirestore.Instance.Batch();
				// Document() with no path gets a new generated id. Every call therefore adds a new
				// record, and adding the same user twice leaves two records. GetItemAsync by email
				// then throws for that user.
				var teacherDocument = FirebaseFirestore
					   .Instance.Collection("UsersToDelete")
					   .Document();
				batch.Set(teacherDocument, item.toFirestoreUserToDelete());
				batch.Commit();
				return true;
			});
		}

		/// <summary>
		/// This method should not be used and it only exist so the type will be compatible with another store 
		/// </summary>
		/// <returns>Will always throw a exception </returns>
		public Task<bool> DeleteItemAsync(string id)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// This method should not be used and it only exist so the type will be compatible with another store 
		/// </summary>
		/// <returns>Will always throw a exception </returns>
		public Task<UserToDelete> GetItemAsync(string id)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Only the "Email" key is accepted. Any other key throws ArgumentException before a query
		/// runs. An empty dictionary applies no filter, so every record in the collection is
		/// matched.
		/// </summary>
		public Task<UserToDelete> GetItemAsync(Dictionary<string, object> filters)
		{
			return Task.Run(() =>
			{
				string operationIdentifier = string.Empty;
				Query query = FirebaseFirestore.Instance.Collection("UsersToDelete");
				foreach (KeyValuePair<string, object> filter in filters)
				{
					switch (filter.Key)
					{
						case "Email":
							{
								query = query.WhereEqualTo(filter.Key, filter.Value.ToString());
								// This is kept only for the error message when several records
								// match. With repeated keys it holds the last value.
								operationIdentifier = filter.Value.ToString();
								break;
							}

						default:
							throw new ArgumentException("No such field in documents of type User: " + filter.Key);
					}
				}
				// Source.Server asks the server instead of a local cache.
				var qs = RunQuerry(query, Source.Server, true);
				var result = qs.Documents.Select(doc => doc.toUserToDelete()).ToList();
				// Exactly one match returns it, no match returns null, and more than one match
				// throws.
				if (result.Count() > 1)
				{
					throw new Exception("Found multiple users satisfying the criteria: " + operationIdentifier);
				}
				else if (result.Count() == 0)
				{
					return null;
				}
				else
				{
					return result.First();
				}
			});
		}

		/// <summary>
		/// This method should not be used and it only exist so the type will be compatible with another store 
		/// </summary>
		/// <returns>Will always throw a exception </returns>
		public Task<IEnumerable<UserToDelete>> GetItemsAsync(bool forceRefresh = false)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// This method should not be used and it only exist so the type will be compatible with another store 
		/// </summary>
		/// <returns>Will always throw a exception </returns>
		public Task<IEnumerable<UserToDelete>> GetItemsAsync(Dictionary<string, object> filters, bool forceRefresh = false)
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

		public Task<bool> UpdateItemAsync(UserToDelete item)
		{
			return Task.Run(() =>
			{
				var batch = FirebaseFirestore.Instance.Batch();
				// Document(item.Id) targets the existing record, and Set replaces all of its
				// fields with the new values.
				var teacherDocument = FirebaseFirestore
					   .Instance.Collection("UsersToDelete")
					   .Document(item.Id);
				batch.Set(teacherDocument, item.toFirestoreUserToDelete());
				batch.Commit();
				return true;
			});
		}

		/// <summary>
		/// This method should not be used and it only exist so the type will be compatible with another store 
		/// </summary>
		/// <returns>Will always throw a exception </returns>
		public Task<bool> UpdateItemCollectionAsync(List<UserToDelete> items)
		{
			throw new NotSupportedException();
		}
	}
}
