/*
 * Trial record with an Id, a HashCode and when the trial ends.
 */
using System;

namespace ScheduleUp.Models
{
    public class TrialPeriod
    {
        public string Id { get; set; }
        public string HashCode { get; set; }
        public DateTime TrialPeriodEnds{ get; set; }
    }
}
