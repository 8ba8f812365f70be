using ScheduleUp.Models.Authentication;

namespace ScheduleUp.Models
{
    /// <summary>
    /// Current user plus the server-side parameters for the session.
    /// </summary>
    public class ConnectionDetails
    {
        public ConnectionDetails()
        {
        }

        public AuthenticatedUser CurrentUser { get; set; }
        public Parameters Parameters { get; set; }
    }
}
