/*
 * Bindable model of a contact that is either a person or a company, possibly linked as an
 * employee. Editable fields raise change notices through SetProperty. The FirstName, LastName and
 * Type setters also announce the computed name, initials, colours and icon that read from them.
 * UpdateClientHashCode derives HashCode from the telephone number, while Copy and Merge move data
 * between instances field by field. The placeholder and invitation members only expose
 * ApplicationMessages text for binding.
 */
using Plugin.ContactService.Shared;
using ScheduleUp.Images;
using ScheduleUp.Utils;
using System;
using Xamarin.Forms;

namespace ScheduleUp.Models
{
    public class Client: ViewModels.BaseModel
    {
        private string _firstName = String.Empty;
        private string _lastName = String.Empty;
        private string _telephoneNumber = String.Empty;
        private string _email = String.Empty;
        private string _address = String.Empty;
        private string _address2 = String.Empty;
        private bool _isSelectedForImport;
        private ClientType _type;

        private string _hashCode;

        public string Id { get; set; }
        public string UserWhoOwnsTheClientID { get; set; }
        public string UserBindedToThisEmployee { get; set; }

        /// <summary>
        /// Setting TelephoneNumber leaves HashCode as it was; UpdateClientHashCode has to be called
        /// afterwards to bring it in line.
        /// </summary>
        public string TelephoneNumber { get => _telephoneNumber; set => SetProperty(ref _telephoneNumber, value); }
        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string Address { get => _address; set => SetProperty(ref _address, value); }
        public string Address2 { get => _address2; set => SetProperty(ref _address2, value); }

        /// <summary>
        /// IsEmployee raises no change notice, so a binding on CanEdit sees a new IsEmployee value
        /// only when it reads the property again.
        /// </summary>
        public bool CanEdit {get => !this.IsEmployee;}

        public string InviteCode { get; set; }
        public bool IsDeepLink { get; set; }
        public bool IsEmployee { get; set; }
        public bool EmployeeLeft { get; set; }
        public bool BlockEmployeeAccess { get; set; }
        public bool IsEmployeeBasedOnCompanyOwner { get; set; }

        public bool IsSelectedForImport { get => _isSelectedForImport; set => SetProperty(ref _isSelectedForImport, value); }

        public string FirstName
        {
            // A stored null reads back as an empty string, so everything built from FirstName
            // works on "" instead of null.
            get { return _firstName == null ? string.Empty : _firstName; }
            // After the field is set, the values computed from the name are announced so bindings
            // on the displayed name, initials and their colours refresh.
            set { SetProperty(ref _firstName, value);
                RaisePropertyChanged(nameof(this.ClientOrCompanyName));
                RaisePropertyChanged(nameof(this.Initials));
                RaisePropertyChanged(nameof(this.InitialsTextColor));
                RaisePropertyChanged(nameof(this.InitialsBackgroundColor)); }
        }
        public string LastName
        {
            get { return _lastName == null ? string.Empty : _lastName; }
            // Same null handling and notices as FirstName.
            set { SetProperty(ref _lastName, value);
                RaisePropertyChanged(nameof(this.ClientOrCompanyName));
                RaisePropertyChanged(nameof(this.Initials));
                RaisePropertyChanged(nameof(this.InitialsTextColor));
                RaisePropertyChanged(nameof(this.InitialsBackgroundColor)); }
        }

        // The name, initials, colours, icon and the person/company flags all derive from Type.
        public ClientType Type { get => _type; set { SetProperty(ref _type, value);
                RaisePropertyChanged(nameof(this.ClientOrCompanyName));
                RaisePropertyChanged(nameof(this.Initials));
                RaisePropertyChanged(nameof(this.InitialsTextColor));
                RaisePropertyChanged(nameof(this.InitialsBackgroundColor));
                RaisePropertyChanged(nameof(this.ClientImage));
                RaisePropertyChanged(nameof(this.IsCompany));
                RaisePropertyChanged(nameof(this.IsPerson)); } }

        public string HashCode { get => _hashCode; set => SetProperty(ref _hashCode, value); }

        public ImageSource ClientImage
        {
            // Icon priority: an employee always gets the employee icon whatever its Type;
            // otherwise a company gets the company icon, and anything else, including a person,
            // gets the account icon.
            get{
                ImageSource clientImageAssigned = ScheduleUp.Images.IconImage.ImageMyAccount;
                if (this.IsEmployee)
                    clientImageAssigned = ScheduleUp.Images.IconImage.ImageEmployee;
                else if( this.Type == ClientType.Company)
                    clientImageAssigned = ScheduleUp.Images.IconImage.ImageCompany;
                return clientImageAssigned;
            }
        }

        public ImageSource PhoneBlack => IconImage.PhoneBlack;
        public string ClientOrCompanyName
        {
            get
            {
                // A person shows first and last name joined by a space, a company shows FirstName
                // alone, and any other Type gives an empty string. A person with both names empty
                // yields a single space, which the blank checks below treat as no name.
                switch (Type)
                {
                    case ClientType.Person:
                        return FirstName + " " + LastName;
                    case ClientType.Company:
                        return FirstName;
                    default: return "";
                }
            }
        }

        public bool IsCompany
        {
            get
            {
                if (Type == ClientType.Company)
                    return true;
                return false;
            }
        }
        public bool IsPerson
        {
            get
            {
                if (Type == ClientType.Person)
                    return true;
                return false;
            }
        }

        public string ClientOrCompanyNameKey
        {
            get
            {
                // Blank names, including the single space of a nameless person, give "?";
                // otherwise the first character is upper-cased, so "ana pop" gives "A".
                if (String.IsNullOrWhiteSpace(ClientOrCompanyName) || ClientOrCompanyName.Length == 0)
                    return "?";
                return ClientOrCompanyName[0].ToString().ToUpper();
            }
        }

        public string Initials
        {
            get
            {
                // Uses the same blank test as the key, then passes both name parts to
                // StringUtils.getInitials whatever the Type.
                if (String.IsNullOrWhiteSpace(ClientOrCompanyName) || ClientOrCompanyName.Length == 0)
                    return "?";
                return StringUtils.getInitials(FirstName, LastName);
            }
        }

        public Xamarin.Forms.Color InitialsBackgroundColor
        {
            // Both colours are computed from the displayed name and BlockEmployeeAccess;
            // BlockEmployeeAccess raises no change notice, so only name or Type changes refresh
            // them through bindings.
            get => ColorUtils.getInitialsBackgroundColor(ClientOrCompanyName, BlockEmployeeAccess);
        }
        public Xamarin.Forms.Color InitialsTextColor
        {
            get => ColorUtils.getInitialsTextColor(ClientOrCompanyName, BlockEmployeeAccess);
        }

        #region Placeholders
        public string CompanyPlaceholder { 
            get => ApplicationMessages.Screen_ClientPage_CompanyPlaceholder; }
        public string FirstNamePlaceholder { 
            get => ApplicationMessages.Screen_ClientPage_FirstNamePlaceholder; }
        public string LastNamePlaceholder { 
            get => ApplicationMessages.Screen_ClientPage_LasttNamePlaceholder; }
        public string EmailPlaceholder { 
            get => ApplicationMessages.Screen_ClientPage_EmailPlaceholder; }
        public string TelephonePlaceholder { 
            get => ApplicationMessages.Screen_ClientPage_TelephonePlaceholder; }
        public string AddressLine1Placeholder { 
            get => ApplicationMessages.Screen_ClientPage_AddressLine1Placeholder; }
        public string AddressLine2Placeholder { 
            get => ApplicationMessages.Screen_ClientPage_AddressLine2Placeholder; }
        #endregion

        #region Invitation
        public string InvitePlaceholder { get => ApplicationMessages.Screen_ClientPage_InvitePlaceholder;}
        public string OrPlaceholder{ get => ApplicationMessages.Screen_NewBusinesses_InviteMessage;}
        public string IsMainCompanyPlaceholder { get => ApplicationMessages.Screen_Businesses_Title_IsMainCompany; }
        public string TitleMessage { get => ApplicationMessages.Screen_NewBusinesses_TitleMessage; }
        #endregion

        /// <summary>
        /// Recomputes HashCode from TelephoneNumber alone through StringUtils.GetSha256Hash.
        /// </summary>
        public void UpdateClientHashCode()
        {
            this.HashCode = ScheduleUp.Utils.StringUtils.GetSha256Hash(this.TelephoneNumber);
        }

        /// <summary>
        /// Builds a new Client from the identity, name, Type, contact, employee-link, invite and
        /// hash fields. IsDeepLink, EmployeeLeft, BlockEmployeeAccess and IsSelectedForImport are
        /// not carried over and start at false in the copy.
        /// </summary>
        public Client Copy()
        {
            Client clientCopy = new Client()
            {
                Id = this.Id,
                FirstName = this.FirstName,
                LastName = this.LastName,
                Type = this.Type,
                TelephoneNumber = this.TelephoneNumber,
                Email = this.Email,
                Address = this.Address,
                Address2 = this.Address2,
                IsEmployee = this.IsEmployee,
                IsEmployeeBasedOnCompanyOwner = this.IsEmployeeBasedOnCompanyOwner,
                InviteCode = this.InviteCode,
                UserWhoOwnsTheClientID = this.UserWhoOwnsTheClientID,
                UserBindedToThisEmployee = this.UserBindedToThisEmployee,
                HashCode = this.HashCode
            };
            return clientCopy;
        }

        /// <summary>
        /// Overwrites this instance with the other client's fields while keeping its own Id and its
        /// IsDeepLink, EmployeeLeft, BlockEmployeeAccess and IsSelectedForImport values. Each
        /// SetProperty-backed setter raises its notices, so a bound view refreshes in place instead
        /// of needing a new object. A null argument throws on the first read.
        /// </summary>
        public void Merge(Client cl)
        {
            this.FirstName = cl.FirstName;
            this.LastName = cl.LastName;
            this.Type = cl.Type;
            this.TelephoneNumber = cl.TelephoneNumber;
            this.Email = cl.Email;
            this.Address = cl.Address;
            this.Address2 = cl.Address2;
            this.IsEmployee = cl.IsEmployee;
            this.IsEmployeeBasedOnCompanyOwner = cl.IsEmployeeBasedOnCompanyOwner;
            this.InviteCode = cl.InviteCode;
            this.UserWhoOwnsTheClientID = cl.UserWhoOwnsTheClientID;
            this.UserBindedToThisEmployee = cl.UserBindedToThisEmployee;
            this.HashCode = cl.HashCode;
        }
    }
}
