using ScheduleUp.Models;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;

namespace ScheduleUp.Utils
{
    public class StringUtils
    {
        public static string EmailAndPassURI
        {
            get { return "http://NO_URI"; }
        }

        /// <summary>
        /// Returns an integer to a string with format
        /// </summary>
        /// <param name="hoursOrMinutes">Hours or Minutes</param>
        /// <returns>Hours or Minutes in a (00:00) pattern</returns>
        public static string formatHoursOrMinutes(int hoursOrMinutes){
            // Pads to two digits: 5 gives "05" and 12 gives "12". Negative values are not padded,
            // so -3 gives "-3".
            return hoursOrMinutes == 0 ? "00" :
                (hoursOrMinutes >= 10 ? hoursOrMinutes.ToString() : "0" + hoursOrMinutes.ToString());
        }

        /// <summary>
        /// Returns the price in the client's currency
        /// </summary>
        /// <param name="price">Price to format</param>
        /// <param name="currencyCode">Currency Code to use, uses the application's currency by default</param>
        /// <returns>Price in the client's currency</returns>
        public static string getPriceInCurrency(string price, string currencyCode = null)
        {
            if (currencyCode == null)
                currencyCode = ApplicationMessages.Currency;
            // The currency code goes after the amount, for example "25 " followed by the code.
            return price + " " + currencyCode;
        }

        /// <summary>
        /// Returns the currency sign of the current country
        /// </summary>
        /// <returns>Currency Sign</returns>
        public static string getCurrency()
        {
            return ApplicationMessages.Currency;
        }

        /// <summary>
        /// Returns the initials 
        /// </summary>
        /// <param name="firstname">First Name</param>
        /// <param name="lastname">Last Name</param>
        /// <returns>Initial from the name and lastname</returns>
        public static string getInitials(string firstname, string lastname)
        {
            string initials = string.Empty;

            // Whitespace-only or empty names give "?", which marks a blocked entry.
            if (string.IsNullOrWhiteSpace(firstname + lastname) || (firstname + lastname).Length == 0) // means it's blocked
                return "?";

            // Each name part adds its first character uppercased. A part that is null or
            // whitespace is skipped, so a single name gives one letter.
            if (!string.IsNullOrWhiteSpace(firstname) && firstname.Length > 0)
                initials = initials + firstname[0].ToString().ToUpper();            // First initial

            if (!string.IsNullOrWhiteSpace(lastname) && lastname.Length > 0)
                initials = initials + lastname[0].ToString().ToUpper();           // Last Initial
           
            return initials;
        }

        public static string GetSha256Hash(string input)
        {
            using (SHA256 hash = SHA256Managed.Create())
            {
                // Returns the hash of the UTF-8 bytes as 64 lowercase hex characters. input must
                // not be null.
                byte[] hashByteString = hash.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < hashByteString.Length; i++)
                    builder.Append(hashByteString[i].ToString("x2"));
                return builder.ToString();
            }
        }

    }
}
