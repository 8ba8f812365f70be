/*
 * Maps the app's models to Firestore field maps and back on Android. Each writer builds a
 * JavaDictionary keyed by property names and nests licensing, company data and appointment
 * snapshots as inner maps or lists. Each reader takes snapshot.Data and reads every field through
 * the private getters at the end, which turn a missing or wrongly typed field into null, false, 0
 * or default(DateTime) instead of throwing. toJavaDate and getDate are inverse conversions over
 * milliseconds since the Unix epoch. Only toClient, toTextMessage, toInvite and toCompanyData
 * check for a null or nonexistent snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Firebase.Firestore;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Models.Licensing;

namespace ScheduleUp.Droid.Extensions
{
    /// <summary>
    /// Converts the models to Firestore documents and back. Fields are named after the model properties (the
    /// stores query them by these names); enums are stored as numbers, decimals as doubles, dates as
    /// Java dates and time spans as ticks. The model's id is written too; readers take it from the snapshot.
    /// </summary>
    public static class FirestoreConverters
    {
        #region To Firestore

        /// <summary>
        /// The enum is written as a long so that getLong can read it back, and Picture is written
        /// as its Uri string, which toAuthenticatedUser turns back into a Uri. A null Licensing or
        /// Picture is written as a null field.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreUser(this AuthenticatedUser item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.ID), item.ID },
                { nameof(item.FirstName), item.FirstName },
                { nameof(item.LastName), item.LastName },
                { nameof(item.DisplayName), item.DisplayName },
                { nameof(item.Email), item.Email },
                { nameof(item.Telephone), item.Telephone },
                { nameof(item.Address), item.Address },
                { nameof(item.Address2), item.Address2 },
                { nameof(item.MessageForAppointmentConfirmation), item.MessageForAppointmentConfirmation },
                { nameof(item.MessageForAppointmentReminder), item.MessageForAppointmentReminder },
                { nameof(item.MessageForAppointmentCancelation), item.MessageForAppointmentCancelation },
                { nameof(item.Picture), item.Picture?.ToString() },
                { nameof(item.Token), item.Token },
                { nameof(item.MainCompanyID), item.MainCompanyID },
                { nameof(item.MainCompanyCurrencyCode), item.MainCompanyCurrencyCode },
                { nameof(item.DefaultLanguage), item.DefaultLanguage },
                { nameof(item.HashCode), item.HashCode },
                { nameof(item.UserCreationDate), item.UserCreationDate.toJavaDate() },
                { nameof(item.UserCreationDateTime), item.UserCreationDateTime.toJavaDate() },
                { nameof(item.UserCheckDate), item.UserCheckDate.toJavaDate() },
                { nameof(item.UserLicenseExtensionDate), item.UserLicenseExtensionDate.toJavaDate() },
                { nameof(item.LastConnectedDate), item.LastConnectedDate.toJavaDate() },
                { nameof(item.IsServiceRunning), item.IsServiceRunning },
                { nameof(item.IsSendSMSInRoaming), item.IsSendSMSInRoaming },
                { nameof(item.AuthenticationType), (long)item.AuthenticationType },
                { nameof(item.Licensing), item.Licensing?.toFirestoreLicensingInfo() }
            };
        }

        /// <summary>
        /// Reachable only through toFirestoreUser. toAuthenticatedUser reads the companies and
        /// employees keys back into NumberOfCompanies and NumberOfEmployees, while
        /// CacheResetInterval and NumberOfServices go out and come back under the same property.
        /// </summary>
        private static JavaDictionary<string, Java.Lang.Object> toFirestoreLicensingInfo(this LicensingInfo item)
        {
            // The stored limits, not the ones an expired licence falls back to.
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.CacheResetInterval), item.CacheResetInterval },
                { nameof(item.NumberOfCompanies), item.DatabaseLicenseNumberOfCompanies },
                { nameof(item.NumberOfEmployees), item.DatabaseLicenseNumberOfEmployees },
                { nameof(item.NumberOfServices), item.NumberOfServices },
                { nameof(item.ExpiryDate), item.ExpiryDate.toJavaDate() },
                { nameof(item.DatabaseLicenseType), (long)item.DatabaseLicenseType }
            };
        }

        /// <summary>
        /// Also used for the nested CompanyData map of a company. When that map is read back it
        /// gets the company document's id, not the Id stored inside it.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreClient(this Client item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.FirstName), item.FirstName },
                { nameof(item.LastName), item.LastName },
                { nameof(item.Type), (long)item.Type },
                { nameof(item.TelephoneNumber), item.TelephoneNumber },
                { nameof(item.Email), item.Email },
                { nameof(item.Address), item.Address },
                { nameof(item.Address2), item.Address2 },
                { nameof(item.HashCode), item.HashCode },
                { nameof(item.UserWhoOwnsTheClientID), item.UserWhoOwnsTheClientID },
                { nameof(item.UserBindedToThisEmployee), item.UserBindedToThisEmployee },
                { nameof(item.InviteCode), item.InviteCode },
                { nameof(item.IsDeepLink), item.IsDeepLink },
                { nameof(item.IsEmployee), item.IsEmployee },
                { nameof(item.EmployeeLeft), item.EmployeeLeft },
                { nameof(item.BlockEmployeeAccess), item.BlockEmployeeAccess },
                { nameof(item.IsEmployeeBasedOnCompanyOwner), item.IsEmployeeBasedOnCompanyOwner }
            };
        }

        /// <summary>
        /// Times are stored as TimeSpan ticks of 100 ns, so 09:30 is written as 342,000,000,000.
        /// Price and AmountPaid go out as they are and are read back as strings. A null snapshot
        /// list is written as a null field; otherwise each item becomes a map of date, price and
        /// amount paid.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreAppointment(this Appointment item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.EmployeeID), item.EmployeeID },
                { nameof(item.UserAssociatedWithEmployeeID), item.UserAssociatedWithEmployeeID },
                { nameof(item.ClientID), item.ClientID },
                { nameof(item.ClientOrCompanyName), item.ClientOrCompanyName },
                { nameof(item.Telephone), item.Telephone },
                { nameof(item.AppointmentDate), item.AppointmentDate.toJavaDate() },
                { nameof(item.StartTime), item.StartTime.Ticks },
                { nameof(item.StopTime), item.StopTime.Ticks },
                { nameof(item.ServiceTimeDuration), item.ServiceTimeDuration.Ticks },
                { nameof(item.ServiceDescription), item.ServiceDescription },
                { nameof(item.Price), item.Price },
                { nameof(item.AmountPaid), item.AmountPaid },
                { nameof(item.FirstTextMessageID), item.FirstTextMessageID },
                { nameof(item.SecondTextMessageID), item.SecondTextMessageID },
                { nameof(item.IsHoliday), item.IsHoliday },
                { nameof(item.HolidayEndDate), item.HolidayEndDate.toJavaDate() },
                { nameof(item.IsRecursive), item.IsRecursive },
                { nameof(item.RepetitionInterval), item.RepetitionInterval },
                { nameof(item.SelectedRepetitonTypeIndex), item.SelectedRepetitonTypeIndex },
                { nameof(item.AppointmentsSnapshots), item.AppointmentsSnapshots == null ? null :
                    new JavaList<Java.Lang.Object>(item.AppointmentsSnapshots.Select(snapshot => new JavaDictionary<string, Java.Lang.Object>
                    {
                        { nameof(snapshot.AppointmentDate), snapshot.AppointmentDate.toJavaDate() },
                        { nameof(snapshot.Price), snapshot.Price },
                        { nameof(snapshot.AmountPaid), snapshot.AmountPaid }
                    })) }
            };
        }

        /// <summary>
        /// MessageType is written as a long, and toTextMessage casts it back from getLong.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreTextMessage(this TextMessage item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.DestinationTelephoneNumber), item.DestinationTelephoneNumber },
                { nameof(item.MessageText), item.MessageText },
                // Messages are looked up by the day they are due (equal to that day's midnight).
                { nameof(item.AppointmentDate), item.AppointmentDate.Date.toJavaDate() },
                { nameof(item.UserID), item.UserID },
                { nameof(item.CompanyID), item.CompanyID },
                { nameof(item.EmployeeName), item.EmployeeName },
                { nameof(item.EmployeeTelephone), item.EmployeeTelephone },
                { nameof(item.ClientName), item.ClientName },
                { nameof(item.MessageType), (long)item.MessageType }
            };
        }

        /// <summary>
        /// The decimal value is written as a double and toLicensePurchaseInfo casts it back, so the
        /// round trip has double precision. The int fields are read back through getLong.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreLicensePurchaseInfo(this LicensePurchaseInfo item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.LicenseValue), (double)item.LicenseValue },
                { nameof(item.CurrencyCode), item.CurrencyCode },
                { nameof(item.PurchaseId), item.PurchaseId },
                { nameof(item.PurchaseState), item.PurchaseState },
                { nameof(item.PurchaseToken), item.PurchaseToken },
                { nameof(item.PurchaseDate), item.PurchaseDate.toJavaDate() },
                { nameof(item.NewPeriodInMonths), item.NewPeriodInMonths },
                { nameof(item.DatabaseLicenseType), (long)item.DatabaseLicenseType },
                { nameof(item.ExpiryComputedDate), item.ExpiryComputedDate.toJavaDate() },
                { nameof(item.LicenseType), item.LicenseType },
                { nameof(item.NumberOfCompanies), item.NumberOfCompanies },
                { nameof(item.NumberOfEmployees), item.NumberOfEmployees },
                { nameof(item.BlockAllEmployees), item.BlockAllEmployees },
                { nameof(item.PurchaseStateInfo), (long)item.PurchaseStateInfo }
            };
        }

        /// <summary>
        /// IsOwnersCompany and IsMainCompany are not written; toCompanyData works them out again
        /// from Owner, the document id and the ids its caller passes in.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreCompanyData(this Company item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.Owner), item.Owner },
                { nameof(item.Currency), item.Currency },
                { nameof(item.CompanyData), item.CompanyData?.toFirestoreClient() }
            };
        }

        /// <summary>
        /// TimePeriod is stored as ticks; e.g. 45 minutes is written as 27,000,000,000.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreCompanyService(this CompanyService item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.Description), item.Description },
                { nameof(item.TimePeriod), item.TimePeriod.Ticks },
                { nameof(item.Price), item.Price }
            };
        }

        public static JavaDictionary<string, Java.Lang.Object> toFirestoreAnnouncement(this Announcement item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.TextMessage), item.TextMessage },
                { nameof(item.AnnouncementDateAdded), item.AnnouncementDateAdded.toJavaDate() }
            };
        }

        /// <summary>
        /// The reader that matches this writer is toCompaniesID, which takes Id from the snapshot.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreCompaniesID(this LinkedCompany item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.CompanyID), item.CompanyID },
                { nameof(item.CompanyCurrency), item.CompanyCurrency },
                { nameof(item.IsOwner), item.IsOwner },
                { nameof(item.RemoteClientID), item.RemoteClientID }
            };
        }

        public static JavaDictionary<string, Java.Lang.Object> toFirestoreInvite(this Invite item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.CompanyId), item.CompanyId },
                { nameof(item.UserWhoCreatedTheInviteId), item.UserWhoCreatedTheInviteId },
                { nameof(item.InviteExpiryDate), item.InviteExpiryDate.toJavaDate() }
            };
        }

        public static JavaDictionary<string, Java.Lang.Object> toFirestoreUserToDelete(this UserToDelete item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.Email), item.Email },
                { nameof(item.DeletionRequestDate), item.DeletionRequestDate.toJavaDate() },
                { nameof(item.FirebaseAccountDeleted), item.FirebaseAccountDeleted }
            };
        }

        /// <summary>
        /// Writes only the two ids; none of the readers shown here reads this map back.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreLicensingItem(this LicensingItem item)
        {
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { nameof(item.Id), item.Id },
                { nameof(item.userID), item.userID }
            };
        }

        /// <summary>
        /// The Trials document of a user: the hash of the account, kept under "Email", and the day the trial ends.
        /// </summary>
        public static JavaDictionary<string, Java.Lang.Object> toFirestoreUserHashCode(this AuthenticatedUser item)
        {
            // Item.Licensing is read without a null check, so it must be set. toTrialPeriod reads
            // the "Email" field back into HashCode.
            return new JavaDictionary<string, Java.Lang.Object>
            {
                { "Email", item.HashCode },
                { nameof(TrialPeriod.TrialPeriodEnds), item.Licensing.ExpiryDate.toJavaDate() }
            };
        }

        /// <summary>
        /// Converts to UTC first; ToUniversalTime treats an Unspecified kind as local. It then
        /// counts whole milliseconds from the epoch, so 1970-01-01 00:00:01 UTC becomes 1000. A
        /// date before 1970, including default(DateTime), gives a negative count and is still
        /// written as a date, not null.
        /// </summary>
        public static Java.Util.Date toJavaDate(this DateTime dateTime)
        {
            return new Java.Util.Date((dateTime.ToUniversalTime().Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond);
        }

        #endregion

        #region From Firestore

        public static Client toClient(this DocumentSnapshot snapshot)
        {
            // A null or nonexistent snapshot gives null rather than an empty Client.
            return snapshot != null && snapshot.Exists() ? snapshot.Data.toClient(snapshot.Id) : null;
        }

        /// <summary>
        /// The id comes from the caller, not from the data, so any stored Id field is ignored.
        /// </summary>
        private static Client toClient(this IDictionary<string, Java.Lang.Object> data, string id)
        {
            return new Client
            {
                Id = id,
                FirstName = data.getString(nameof(Client.FirstName)),
                LastName = data.getString(nameof(Client.LastName)),
                Type = (ClientType)data.getLong(nameof(Client.Type)),
                TelephoneNumber = data.getString(nameof(Client.TelephoneNumber)),
                Email = data.getString(nameof(Client.Email)),
                Address = data.getString(nameof(Client.Address)),
                Address2 = data.getString(nameof(Client.Address2)),
                HashCode = data.getString(nameof(Client.HashCode)),
                UserWhoOwnsTheClientID = data.getString(nameof(Client.UserWhoOwnsTheClientID)),
                UserBindedToThisEmployee = data.getString(nameof(Client.UserBindedToThisEmployee)),
                InviteCode = data.getString(nameof(Client.InviteCode)),
                IsDeepLink = data.getBoolean(nameof(Client.IsDeepLink)),
                IsEmployee = data.getBoolean(nameof(Client.IsEmployee)),
                EmployeeLeft = data.getBoolean(nameof(Client.EmployeeLeft)),
                BlockEmployeeAccess = data.getBoolean(nameof(Client.BlockEmployeeAccess)),
                IsEmployeeBasedOnCompanyOwner = data.getBoolean(nameof(Client.IsEmployeeBasedOnCompanyOwner))
            };
        }

        /// <summary>
        /// AppointmentDate comes back as local time from the UTC instant; the writer stored the
        /// day's midnight.
        /// </summary>
        public static TextMessage toTextMessage(this DocumentSnapshot snapshot)
        {
            if (snapshot == null || !snapshot.Exists())
            {
                return null;
            }

            var data = snapshot.Data;
            return new TextMessage
            {
                Id = snapshot.Id,
                DestinationTelephoneNumber = data.getString(nameof(TextMessage.DestinationTelephoneNumber)),
                MessageText = data.getString(nameof(TextMessage.MessageText)),
                AppointmentDate = data.getDate(nameof(TextMessage.AppointmentDate)),
                UserID = data.getString(nameof(TextMessage.UserID)),
                CompanyID = data.getString(nameof(TextMessage.CompanyID)),
                EmployeeName = data.getString(nameof(TextMessage.EmployeeName)),
                EmployeeTelephone = data.getString(nameof(TextMessage.EmployeeTelephone)),
                ClientName = data.getString(nameof(TextMessage.ClientName)),
                MessageType = (MessageType)data.getLong(nameof(TextMessage.MessageType))
            };
        }

        /// <summary>
        /// No null or existence check: a null snapshot throws, and a snapshot with no data gives an
        /// Appointment with only its Id and default fields.
        /// </summary>
        public static Appointment toAppointment(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            var appointment = new Appointment
            {
                Id = snapshot.Id,
                EmployeeID = data.getString(nameof(Appointment.EmployeeID)),
                UserAssociatedWithEmployeeID = data.getString(nameof(Appointment.UserAssociatedWithEmployeeID)),
                ClientID = data.getString(nameof(Appointment.ClientID)),
                ClientOrCompanyName = data.getString(nameof(Appointment.ClientOrCompanyName)),
                Telephone = data.getString(nameof(Appointment.Telephone)),
                AppointmentDate = data.getDate(nameof(Appointment.AppointmentDate)),
                ServiceTimeDuration = new TimeSpan(data.getLong(nameof(Appointment.ServiceTimeDuration))),
                ServiceDescription = data.getString(nameof(Appointment.ServiceDescription)),
                Price = data.getString(nameof(Appointment.Price)),
                AmountPaid = data.getString(nameof(Appointment.AmountPaid)),
                FirstTextMessageID = data.getString(nameof(Appointment.FirstTextMessageID)),
                SecondTextMessageID = data.getString(nameof(Appointment.SecondTextMessageID)),
                IsHoliday = data.getBoolean(nameof(Appointment.IsHoliday)),
                HolidayEndDate = data.getDate(nameof(Appointment.HolidayEndDate)),
                IsRecursive = data.getBoolean(nameof(Appointment.IsRecursive)),
                RepetitionInterval = data.getString(nameof(Appointment.RepetitionInterval)),
                SelectedRepetitonTypeIndex = (int)data.getLong(nameof(Appointment.SelectedRepetitonTypeIndex))
            };

            // StopTime's setter derives TimeDuration from the start time, so the start goes first.
            appointment.StartTime = new TimeSpan(data.getLong(nameof(Appointment.StartTime)));
            appointment.StopTime = new TimeSpan(data.getLong(nameof(Appointment.StopTime)));

            // Only when the stored value can be enumerated as Java objects; otherwise
            // AppointmentsSnapshots keeps whatever the constructor set. Elements that are not maps
            // are skipped by OfType.
            if (data.getValue(nameof(Appointment.AppointmentsSnapshots)) is IEnumerable<Java.Lang.Object> snapshots)
            {
                appointment.AppointmentsSnapshots = snapshots.OfType<IDictionary<string, Java.Lang.Object>>().Select(s => new AppointmentSnapshot
                {
                    AppointmentDate = s.getDate(nameof(AppointmentSnapshot.AppointmentDate)),
                    Price = s.getString(nameof(AppointmentSnapshot.Price)),
                    AmountPaid = s.getString(nameof(AppointmentSnapshot.AmountPaid))
                }).ToList();
            }

            return appointment;
        }

        /// <summary>
        /// Like the other readers without a check, this one needs a non-null snapshot.
        /// </summary>
        public static LinkedCompany toCompaniesID(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            return new LinkedCompany
            {
                Id = snapshot.Id,
                CompanyID = data.getString(nameof(LinkedCompany.CompanyID)),
                CompanyCurrency = data.getString(nameof(LinkedCompany.CompanyCurrency)),
                IsOwner = data.getBoolean(nameof(LinkedCompany.IsOwner)),
                RemoteClientID = data.getString(nameof(LinkedCompany.RemoteClientID))
            };
        }

        public static Invite toInvite(this DocumentSnapshot snapshot)
        {
            if (snapshot == null || !snapshot.Exists())
            {
                return null;
            }
            var data = snapshot.Data;
            return new Invite
            {
                Id = snapshot.Id,
                CompanyId = data.getString(nameof(Invite.CompanyId)),
                UserWhoCreatedTheInviteId = data.getString(nameof(Invite.UserWhoCreatedTheInviteId)),
                InviteExpiryDate = data.getDate(nameof(Invite.InviteExpiryDate))
            };
        }

        /// <summary>
        /// The company is the main one when its id is mainCompanyId, and the user's own when userId is its owner.
        /// </summary>
        public static Company toCompanyData(this DocumentSnapshot snapshot, string mainCompanyId, string userId)
        {
            // A null or nonexistent snapshot gives null.
            if (snapshot == null || !snapshot.Exists())
            {
                return null;
            }

            var data = snapshot.Data;
            // The nested company client map; when it is absent or not a map, CompanyData is null.
            var companyData = data.getValue(nameof(Company.CompanyData)) as IDictionary<string, Java.Lang.Object>;
            var owner = data.getString(nameof(Company.Owner));
            // The owner != null test makes a company without an owner never count as the user's
            // own, even when userId is also null.
            return new Company
            {
                Id = snapshot.Id,
                Owner = owner,
                Currency = data.getString(nameof(Company.Currency)),
                CompanyData = companyData?.toClient(snapshot.Id),
                IsOwnersCompany = owner != null && owner == userId,
                IsMainCompany = snapshot.Id == mainCompanyId
            };
        }

        /// <summary>
        /// A missing TimePeriod reads as 0 ticks, a zero-length service.
        /// </summary>
        public static CompanyService toCompanyService(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            return new CompanyService
            {
                Id = snapshot.Id,
                Description = data.getString(nameof(CompanyService.Description)),
                TimePeriod = new TimeSpan(data.getLong(nameof(CompanyService.TimePeriod))),
                Price = data.getString(nameof(CompanyService.Price))
            };
        }

        public static AuthenticatedUser toAuthenticatedUser(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            // A stored picture string must be an absolute URI, because new Uri throws on a
            // relative or malformed string.
            var picture = data.getString(nameof(AuthenticatedUser.Picture));
            // When this map is absent or not a map, Licensing is null, so callers that read
            // Licensing need a user document that holds it.
            var licensing = data.getValue(nameof(AuthenticatedUser.Licensing)) as IDictionary<string, Java.Lang.Object>;
            return new AuthenticatedUser
            {
                ID = snapshot.Id,
                FirstName = data.getString(nameof(AuthenticatedUser.FirstName)),
                LastName = data.getString(nameof(AuthenticatedUser.LastName)),
                DisplayName = data.getString(nameof(AuthenticatedUser.DisplayName)),
                Email = data.getString(nameof(AuthenticatedUser.Email)),
                Telephone = data.getString(nameof(AuthenticatedUser.Telephone)),
                Address = data.getString(nameof(AuthenticatedUser.Address)),
                Address2 = data.getString(nameof(AuthenticatedUser.Address2)),
                MessageForAppointmentConfirmation = data.getString(nameof(AuthenticatedUser.MessageForAppointmentConfirmation)),
                MessageForAppointmentReminder = data.getString(nameof(AuthenticatedUser.MessageForAppointmentReminder)),
                MessageForAppointmentCancelation = data.getString(nameof(AuthenticatedUser.MessageForAppointmentCancelation)),
                Picture = picture != null ? new Uri(picture) : null,
                Token = data.getString(nameof(AuthenticatedUser.Token)),
                MainCompanyID = data.getString(nameof(AuthenticatedUser.MainCompanyID)),
                MainCompanyCurrencyCode = data.getString(nameof(AuthenticatedUser.MainCompanyCurrencyCode)),
                DefaultLanguage = (int)data.getLong(nameof(AuthenticatedUser.DefaultLanguage)),
                HashCode = data.getString(nameof(AuthenticatedUser.HashCode)),
                UserCreationDate = data.getDate(nameof(AuthenticatedUser.UserCreationDate)),
                UserCreationDateTime = data.getDate(nameof(AuthenticatedUser.UserCreationDateTime)),
                UserCheckDate = data.getDate(nameof(AuthenticatedUser.UserCheckDate)),
                UserLicenseExtensionDate = data.getDate(nameof(AuthenticatedUser.UserLicenseExtensionDate)),
                LastConnectedDate = data.getDate(nameof(AuthenticatedUser.LastConnectedDate)),
                IsServiceRunning = data.getBoolean(nameof(AuthenticatedUser.IsServiceRunning)),
                IsSendSMSInRoaming = data.getBoolean(nameof(AuthenticatedUser.IsSendSMSInRoaming)),
                AuthenticationType = (AuthenticationType)data.getLong(nameof(AuthenticatedUser.AuthenticationType)),
                Licensing = licensing == null ? null : new LicensingInfo
                {
                    CacheResetInterval = (int)licensing.getLong(nameof(LicensingInfo.CacheResetInterval)),
                    NumberOfCompanies = (int)licensing.getLong(nameof(LicensingInfo.NumberOfCompanies)),
                    NumberOfEmployees = (int)licensing.getLong(nameof(LicensingInfo.NumberOfEmployees)),
                    NumberOfServices = (int)licensing.getLong(nameof(LicensingInfo.NumberOfServices)),
                    ExpiryDate = licensing.getDate(nameof(LicensingInfo.ExpiryDate)),
                    DatabaseLicenseType = (LicenseType)licensing.getLong(nameof(LicensingInfo.DatabaseLicenseType))
                }
            };
        }

        /// <summary>
        /// A missing FirebaseAccountDeleted reads as false.
        /// </summary>
        public static UserToDelete toUserToDelete(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            return new UserToDelete
            {
                Id = snapshot.Id,
                Email = data.getString(nameof(UserToDelete.Email)),
                DeletionRequestDate = data.getDate(nameof(UserToDelete.DeletionRequestDate)),
                FirebaseAccountDeleted = data.getBoolean(nameof(UserToDelete.FirebaseAccountDeleted))
            };
        }

        /// <summary>
        /// Reads the "Email" key, which toFirestoreUserHashCode fills with the hash code.
        /// </summary>
        public static TrialPeriod toTrialPeriod(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            return new TrialPeriod
            {
                Id = snapshot.Id,
                HashCode = data.getString("Email"),
                TrialPeriodEnds = data.getDate(nameof(TrialPeriod.TrialPeriodEnds))
            };
        }

        /// <summary>
        /// Reads LicenseValue through getDouble, so a whole number stored as a long also works: 30
        /// reads as 30m.
        /// </summary>
        public static LicensePurchaseInfo toLicensePurchaseInfo(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            return new LicensePurchaseInfo
            {
                Id = snapshot.Id,
                LicenseValue = (decimal)data.getDouble(nameof(LicensePurchaseInfo.LicenseValue)),
                CurrencyCode = data.getString(nameof(LicensePurchaseInfo.CurrencyCode)),
                PurchaseId = data.getString(nameof(LicensePurchaseInfo.PurchaseId)),
                PurchaseState = (int)data.getLong(nameof(LicensePurchaseInfo.PurchaseState)),
                PurchaseToken = data.getString(nameof(LicensePurchaseInfo.PurchaseToken)),
                PurchaseDate = data.getDate(nameof(LicensePurchaseInfo.PurchaseDate)),
                NewPeriodInMonths = (int)data.getLong(nameof(LicensePurchaseInfo.NewPeriodInMonths)),
                DatabaseLicenseType = (LicenseType)data.getLong(nameof(LicensePurchaseInfo.DatabaseLicenseType)),
                ExpiryComputedDate = data.getDate(nameof(LicensePurchaseInfo.ExpiryComputedDate)),
                LicenseType = (int)data.getLong(nameof(LicensePurchaseInfo.LicenseType)),
                NumberOfCompanies = (int)data.getLong(nameof(LicensePurchaseInfo.NumberOfCompanies)),
                NumberOfEmployees = (int)data.getLong(nameof(LicensePurchaseInfo.NumberOfEmployees)),
                BlockAllEmployees = data.getBoolean(nameof(LicensePurchaseInfo.BlockAllEmployees)),
                PurchaseStateInfo = (StateOfThePurchase)data.getLong(nameof(LicensePurchaseInfo.PurchaseStateInfo))
            };
        }

        public static Announcement toAnnouncement(this DocumentSnapshot snapshot)
        {
            var data = snapshot.Data;
            return new Announcement
            {
                Id = snapshot.Id,
                TextMessage = data.getString(nameof(Announcement.TextMessage)),
                AnnouncementDateAdded = data.getDate(nameof(Announcement.AnnouncementDateAdded))
            };
        }

        /// <summary>
        /// Settings/prices: one number per Parameters property, under the property's name.
        /// </summary>
        public static Parameters toBuyParameters(this DocumentSnapshot snapshot)
        {
            // Any setting missing from the document reads as 0.
            var data = snapshot.Data;
            return new Parameters
            {
                MaximumLicenseValue = (int)data.getLong(nameof(Parameters.MaximumLicenseValue)),
                MonthlyPrice = (int)data.getLong(nameof(Parameters.MonthlyPrice)),
                Months_3_Discount = (int)data.getLong(nameof(Parameters.Months_3_Discount)),
                Months_6_Discount = (int)data.getLong(nameof(Parameters.Months_6_Discount)),
                Months_9_Discount = (int)data.getLong(nameof(Parameters.Months_9_Discount)),
                Months_12_Discount = (int)data.getLong(nameof(Parameters.Months_12_Discount)),
                MaxNumberOfMonths = (int)data.getLong(nameof(Parameters.MaxNumberOfMonths)),
                QuerryTimeout = (int)data.getLong(nameof(Parameters.QuerryTimeout))
            };
        }

        /// <summary>
        /// Settings/conversion_rates: one rate per currency code, e.g. "EUR": 0.2; gives (code, rate).
        /// </summary>
        public static Tuple<string, decimal> toConversionRate(this DocumentSnapshot snapshot, string key)
        {
            // A missing code gives a rate of 0. A whole number stored as a long also reads, so 5
            // gives ("XYZ", 5m) for the key "XYZ".
            return new Tuple<string, decimal>(key, (decimal)snapshot.Data.getDouble(key));
        }

        #endregion

        #region Field readers (a missing field reads as the default value)

        /// <summary>
        /// Null data, as from a nonexistent document, or an absent key gives null, which every
        /// getter below turns into its default.
        /// </summary>
        private static Java.Lang.Object getValue(this IDictionary<string, Java.Lang.Object> data, string field)
        {
            return data != null && data.TryGetValue(field, out var value) ? value : null;
        }

        private static string getString(this IDictionary<string, Java.Lang.Object> data, string field)
        {
            // A value of another type, such as a number, gives null rather than its text.
            return data.getValue(field)?.ToNetObject() as string;
        }

        private static bool getBoolean(this IDictionary<string, Java.Lang.Object> data, string field)
        {
            // Only a stored true gives true; a missing, null or non-bool field reads as false.
            return data.getValue(field)?.ToNetObject() is bool value && value;
        }

        private static long getLong(this IDictionary<string, Java.Lang.Object> data, string field)
        {
            var value = data.getValue(field)?.ToNetObject();
            // Whole numbers come back as long, but a field written as a double also reads.
            // Convert.ToInt64 rounds it to the nearest even number, so 2.5 gives 2 and 3.7 gives
            // 4. Any other type gives 0, so an enum read this way falls back to its 0 value.
            return value is long || value is double ? Convert.ToInt64(value) : 0;
        }

        private static double getDouble(this IDictionary<string, Java.Lang.Object> data, string field)
        {
            var value = data.getValue(field)?.ToNetObject();
            // A long is widened, so an integer stored as 5 reads as 5.0. Other types give 0.
            return value is long || value is double ? Convert.ToDouble(value) : 0;
        }

        private static DateTime getDate(this IDictionary<string, Java.Lang.Object> data, string field)
        {
            // The inverse of toJavaDate: the milliseconds times 10,000 ticks are added to the
            // epoch as UTC, then converted to local time. For example, 86,400,000 ms gives
            // 1970-01-02 00:00 UTC. A missing field or a value of another type gives
            // default(DateTime).
            return data.getValue(field) is Java.Util.Date date
                ? new DateTime(DateTime.UnixEpoch.Ticks + date.Time * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc).ToLocalTime()
                : default(DateTime);
        }

        #endregion
    }
}
