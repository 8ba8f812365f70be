/*
 * Chooses whether each Firestore read goes to the server or to the device cache, and keeps one
 * shared cache record, stored as JSON in the Xamarin.Forms application properties, that tracks
 * what data has already been loaded. The constructor loads that record once per process after a
 * user signs in. ExecuteQuerry asks IsFromCache, which branches on the runtime type name of the
 * subclass, and then RunQuerry runs a blocking Await with a timeout. Each failed server read
 * raises a shared counter, and any successful server read resets it to zero. After more than four
 * failures in a row, BaseViewModel.ReadOnlyFromCache is set and reads go only to the cache.
 */
using Firebase.Firestore;
using Java.Util.Concurrent;
using Newtonsoft.Json;
using ScheduleUp.Models.Cache;
using ScheduleUp.ViewModels;
using System;
using Xamarin.Forms;

namespace ScheduleUp.Droid.Services
{
    public class CacheStore
    {
        /// <summary>
        /// Shared by every store instance; stays null until InitializeCache runs.
        /// </summary>
        static TheMotherFuckerCache GLOBAL_CACHE = null;
        /// <summary>
        /// Static, so failures from RunQuerry and GetDocumentSnapshot in every store add to one
        /// count.
        /// </summary>
        static int FailedToReadFromServerCounter = 0;
        
        public CacheStore()
        {
            // Initialization needs a signed-in user because the reset check reads that user's
            // licensing. A record that is already loaded is reused, not read again.
            if(   BaseViewModel.Connection.CurrentUser != null 
              && GLOBAL_CACHE == null)
            {
                InitializeCache();
            }
        }

        /// <summary>
        /// Any exception, such as bad JSON or a null user, replaces the record with a fresh one and
        /// saves it. SavePropertiesAsync is started but not awaited.
        /// </summary>
        public static void InitializeCache()
        {
            try
            {
                if (Application.Current.Properties.ContainsKey("GLOBAL_CACHE"))
                {
                    GLOBAL_CACHE = JsonConvert.DeserializeObject<TheMotherFuckerCache>(Application.Current.Properties["GLOBAL_CACHE"].ToString());

                    // Whole days from creation to today are compared with the interval. Example:
                    // created 10 days ago with an interval of 7 gives 10 >= 7, so the record is
                    // reset and written back.
                    if(( DateTime.Now.Date - GLOBAL_CACHE.CreationDate).TotalDays >= BaseViewModel.Connection.CurrentUser.Licensing.CacheResetInterval)
                    {
                        GLOBAL_CACHE.ResetCache();

                        Application.Current.Properties["GLOBAL_CACHE"] = JsonConvert.SerializeObject(GLOBAL_CACHE);
                        Application.Current.SavePropertiesAsync();
                    }
                }
                else
                {
                    GLOBAL_CACHE = new TheMotherFuckerCache();

                    Application.Current.Properties["GLOBAL_CACHE"] = JsonConvert.SerializeObject(GLOBAL_CACHE);
                    Application.Current.SavePropertiesAsync();
                }
            }
            catch
            {
                GLOBAL_CACHE = new TheMotherFuckerCache();

                Application.Current.Properties["GLOBAL_CACHE"] = JsonConvert.SerializeObject(GLOBAL_CACHE);
                Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Only subclasses with these exact type names check the cache record. Any other type keeps
        /// the initial true.
        /// </summary>
        private bool IsFromCache(DateTime? targetdate, DateTime? startDate, DateTime? stopDate)
        {
            try
            {
                bool isfromCache = true;

                switch (GetType().Name)
                {
                    case "AppointmentStore":
                        // A date range is checked before a single target date. If neither is
                        // given, the read goes to the server.
                        if (startDate != null && stopDate != null)
                        {
                            isfromCache = GLOBAL_CACHE.AreAppointmentsLoaded(BaseViewModel.Connection.CurrentUser.MainCompanyID, BaseViewModel.SelectedEmployee.Id, (DateTime)startDate, (DateTime)stopDate);
                        }
                        else if (targetdate != null)
                        {
                            isfromCache = GLOBAL_CACHE.AreAppointmentsLoaded(BaseViewModel.Connection.CurrentUser.MainCompanyID, BaseViewModel.SelectedEmployee.Id, (DateTime)targetdate);
                        }
                        else
                        {
                            isfromCache = false;
                        }
                        break;

                    case "ClientStore":
                        isfromCache = GLOBAL_CACHE.AreContactsLoaded(BaseViewModel.Connection.CurrentUser.MainCompanyID);
                        break;

                    case "CompanyServiceStore":
                        isfromCache = GLOBAL_CACHE.AreServicesLoaded(BaseViewModel.Connection.CurrentUser.MainCompanyID);
                        break;
                    case "MessageStore":
                        isfromCache = GLOBAL_CACHE.AreSMSMessagesLoaded();
                        break;
                }

                // When the answer is false, the record is saved, so its state after the check
                // persists.
                if (isfromCache == false)
                {
                    Application.Current.Properties["GLOBAL_CACHE"] = JsonConvert.SerializeObject(GLOBAL_CACHE);
                    Application.Current.SavePropertiesAsync();
                }

                return isfromCache;
            }
            catch
            {
                // Any exception, for example no selected employee, makes the caller read from the
                // server.
                return false;
            }
        }

        public QuerySnapshot ExecuteQuerry(Query querryToBeExecuted, bool forceRefresh, DateTime? targetdate, DateTime? startDate, DateTime? stopDate, bool excludeCache = false)
        {
            if (excludeCache)
            {
                return (QuerySnapshot)RunQuerry(querryToBeExecuted, Source.Server);
            }
            else
            {
                bool IsCached = IsFromCache(targetdate, startDate, stopDate);
                // forceRefresh sends the read to the server even when the data is recorded as
                // cached.
                Source mysource = (IsCached && !forceRefresh) ? Source.Cache : Source.Server;

                return (QuerySnapshot)RunQuerry(querryToBeExecuted, mysource);
            }
        }

        public QuerySnapshot RunQuerry(Query querryToBeExecuted, Source source, bool UseExtendedTimeout = false)
        {
            // In cache-only mode, server reads are skipped. A failed server read falls through to
            // the cache read below.
            if(source == Source.Server && !BaseViewModel.ReadOnlyFromCache)
            {
                try
                {
                    // The extended timeout is a fixed 30 seconds. Otherwise the configured timeout
                    // is used.
                    int timeout = UseExtendedTimeout ? 30 : GetTimeout();
                    var queryResultServer = Android.Gms.Tasks.TasksClass.Await(querryToBeExecuted.Get(Source.Server), timeout, TimeUnit.Seconds) as QuerySnapshot;
                    FailedToReadFromServerCounter = 0;
                    return queryResultServer;
                }
                catch
                {
                    FailedToReadFromServerCounter++;
                }
            }

            // The fifth failure in a row makes the counter 5, which sets cache-only mode. Nothing
            // in this class clears that flag.
            if(FailedToReadFromServerCounter > 4)
            {
                BaseViewModel.ReadOnlyFromCache = true;
            }

            // This cache read has no try block, so its exceptions reach the caller.
            return Android.Gms.Tasks.TasksClass.Await(querryToBeExecuted.Get(Source.Cache), GetTimeout(), TimeUnit.Seconds) as QuerySnapshot;
        }

        /// <summary>
        /// Works like RunQuerry for a single document. Here a failed cache read returns null
        /// instead of throwing.
        /// </summary>
        public DocumentSnapshot GetDocumentSnapshot(DocumentReference documentReference)
        {
            if (!BaseViewModel.ReadOnlyFromCache)
            {
                try
                {
                    var docSummary = Android.Gms.Tasks.TasksClass.Await(documentReference.Get(Source.Server), GetTimeout(), TimeUnit.Seconds) as DocumentSnapshot;
                    FailedToReadFromServerCounter = 0;
                    return docSummary;
                }
                catch
                {
                    FailedToReadFromServerCounter++;
                }
            }

            if(FailedToReadFromServerCounter > 4)
            {
                BaseViewModel.ReadOnlyFromCache = true;
            }

            try
            {
                DocumentSnapshot docSummary = Android.Gms.Tasks.TasksClass.Await(documentReference.Get(Source.Cache), GetTimeout(), TimeUnit.Seconds) as DocumentSnapshot;

                return docSummary;
            }
            catch
            {
                return null;
            }
        }

        public static int GetTimeout()
        {
            int timeout = 8;

            try
            {
                // Falls back to 8 seconds when Parameters is null or when reading it throws.
                timeout = BaseViewModel.Connection.Parameters != null ? BaseViewModel.Connection.Parameters.QuerryTimeout : 8;
            }
            catch { }

            return timeout;
        }
    }
}
