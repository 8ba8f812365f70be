// Stand-in for Plugin.ContactService on the stand-in phone: its contact list is empty unless a test
// fills CrossContactService.Current.Contacts.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.ContactService.Shared;

namespace Plugin.ContactService.Shared
{
    public class Contact
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Email { get; set; }
    }
}

namespace Plugin.ContactService
{
    public class CrossContactService
    {
        public static CrossContactService Current { get; } = new CrossContactService();

        public List<Contact> Contacts { get; } = new List<Contact>();

        public Task<IList<Contact>> GetContactListAsync() => Task.FromResult<IList<Contact>>(new List<Contact>(Contacts));
    }
}
