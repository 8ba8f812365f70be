/*
 * Per-company cache entry: flags for whether contacts and services were loaded, and lists of
 * appointment dates under string keys.
 */
using System;
using System.Collections.Generic;

namespace ScheduleUp.Models.Cache
{
    public class CompanyCache
    {
        public CompanyCache()
        {
        }

        public string Id { get; set; }

        public bool AreContactsLoaded { get; set; }
        public bool AreServicesLoaded { get; set; }

        public Dictionary<string, List<DateTime>> EmployeeAppointmentDates { get; set; }
    }
}
