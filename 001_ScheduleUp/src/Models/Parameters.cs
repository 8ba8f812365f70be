/*
 * Integer settings: a maximum license value, a monthly price, discounts for 3, 6, 9 and 12 months,
 * a month limit and QuerryTimeout.
 */
namespace ScheduleUp.Models
{
    public class Parameters
    {
        public int MaximumLicenseValue { get; set; }
        public int MonthlyPrice { get; set; }
        public int Months_3_Discount { get; set; }
        public int Months_6_Discount { get; set; }
        public int Months_9_Discount { get; set; }
        public int Months_12_Discount { get; set; }
        public int MaxNumberOfMonths { get; set; }
        public int QuerryTimeout { get; set; }
    }
}
