/*
 * Reads and writes company records and invites in Firestore for the Android app, and is registered
 * as the Xamarin.Forms dependency for ICompanyStore. Every method runs its work inside Task.Run,
 * so the blocking snapshot and query helpers inherited from CacheStore stay off the caller's
 * thread. Writes are grouped into a Firestore write batch and then committed. Reads and invite
 * creation take the user id and main company id from BaseViewModel.Connection.CurrentUser, so a
 * user must be signed in before any of these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using ScheduleUp.Droid.Extensions;
using Firebase.Firestore;

[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Droid.Services.CompanyStore))]
namespace ScheduleUp.Droid.Services
{
    /// <summary>
    /// Company documents live in the top-level Companies collection under the document id that is
    /// also stored in Company.Id.
    /// </summary>
    public class CompanyStore : CacheStore, ICompanyStore
    {
        #region IDataStore

        public Task<bool> AddItemAsync(Company item)
        {
            return Task.Run(() =>
            {
                var firebaseDatabse = FirebaseFirestore.Instance;
                var batch = firebaseDatabse.Batch();

                //Creating a new company document and taking its generated id
                var document = FirebaseFirestore.Instance.Collection("Companies").Document();
                // Document() with no path makes a new random id on the client, so the caller's
                // Company object gets its Id here, before anything is written.
                item.Id = document.Id;

                // Set writes the whole document, replacing any data already stored at that path.
                batch.Set(document, item.toFirestoreCompanyData());
                batch.Commit();
                return true;
            });
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            return Task.Run(() =>
            {
                var firebaseDatabse = FirebaseFirestore.Instance;
                var batch = firebaseDatabse.Batch();

                //Removing the company document
                var document = FirebaseFirestore.Instance.Collection("Companies").Document(id);
                // A batch with a single delete; in Firestore, deleting a document that does not
                // exist is not an error.
                batch.Delete(document);
                batch.Commit();
                return true;
            });
        }

        public Task<Company> GetItemAsync(string id)
        {
            return Task.Run(() =>
            {
                var items = new List<Company>();

                var query = FirebaseFirestore.Instance.Collection("Companies").Document(id);
                var source = GetDocumentSnapshot(query);

                // The mapping gets the current user's main company id and user id, so the Company
                // it builds can depend on who is viewing it.
                var item = ((Company)source.toCompanyData(BaseViewModel.Connection.CurrentUser.MainCompanyID, BaseViewModel.Connection.CurrentUser.ID));

                return item;
            });
        }

        public Task<IEnumerable<Company>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                var items = new List<Company>();

                // A user with no linked companies gets an empty list instead of an exception.
                if (BaseViewModel.Connection.CurrentUser.Companies == null)
                {
                    return items;
                }

                // Each linked company costs one document read, and the reads run one after
                // another, so ten links mean ten sequential reads.
                foreach (var linkedCompany in BaseViewModel.Connection.CurrentUser.Companies)
                {
                    var query = FirebaseFirestore.Instance.Collection("Companies").Document(linkedCompany.CompanyID);
                    var source = GetDocumentSnapshot(query);

                    var item = ((Company)source.toCompanyData(BaseViewModel.Connection.CurrentUser.MainCompanyID, BaseViewModel.Connection.CurrentUser.ID));
                    items.Add(item);
                }

                // Sorted by display name with the default string comparer, so "Beta" and "Alpha"
                // come back as Alpha, Beta.
                return items.OrderBy(a => a.CompanyData.ClientOrCompanyName).AsEnumerable();
            });
        }

        public Task<bool> UpdateItemAsync(Company item)
        {
            return Task.Run(() =>
            {
                var firebaseDatabse = FirebaseFirestore.Instance;
                var batch = firebaseDatabse.Batch();

                var document = FirebaseFirestore.Instance.Collection("Companies").Document(item.Id);
                // Set overwrites the stored document with the item's full current data, so fields
                // missing from the item are not kept.
                batch.Set(document, item.toFirestoreCompanyData());

                batch.Commit();
                return true;
            });
        }

        /// <summary>
        /// Company writes and the currency changes below go into one batch, so Firestore applies
        /// them together in a single commit.
        /// </summary>
        public Task<bool> UpdateItemCollectionAsync(List<Company> items)
        {
            return Task.Run(() =>
            {
                var firebaseDatabse = FirebaseFirestore.Instance;
                var batch = firebaseDatabse.Batch();

                foreach (var item in items)
                {
                    var document = FirebaseFirestore.Instance.Collection("Companies").Document(item.Id);
                    batch.Set(document, item.toFirestoreCompanyData());
                }

                foreach (var item in items)
                {
                    // Only companies flagged as the owner's company pass their currency on to
                    // employees.
                    if (item.IsOwnersCompany)
                    {
                        // Employees are the contacts with IsEmployee set to true. Source.Server
                        // asks Firestore to read from the server instead of the local cache.
                        Query query2 = FirebaseFirestore.Instance.Collection("Companies").Document(item.Id).Collection("Contacts");
                        query2 = query2.WhereEqualTo("IsEmployee", true);

                        var snap2 = RunQuerry(query2, Source.Server, false);
                        var ls2 = snap2.Documents.Select(doc => doc.toClient()).ToList();

                        foreach (var item2 in ls2)
                        {
                            // For each employee, this finds the bound user's UserCompanies entries
                            // that point at this company.
                            Query otherQuery = FirebaseFirestore.Instance.Collection("Users").Document(item2.UserBindedToThisEmployee).Collection("UserCompanies");
                            otherQuery = otherQuery.WhereEqualTo("CompanyID", item.Id);

                            var otherSnap = RunQuerry(otherQuery, Source.Server, false);
                            var otherLs = otherSnap.Documents.Select(doc => doc.toCompaniesID()).ToList();

                            // Only the first matching entry is handled, and it is written only if
                            // its currency differs. For example, a stored "EUR" with an item
                            // currency of "USD" is set to "USD", while equal values cause no
                            // write.
                            var company = otherLs.FirstOrDefault();
                            if (company != null && company.CompanyCurrency != item.Currency)
                            {
                                var document2 = FirebaseFirestore.Instance.Collection("Users").Document(item2.UserBindedToThisEmployee).Collection("UserCompanies").Document(company.Id);
                                company.CompanyCurrency = item.Currency;
                                batch.Set(document2, company.toFirestoreCompaniesID());
                            }
                        }
                    }
                }

                batch.Commit();
                return true;
            });
        }

        /// <summary>
        /// Method to check how many active invites the user created (based on the expiry date and user Id who created it)
        /// </summary>
        /// <returns>number of invites this user has made</returns>
        public Task<int> CountActiveInvitesForThisUser()
        {
            return Task.Run(() =>
            {
                Query query = FirebaseFirestore.Instance.Collection("Invites");
                // The server-side filters are the creator and an expiry later than now. The check
                // on the company is then done in memory.
                query = query.WhereEqualTo("UserWhoCreatedTheInviteId", BaseViewModel.Connection.CurrentUser.ID);
                // toJavaDate converts the current time so it can be compared with the stored
                // expiry timestamps.
                query = query.WhereGreaterThan("InviteExpiryDate", DateTime.Now.toJavaDate());

                var snap = RunQuerry(query, Source.Server, false);
                var ls = snap.Documents.Select(doc => doc.toInvite()).ToList();

                // Invites this user made for another company are left out, so only invites for the
                // current main company are counted.
                int quantity = ls.Count(i => i.CompanyId == BaseViewModel.Connection.CurrentUser.MainCompanyID);

                return quantity;
            });
        }

        /// <summary>
        /// Method to generate a unique invite ID
        /// </summary>
        /// <returns> invite id string</returns>
        public Task<KeyValuePair<string, string>> GenerateInviteLink()
        {
            return Task.Run(() =>
            {
                //Creating a new invite
                var newinvite = new Invite();
                // An invite expires InviteExpiryPeriod hours after it is created. With a period of
                // 24, an invite made at 10:00 expires at 10:00 the next day.
                newinvite.InviteExpiryDate = DateTime.Now.AddHours(BaseViewModel.InviteExpiryPeriod);
                newinvite.UserWhoCreatedTheInviteId = BaseViewModel.Connection.CurrentUser.ID;
                newinvite.CompanyId = BaseViewModel.Connection.CurrentUser.MainCompanyID;

                var firebaseDatabse = FirebaseFirestore.Instance;
                var batch = firebaseDatabse.Batch();

                //Getting it's ID
                var document = FirebaseFirestore.Instance.Collection("Invites").Document();
                // The generated document id serves as the invite id, which later goes into the
                // link and is used by GetInvite.
                newinvite.Id = document.Id;

                //Storing a new Invite
                batch.Set(document, newinvite.toFirestoreInvite());
                batch.Commit();

                // The link has the form DynamicLink + "/?link=" + WebsiteURL +
                // "?inviteId=<id>&apn=" + PackageName, with the new invite's id placed inside it.
                var link = BaseViewModel.DynamicLink + "/?link=" + BaseViewModel.WebsiteURL + "?inviteId=" + newinvite.Id + "&apn=" + BaseViewModel.PackageName;
                // The caller gets the invite id as the key and the complete share link as the
                // value.
                return new KeyValuePair<string, string>(newinvite.Id, link);
            });
        }

        /// <summary>
        /// method to load an invite by its id
        /// </summary>
        /// <returns>the invite stored under this id</returns>
        public Task<Invite> GetInvite(string id)
        {
            return Task.Run(() =>
            {
                //Getting Invite Object from id
                var query = FirebaseFirestore.Instance.Collection("Invites").Document(id);
                var source = GetDocumentSnapshot(query);
                // The snapshot is mapped with toInvite, the same mapper
                // CountActiveInvitesForThisUser uses for its query results.
                var result = (Invite)source.toInvite();
                return result;
            });
        }

        public Task<Company> GetItemAsync(Dictionary<string, object> filters)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Company>> GetItemsAsync(Dictionary<string, object> filters, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task RefreshAsync()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
