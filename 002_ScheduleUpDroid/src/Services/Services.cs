/*
 * Android data stores that read and write a company's services, its contacts and its text messages
 * in Cloud Firestore. The assembly attributes register them so shared code can resolve them
 * through Xamarin.Forms DependencyService. Every company-scoped path starts at
 * Companies/{MainCompanyID} of the signed-in user from BaseViewModel.Connection, so that
 * connection must be set before any call. Each write path queues its changes in a Firestore write
 * batch and commits them together. Reads go through the CacheStore helpers ExecuteQuerry,
 * RunQuerry and GetDocumentSnapshot, and extension methods turn snapshots into models. The
 * implemented operations run their bodies on the thread pool via Task.Run.
 */
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Droid.Services.CompanyServiceStore))]
[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Droid.Services.ClientStore))]
[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Droid.Services.MessageStore))]
namespace ScheduleUp.Droid.Services
{
    /// <summary>
    /// Stores the company's service catalogue in the Services subcollection under the current main
    /// company. Documents are keyed by Firestore auto-IDs, and those IDs are copied into
    /// CompanyService.Id.
    /// </summary>
    public class CompanyServiceStore : CacheStore, ICompanyServiceStore
    {
        /// <summary>
        /// Private field, "_needRefresh" is of type 'bool'
        /// </summary>
        private bool _needRefresh = true;

        /// <summary>
        /// Creates a new service document. Calling Document() with no argument builds a reference
        /// with a generated ID on the client before anything is written, so the ID is known in
        /// advance.
        /// </summary>
        public Task<bool> AddItemAsync(CompanyService item)
        {
            return Task.Run(() =>
            {
                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                Firebase.Firestore.DocumentReference compServiceRef =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                    .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}").Collection($"Services")
                    .Document();

                // Assigned before the write so the caller's object carries the new document ID
                // afterwards.
                item.Id = compServiceRef.Id;
                batchJob.Set(compServiceRef, item.toFirestoreCompanyService());
                batchJob.Commit();

                return true;
            });
        }

        /// <summary>
        /// Removes one service document by ID, using a batch that holds a single delete and is
        /// committed on its own.
        /// </summary>
        public Task<bool> DeleteItemAsync(string id)
        {
            return Task.Run(() =>
            {
                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                Firebase.Firestore.DocumentReference compServiceRef =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                    .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}").Collection($"Services")
                    .Document(id);
                batchJob.Delete(compServiceRef);

                batchJob.Commit();

                return true;
            });
        }

        public Task<CompanyService> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<CompanyService> GetItemAsync(Dictionary<string, object> filters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists every service of the current main company. The query and the caller's forceRefresh
        /// go to ExecuteQuerry, with the three nulls filling its remaining parameters. The
        /// resulting documents are converted and sorted by Description in ascending order.
        /// </summary>
        public Task<IEnumerable<CompanyService>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.Run(() => {

                Firebase.Firestore.Query compServiceQuerry =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                    .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}").Collection($"Services");

                Firebase.Firestore.QuerySnapshot compServiceSnapshot = ExecuteQuerry(
                    compServiceQuerry, forceRefresh, null, null, null);

                // ToList runs the conversion once, so the ordering below works on a fixed list
                // instead of re-running toCompanyService.
                IEnumerable<CompanyService> compServices =
                    compServiceSnapshot.Documents.Select(doc => doc.toCompanyService()).ToList();

                return compServices.OrderBy(a => a.Description).AsEnumerable();
            });
        }

        public Task<IEnumerable<CompanyService>> GetItemsAsync(Dictionary<string, object> filters, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Raises the _needRefresh flag on a pool thread. The returned task completes once the flag
        /// is set.
        /// </summary>
        public Task RefreshAsync()
        {
            return Task.Run(() => { _needRefresh = true; });
        }

        /// <summary>
        /// Writes the service under item.Id with Set, which replaces the whole stored document and
        /// creates it if no document has that ID.
        /// </summary>
        public Task<bool> UpdateItemAsync(CompanyService item)
        {
            return Task.Run(() =>
            {
                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                Firebase.Firestore.DocumentReference compServiceRef =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                    .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}").Collection($"Services")
                    .Document(item.Id);

                batchJob.Set(compServiceRef, item.toFirestoreCompanyService());
                batchJob.Commit();

                return true;
            });
        }

        public Task<bool> UpdateItemCollectionAsync(List<CompanyService> items)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Stores the company's contacts in the Contacts subcollection. Deleting or editing a contact
    /// also rewrites the client name and telephone copied onto that contact's appointments and
    /// touches the linked Messages documents. All of this happens inside one write batch, so the
    /// changes are applied together.
    /// </summary>
    public class ClientStore : CacheStore, IClientStore
    {
        /// <summary>
        /// Private field, "_needRefresh" is of type 'bool'
        /// </summary>
        private bool _needRefresh = true;

        /// <summary>
        /// Same pattern as service creation: an auto-ID reference supplies item.Id before the
        /// client is written with Set.
        /// </summary>
        public Task<bool> AddItemAsync(Client item)
        {
            return Task.Run(() =>
            {
                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                Firebase.Firestore.DocumentReference clientRef =
                        Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                        .Document(BaseViewModel.Connection.CurrentUser.MainCompanyID)
                        .Collection($"Contacts").Document();

                item.Id = clientRef.Id;

                batchJob.Set(clientRef, item.toFirestoreClient());
                batchJob.Commit();

                return true;
            });
        }

        /// <summary>
        /// Deletes a contact but keeps its appointments. Each appointment with this ClientID is
        /// anonymised, its reminder messages are deleted, and the contact document is removed last,
        /// all in one batch.
        /// </summary>
        public Task<bool> DeleteItemAsync(string id)
        {
            return Task.Run(() =>
            {
                Firebase.Firestore.Query aquerry =
                Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                .Collection($"Appointments");

                aquerry = aquerry.WhereEqualTo("ClientID", id);

                // Source.Server makes Firestore answer from the backend rather than the local
                // cache, so appointments created since the last sync are included.
                Firebase.Firestore.QuerySnapshot aSnapshot = RunQuerry(
                    aquerry, Firebase.Firestore.Source.Server, UseExtendedTimeout: false);

                //getting all item for the specified client
                List<Appointment> firestoreappointments =
                aSnapshot.Documents.Select(doc => doc.toAppointment()).ToList();

                Firebase.Firestore.DocumentReference clientRef =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                    .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                    .Collection($"Contacts").Document(id);

                //get client, to obtain hascode 
                Firebase.Firestore.DocumentSnapshot docSNapshot = GetDocumentSnapshot(clientRef);
                Client FCItem = docSNapshot.toClient();
                // Only the first eight characters go into the anonymous name; for example, a
                // stored HashCode of a1b2c3d4e5f6 gives a1b2c3d4. A HashCode shorter than eight
                // characters makes Substring throw ArgumentOutOfRangeException, which faults the
                // returned task before anything is committed.
                string hashCode = FCItem.HashCode.Substring(0, 8);

                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                foreach (Appointment appointment in firestoreappointments)
                {
                    //set cliet Name to be formerClient + HashCodeId
                    //Telephone set to be empty
                    string formerClientCode = ApplicationMessages.FormerClient + hashCode;
                    // Each appointment then shows the FormerClient resource text followed by those
                    // eight characters, so appointments of different former clients stay
                    // distinguishable.
                    appointment.ClientOrCompanyName = formerClientCode;
                    appointment.Telephone = "";

                    // Both message IDs are optional. A null ID means there is no message for that
                    // slot, so nothing is deleted for it.
                    if (appointment.FirstTextMessageID != null)
                    {
                        Firebase.Firestore.DocumentReference t1Ref =
                        Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Messages")
                        .Document($"{appointment.FirstTextMessageID}");

                        batchJob.Delete(t1Ref);
                    }

                    if (appointment.SecondTextMessageID != null)
                    {
                        Firebase.Firestore.DocumentReference t2Ref =
                        Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Messages")
                        .Document($"{appointment.SecondTextMessageID}");

                        batchJob.Delete(t2Ref);
                    }

                    Firebase.Firestore.DocumentReference docRef =
                        Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                        .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                        .Collection($"Appointments").Document(appointment.Id);

                    // Uses Update rather than Set: the appointment document must already exist,
                    // and only the fields produced by toFirestoreAppointment are written.
                    batchJob.Update(docRef, appointment.toFirestoreAppointment());
                }

                //remove the client itself
                batchJob.Delete(clientRef);
                // The contact delete and every appointment and message change are committed as one
                // atomic batch, so appointments are never left with the old name of a removed
                // contact.
                batchJob.Commit();
                
                return true;
            });
        }

        /// <summary>
        /// Returns the first contact matching all given filters, or null when none matches. Each
        /// key adds an equality clause, so the filters are combined with AND. With an empty
        /// dictionary, the whole Contacts collection is read and its first document returned.
        /// </summary>
        public Task<Client> GetItemAsync(Dictionary<string, object> filters)
        {
            return Task.Run(() => 
            {
                Firebase.Firestore.Query contactQuerry =
                Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                .Collection($"Contacts");

                // Only Email, TelephoneNumber, IsEmployee and BlockEmployeeAccess are accepted;
                // any other key throws ArgumentException before a query runs. String filters call
                // ToString, so a null value throws. The boolean filters need a boxed bool, or the
                // cast throws InvalidCastException.
                foreach (KeyValuePair<string, object> filter in filters)
                {
                    switch (filter.Key)
                    {
                        case nameof(Client.Email):
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;

                        case nameof(Client.TelephoneNumber):
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;

                        case nameof(Client.IsEmployee):
                            // Firestore's Java API compares against a Java Boolean object, so the
                            // C# bool is boxed through Boolean.ValueOf.
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, Java.Lang.Boolean.ValueOf((bool)filter.Value));
                            break;

                        case nameof(Client.BlockEmployeeAccess):
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, Java.Lang.Boolean.ValueOf((bool)filter.Value));
                            break;

                        default:
                            throw new ArgumentException("No such field in documents of type User: " + filter.Key);
                    }
                }

                Firebase.Firestore.QuerySnapshot contactSnapshot = RunQuerry(
                    contactQuerry, Firebase.Firestore.Source.Server, UseExtendedTimeout: false);

                //getting all item
                List<Client> firestoreclients =
                contactSnapshot.Documents.Select(doc => doc.toClient()).ToList();

                // With several matches, the first one in snapshot order wins, so a lookup by Email
                // or TelephoneNumber yields a single contact even when duplicates exist.
                if(firestoreclients.Count > 0)
                {
                    return firestoreclients[0];
                }
                else
                {
                    return null;
                }
                
            });
        }

        public Task<Client> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists every contact of the company, read through ExecuteQuerry with the caller's
        /// forceRefresh and sorted by ClientOrCompanyName.
        /// </summary>
        public Task<IEnumerable<Client>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.Run(() => {

                Firebase.Firestore.Query serviceProviderQuerry =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                    .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                    .Collection($"Contacts");

                Firebase.Firestore.QuerySnapshot appointmentSnapshot = ExecuteQuerry(
                    serviceProviderQuerry, forceRefresh, null, null, null);

                IEnumerable<Client> clients =
                    appointmentSnapshot.Documents.Select(doc => doc.toClient()).ToList();

                return clients.OrderBy(a => a.ClientOrCompanyName).AsEnumerable();
            });
        }

        /// <summary>
        /// Returns a filtered contact list. FirstName, LastName, TelephoneNumber and Email become
        /// string equality clauses, IsEmployee and BlockEmployeeAccess become Java Boolean clauses,
        /// and any other key throws ArgumentException.
        /// </summary>
        public Task<IEnumerable<Client>> GetItemsAsync(
            Dictionary<string, object> filters, bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                Firebase.Firestore.Query contactQuerry =
                Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                .Collection($"Contacts");

                // Records whether IsEmployee was requested. The flag is passed to ExecuteQuerry as
                // an extra argument and also drives the in-memory filter at the end.
                bool isEmployeeInFilters = false;
                foreach (KeyValuePair<string, object> filter in filters)
                {
                    switch (filter.Key)
                    {
                        case nameof(Client.FirstName):
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;

                        case nameof(Client.LastName):
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;

                        case nameof(Client.TelephoneNumber):
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;

                        case nameof(Client.Email):
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;

                        case nameof(Client.IsEmployee):
                            isEmployeeInFilters = true;
                            Java.Lang.Boolean isEmployeeValue;
                            // Picks the shared Java Boolean constants instead of Boolean.ValueOf;
                            // the equality clause receives the same value either way.
                            if ((bool)filter.Value)
                            {
                                isEmployeeValue = Java.Lang.Boolean.True;
                            }
                            else
                            {
                                isEmployeeValue = Java.Lang.Boolean.False;
                            }
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, isEmployeeValue);
                            break;

                        case nameof(Client.BlockEmployeeAccess):
                            Java.Lang.Boolean blockAccessValue;
                            if ((bool)filter.Value)
                            {
                                blockAccessValue = Java.Lang.Boolean.True;
                            }
                            else
                            {
                                blockAccessValue = Java.Lang.Boolean.False;
                            }
                            contactQuerry = contactQuerry.WhereEqualTo(filter.Key, blockAccessValue);
                            break;

                        default:
                            throw new ArgumentException("No such field in documents of type Client");

                    }
                }

                // Unlike GetItemAsync, this read goes through ExecuteQuerry with the caller's
                // forceRefresh instead of always asking the server.
                Firebase.Firestore.QuerySnapshot contactSnapshot = ExecuteQuerry(
                    contactQuerry, forceRefresh, null, null, null, isEmployeeInFilters);

                // When IsEmployee was not requested, the first operand of the Where is true, so
                // filters[IsEmployee] is never looked up and no KeyNotFoundException occurs. When
                // it was requested with true, five returned contacts with two employees yield
                // those two, sorted by name.
                IEnumerable<Client> clients =
                    contactSnapshot.Documents.Select(doc => doc.toClient()).ToList();

                // linq statements cant be translated to query instruction - had to filter the data after,
                // by the IsEmployee value asked for, if any
                return clients.Where(a => !isEmployeeInFilters || a.IsEmployee == (bool)filters[nameof(Client.IsEmployee)]).OrderBy(a => a.ClientOrCompanyName).AsEnumerable();
            });
        }

        /// <summary>
        /// Raises the flag the same way as the service store's RefreshAsync.
        /// </summary>
        public Task RefreshAsync()
        {
            return Task.Run(() => { _needRefresh = true; });
        }

        /// <summary>
        /// Saves an edited contact and spreads its new name and telephone. Every appointment with
        /// this ClientID gets both values copied, and every existing reminder message of those
        /// appointments gets the new telephone as its destination. The contact update is queued
        /// first, but nothing is written until the single Commit at the end.
        /// </summary>
        public Task<bool> UpdateItemAsync(Client item)
        {
            return Task.Run(() => {

                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                Firebase.Firestore.DocumentReference clientRef =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                    .Document(BaseViewModel.Connection.CurrentUser.MainCompanyID)
                    .Collection($"Contacts").Document(item.Id);

                // Update requires the contact document to exist already; new contacts go through
                // AddItemAsync.
                batchJob.Update(clientRef, item.toFirestoreClient());

                Firebase.Firestore.Query aquerry =
                Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                .Collection($"Appointments");

                aquerry = aquerry.WhereEqualTo("ClientID", item.Id);

                Firebase.Firestore.QuerySnapshot aSnapshot = RunQuerry(
                    aquerry, Firebase.Firestore.Source.Server, UseExtendedTimeout: false);

                //getting all item
                List<Appointment> firestoreappointments =
                aSnapshot.Documents.Select(doc => doc.toAppointment()).ToList();

                foreach (Appointment appointment in firestoreappointments)
                {
                    appointment.ClientOrCompanyName = item.ClientOrCompanyName;
                    appointment.Telephone = item.TelephoneNumber;

                    if (appointment.FirstTextMessageID != null)
                    {
                        Firebase.Firestore.DocumentReference t1Ref =
                            Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Messages")
                            .Document($"{appointment.FirstTextMessageID}");

                        // Each linked message is read on its own, so its stored content is kept
                        // and only the destination number changes.
                        Firebase.Firestore.DocumentSnapshot docSNapshot = GetDocumentSnapshot(t1Ref);

                        TextMessage firestoreMessage = docSNapshot.toTextMessage();

                        // When toTextMessage yields null, no update is queued for that message,
                        // and the appointment update still goes ahead.
                        if (firestoreMessage != null)
                        {
                            firestoreMessage.DestinationTelephoneNumber = item.TelephoneNumber;
                            batchJob.Update(t1Ref, firestoreMessage.toFirestoreTextMessage());
                        }
                    }

                    if (appointment.SecondTextMessageID != null)
                    {
                        Firebase.Firestore.DocumentReference t2Ref =
                        Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Messages")
                        .Document($"{appointment.SecondTextMessageID}");

                        Firebase.Firestore.DocumentSnapshot docSNapshot = GetDocumentSnapshot(t2Ref);

                        TextMessage firestoreMessage = docSNapshot.toTextMessage();

                        if (firestoreMessage != null)
                        {
                            firestoreMessage.DestinationTelephoneNumber = item.TelephoneNumber;
                            batchJob.Update(t2Ref, firestoreMessage.toFirestoreTextMessage());
                        }
                    }

                    Firebase.Firestore.DocumentReference docRef =
                        Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Companies")
                        .Document($"{BaseViewModel.Connection.CurrentUser.MainCompanyID}")
                        .Collection($"Appointments").Document(appointment.Id);

                    batchJob.Update(docRef, appointment.toFirestoreAppointment());
                }

                batchJob.Commit();

                return true;
            });
        }

        public Task<bool> UpdateItemCollectionAsync(List<Client> items)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes an employee's access to the current main company. It deletes the UserCompanies
        /// link in the employee's bound user account, when such a link exists. It also adds an
        /// announcement to that user's Announcements naming the company, with both writes in one
        /// batch.
        /// </summary>
        public Task<bool> DeleteEmployeeItemAsync(Client item, Company comp)
        {
            return Task.Run(() =>
            {
                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                Firebase.Firestore.Query queryfilter =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Users")
                    .Document($"{item.UserBindedToThisEmployee}").Collection($"UserCompanies");

                Firebase.Firestore.QuerySnapshot querySnapShot =
                RunQuerry(queryfilter, Firebase.Firestore.Source.Server, UseExtendedTimeout: false);

                List<LinkedCompany> linkedCompanies =
                querySnapShot.Documents.Select(doc => doc.toCompaniesID()).ToList();

                // Matches on the CompanyID field, because link documents carry their own IDs. The
                // matching document's Id is then used to build the reference to delete.
                LinkedCompany compDocToDelete = linkedCompanies.Where(
                    c => c.CompanyID == BaseViewModel.Connection.CurrentUser.MainCompanyID).FirstOrDefault();

                // No link to the current main company (already removed): there is none to delete.
                if (compDocToDelete != null)
                {
                    Firebase.Firestore.DocumentReference clientRef =
                        Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Users")
                        .Document($"{item.UserBindedToThisEmployee}").Collection($"UserCompanies")
                        .Document(compDocToDelete.Id);
                    batchJob.Delete(clientRef);
                }

                Firebase.Firestore.DocumentReference announcementRef =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Users")
                    .Document($"{item.UserBindedToThisEmployee}").Collection($"Announcements").Document();

                if (announcementRef is not null)
                {
                    Announcement announcementDoc = new Announcement();

                    // The resource text is a format string, and the company's ClientOrCompanyName
                    // fills its placeholder {0}.
                    announcementDoc.TextMessage =
                        string.Format(ApplicationMessages.Screen_Employee_OwnerExcludeEmployeeMessage,
                        comp.CompanyData.ClientOrCompanyName);

                    // Stores local device time, not UTC, as the announcement date.
                    announcementDoc.AnnouncementDateAdded = DateTime.Now;

                    batchJob.Set(announcementRef, announcementDoc.toFirestoreAnnouncement());   
                }

                // The announcement is queued whether or not a link was found, so the user is
                // notified in either case.
                batchJob.Commit();

                return true;
            });
        }
    }
    /// <summary>
    /// Reads and deletes documents of the top-level Messages collection, which is keyed by message
    /// ID rather than nested under a company.
    /// </summary>
    public class MessageStore : CacheStore, IMesageStore
    {
        public Task<bool> AddItemAsync(TextMessage item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes one message document by ID. This is the same collection the contact store clears
        /// when it anonymises appointments.
        /// </summary>
        public Task<bool> DeleteItemAsync(string id)
        {
            return Task.Run(() =>
            {
                var batchJob = Firebase.Firestore.FirebaseFirestore.Instance.Batch();

                Firebase.Firestore.DocumentReference messageRef =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Messages")
                    .Document(id);

                batchJob.Delete(messageRef);
                batchJob.Commit();

                return true;
            });
        }

        public Task<TextMessage> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<TextMessage> GetItemAsync(Dictionary<string, object> filters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the current user's messages whose AppointmentDate equals today's local midnight.
        /// For example, a call at 15:42 filters on 00:00 of the same day, so only documents storing
        /// exactly that instant match. A stored date with any other time of day is not returned.
        /// </summary>
        public Task<IEnumerable<TextMessage>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                DateTime dt = DateTime.Now;
                // Rebuilding from Year, Month and Day drops the time of day and keeps the local
                // date.
                DateTime datetimeFilter = new DateTime(dt.Year, dt.Month, dt.Day);

                // The equality clause takes a Java Date, so the midnight value is converted
                // through the extension method.
                Java.Util.Date javaDatet = datetimeFilter.toJavaDate();

                Firebase.Firestore.Query msgQuerry =
                    Firebase.Firestore.FirebaseFirestore.Instance.Collection($"Messages")
                    .WhereEqualTo("UserID", BaseViewModel.Connection.CurrentUser.ID)
                    .WhereEqualTo("AppointmentDate", javaDatet);

                Firebase.Firestore.QuerySnapshot msgSnapshot = ExecuteQuerry(
                    msgQuerry, forceRefresh, null, null, null);

                IEnumerable<TextMessage> messages =
                    msgSnapshot.Documents.Select(doc => doc.toTextMessage()).ToList();

                // Results come back in snapshot order, with no sorting.
                return messages.AsEnumerable();
            });
        }

        public Task<IEnumerable<TextMessage>> GetItemsAsync(Dictionary<string, object> filters, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task RefreshAsync()
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemAsync(TextMessage item)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemCollectionAsync(List<TextMessage> items)
        {
            throw new NotImplementedException();
        }
    }
}
