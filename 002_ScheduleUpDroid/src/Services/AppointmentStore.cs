/*
 * Stores appointments in Firestore under Companies/{MainCompanyID}/Appointments for the current
 * user's main company, and queues SMS texts about them as documents in the top-level Messages
 * collection. Create, update and delete each build one WriteBatch that holds the appointment write
 * together with its message writes, so both are committed together. AddSMSMessages queues
 * confirmation and reminder texts and records their generated ids on the appointment as
 * FirstTextMessageID and SecondTextMessageID; update and delete later use those ids to remove the
 * texts. GetAppointmentMessage supplies the wording, filling either the current user's custom
 * template or a built-in resource string. Reads turn filters into Firestore queries and run them
 * through query helpers inherited from CacheStore, and the store reads shared static state on
 * BaseViewModel: the connected user and the selected employee.
 */
#region Using Directives

using Android.Gms.Tasks;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Droid.Listeners;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Xamarin.Forms;

#endregion
[assembly: Dependency(typeof(ScheduleUp.Droid.Services.AppointmentStore))]
namespace ScheduleUp.Droid.Services
{
    /// <summary>
    /// The assembly attribute registers this class with Xamarin.Forms DependencyService, so it can
    /// be resolved as IAppointmentStore. ExecuteQuerry, RunQuerry and GetDocumentSnapshot come from
    /// CacheStore.
    /// </summary>
    public class AppointmentStore : CacheStore, IAppointmentStore
    {
        #region private methods
        private async Task AddSMSMessages(Appointment item, WriteBatch writeBatch)
        {
            // IsNullOrWhiteSpace alone already covers null and empty; an appointment without a
            // usable number gets no texts and keeps whatever message ids it had.
            if (string.IsNullOrEmpty(item.Telephone) || string.IsNullOrWhiteSpace(item.Telephone))
            {
                //return if appointment id no telephone number
                return;
            }

            // Holidays get no confirmation or reminder, and their message ids are left untouched.
            if (item.IsHoliday)
            {
                return;
            }

            DateTime dt = DateTime.Now;
            string SMSMessage = string.Empty;
            // Only the time of day is kept here, so it can be compared with the 21:00 cut-off and
            // with item.StartTime.
            TimeSpan now = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
            TimeSpan MinimumTimeSpan = new TimeSpan(21, 0, 0);

            // This compares AppointmentDate with the full current timestamp, time part included,
            // not just with today's date.
            if (item.AppointmentDate > dt)
            {
                // Texts are not dated after 21:00. For example, at 22:15 on day D the confirmation
                // is dated D+1 22:15, while at 20:00 it is dated D 20:00.
                if (now > MinimumTimeSpan)
                {
                    dt = dt.AddDays(1);
                }

                SMSMessage = await GetAppointmentMessage(item, MessageType.Confirmation);
                // On a TextMessage, AppointmentDate holds the date the text is to be sent, not the
                // appointment's date.
                TextMessage msg = new TextMessage
                {
                    AppointmentDate = dt,
                    DestinationTelephoneNumber = item.Telephone,
                    MessageText = SMSMessage,
                    UserID = item.UserAssociatedWithEmployeeID,
                    CompanyID = BaseViewModel.Connection.CurrentUser.MainCompanyID,
                    EmployeeName = BaseViewModel.SelectedEmployee.ClientOrCompanyName,
                    EmployeeTelephone = BaseViewModel.SelectedEmployee.TelephoneNumber,
                    MessageType = MessageType.Confirmation,
                    ClientName = item.ClientOrCompanyName
                };

                // Document() with no argument makes a new auto-id reference locally, so doc.Id is
                // known before the batch commits.
                var doc = FirebaseFirestore.Instance.Collection("Messages").Document();
                writeBatch.Set(doc, msg.toFirestoreTextMessage());
                item.FirstTextMessageID = doc.Id;
            }
            else if (item.AppointmentDate.Year == dt.Year && item.AppointmentDate.Month == dt.Month && item.AppointmentDate.Day == dt.Day && now < item.StartTime)
            {
                // This same-day branch runs when AppointmentDate is not after now but falls on
                // today's calendar date and the start time is still ahead. The 21:00 shift does
                // not apply here. For example, with AppointmentDate D 00:00, a current time of D
                // 10:00 and a StartTime of 14:00, the confirmation is dated D 10:00.
                SMSMessage = await GetAppointmentMessage(item, MessageType.Confirmation);
                TextMessage msg = new TextMessage
                {
                    AppointmentDate = dt,
                    DestinationTelephoneNumber = item.Telephone,
                    MessageText = SMSMessage,
                    UserID = item.UserAssociatedWithEmployeeID,
                    CompanyID = BaseViewModel.Connection.CurrentUser.MainCompanyID,
                    EmployeeName = BaseViewModel.SelectedEmployee.ClientOrCompanyName,
                    EmployeeTelephone = BaseViewModel.SelectedEmployee.TelephoneNumber,
                    MessageType = MessageType.Confirmation,
                    ClientName = item.ClientOrCompanyName
                };

                var doc = FirebaseFirestore.Instance.Collection("Messages").Document();
                writeBatch.Set(doc, msg.toFirestoreTextMessage());
                item.FirstTextMessageID = doc.Id;
            }

            // The reminder check does not depend on which confirmation branch ran, so an
            // appointment can get both texts, only one, or none.
            TextMessage msg2 = new TextMessage();
            DateTime newStartDate = DateTime.Now;
            // newDate is midnight of the current day.
            DateTime newDate = new DateTime(newStartDate.Year, newStartDate.Month, newStartDate.Day);

            // The comparison is against midnight of the day after today. With today D and
            // AppointmentDate D+3 00:00, the test passes and the reminder is dated D+2.
            if (item.AppointmentDate > newDate.AddDays(1))
            {
                //Appointment occures tomorow or later 
                //Schedule up a reminder for the day before
                SMSMessage = await GetAppointmentMessage(item, MessageType.Reminder);

                // AddDays keeps the time-of-day part of AppointmentDate in the reminder's send
                // date.
                msg2.AppointmentDate = item.AppointmentDate.AddDays(-1);
                msg2.MessageText = SMSMessage;
                msg2.DestinationTelephoneNumber = item.Telephone;
                msg2.UserID = item.UserAssociatedWithEmployeeID;
                msg2.CompanyID = BaseViewModel.Connection.CurrentUser.MainCompanyID;
                msg2.EmployeeName = BaseViewModel.SelectedEmployee.ClientOrCompanyName;
                msg2.EmployeeTelephone = BaseViewModel.SelectedEmployee.TelephoneNumber;
                msg2.MessageType = MessageType.Reminder;
                msg2.ClientName = item.ClientOrCompanyName;
                var doc = FirebaseFirestore.Instance.Collection("Messages").Document();
                writeBatch.Set(doc, msg2.toFirestoreTextMessage());

                // UpdateItemAsync and DeleteItemAsync read this id later to find the reminder.
                item.SecondTextMessageID = doc.Id;
            }
        }

        /// <summary>
        /// Loads the company through ICompanyStore on every call, then returns the text for the
        /// requested type. Confirmation, Reminder and Cancelation each have their own custom
        /// template on the current user.
        /// </summary>
        private async Task<string> GetAppointmentMessage(Appointment Item, MessageType TypeOfTheMessage)
        {

            Company CompanyInfo = await DependencyService.Get<ICompanyStore>().GetItemAsync(BaseViewModel.Connection.CurrentUser.MainCompanyID);
            // The built-in template is filled with a fixed placeholder scheme: {0} day, {1}
            // formatted date, {2} time, {3} company name, {4} company address and {7} price. Any
            // other placeholder is left in the text as it is.
            string AppointmentMessage = ApplicationMessages.Screen_Appointment_Appointment_Message
                                                            .Replace("{0}", Item.GetAppointmentDay)
                                                            .Replace("{1}", Item.GetFormattedAppointmentDateForSMS)
                                                            .Replace("{2}", Item.AppointmentTime)
                                                            .Replace("{3}", CompanyInfo.CompanyData.ClientOrCompanyName)
                                                            .Replace("{4}", CompanyInfo.CompanyData.Address)
                                                            .Replace("{7}", Item.Price);

            // The built-in cancellation text uses a different scheme, with {0} as the formatted
            // date and {1} as the company name, and it is filled here before the switch.
            string DeletedAppointmentMessage = ApplicationMessages.Screen_Appointment_Deleted_Appointment
                                                                    .Replace("{0}", Item.GetFormattedAppointmentDateForSMS)
                                                                    .Replace("{1}", CompanyInfo.CompanyData.ClientOrCompanyName);

            switch (TypeOfTheMessage)
            {
                //Confirmation
                case MessageType.Confirmation:
                    // A custom template that is null, empty or whitespace falls back to the
                    // already-filled built-in text.
                    if (!string.IsNullOrEmpty(BaseViewModel.Connection.CurrentUser.MessageForAppointmentConfirmation) &&
                        !string.IsNullOrWhiteSpace(BaseViewModel.Connection.CurrentUser.MessageForAppointmentConfirmation))
                    {
                        AppointmentMessage = BaseViewModel.Connection.CurrentUser.MessageForAppointmentConfirmation;
                    }

                    // A custom template gets its placeholders filled here. The built-in text was
                    // filled above, so this pass finds no placeholders left in it.
                    return AppointmentMessage
                        .Replace("{0}", Item.GetAppointmentDay)
                        .Replace("{1}", Item.GetFormattedAppointmentDateForSMS)
                        .Replace("{2}", Item.AppointmentTime)
                        .Replace("{3}", CompanyInfo.CompanyData.ClientOrCompanyName)
                        .Replace("{4}", CompanyInfo.CompanyData.Address)
                        .Replace("{7}", Item.Price);

                //Reminder
                case MessageType.Reminder:
                    if (!string.IsNullOrEmpty(BaseViewModel.Connection.CurrentUser.MessageForAppointmentReminder) &&
                        !string.IsNullOrWhiteSpace(BaseViewModel.Connection.CurrentUser.MessageForAppointmentReminder))
                    {
                        AppointmentMessage = BaseViewModel.Connection.CurrentUser.MessageForAppointmentReminder;
                    }

                    return AppointmentMessage
                        .Replace("{0}", Item.GetAppointmentDay)
                        .Replace("{1}", Item.GetFormattedAppointmentDateForSMS)
                        .Replace("{2}", Item.AppointmentTime)
                        .Replace("{3}", CompanyInfo.CompanyData.ClientOrCompanyName)
                        .Replace("{4}", CompanyInfo.CompanyData.Address)
                        .Replace("{7}", Item.Price);

                //Deletion
                case MessageType.Cancelation:
                    // A custom cancellation template uses the common scheme, not the built-in
                    // cancellation one, so its {1} becomes the formatted date rather than the
                    // company name.
                    if (!string.IsNullOrEmpty(BaseViewModel.Connection.CurrentUser.MessageForAppointmentCancelation) &&
                        !string.IsNullOrWhiteSpace(BaseViewModel.Connection.CurrentUser.MessageForAppointmentCancelation))
                    {
                        DeletedAppointmentMessage = BaseViewModel.Connection.CurrentUser.MessageForAppointmentCancelation;
                    }

                    return DeletedAppointmentMessage
                        .Replace("{0}", Item.GetAppointmentDay)
                        .Replace("{1}", Item.GetFormattedAppointmentDateForSMS)
                        .Replace("{2}", Item.AppointmentTime)
                        .Replace("{3}", CompanyInfo.CompanyData.ClientOrCompanyName)
                        .Replace("{4}", CompanyInfo.CompanyData.Address)
                        .Replace("{7}", Item.Price);
            }

            // Any MessageType other than these three yields an empty string.
            return string.Empty;
        }
        #endregion

        #region Create
        /// <summary>
        /// Builds the texts and the new appointment in one batch. The step order matters because
        /// the message ids must be on item before it is serialized.
        /// </summary>
        public async Task<bool> AddItemAsync(Appointment item)
        {
            WriteBatch writeBatch = FirebaseFirestore.Instance.Batch();
            // This runs before toFirestoreAppointment so that FirstTextMessageID and
            // SecondTextMessageID are part of the stored appointment.
            await AddSMSMessages(item, writeBatch);
            // Creates a new auto-id document under the current user's main company; afterwards
            // item carries that id.
            DocumentReference newAppointmentDoc = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments").Document();
            item.Id = newAppointmentDoc.Id;
            writeBatch.Set(newAppointmentDoc, item.toFirestoreAppointment());
            // Commit is started but not awaited, so true is returned without the batch's outcome,
            // unlike UpdateItemAsync, which waits on a completion listener.
            writeBatch.Commit();

            return true;
        }
        #endregion


        #region Delete
        /// <summary>
        /// Removes the appointment and, for a non-holiday appointment, removes its pending texts
        /// and queues a cancellation text, all in one batch.
        /// </summary>
        public async Task<bool> DeleteItemAsync(Appointment Item)
        {
            // The work runs on the thread pool, so the GetDocumentSnapshot calls, which return
            // their results directly, do not run on the caller's thread.
            bool result = await Task.Run(async () =>
            {
                WriteBatch writeBatch = FirebaseFirestore.Instance.Batch();

                //Delete messages related to this appointment
                if (!Item.IsHoliday)
                {
                    // The start moment is the date plus the start time. For example, D 00:00 plus
                    // 09:30 gives D 09:30.
                    DateTime appointmentStart = Item.AppointmentDate.AddSeconds(Item.StartTime.TotalSeconds);
                    // If the appointment has already started, its text documents are kept.
                    if (appointmentStart > DateTime.Now)
                    {
                        //Delete messages only if the start date of the appointment is  greater then today
                        if (Item.FirstTextMessageID != null)
                        {
                            //Delete first message if exists
                            var messageReference1 = FirebaseFirestore.Instance.Collection("Messages").Document(Item.FirstTextMessageID);
                            // The first text is deleted only if its document can be read and has
                            // data.
                            var firstMsg = GetDocumentSnapshot(messageReference1);
                            if (firstMsg != null && firstMsg.Data != null)
                            {
                                writeBatch.Delete(messageReference1);
                            }
                        }

                        if (Item.SecondTextMessageID != null)
                        {
                            //Delete second message if exists
                            var messageReference2 = FirebaseFirestore.Instance.Collection("Messages").Document(Item.SecondTextMessageID);
                            writeBatch.Delete(messageReference2);

                            var secondMsg = GetDocumentSnapshot(messageReference2);
                            if (secondMsg != null && secondMsg.Data != null)
                            {
                                writeBatch.Delete(messageReference2);
                            }
                        }
                    }


                    //Send a sms about deletion fo the appointment if 
                    //Appointment start time is greater then now or Appointment date is greater then now as well
                    DateTime n = DateTime.Now;
                    // The cancellation check works on the calendar date and the time of day
                    // separately, unlike the start-moment check above.
                    TimeSpan now = new TimeSpan(n.Hour, n.Minute, n.Second);
                    DateTime dt = new DateTime(n.Year, n.Month, n.Day);

                    // Example: at D 15:00, an appointment with AppointmentDate D 00:00 and
                    // StartTime 16:00 qualifies. The same-day match needs AppointmentDate to be
                    // exactly midnight.
                    if (Item.AppointmentDate > dt || (Item.AppointmentDate == dt && Item.StartTime > now))
                    {
                        TimeSpan MinimumTimeSpan = new TimeSpan(21, 0, 0);
                        // As in AddSMSMessages, a cancellation sent after 21:00 is dated the next
                        // day at the same clock time.
                        if (MinimumTimeSpan < now)
                        {
                            n = n.AddDays(1);
                        }

                        var compRef = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID);
                        // The company is read here through a document snapshot, while
                        // GetAppointmentMessage still loads it again through ICompanyStore.
                        var compDoc = GetDocumentSnapshot(compRef);
                        Company CompanyInfo = compDoc.toCompanyData(BaseViewModel.Connection.CurrentUser.MainCompanyID, BaseViewModel.Connection.CurrentUser.ID);


                        string CompanyName = "";
                        if(CompanyInfo != null)
                        {
                            CompanyName = CompanyInfo.CompanyData.ClientOrCompanyName;
                        }
                        

                        if (!string.IsNullOrEmpty(Item.Telephone) && !string.IsNullOrWhiteSpace(Item.Telephone))
                        {
                            //Send text message only if number exists
                            string SMSMessage = await GetAppointmentMessage(Item, MessageType.Cancelation);
                            // Here UserID is the current user's ID, whereas AddSMSMessages uses
                            // item.UserAssociatedWithEmployeeID. The id of this cancellation text
                            // is not stored anywhere.
                            TextMessage msg = new TextMessage
                            {
                                AppointmentDate = n,
                                DestinationTelephoneNumber = Item.Telephone,
                                MessageText = SMSMessage,
                                UserID = BaseViewModel.Connection.CurrentUser.ID,
                                CompanyID = BaseViewModel.Connection.CurrentUser.MainCompanyID,
                                EmployeeTelephone = BaseViewModel.SelectedEmployee.TelephoneNumber,
                                EmployeeName = BaseViewModel.SelectedEmployee.ClientOrCompanyName,
                                MessageType = MessageType.Cancelation,
                                ClientName = Item.ClientOrCompanyName
                            };

                            var doc = FirebaseFirestore.Instance.Collection("Messages").Document();
                            writeBatch.Set(doc, msg.toFirestoreTextMessage());
                        }
                    }
                }

                // The appointment is deleted in the same batch as the message deletes and the
                // cancellation text, so all of them commit together.
                var appointmentRef = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments").Document(Item.Id);
                writeBatch.Delete(appointmentRef);

                // Commit is not awaited, so true is returned once the batch has been handed off.
                writeBatch.Commit();

                // Only Id is cleared; Item's message ids stay as they were.
                Item.Id = null;

                return true;
            });

            return result;
        }

        /// <summary>
        /// Deletes only the appointment document by id. Any Messages documents linked to it are not
        /// touched, and no cancellation text is queued.
        /// </summary>
        public Task<bool> DeleteItemAsync(string id)
        {
            return Task.Run(() =>
            {
                WriteBatch writeBatch = FirebaseFirestore.Instance.Batch();
                var appointmentRef = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments").Document(id);
                writeBatch.Delete(appointmentRef);
                writeBatch.Commit();
                return true;
            });
        }
        #endregion

        #region Read
        public Task<IEnumerable<Appointment>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                return new List<Appointment>().AsEnumerable();
            });
        }

        /// <summary>
        /// Each filter key becomes an equality condition. Any key outside the accepted set throws
        /// ArgumentException inside Task.Run, so awaiting the task rethrows it.
        /// </summary>
        [Obsolete]
        public Task<IEnumerable<Appointment>> GetItemsAsync(Dictionary<string, object> filters, DateTime TargetDate, bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                Query appointmentRef = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments");

                foreach (var filter in filters)
                {
                    switch (filter.Key)
                    {
                        case "AppointmentDate":
                            DateTime dt = (DateTime)filter.Value;
                            // Firestore needs a Java date here. An equality match also requires
                            // the stored timestamp to equal dt including its time part.
                            Java.Util.Date jDate = dt.toJavaDate();
                            DateTime fromDate = new DateTime(dt.Year, dt.Month, dt.Day);

                            appointmentRef = appointmentRef.WhereEqualTo(filter.Key, jDate);
                            break;

                        case "EmployeeID":
                        case "ClientID":
                            appointmentRef = appointmentRef.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;

                        default:
                            throw new ArgumentException("No such field in documents of type Appointment");
                    }
                }

                //Execute query
                QuerySnapshot Appointments = ExecuteQuerry(appointmentRef, forceRefresh, TargetDate, null, null);
                // Documents are mapped to Appointment objects and ordered by the AppointmentTime
                // text.
                var appts = Appointments.Documents.Select(doc => doc.toAppointment()).ToList();
                return appts.OrderBy(a => a.AppointmentTime).AsEnumerable();
            });
        }
        /// <summary>
        /// Unlike the overload above, this one also accepts an IsHoliday filter and queries with
        /// Source.Server, so forceRefresh is not used.
        /// </summary>
        [Obsolete]
        public Task<IEnumerable<Appointment>> GetItemsAsync(Dictionary<string, object> filters, bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                Query appointmentRef = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments");

                foreach (var filter in filters)
                {
                    switch (filter.Key)
                    {
                        case "AppointmentDate":
                            DateTime dt = (DateTime)filter.Value;
                            Java.Util.Date jDate = dt.toJavaDate();
                            DateTime fromDate = new DateTime(dt.Year, dt.Month, dt.Day);

                            appointmentRef = appointmentRef.WhereEqualTo(filter.Key, jDate);
                            break;

                        case "EmployeeID":
                        case "ClientID":
                            appointmentRef = appointmentRef.WhereEqualTo(filter.Key, filter.Value.ToString());
                            break;
                        case "IsHoliday":
                            // The bool is boxed as a Java.Lang.Boolean so that Firestore can bind
                            // it.
                            appointmentRef = appointmentRef.WhereEqualTo(filter.Key, Java.Lang.Boolean.ValueOf((bool)filter.Value));
                            break;

                        default:
                            throw new ArgumentException("No such field in documents of type Appointment");
                    }
                }

                //Execute query
                QuerySnapshot Appointments = RunQuerry(appointmentRef, Source.Server);
                var appts = Appointments.Documents.Select(doc => doc.toAppointment()).ToList();
                return appts.OrderBy(a => a.AppointmentTime).AsEnumerable();
            });
        }


        /// <summary>
        /// Each accepted field is handed to applyDataStoreFilter, which builds the condition from
        /// the filter itself. The date range and forceRefresh are passed on to ExecuteQuerry.
        /// </summary>
        public Task<IEnumerable<Appointment>> GetItemsAsync(IEnumerable<DataStoreFilter> filters, DateTime? startDate, DateTime? stopDate, bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                Query appointmentRef = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments");
                foreach (DataStoreFilter filter in filters)
                {
                    switch (filter.FieldName)
                    {
                        //From Start Date to end date
                        case "AppointmentDate":
                            // The cast throws InvalidCastException if an AppointmentDate filter
                            // holds anything other than a DateTime, before the filter is applied.
                            var insertValue = (DateTime)filter.Value;
                            appointmentRef = appointmentRef.applyDataStoreFilter(filter);
                            break;
                        //Fist filter
                        case "EmployeeID":
                            appointmentRef = appointmentRef.applyDataStoreFilter(filter);
                            break;
                        //Second filter
                        case "ClientID":
                            appointmentRef = appointmentRef.applyDataStoreFilter(filter);
                            break;
                        //Third Filter
                        case "IsHoliday":
                            appointmentRef = appointmentRef.applyDataStoreFilter(filter);
                            break;

                        case "IsRecursive":
                            appointmentRef = appointmentRef.applyDataStoreFilter(filter);
                            break;
                        case "HolidayEndDate":
                            appointmentRef = appointmentRef.applyDataStoreFilter(filter);
                            break;


                        // Field names are matched exactly and are case-sensitive; anything else
                        // faults the returned task.
                        default:
                            throw new ArgumentException("No such field in documents of type Appointment");
                    }
                }
                // TargetDate is passed as null, and startDate and stopDate bound the cached range.
                QuerySnapshot Appointments = ExecuteQuerry(appointmentRef, forceRefresh, null, startDate, stopDate);

                var appts = Appointments.Documents.Select(doc => doc.toAppointment()).ToList();
                return appts.OrderBy(a => a.AppointmentTime).AsEnumerable();
            });
        }


        #endregion


        #region Update 
        public Task RefreshAsync()
        {
            return Task.Run(() =>
            {

            });
        }

        /// <summary>
        /// Deletes the old texts by their stored ids without reading them first, queues fresh texts
        /// for the new schedule, and updates the appointment, all in one batch. Unlike create and
        /// delete, this method waits for the commit to finish.
        /// </summary>
        public async Task<bool> UpdateItemAsync(Appointment item)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            WriteBatch writeBatch = FirebaseFirestore.Instance.Batch();

            // A null id means there is no earlier text to remove.
            if (item.FirstTextMessageID != null)
            {
                //Delete previous Sms messages.After the appointment is rescheduled they must be deleted
                var msg1 = FirebaseFirestore.Instance.Collection("Messages").Document(item.FirstTextMessageID);
                writeBatch.Delete(msg1);
            }

            if (item.SecondTextMessageID != null)
            {
                //Delete previous Sms messages.After the appointment is rescheduled they must be deleted
                var msg2 = FirebaseFirestore.Instance.Collection("Messages").Document(item.SecondTextMessageID);
                writeBatch.Delete(msg2);
            }

            // The deleted texts' ids go; AddSMSMessages sets those of the texts it queues.
            item.FirstTextMessageID = null;
            item.SecondTextMessageID = null;
            // AddSMSMessages may leave one or both ids null (no phone, holiday, or a date that is
            // too near or past), and those nulls are then written with the appointment.
            await AddSMSMessages(item, writeBatch);

            var appointmentRef = FirebaseFirestore.Instance.Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Appointments").Document(item.Id);
            // A Firestore Update fails if the document does not exist, so item.Id must point to an
            // appointment that is already stored.
            writeBatch.Update(appointmentRef, item.toFirestoreAppointment());

            // The commit's completion is routed into tcs through OnBoolCompleteListener, and
            // whatever bool that listener sets becomes the method's result.
            writeBatch.Commit().AddOnCompleteListener(new OnBoolCompleteListener(tcs));
            await tcs.Task;

            // tcs.Task has already completed at this point, so reading Result does not block.
            return tcs.Task.Result;
        }

        public Task ResetCacheAsync(string ClientID)
        {
            return Task.Run(() =>
            {

            });
        }
        public Task<bool> UpdateItemCollectionAsync(List<Appointment> items)
        {
            throw new NotImplementedException();
        }

        public Task<Appointment> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<Appointment> GetItemAsync(Dictionary<string, object> filters)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
