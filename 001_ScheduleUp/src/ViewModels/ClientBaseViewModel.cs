/*
 * Validates a client before it is saved and records why it fails. A company needs a first name,
 * and a person fails only when both first and last names are null or empty. A telephone number, if
 * given, must fit a short digit format. The first check that fails puts its message into
 * ErrorMessage and returns false.
 */
using System;
using System.Linq;
using ScheduleUp.Models;

namespace ScheduleUp.ViewModels
{
    public class ClientBaseViewModel : BaseViewModel
    {

        protected bool IsValidEntry(Client Item)
        {
            if (Item.Type == ClientType.Company)
            {
                if (Item.FirstName == null || Item.FirstName == string.Empty)
                {
                    ErrorMessage = ApplicationMessages.ClientBaseViewModel_MissingCompanyName;
                    return false;
                }
            }
            else
            {
                if (Item.FirstName == null || Item.FirstName == string.Empty)
                    if (Item.LastName == null || Item.LastName == string.Empty)
                    {
                        ErrorMessage = ApplicationMessages.ClientBaseViewModel_MissingClientName;
                        return false;
                    }
            }

            if (!validPhoneNumber(Item.TelephoneNumber))
            {
                ErrorMessage = ApplicationMessages.ClientBaseViewModel_MissingTelephoneName;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Null, empty or whitespace numbers pass. Otherwise a number needs 3 to 15 characters,
        /// each a digit or '+': "+4930" passes, "12-34" fails on '-', and "12" fails on length.
        /// </summary>
        private Boolean validPhoneNumber(String phoneNumber)
        {
            if (String.IsNullOrEmpty(phoneNumber) || String.IsNullOrWhiteSpace(phoneNumber))
            {
                return true;
            }

            if (phoneNumber.Length > 15 || phoneNumber.Length < 3)
            {
                return false;
            }

            return !phoneNumber.ToCharArray().Any(c => c != '+' && !char.IsDigit(c));
        }


        /// <summary>
        /// Only a failed check sets this, so a passing check leaves any earlier text in place.
        /// </summary>
        public string ErrorMessage { get; set; }

    }

}
