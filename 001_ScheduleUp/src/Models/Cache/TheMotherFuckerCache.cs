/*
 * Remembers in memory which data has already been loaded, so callers fetch each piece once. It
 * covers SMS messages on a 200-minute window, and per company its contacts, its services and each
 * employee's appointment days. Every Are*Loaded check is a test-and-set under one shared lock: it
 * returns true when the item was already recorded, otherwise it records it and returns false. The
 * caller that gets false is the one meant to load the data. Errors are sent to App Center Crashes
 * and also yield false, and ResetCache forgets all company records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Utils;

namespace ScheduleUp.Models.Cache
{
    public class TheMotherFuckerCache
    {
        /// <summary>
        /// Guards CachedCompanies and the SMS timestamp across threads.
        /// </summary>
        object _locker;

        /// <summary>
        /// Midnight of the day the cache was created or last reset; no method of this class reads
        /// it back.
        /// </summary>
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Starts at DateTime.MinValue, so unless it is set from outside, the first
        /// AreSMSMessagesLoaded call always returns false.
        /// </summary>
        public DateTime DateWhenSMSMessagesWereLoaded { get; set; }
        /// <summary>
        /// The Are*Loaded methods add an entry only when none has this company ID, so each ID
        /// appears at most once through them.
        /// </summary>
        public List<CompanyCache> CachedCompanies { get; set; }

        public TheMotherFuckerCache()
        {
            DateTime today = DateTime.Now;
            // Keeps only the date part, so a construction at 14:35 records 00:00 of that day.
            CreationDate = new DateTime(today.Year, today.Month, today.Day);
            CachedCompanies = new List<CompanyCache>();
            _locker = new object();
        }

        public void ResetCache()
        {
            lock (_locker)
            {
                DateTime today = DateTime.Now;
                CreationDate = new DateTime(today.Year, today.Month, today.Day);
                // Replacing the list drops every company flag and appointment date at once.
                // DateWhenSMSMessagesWereLoaded is left untouched, so the SMS window survives a
                // reset.
                CachedCompanies = new List<CompanyCache>();
            }
        }

        public bool AreSMSMessagesLoaded()
        {
            try
            {
                lock (_locker)
                {
                    DateTime today = DateTime.Now;

                    // After more than 200 minutes, or on first use, the timestamp moves to now and
                    // false tells the caller to reload. For example, after a load at 10:00, a call
                    // at 13:21 (201 minutes) returns false and restarts the window, while one at
                    // 13:19 returns true.
                    if (today.Subtract(DateWhenSMSMessagesWereLoaded).TotalMinutes > 200)
                    {
                        DateWhenSMSMessagesWereLoaded = today;
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception exception)
            {
                // A failure is reported to App Center and answered with false, so the caller loads
                // the data again rather than skipping it; the same handling repeats in each check
                // below.
                Crashes.TrackError(exception, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + exception.Message + "  E_E:  " + exception.ToString()));
                return false;
            }
        }

        public bool AreContactsLoaded(string CompanyID)
        {
            try
            {
                lock (_locker)
                {
                    // Where is evaluated lazily, but Count and First both run inside the lock, so
                    // the list cannot change between them.
                    IEnumerable<CompanyCache> items = CachedCompanies.Where(a => a.Id == CompanyID);

                    if (items.Count() == 0)
                    {
                        // The first query for a company creates its entry already marked as loaded
                        // and returns false, so only this caller fetches contacts; the services
                        // flag of the new entry stays false.
                        CachedCompanies.Add(new CompanyCache { Id = CompanyID, AreContactsLoaded = true, EmployeeAppointmentDates = new Dictionary<string, List<DateTime>>() });
                        return false;
                    }
                    else
                    {
                        CompanyCache item = items.First();

                        // An entry created by another check can have this flag false. It is set
                        // now and false is returned, so each company loads contacts once until
                        // ResetCache.
                        if (item.AreContactsLoaded)
                            return true;
                        else
                        {
                            item.AreContactsLoaded = true;
                            return false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + exception.Message + "  E_E:  " + exception.ToString()));
                return false;
            }

        }

        public bool AreServicesLoaded(string CompanyID)
        {
            try
            {
                lock (_locker)
                {
                    IEnumerable<CompanyCache> items = CachedCompanies.Where(a => a.Id == CompanyID);

                    if (items.Count() == 0)
                    {
                        // Same test-and-set as AreContactsLoaded, but on the services flag; a new
                        // entry leaves the contacts flag false.
                        CachedCompanies.Add(new CompanyCache { Id = CompanyID, AreServicesLoaded = true, EmployeeAppointmentDates = new Dictionary<string, List<DateTime>>() });
                        return false;
                    }
                    else
                    {
                        CompanyCache item = items.First();

                        if (item.AreServicesLoaded)
                            return true;
                        else
                        {
                            item.AreServicesLoaded = true;
                            return false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + exception.Message + "  E_E:  " + exception.ToString()));
                return false;
            }

        }

        /// <summary>
        /// Tracks loaded days per company and employee. TargetDate is matched exactly, so 09:00 and
        /// 00:00 on the same day count as two different entries.
        /// </summary>
        public bool AreAppointmentsLoaded(string CompanyID, string EmployeeID, DateTime TargetDate)
        {
            try
            {

                lock (_locker)
                {
                    CompanyCache company;
                    IEnumerable<CompanyCache> items = CachedCompanies.Where(a => a.Id == CompanyID);

                    if (items.Count() == 0)
                    {
                        // A new company entry gets this employee with one date, and both its
                        // contacts and services flags stay false.
                        company = new CompanyCache { Id = CompanyID, EmployeeAppointmentDates = new Dictionary<string, List<DateTime>>() };
                        company.EmployeeAppointmentDates.Add(EmployeeID, new List<DateTime>() { TargetDate });
                        CachedCompanies.Add(company);
                        return false;
                    }
                    else
                    {
                        CompanyCache item = items.First();

                        if (item.EmployeeAppointmentDates.ContainsKey(EmployeeID))
                        {
                            // DateTime equality compares ticks and ignores Kind, so a cached value
                            // matches only the identical instant.
                            if (item.EmployeeAppointmentDates[EmployeeID].Where(dt => dt == TargetDate).Count() > 0)
                                return true;
                            else
                            {
                                // Each employee's list grows by one per new date queried and is
                                // emptied only by ResetCache.
                                item.EmployeeAppointmentDates[EmployeeID].Add(TargetDate);
                                return false;
                            }
                        }
                        else
                        {
                            item.EmployeeAppointmentDates.Add(EmployeeID, new List<DateTime>() { TargetDate });
                            return false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + exception.Message + "  E_E:  " + exception.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Checks every day from StartDate's midnight up to, but not including, EndDate, and
        /// returns true only if all were already cached. For example, a start of day 1 at 15:00 and
        /// an end of day 3 at 00:00 check days 1 and 2; an end of day 3 at 08:00 also checks day 3.
        /// </summary>
        public bool AreAppointmentsLoaded(string CompanyID, string EmployeeID, DateTime StartDate, DateTime EndDate)
        {
            DateTime lDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day);

            bool result = true;

            // When EndDate is not after StartDate's midnight, no day is checked and true is
            // returned.
            while (lDate < EndDate)
            {
                // The non-short-circuit & keeps calling for every day, so each missing day is
                // recorded even after an earlier miss has made the result false. With && the
                // remaining days would be skipped and never recorded.
                result = AreAppointmentsLoaded(CompanyID, EmployeeID, lDate) & result;
                lDate = lDate.AddDays(1);
            }

            return result;
        }
    }
}
