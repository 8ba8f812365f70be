/*
 * Prepares a blank Client for the new-client screen and records which kind of client it is. The
 * constructor does nothing, so init must run before Item or any of the flags are read. Validate
 * passes Item to the base class's IsValidEntry.
 */
using System;
using ScheduleUp.Models;

namespace ScheduleUp.ViewModels
{
    public class NewClientPageViewModel : ClientBaseViewModel
    {
        public void init(bool isPerson, bool isEmployee, bool isAddNewClientFromAppointmentScreen)
        {
            IsPerson = isPerson;
            IsCompany = !isPerson;
            // Whether the screen was opened from the appointment screen is only stored here, with
            // change notification, for the page to read.
            IsAddNewClientFromAppointmentScreen = isAddNewClientFromAppointmentScreen;

            // Each new client gets a fresh GUID string as its id and is owned by the signed-in
            // user.
            Item = new Client
            {
                Id = Guid.NewGuid().ToString()
            };
            Item.UserWhoOwnsTheClientID = Connection.CurrentUser.ID;

           
            // The employee case overrides isPerson for the title and the type. For example,
            // init(false, true, false) gives a Person-type client with the employee title, while
            // IsCompany is still true.
            if (isEmployee)
            {
                Title = ApplicationMessages.NewClientPageViewModel_Employee;
                Item.Type = ClientType.Person;
            }
            else
            {
                if (IsPerson)
                {
                    Title = ApplicationMessages.NewClientPageViewModel_Person;
                    Item.Type = ClientType.Person;
                }
                else
                {
                    Title = ApplicationMessages.NewClientPageViewModel_Company;
                    Item.Type = ClientType.Company;
                }  
            }
            // One chained assignment stores the flag on both the view model and the client record.
            IsEmployee = Item.IsEmployee = isEmployee;

        }

        private bool _isEmployee;
        public bool IsEmployee
        {
            get
            {
                return _isEmployee;
            }
            set
            {
                SetProperty(ref _isEmployee, value);
            }
        }

        private Client _item;
        public Client Item
        {
            get
            {
                return _item;
            }
            set
            {
                SetProperty(ref _item, value);
            }
        }

        private bool _isPerson;
        public bool IsPerson
        {
            get
            {
                return _isPerson;
            }
            set
            {
                SetProperty(ref _isPerson, value);
            }
        }

        private bool _isCompany;

        public bool IsCompany
        {
            get { return _isCompany; }
            set {
                SetProperty(ref _isCompany, value);
            }
        }

        private bool _isAddNewClientFromAppointmentScreen;

        public bool IsAddNewClientFromAppointmentScreen
        {
            get { return _isAddNewClientFromAppointmentScreen; }
            set
            {
                SetProperty(ref _isAddNewClientFromAppointmentScreen, value);
            }
        }


        public bool Validate()
        {
            // Validate the client record
            return this.IsValidEntry(Item);
        }

        public string ClientCreationHint { get => ApplicationMessages.ClientCreationHint; }
        public NewClientPageViewModel()
        {
        }
    }
}
