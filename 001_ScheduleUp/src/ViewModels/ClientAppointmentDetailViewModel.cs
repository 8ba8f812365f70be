/*
 * Wraps one client for an appointment detail screen, with a title built from that client and a
 * validation check on it.
 */
using ScheduleUp.Models;

namespace ScheduleUp.ViewModels
{
    public class ClientAppointmentDetailViewModel : ClientBaseViewModel
    {
        Client item;

        public Client Item
        {
            get { return item; }
            set { SetProperty(ref item, value); }
        }

        public ClientAppointmentDetailViewModel(Client item = null)
        {
            // With no client, the null-conditional gives null, which concatenates as an empty
            // string, so the title is just the message prefix.
            Title = ApplicationMessages.ClientAppointmentsViewModel_Title + item?.ClientOrCompanyName;

            Item = item;

        }

        public bool Validate() {
            return IsValidEntry(Item);
        }

    }
}
