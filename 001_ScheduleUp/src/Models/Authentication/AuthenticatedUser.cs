/*
 * The signed-in user's profile, linked companies and licensing state, kept as a bindable model.
 * Most setters go through BaseModel's SetProperty, while a few auto-properties such as Licensing
 * and TrialRemainingDays change without notification. Initials and InitialsBackgroundColor are
 * derived from FirstName and LastName, whose setters raise those two notifications by hand.
 * MainCompanyID selects one entry of Companies, and IsOwnerOnCurrentCompany reads ownership from
 * that entry. RefreshMenuItems then broadcasts the flag through the static UpdateMenuItem event,
 * so it belongs after the selected company or the company list changes.
 */
using ScheduleUp.Models.Licensing;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ScheduleUp.Models.Authentication
{
    public class AuthenticatedUser : BaseModel
    {
        /// <summary>
        /// Static, so one handler list is shared by every instance. RefreshMenuItems raises it with
        /// the boxed ownership flag as the sender and null event args, so subscribers must cast the
        /// sender to bool.
        /// </summary>
        public static EventHandler UpdateMenuItem;

        string _id;
        /// <summary>
        /// Names, contact and message fields start as empty strings, so the full-name
        /// concatenations in Initials and InitialsBackgroundColor work on a new instance without
        /// any assignment.
        /// </summary>
        string _firstname = string.Empty;
        string _lastname = string.Empty;
        string _displayName;
        string _email = string.Empty;
        string _telephone = string.Empty;
        string _address = string.Empty;
        string _address2 = string.Empty;
        string _messageForAppointmentConfirmation = string.Empty;
        string _messageForAppointmentReminder = string.Empty;
        string _messageForAppointmentCancelation = string.Empty;
        string _password;
        string _retypePassword;
        Uri _picture;
        string _token;
        /// <summary>
        /// Both lists start empty, and AllCompanies reads these backing fields directly, assuming
        /// neither has been set to null.
        /// </summary>
        List<LinkedCompany> _companies = new List<LinkedCompany>();
        List<LinkedCompany> _blockedCompanies = new List<LinkedCompany>();
        string _mainCompanyID;
        string _mainCompanyCurrencyCode;
        int _defaultLanguage;
        string _hashCode;
        DateTime _userCreationDate;
        DateTime _userCreationDateTime;
        DateTime _userCheckDate;
        DateTime _userLicenseExtensionDate;
        bool _isServiceRunning;
        bool _isSendSMSInRoaming;

        public string ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string FirstName
        {
            get { return _firstname; }
            set
            {
                // Initials and InitialsBackgroundColor have no setters of their own, so their
                // change notifications are raised here and in LastName; without these calls, bound
                // views would keep showing the old initials and color.
                SetProperty(ref _firstname, value);

                RaisePropertyChanged("Initials");
                RaisePropertyChanged("InitialsBackgroundColor");
            }
        }

        public string LastName
        {
            get { return _lastname; }
            set
            {
                SetProperty(ref _lastname, value);

                RaisePropertyChanged("Initials");
                RaisePropertyChanged("InitialsBackgroundColor");
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { SetProperty(ref _displayName, value); }
        }

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        public string Telephone
        {
            get { return _telephone; }
            set { SetProperty(ref _telephone, value); }
        }

        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public string Address2
        {
            get { return _address2; }
            set { SetProperty(ref _address2, value); }
        }

        public string MessageForAppointmentConfirmation
        {
            get { return _messageForAppointmentConfirmation; }
            set { SetProperty(ref _messageForAppointmentConfirmation, value); }
        }
        public string MessageForAppointmentReminder
        {
            get { return _messageForAppointmentReminder; }
            set { SetProperty(ref _messageForAppointmentReminder, value); }
        }
        public string MessageForAppointmentCancelation
        {
            get { return _messageForAppointmentCancelation; }
            set { SetProperty(ref _messageForAppointmentCancelation, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }


        /// <summary>
        ///  we need to nkow if the user started his trial when he logged in FIRST time
        /// </summary>
        public Boolean IsTrialForFirstTime { get; set; }

        /// <summary>
        /// A plain auto-property: setting it raises no change notification, unlike the
        /// SetProperty-backed members.
        /// </summary>
        public int TrialRemainingDays { get; set; }

        /// <summary>
        /// Held beside Password; nothing in this class compares the two values.
        /// </summary>
        public string ReTypePassword
        {
            get { return _retypePassword; }
            set { SetProperty(ref _retypePassword, value); }
        }

        public Uri Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }

        public string Token
        {
            get { return _token; }
            set { SetProperty(ref _token, value); }
        }

        /// <summary>
        /// The active linked companies, and the only list that IsOwnerOnCurrentCompany searches for
        /// MainCompanyID.
        /// </summary>
        public List<LinkedCompany> Companies
        {
            get { return _companies; }
            set { SetProperty(ref _companies, value); }
        }

        /// <summary>
        /// Kept apart from Companies and joined with it only in AllCompanies.
        /// </summary>
        public List<LinkedCompany> BlockedCompanies
        {
            get { return _blockedCompanies; }
            set { SetProperty(ref _blockedCompanies, value); }
        }

        /// <summary>
        /// Builds a new list on every read: active companies first, then blocked ones, with a
        /// company present in both kept twice. For example, 2 active and 1 blocked give 3 entries.
        /// Adding to or removing from the result leaves both source lists unchanged.
        /// </summary>
        public List<LinkedCompany> AllCompanies
        {
            get
            {
                List<LinkedCompany> comp = new List<LinkedCompany>();
                comp.AddRange(_companies.ToArray());
                comp.AddRange(_blockedCompanies.ToArray());
                return comp;
            }
        }

        /// <summary>
        /// The current ID of the selected company
        /// </summary>
        public string MainCompanyID
        {
            get { return _mainCompanyID; }
            set { SetProperty(ref _mainCompanyID, value); }
        }


        public string MainCompanyCurrencyCode
        {
            get { return _mainCompanyCurrencyCode; }
            set { SetProperty(ref _mainCompanyCurrencyCode, value); }
        }

        public int DefaultLanguage
        {
            get { return _defaultLanguage; }
            set { SetProperty(ref _defaultLanguage, value); }
        }

        public string HashCode
        {
            get { return _hashCode; }
            set { SetProperty(ref _hashCode, value); }
        }

        /// <summary>
        /// Return the initials of the user
        /// </summary>
        public string Initials
        {
            get
            {
                var displayNameForInitials = FirstName + " " + LastName;
                // The joined string always contains the separating space, so "?" is chosen exactly
                // when both names are null, empty or whitespace. For example, FirstName "Ann" with
                // an empty LastName gives "Ann ", which is not whitespace-only, so getInitials is
                // called.
                return (string.IsNullOrWhiteSpace(displayNameForInitials) || displayNameForInitials.Length == 0) ? "?" : StringUtils.getInitials(FirstName, LastName);
            }
        }

        /// <summary>
        /// Return the background color of the user initials
        /// </summary>
        public Color InitialsBackgroundColor
        {
            // Recomputed by ColorUtils on every read from the same joined full name that Initials
            // uses, with false as the second argument.
            get { return ColorUtils.getInitialsBackgroundColor(FirstName + " " + LastName, false); }
        }

        public void RefreshMenuItems()
        {
            // Evaluates IsOwnerOnCurrentCompany at call time, so subscribers receive false if this
            // runs before MainCompanyID and Companies are set for the selected company.
            UpdateMenuItem?.Invoke(this.IsOwnerOnCurrentCompany, null);
        }

        /// <summary>
        /// Checking if the current user is the owner on the selected Company
        /// </summary>
        public bool IsOwnerOnCurrentCompany
        {
            get
            {
                try
                {
                    // A null or empty selected company ID means no company is selected, so
                    // ownership is false.
                    if (_mainCompanyID == null || _mainCompanyID == string.Empty || _mainCompanyID == "")
                        return false;
                    if (Companies == null)
                        return false;
                    // First throws when no active linked company has this ID, and the catch below
                    // turns that into false. BlockedCompanies is not searched, so owning a blocked
                    // company reads as not owner.
                    LinkedCompany comp = Companies.Where(a => a.CompanyID == this._mainCompanyID).First();
                    if (comp != null) return comp.IsOwner;
                    return false;
                }
                catch (Exception exception)
                {
                    // Any failure, including no match or a null entry in Companies, reports not
                    // owner instead of propagating.
                    return false;
                }
            }
        }

        /// <summary>
        /// The current licence of the selected company
        /// </summary>
        public LicensingInfo Licensing { get; set; }

        public DateTime UserCreationDate
        {
            get { return _userCreationDate; }
            set { SetProperty(ref _userCreationDate, value); }
        }

        public DateTime UserCreationDateTime
        {
            get { return _userCreationDateTime; }
            set { SetProperty(ref _userCreationDateTime, value); }
        }

        public DateTime UserCheckDate
        {
            get { return _userCheckDate; }
            set { SetProperty(ref _userCheckDate, value); }
        }

        public DateTime UserLicenseExtensionDate
        {
            get { return _userLicenseExtensionDate; }
            set { SetProperty(ref _userLicenseExtensionDate, value); }
        }

        public bool IsServiceRunning
        {
            get { return _isServiceRunning; }
            set { SetProperty(ref _isServiceRunning, value); }
        }

        public bool IsSendSMSInRoaming
        {
            get { return _isSendSMSInRoaming; }
            set { SetProperty(ref _isSendSMSInRoaming, value); }
        }

        /// <summary>
        /// The authentication type
        /// </summary>
        public AuthenticationType AuthenticationType { get; set; }

        /// <summary>
        /// Like Licensing and AuthenticationType, a plain auto-property that changes without
        /// notifying bindings.
        /// </summary>
        public DateTime LastConnectedDate { get; set; }
    }
}
