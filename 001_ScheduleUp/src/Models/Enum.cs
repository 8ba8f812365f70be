/*
 * Enumerations shared by the models: validation severities, languages, menu entries, purchase
 * states, the three kinds of appointment message and person or company clients. Values are
 * implicit and numbered from zero in declaration order, so inserting a member shifts every later
 * number.
 */
namespace ScheduleUp.Models
{
    public enum ValidationResultType
    {
        Information,
        Warning,
        Error
    }

    public enum LanguageType
    {
        Romanian,
        English,        
        UnitedStates,       
        German,
        French,
        Italian,
        Spanish,
        Hungarian,
        Portuguese
    }

    public enum MenuItemType
    {
        Appointments,
        AppointmentsPerMonth,
        Clients,
        Services,
        Employee,
        Messages,
        BusinessDescription,
        MyAccount,
        About,
        AddCompanyToStartTheApp,
        ExternalInvite,
        Subscription,
        Help

    }

    public enum StateOfThePurchase
    {
        Paid,
        NotPaidYet,
        ProcessinLatePayment
    }

    public enum MessageType
    {
        Confirmation,
        Reminder,
        Cancelation
    }

    public enum ClientType
    {
        Person,
        Company
    }
}
