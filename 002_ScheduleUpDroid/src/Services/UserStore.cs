/*
 * Reads and writes user accounts in Cloud Firestore for the Android app, and is registered with
 * the Xamarin.Forms DependencyService as the IUserStore implementation. The implemented methods
 * each run their work inside Task.Run and query through RunQuerry with Source.Server. The writing
 * methods queue their changes in a WriteBatch and commit it, so the writes of one call are applied
 * together. Data lives under Users (with the UserCompanies, Announcements and PurchaseInfo
 * subcollections), Companies (with Contacts, Services and Appointments), Trials, Invites and
 * Licensing. Several methods read BaseViewModel.Connection.CurrentUser, so a signed-in user must
 * be set before they are called.
 */
using Firebase.Firestore;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.ViewModels;
using ScheduleUp.Utils;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models.Licensing;

[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Droid.Services.UserStore))]
namespace ScheduleUp.Droid.Services
{
    /// <summary>
    /// Provides user data from the store.
    /// </summary>
    public class UserStore : CacheStore, ScheduleUp.Services.IUserStore
    {
        public Task<bool> AddItemAsync(AuthenticatedUser item)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                if (item.IsTrialForFirstTime)
                {
                    // GetRemainningTrialDays later finds this record by querying Trials for an
                    // Email field equal to the user's HashCode.
                    DocumentReference trialDocument = FirebaseFirestore.Instance.Collection("Trials").Document();
                    batch.Set(trialDocument, item.toFirestoreUserHashCode());
                }

                DocumentReference document = FirebaseFirestore.Instance.Collection("Users").Document();
                batch.Set(document, item.toFirestoreUser());

                // ID must be set here, because the path of the announcement on the next statement
                // is built from it.
                item.ID = document.Id;

                DocumentReference announcementDocument = FirebaseFirestore.Instance.Collection("Users").Document(item.ID).Collection("Announcements").Document();

                if (announcementDocument != null)
                {
                    Announcement announcementItem = new Announcement();

                    // The message depends on TrialRemainingDays: a value of 5 gives the thanks
                    // text, while 0 or a negative count gives the expired-trial text.
                    if (item.TrialRemainingDays > 0)
                    {
                        announcementItem.TextMessage = ApplicationMessages.Screen_UserThanks;
                    } else
                    {
                        announcementItem.TextMessage = ApplicationMessages.Screen_UserTrialLicenseExpired;
                    }
                    
                    announcementItem.AnnouncementDateAdded = DateTime.Now;

                    batch.Set(announcementDocument, announcementItem.toFirestoreAnnouncement());
                }

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Deletes only the Users document. Firestore does not remove subcollections with their
        /// parent, so the documents in UserCompanies, Announcements and PurchaseInfo remain.
        /// </summary>
        public Task<bool> DeleteItemAsync(string id)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                DocumentReference document = FirebaseFirestore.Instance.Collection("Users").Document(id);
                batch.Delete(document);

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Loads the one user that matches the filters, then builds their usable company list. It
        /// runs the query (retrying once), chooses an account with GetUserAndTheirCompanies, splits
        /// the linked companies into available and blocked by their contact records, and points
        /// MainCompanyID at an available company, saving the user whenever the stored one is not
        /// available. Returns null when no user matches.
        /// </summary>
        public Task<AuthenticatedUser> GetItemAsync(Dictionary<string, object> filters)
        {
            return Task.Run(() =>
            {
                //This query filters the data using the parameter defined in the filters dictionary, with the Source.Server parameter
                //the system forces firebase API to fetch data from server each time.
                string Email = string.Empty;
                Query query = FirebaseFirestore.Instance.Collection("Users");

                // Each key adds an equality clause on the field of the same name. An unlisted key
                // throws ArgumentException, which faults the returned task. An empty dictionary
                // leaves the query as the whole Users collection, and a null value throws on
                // ToString.
                foreach (var filter in filters)
                {
                    switch (filter.Key)
                    {
                        case "Email":
                            query = query.WhereEqualTo(filter.Key, filter.Value.ToString());
                            // Email is kept only for the multiple-account log text built in
                            // GetUserAndTheirCompanies; without an Email filter, that text shows
                            // an empty address.
                            Email = filter.Value.ToString();
                            break;
                        case "FirstName":
                            query = query.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;
                        case "LastName":
                            query = query.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;
                        case "DisplayName":
                            query = query.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;
                        case "Picture":
                            query = query.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;
                        case "Token":
                            query = query.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;
                        default:
                            throw new ArgumentException("No such field in documents of type User: " + filter.Key);
                    }
                }

                QuerySnapshot myDocument = RunQuerry(query, Source.Server, true);
                List<AuthenticatedUser> users = myDocument.Documents.Select(doc => doc.toAuthenticatedUser()).ToList();

                // When the first server query yields no user, the same query runs once more before
                // the method gives up and returns null.
                if (users.Count == 0)
                {
                    myDocument = RunQuerry(query, Source.Server, true);
                    users = myDocument.Documents.Select(doc => doc.toAuthenticatedUser()).ToList();
                }

                if (users.Count == 0)
                {
                    return null;
                }

                (AuthenticatedUser user, List<LinkedCompany> companiesID) = GetUserAndTheirCompanies(Email, users);

                // Loads all the companies linked with this user, but them remove all the linked contacts which might be blocked
                List<LinkedCompany> AvailableCompanies = new List<LinkedCompany>();
                List<LinkedCompany> blockedCompanies = new List<LinkedCompany>();

                // An owner link, or one with no RemoteClientID, counts as available without a
                // lookup; a non-owner link is checked against its Contacts document. Example: one
                // owned link, one link to an unblocked contact and one to a blocked contact give
                // two available links and one blocked link.
                foreach (LinkedCompany linkedCompany in companiesID)
                {
                    if (!linkedCompany.IsOwner && linkedCompany.RemoteClientID != null && linkedCompany.RemoteClientID != string.Empty)
                    {
                        DocumentReference document = FirebaseFirestore.Instance.Collection("Companies").Document(linkedCompany.CompanyID).Collection("Contacts").Document(linkedCompany.RemoteClientID);
                        DocumentSnapshot snapshot = GetDocumentSnapshot(document);

                        // If the snapshot is null or empty, this means that this employee no longer exists and the link is corrupt
                        // as the linked employee does not exists.
                        if (snapshot != null && snapshot.Exists())
                        {
                            // A contact document that does not exist puts the link in neither
                            // list, so that company is simply absent from this load.
                            Client emp = snapshot.toClient();

                            if (!emp.BlockEmployeeAccess)
                            {
                                AvailableCompanies.Add(linkedCompany);
                            } else
                            {
                                blockedCompanies.Add(linkedCompany);
                            }
                        }
                    } else
                    {
                        AvailableCompanies.Add(linkedCompany);
                    }
                }

                // At this point we can check that our main company is valid
                bool mainCompanyIsValid = false;
                // The stored main company is kept only if it is among the available links, and its
                // currency is copied from that link.
                foreach (LinkedCompany linkedCompany in AvailableCompanies)
                {
                    if (user.MainCompanyID == linkedCompany.CompanyID)
                    {
                        mainCompanyIsValid = true;
                        user.MainCompanyCurrencyCode = linkedCompany.CompanyCurrency;
                        break;
                    }
                }

                // At this stage if the person has not blocked companies then the first company it's not valid
                if (!mainCompanyIsValid && AvailableCompanies.Count > 0)
                {
                    // Falls back to the first available link and saves the whole user document
                    // with Set, so the choice persists for later loads.
                    user.MainCompanyID = AvailableCompanies[0].CompanyID;
                    user.MainCompanyCurrencyCode = AvailableCompanies[0].CompanyCurrency;

                    WriteBatch batch = FirebaseFirestore.Instance.Batch();
                    DocumentReference document = FirebaseFirestore.Instance.Collection("Users").Document(user.ID);
                    batch.Set(document, user.toFirestoreUser());
                    batch.Commit();
                } else if (!mainCompanyIsValid && AvailableCompanies.Count == 0)
                {
                    // With no available company at all, MainCompanyID is cleared and saved the
                    // same way.
                    user.MainCompanyID = null;

                    WriteBatch batch = FirebaseFirestore.Instance.Batch();
                    DocumentReference document = FirebaseFirestore.Instance.Collection("Users").Document(user.ID);
                    batch.Set(document, user.toFirestoreUser());
                    batch.Commit();
                }

                // Companies receives only the available links; blocked ones are kept apart in
                // BlockedCompanies for the caller.
                user.Companies = AvailableCompanies;
                user.BlockedCompanies = blockedCompanies;

                return user;
            });
        }

        /// <summary>
        /// Chooses one account among the users found for an email and loads that account's
        /// UserCompanies links as LinkedCompany items. One user returns that user and their links.
        /// Several users return the account holding the most links and report the duplication to
        /// App Center. An empty list returns (null, null).
        /// </summary>
        private (AuthenticatedUser, List<LinkedCompany>) GetUserAndTheirCompanies(string email, List<AuthenticatedUser> users)
        {
            List<LinkedCompany> companiesID = null;
            AuthenticatedUser userToSend = null;
            // More than one acount for this email, which can only happen whe the user is using our provider (Firebase)

            if (users.Count > 1)
            {
                string body = "Mult usrs for: " + email + ".";
                // howManyUsersHaveComps only shapes the log text; howManyComp holds the best link
                // count seen so far.
                int howManyUsersHaveComps = 0;
                int howManyComp = 0;
                QuerySnapshot coldSnapshot = null;

                foreach (AuthenticatedUser user in users)
                {
                    Query comQuery = FirebaseFirestore.Instance.Collection("Users").Document(user.ID).Collection("UserCompanies");
                    var comSnapshots = RunQuerry(comQuery, Source.Server, true);
                    if (comSnapshots.Documents.Count > 0)
                    {
                        howManyUsersHaveComps += 1;
                        if (howManyUsersHaveComps > 1)
                        {
                            body += "More have comps.";
                        }
                    }

                    // The strict greater-than keeps the earlier account in list order on a tie.
                    // Example: counts 0, 2, 2 select the second account, and the third, being the
                    // second account with links, appends "More have comps." once.
                    if (comSnapshots.Documents.Count > howManyComp)
                    {
                        userToSend = user;
                        howManyComp = comSnapshots.Documents.Count;
                        coldSnapshot = comSnapshots;
                    }
                }

                companiesID = coldSnapshot?.Documents?.Select(doc => doc.toCompaniesID())?.ToList();

                // userToSend stays null only when no account has any links; then the account with
                // the earliest UserCreationDate is chosen with an empty list.
                if (userToSend == null)
                {
                    body += "None have comps.";

                    userToSend = users.OrderBy(user => user.UserCreationDate).First();
                    companiesID = new List<LinkedCompany>();
                }
                body += $"Chose usr on {userToSend.UserCreationDateTime:MM/dd/yy H:mm:ss fff}";
                // The duplicate is reported to App Center Crashes as a handled error carrying the
                // built body, and the login continues.
                Crashes.TrackError(new Authentication.MultipleAccountException(body, Environment.StackTrace), ErrorUtils.createCustomMessage("CustomErrorMessage", body));
            }
            else if (users.Count == 1)
            {
                Query comQuery = FirebaseFirestore.Instance.Collection("Users").Document(users.First().ID).Collection("UserCompanies");
                var comSnapshots = RunQuerry(comQuery, Source.Server, false);
                companiesID = comSnapshots.Documents.Select(doc => doc.toCompaniesID()).ToList();
                userToSend = users.First();
            }

            return (userToSend, companiesID);
        }

        /// <summary>
        /// Overwrites the whole Users document for item.ID with Set, which also creates the
        /// document if it does not exist.
        /// </summary>
        public Task<bool> UpdateItemAsync(AuthenticatedUser item)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                DocumentReference document = FirebaseFirestore.Instance.Collection("Users").Document(item.ID);
                batch.Set(document, item.toFirestoreUser());

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Links user to a company in one batch: either a new company they own (ExternalInvite
        /// null) or an existing company they join through an invite. Both paths add a Contacts
        /// record for the user as an employee, add a UserCompanies link, set MainCompanyID to that
        /// company and append the link to user.Companies in memory.
        /// </summary>
        public Task<bool> AddNewCompanyAndLinkItToTheUserCompanyAsync(AuthenticatedUser user, Company item, List<Company> oldCompanies)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                // Every company in oldCompanies is rewritten in full with Set in the same batch.
                foreach (Company company in oldCompanies)
                {
                    DocumentReference companyDocument = FirebaseFirestore.Instance.Collection("Companies").Document(company.Id);
                    batch.Set(companyDocument, company.toFirestoreCompanyData());
                }

                Client employee = new Client();

                employee.IsEmployee = true;
                employee.UserBindedToThisEmployee = user.ID;
                // An empty FirstName falls back to DefaultUserName; FirstName must not be null,
                // because its Length is read.
                employee.FirstName = user.FirstName.Length > 0 ? user.FirstName : ApplicationMessages.DefaultUserName;
                employee.LastName = user.LastName;
                employee.Email = user.Email;
                employee.TelephoneNumber = user.Telephone;
                employee.Address = user.Address;
                employee.Address2 = user.Address2;
                employee.HashCode = user.HashCode;

                // The company employee is a regular new company
                if (item.ExternalInvite == null)
                {
                    employee.IsEmployeeBasedOnCompanyOwner = true;

                    // Creating the new company and all the necessary objects
                    DocumentReference companyDocument = FirebaseFirestore.Instance.Collection("Companies").Document();
                    // Document() makes the auto id locally, so the owner contact and the link can
                    // refer to item.Id before Commit.
                    item.Id = companyDocument.Id;
                    batch.Set(companyDocument, item.toFirestoreCompanyData());

                    // Adding the company Client/Owner
                    DocumentReference OwnerDocument = FirebaseFirestore.Instance.Collection("Companies").Document(item.Id).Collection("Contacts").Document();
                    batch.Set(OwnerDocument, employee.toFirestoreClient());
                    // employee.Id is taken from the queued contact so that the LinkedCompany below
                    // points at this contact through RemoteClientID.
                    employee.Id = OwnerDocument.Id;

                    LinkedCompany companiesID = new LinkedCompany
                    {
                        CompanyID = item.Id,
                        IsOwner = true,
                        RemoteClientID = employee.Id,
                        CompanyCurrency = item.Currency
                    };

                    DocumentReference linkToClientDocument = FirebaseFirestore.Instance.Collection("Users").Document(user.ID).Collection("UserCompanies").Document();
                    companiesID.Id = linkToClientDocument.Id;
                    batch.Set(linkToClientDocument, companiesID.toFirestoreCompaniesID());

                    user.MainCompanyID = item.Id;
                    DocumentReference userDocument = FirebaseFirestore.Instance.Collection("Users").Document(user.ID);
                    // Update, unlike Set, changes only the listed fields and fails the whole batch
                    // at commit if the Users document does not exist.
                    batch.Update(userDocument, user.toFirestoreUser());

                    if (user.Companies == null)
                    {
                        user.Companies = new List<LinkedCompany>();
                    }
                    user.Companies.Add(companiesID);

                    // The sample service and test appointment are extras: any exception while
                    // building them, such as a missing current user, is swallowed and only those
                    // writes are skipped.
                    try
                    {
                        // The sample service is priced "100", has a 30-minute period, and is
                        // written under the company id held by
                        // BaseViewModel.Connection.CurrentUser.
                        CompanyService defaulService = new CompanyService
                        {
                            Price = "100",
                            Description = ApplicationMessages.DummyServiceDescription,
                            TimePeriod = new TimeSpan(0, 30, 0)
                        };

                        DocumentReference serviceDocument = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Services").Document();
                        batch.Set(serviceDocument, defaulService.toFirestoreCompanyService());
                    } catch
                    {

                    }

                    try
                    {
                        DateTime currentDate = DateTime.Now;

                        // The test appointment spans the current clock hour: at 14:37 it gets
                        // StartTime 14:00:00, StopTime 14:59:59, a one-hour duration and today's
                        // date.
                        Appointment appointment = new Appointment
                        {
                            AppointmentDate = currentDate.Date,
                            UserAssociatedWithEmployeeID = employee.UserBindedToThisEmployee,
                            EmployeeID = employee.Id,
                            StartTime = new TimeSpan(currentDate.Hour, 0, 0),
                            StopTime = new TimeSpan(currentDate.Hour, 59, 59),
                            ServiceTimeDuration = new TimeSpan(1, 0, 0),
                            ServiceDescription = ApplicationMessages.TestAppointmentMessage,
                            ClientOrCompanyName = employee.ClientOrCompanyName,
                            Price = "10"
                        };

                        DocumentReference serviceDocument = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments").Document();
                        appointment.Id = serviceDocument.Id;
                        batch.Set(serviceDocument, appointment.toFirestoreAppointment());
                    } catch
                    {

                    }
                }
                else
                {
                    // The company employee is from a invite
                    Query query = FirebaseFirestore.Instance.Collection("Companies").Document(item.ExternalInvite.CompanyId).Collection("Contacts");

                    // Matching on HashCode lets a user who once belonged to this company reuse
                    // their old contact document instead of getting a second one.
                    query = query.WhereEqualTo("HashCode", user.HashCode);
                    QuerySnapshot myDocument = RunQuerry(query, Source.Server, false);

                    // Only the first match is used when several contacts share the HashCode.
                    Client existingClient = myDocument.Documents.Select(doc => doc.toClient()).ToList().FirstOrDefault();

                    // The client we are looking for was previously in this company
                    if (existingClient != null)
                    {
                        DocumentReference companyDocument = FirebaseFirestore.Instance.Collection("Companies").Document(item.ExternalInvite.CompanyId).Collection("Contacts").Document(existingClient.Id);
                        employee.Id = companyDocument.Id;
                        // EmployeeLeft false marks the returning employee as active again; stored
                        // fields missing from the new mapping keep their values under Update.
                        employee.EmployeeLeft = false;

                        batch.Update(companyDocument, employee.toFirestoreClient());
                    }
                    else
                    {
                        DocumentReference companyDocument = FirebaseFirestore.Instance.Collection("Companies").Document(item.ExternalInvite.CompanyId).Collection("Contacts").Document();
                        batch.Set(companyDocument, employee.toFirestoreClient());
                        employee.Id = companyDocument.Id;
                    }

                    // Invite links are never owner links, so GetItemAsync checks this contact's
                    // BlockEmployeeAccess on every load.
                    LinkedCompany companiesID = new LinkedCompany
                    {
                        CompanyID = item.ExternalInvite.CompanyId,
                        IsOwner = false,
                        RemoteClientID = employee.Id,
                        CompanyCurrency = item.Currency
                    };

                    DocumentReference linkToClientDocument = FirebaseFirestore.Instance.Collection("Users").Document(user.ID).Collection("UserCompanies").Document();
                    companiesID.Id = linkToClientDocument.Id;
                    batch.Set(linkToClientDocument, companiesID.toFirestoreCompaniesID());

                    user.MainCompanyID = item.ExternalInvite.CompanyId;
                    DocumentReference userDocument = FirebaseFirestore.Instance.Collection("Users").Document(user.ID);
                    batch.Update(userDocument, user.toFirestoreUser());

                    if (user.Companies == null)
                    {
                        user.Companies = new List<LinkedCompany>();
                    }
                    user.Companies.Add(companiesID);
                }

                // if the company is accesied via a invite
                if (item.ExternalInvite != null && item.ExternalInvite.UserWhoCreatedTheInviteId != string.Empty)
                {
                    // The creator of the invite gets an announcement naming the new user's
                    // DisplayName; the check above skips this only when the creator id is the
                    // empty string.
                    DocumentReference announcementDocument = FirebaseFirestore.Instance.Collection("Users").Document(item.ExternalInvite.UserWhoCreatedTheInviteId).Collection("Announcements").Document();

                    if (announcementDocument != null)
                    {
                        Announcement announcementItem = new Announcement();

                        announcementItem.TextMessage = String.Format(ApplicationMessages.Screen_NewBusinesses_NewUserJoined, user.DisplayName);
                        announcementItem.AnnouncementDateAdded = DateTime.Now;

                        batch.Set(announcementDocument, announcementItem.toFirestoreAnnouncement());
                    }


                    // When the employee records are added we need to delete the Invite.
                    DocumentReference inviteDocument = FirebaseFirestore.Instance.Collection("Invites").Document(item.ExternalInvite.Id);
                    // Deleting the invite in the same batch means it is consumed only if the
                    // employee records are committed with it.
                    batch.Delete(inviteDocument);
                }

                // The current user's currency is set in memory from item.Currency before Commit,
                // on both paths.
                BaseViewModel.Connection.CurrentUser.MainCompanyCurrencyCode = item.Currency;

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Returns every PurchaseInfo document of the signed-in user as LicensePurchaseInfo, with
        /// no filter on purchase state; an empty collection gives an empty sequence.
        /// </summary>
        public Task<IEnumerable<LicensePurchaseInfo>> GetPaymentPendingTransactions()
        {
            return Task.Run(() =>
            {
                Query query = FirebaseFirestore.Instance.Collection("Users").Document(BaseViewModel.Connection.CurrentUser.ID).Collection("PurchaseInfo");

                var querySnapshot = RunQuerry(query, Source.Server, false);

                List<LicensePurchaseInfo> pendingInfo = querySnapshot.Documents.Select(doc => doc.toLicensePurchaseInfo()).ToList();

                return pendingInfo.AsEnumerable();
            });
        }

        /// <summary>
        /// Marks a pending purchase as a late payment being processed (PurchaseState 0,
        /// BlockAllEmployees true) and hands it to UpdateLicense for the current user. That state
        /// makes UpdateLicense extend the licence, update the existing PurchaseInfo document by its
        /// Id, delete open invites and add a Licensing record.
        /// </summary>
        public Task<bool> CompletePaymentPendingTransactions(LicensePurchaseInfo LicenseInfo)
        {
            return Task.Run(() =>
            {
                LicenseInfo.PurchaseState = 0;
                LicenseInfo.BlockAllEmployees = true;
                LicenseInfo.PurchaseStateInfo = StateOfThePurchase.ProcessinLatePayment;

                UpdateLicense(BaseViewModel.Connection.CurrentUser, LicenseInfo);

                return true;
            });
        }

        /// <summary>
        /// Removes the PurchaseInfo document named by LicenseInfo.Id and resets PurchaseState to 0
        /// on the passed object, which the caller still holds.
        /// </summary>
        public Task<bool> DeletePaymentPendingTransactions(LicensePurchaseInfo LicenseInfo)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                DocumentReference document = FirebaseFirestore.Instance.Collection("Users").Document(BaseViewModel.Connection.CurrentUser.ID).Collection("PurchaseInfo").Document(LicenseInfo.Id);
                batch.Delete(document);
                
                LicenseInfo.PurchaseState = 0;

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Applies a purchase to user.Licensing and records it, all in one batch. PurchaseStateInfo
        /// decides the work: Paid and ProcessinLatePayment change the licence, save the user and
        /// delete the open invites; NotPaidYet only stores the purchase. The PurchaseInfo and
        /// Licensing paths use the id of BaseViewModel.Connection.CurrentUser, while the user
        /// document written is user.ID.
        /// </summary>
        public Task<bool> UpdateLicense(AuthenticatedUser user, LicensePurchaseInfo info)
        {
            return Task.Run(() =>
            {
                List<Invite> invitesList = new List<Invite>();

                // Failures of the invite lookup are swallowed and leave the list empty, so they
                // mean no invites are deleted rather than a failed licence update.
                try
                {
                    Query invites = FirebaseFirestore.Instance.Collection("Invites");

                    invites = invites.WhereEqualTo("UserWhoCreatedTheInviteId", BaseViewModel.Connection.CurrentUser.ID);
                    // Only invites created by the signed-in user whose InviteExpiryDate is still
                    // in the future are collected, comparing against now as a Java date.
                    invites = invites.WhereGreaterThan("InviteExpiryDate", DateTime.Now.toJavaDate());

                    QuerySnapshot invitessnapshot = RunQuerry(invites, Source.Server, false);

                    invitesList = invitessnapshot.Documents.Select(doc => doc.toInvite()).ToList();
                }
                catch (Exception)
                {
                }

                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                if (info.PurchaseStateInfo == StateOfThePurchase.Paid || info.PurchaseStateInfo == StateOfThePurchase.ProcessinLatePayment)
                {

                    // A change of licence type, company count or employee count restarts the
                    // expiry from today. The same licence extends from today if it has already
                    // expired, or otherwise from the stored expiry. Example: the same licence
                    // expiring in 10 days with NewPeriodInMonths 1 ends one month plus 10 days
                    // from today.
                    if (user.Licensing.DatabaseLicenseType != info.DatabaseLicenseType || user.Licensing.DatabaseLicenseNumberOfCompanies != info.NumberOfCompanies || user.Licensing.DatabaseLicenseNumberOfEmployees != info.NumberOfEmployees)
                    {
                        user.Licensing.DatabaseLicenseType = info.DatabaseLicenseType;
                        user.Licensing.ExpiryDate = DateTime.Today.AddMonths(info.NewPeriodInMonths);
                    }
                    else if (user.Licensing.ExpiryDate < DateTime.Today)
                    {
                        user.Licensing.ExpiryDate = DateTime.Today.AddMonths(info.NewPeriodInMonths);
                    }
                    else 
                    {
                        user.Licensing.ExpiryDate = user.Licensing.ExpiryDate.AddMonths(info.NewPeriodInMonths);
                    }

                    // UserCheckDate follows the new expiry date.
                    user.UserCheckDate = user.Licensing.ExpiryDate;

                    user.Licensing.NumberOfCompanies = info.NumberOfCompanies;
                    user.Licensing.NumberOfEmployees = info.NumberOfEmployees;
                    // NumberOfServices is set to a fixed 300 whatever info holds.
                    user.Licensing.NumberOfServices = 300;
                    user.Licensing.DatabaseLicenseType = info.DatabaseLicenseType;

                    // The computed expiry and the numeric licence type are copied into info, so
                    // the PurchaseInfo record written below carries them.
                    info.ExpiryComputedDate = user.Licensing.ExpiryDate;
                    info.LicenseType = (int)info.DatabaseLicenseType;
                }

                // Paid and NotPaidYet add a new PurchaseInfo document. ProcessinLatePayment
                // updates the existing one by info.Id, so that Id must name a document that
                // exists.
                if (info.PurchaseStateInfo == StateOfThePurchase.Paid || info.PurchaseStateInfo == StateOfThePurchase.NotPaidYet)
                {
                    DocumentReference trialDocument = FirebaseFirestore.Instance.Collection("Users").Document(BaseViewModel.Connection.CurrentUser.ID).Collection("PurchaseInfo").Document();
                    batch.Set(trialDocument, info.toFirestoreLicensePurchaseInfo());
                }
                else if (info.PurchaseStateInfo == StateOfThePurchase.ProcessinLatePayment)
                {
                    DocumentReference trialDocument = FirebaseFirestore.Instance.Collection("Users").Document(BaseViewModel.Connection.CurrentUser.ID).Collection("PurchaseInfo").Document(info.Id);
                    batch.Update(trialDocument, info.toFirestoreLicensePurchaseInfo());
                }

                // Only a paid or late-payment purchase saves the user and deletes the collected
                // invites; NotPaidYet leaves both untouched.
                if (info.PurchaseStateInfo == StateOfThePurchase.Paid || info.PurchaseStateInfo == StateOfThePurchase.ProcessinLatePayment)
                {
                    DocumentReference userDocument = FirebaseFirestore.Instance.Collection("Users").Document(user.ID);
                    batch.Set(userDocument, user.toFirestoreUser());

                    foreach (Invite invite in invitesList)
                    {
                        DocumentReference inviteRef = FirebaseFirestore.Instance.Collection("Invites").Document(invite.Id);
                        batch.Delete(inviteRef);
                    }

                    // With BlockAllEmployees set, a Licensing document carrying the current user's
                    // id is added.
                    if (info.BlockAllEmployees)
                    {
                        DocumentReference LicensingReference = FirebaseFirestore.Instance.Collection("Licensing").Document();

                        if (LicensingReference != null)
                        {
                            LicensingItem licensingItem = new LicensingItem();

                            licensingItem.userID = BaseViewModel.Connection.CurrentUser.ID;

                            batch.Set(LicensingReference, licensingItem.toFirestoreLicensingItem());
                        }
                    }
                }

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Resolves the Firebase Dynamic Link from the intent stored on MainActivity and returns
        /// its inviteId query parameter. Returns null when there is no link, no such parameter, or
        /// any error.
        /// </summary>
        public Task<string> GetIntentData()
        {
            return Task.Run(() =>
            {
                try
                {
                    // TasksClass.Await blocks this worker thread until the Play services task
                    // completes, which is why the call sits inside Task.Run.
                    var data = Android.Gms.Tasks.TasksClass.Await(Firebase.DynamicLinks.FirebaseDynamicLinks.Instance.GetDynamicLink(MainActivity._mainIntent)) as Firebase.DynamicLinks.PendingDynamicLinkData;
                    // Clearing the stored intent after a successful read means a later call finds
                    // no link there; after an exception the intent stays set.
                    MainActivity._mainIntent = null;
                    
                    if (data == null)
                    {
                        return null;
                    }

                    string result = data.Link.GetQueryParameter("inviteId");
                    return result;
                } catch
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// Builds the share link string from the configured dynamic link, website URL, CrewID and
        /// package name. Example: CrewID abc gives
        /// DynamicLink/?link=WebsiteURL?crew=abc&amp;apn=PackageName.
        /// </summary>
        public Task<string> GenerateIntentData(string CrewID)
        {
            return Task.Run(() =>
            {
                string link = $"{BaseViewModel.DynamicLink}/?link={BaseViewModel.WebsiteURL}?crew={CrewID}&apn={BaseViewModel.PackageName}";

                return link;
            });
        }

        /// <summary>
        /// Any failure reading the Announcements subcollection returns an empty list, so an error
        /// looks the same to callers as having no announcements.
        /// </summary>
        public Task<List<Announcement>> GetAnnouncementsAsync(AuthenticatedUser user)
        {
            return Task.Run(() =>
            {
                try
                {
                    Query announcements = FirebaseFirestore.Instance.Collection("Users").Document(user.ID).Collection("Announcements");

                    var querySnapshot = RunQuerry(announcements, Source.Server, false);

                    var result = querySnapshot.Documents.Select(doc => doc.toAnnouncement()).ToList();

                    return result;
                }
                catch
                {
                    return new List<Announcement>();
                }
            });
        }

        /// <summary>
        /// Looks up the user's Trials record by HashCode and returns the remaining trial days. The
        /// bool is true only when no record matches, and then the count is the default
        /// BaseViewModel.TrialDays.
        /// </summary>
        public Task<KeyValuePair<bool, int>> GetRemainningTrialDays(AuthenticatedUser user)
        {
            return Task.Run(() =>
            {
                KeyValuePair<bool, int> remaining = new KeyValuePair<bool, int>();

                Query trials = FirebaseFirestore.Instance.Collection("Trials");
                trials = trials.WhereEqualTo("Email", user.HashCode);

                QuerySnapshot querySnapshot = RunQuerry(trials, Source.Server, false);

                List<TrialPeriod> itemList = querySnapshot.Documents.Select(doc => doc.toTrialPeriod()).ToList();

                if (itemList.Count > 0)
                {
                    // Days are rounded to the nearest whole day: an end 3.4 days away gives 3, 2.5
                    // gives 2 because Math.Round rounds halves to even, and an end in the past
                    // gives a negative count.
                    int computedDaysRemaining = Convert.ToInt32(Math.Round((itemList.First().TrialPeriodEnds - DateTime.Today).TotalDays));
                    return new KeyValuePair<bool, int>(false, computedDaysRemaining);
                }

                return new KeyValuePair<bool, int>(true, BaseViewModel.TrialDays);
            });
        }

        /// <summary>
        /// Deletes each listed announcement under the user by its Id; an empty list commits an
        /// empty batch.
        /// </summary>
        public Task<bool> DeleteAnnouncementsAsync(AuthenticatedUser user, List<Announcement> announcements)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                foreach (Announcement item in announcements)
                {
                    DocumentReference document = FirebaseFirestore.Instance.Collection("Users").Document(user.ID).Collection("Announcements").Document(item.Id);
                    batch.Delete(document);
                }

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Updates the user document, then copies name, phone and address onto the contact record
        /// in every company of AllCompanies, so each company sees the new details. Email is not
        /// copied to the contacts.
        /// </summary>
        public Task<bool> UpdateUserProfileInfo(AuthenticatedUser user)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                DocumentReference userDocument = FirebaseFirestore.Instance.Collection("Users").Document(user.ID);
                batch.Update(userDocument, user.toFirestoreUser());

                foreach(LinkedCompany company in user.AllCompanies)
                {
                    DocumentReference document = FirebaseFirestore.Instance.Collection("Companies").Document(company.CompanyID).Collection("Contacts").Document(company.RemoteClientID);
                    // Each contact is read one by one before the batch commits, so n linked
                    // companies cost n reads.
                    DocumentSnapshot snapshot = GetDocumentSnapshot(document);
                    Client favouriteClieny = snapshot.toClient();
                    // The contact no longer exists: a corrupt link, with no record to update.
                    if (favouriteClieny == null)
                        continue;

                    favouriteClieny.FirstName = user.FirstName;
                    favouriteClieny.LastName = user.LastName;
                    favouriteClieny.TelephoneNumber = user.Telephone;
                    favouriteClieny.Address = user.Address;
                    favouriteClieny.Address2 = user.Address2;

                    batch.Update(document, favouriteClieny.toFirestoreClient());
                }

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// Writes the whole toFirestoreUser mapping with Update. Nothing here changes the login
        /// date, so the caller must set it on user first.
        /// </summary>
        public Task<bool> UpdateLastLoginDate(AuthenticatedUser user)
        {
            return Task.Run(() =>
            {
                WriteBatch batch = FirebaseFirestore.Instance.Batch();

                DocumentReference userDocument = FirebaseFirestore.Instance.Collection("Users").Document(user.ID);
                batch.Update(userDocument, user.toFirestoreUser());

                batch.Commit();

                return true;
            });
        }

        /// <summary>
        /// These members throw NotImplementedException directly rather than inside a task, so
        /// callers get the exception at the call itself, not when awaiting.
        /// </summary>
        public Task<bool> DeleteLinkedCompanyAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<AuthenticatedUser> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<AuthenticatedUser>> GetItemsAsync(bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<AuthenticatedUser>> GetItemsAsync(Dictionary<string, object> filters, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task RefreshAsync()
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemCollectionAsync(List<AuthenticatedUser> items)
        {
            throw new NotImplementedException();
        }
    }
}
