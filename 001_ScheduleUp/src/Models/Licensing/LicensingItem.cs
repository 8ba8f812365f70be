/*
 * Pairs an Id with the userID it belongs to.
 */
namespace ScheduleUp.Models.Licensing
{
    public class LicensingItem
    {
        public string userID { get; set; }
        public string Id { get; set; }
    }
}
