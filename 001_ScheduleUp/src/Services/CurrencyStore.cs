/*
 * Holds a fixed, static table from country or territory names to currency codes and offers two
 * lookups that work on codes alone. GetCurrencies reads only the table's values and collapses the
 * many places sharing a code into one sorted list. MajorCurrencyToUseInsteadOf maps a given code
 * to either EUR or USD from its own inline list and never touches the table. The table is built
 * once, when the type is first used, and no code in this class changes it afterwards, so both
 * methods are plain reads with no call order to respect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScheduleUp.Services
{

    /// <summary>
    /// All members are static, so callers use the class without creating an instance.
    /// </summary>
    public class CurrencyStore
    {

        /// <summary>
        /// Keys must be unique, because the collection initializer calls Add for each pair; a
        /// repeated name would throw while the type initializes and leave every member of the class
        /// unusable. Values repeat freely, for example AED for Abu Dhabi, Dubai and United Arab
        /// Emirates, and EUR for many European entries. Within this class only GetCurrencies reads
        /// the table, and it reads only the values, so the names themselves are never looked up
        /// here.
        /// </summary>
        private static Dictionary<string, string> _currencies = new Dictionary<string, string>
        {
            { "Abu Dhabi", "AED" },
            { "Afghanistan", "AFN" },
            { "Aland Islands", "EUR" },
            { "Albania", "ALL" },
            { "Algeria", "DZD" },
            { "American Samoa", "USD" },
            { "Andorra", "EUR" },
            { "Angola", "AOA" },
            { "Anguilla", "XCD" },
            { "Antigua And Barbuda", "XCD" },
            { "Argentina", "ARS" },
            { "Armenia", "AMD" },
            { "Aruba", "AWG" },
            { "Australia", "AUD" },
            { "Austria", "EUR" },
            { "Azerbaijan", "AZN" },
            { "Bahamas", "BSD" },
            { "Bahrain", "BHD" },
            { "Bangladesh", "BDT" },
            { "Barbados", "BBD" },
            { "Belarus", "BYR" },
            { "Belgium", "EUR" },
            { "Belize", "BZD" },
            { "Benin", "XOF" },
            { "Bermuda", "BMD" },
            { "Bhutan", "BTN" },
            { "Bolivia, Plurinational State Of", "BOB" },
            { "Bosnia And Herzegovina", "BAM" },
            { "Botswana", "BWP" },
            { "Bouvet Island", "NOK" },
            { "Brazil", "BRL" },
            { "British Indian Ocean Territory", "USD" },
            { "Brunei Darussalam", "BND" },
            { "Bulgaria", "BGN" },
            { "Burkina Faso", "XOF" },
            { "Burundi", "BIF" },
            { "Cabo Verde", "CVE" },
            { "Cambodia", "KHR" },
            { "Cameroon", "XAF" },
            { "Canada", "CAD" },
            { "Cayman Islands", "KYD" },
            { "Central African Republic", "XAF" },
            { "Chad", "XAF" },
            { "Chile", "CLP" },
            { "China", "CNY" },
            { "Christmas Island", "AUD" },
            { "Cocos (Keeling) Islands", "AUD" },
            { "Colombia", "COP" },
            { "Comoros", "KMF" },
            { "Congo", "XAF" },
            { "Congo, The Democratic Republic Of", "CDF" },
            { "Cook Islands", "NZD" },
            { "Costa Rica", "CRC" },
            { "Côte D'ivoire", "XOF" },
            { "Croatia", "HRK" },
            { "Cuba", "CUP" },
            { "Cyprus", "EUR" },
            { "Czech Republic", "CZK" },
            { "Denmark", "DKK" },
            { "Djibouti", "DJF" },
            { "Dominica", "XCD" },
            { "Dominican Republic", "DOP" },
            { "Dubai", "AED" },
            { "Ecuador", "USD" },
            { "Egypt", "EGP" },
            { "El Salvador", "SVC" },
            { "Equatorial Guinea", "XAF" },
            { "Eritrea", "ERN" },
            { "Estonia", "EUR" },
            { "Ethiopia", "ETB" },
            { "Falkland Islands", "FKP" },
            { "Faroe Islands", "DKK" },
            { "Fiji", "FJD" },
            { "Finland", "EUR" },
            { "France", "EUR" },
            { "French Guiana", "EUR" },
            { "French Polynesia", "XPF" },
            { "French Southern Territories", "EUR" },
            { "Gabon", "XAF" },
            { "Gambia", "GMD" },
            { "Georgia", "GEL" },
            { "Germany", "EUR" },
            { "Ghana", "GHS" },
            { "Gibraltar", "GIP" },
            { "Great Britain", "GBP" },
            { "Greece", "EUR" },
            { "Greenland", "DKK" },
            { "Grenada", "XCD" },
            { "Guadeloupe", "EUR" },
            { "Guam", "USD" },
            { "Guatemala", "GTQ" },
            { "Guernsey", "GBP" },
            { "Guinea", "GNF" },
            { "Guinea-Bissau", "XOF" },
            { "Guyana", "GYD" },
            { "Haiti", "HTG" },
            { "Heard Island And McDonald Islands", "AUD" },
            { "Holy See (Vatican City State)", "EUR" },
            { "Honduras", "HNL" },
            { "Hong Kong", "HKD" },
            { "Hungary", "HUF" },
            { "Iceland", "ISK" },
            { "India", "INR" },
            { "Indonesia", "IDR" },
            { "Iran, Islamic Republic Of", "IRR" },
            { "Iraq", "IQD" },
            { "Ireland", "EUR" },
            { "Israel", "ILS" },
            { "Italy", "EUR" },
            { "Jamaica", "JMD" },
            { "Japan", "JPY" },
            { "Jersey", "GBP" },
            { "Jordan", "JOD" },
            { "Kazakhstan", "KZT" },
            { "Kenya", "KES" },
            { "Kiribati", "AUD" },
            { "Korea, Democratic People's Republic Of", "KPW" },
            { "Korea, Republic Of", "KRW" },
            { "Kuwait", "KWD" },
            { "Kyrgyzstan", "KGS" },
            { "Lao People's Democratic Republic", "LAK" },
            { "Latvia", "LVL" },
            { "Lebanon", "LBP" },
            { "Lesotho", "LSL" },
            { "Liberia", "LRD" },
            { "Libya", "LYD" },
            { "Liechtenstein", "CHF" },
            { "Lithuania", "LTL" },
            { "Luxembourg", "EUR" },
            { "Macao", "MOP" },
            { "Macedonia, The Former Yugoslav Republic Of", "MKD" },
            { "Madagascar", "MGA" },
            { "Malawi", "MWK" },
            { "Malaysia", "MYR" },
            { "Maldives", "MVR" },
            { "Mali", "XOF" },
            { "Malta", "EUR" },
            { "Marshall Islands", "USD" },
            { "Martinique", "EUR" },
            { "Mauritania", "MRO" },
            { "Mauritius", "MUR" },
            { "Mayotte", "EUR" },
            { "Mexico", "MXN" },
            { "Micronesia, Federated States Of", "USD" },
            { "Moldova, Republic Of", "MDL" },
            { "Monaco", "EUR" },
            { "Mongolia", "MNT" },
            { "Montenegro", "EUR" },
            { "Montserrat", "XCD" },
            { "Morocco", "MAD" },
            { "Mozambique", "MZN" },
            { "Myanmar", "MMK" },
            { "Namibia", "NAD" },
            { "Nauru", "AUD" },
            { "Nepal", "NPR" },
            { "Netherlands", "EUR" },
            { "Netherlands Antilles", "ANG" },
            { "New Caledonia", "XPF" },
            { "New Zealand", "NZD" },
            { "Nicaragua", "NIO" },
            { "Niger", "XOF" },
            { "Nigeria", "NGN" },
            { "Niue", "NZD" },
            { "Norfolk Island", "AUD" },
            { "Northern Mariana Islands", "USD" },
            { "Norway", "NOK" },
            { "Oman", "OMR" },
            { "Pakistan", "PKR" },
            { "Palau", "USD" },
            { "Panama", "PAB" },
            { "Papua New Guinea", "PGK" },
            { "Paraguay", "PYG" },
            { "Peru", "PEN" },
            { "Philippines", "PHP" },
            { "Pitcairn", "NZD" },
            { "Poland", "PLN" },
            { "Portugal", "EUR" },
            { "Puerto Rico", "USD" },
            { "Qatar", "QAR" },
            { "Réunion", "EUR" },
            { "Romania", "RON" },
            { "Russian Federation", "RUB" },
            { "Rwanda", "RWF" },
            { "Saint Helena", "SHP" },
            { "Saint Kitts And Nevis", "XCD" },
            { "Saint Lucia", "XCD" },
            { "Saint Martin", "EUR" },
            { "Saint Pierre And Miquelon", "EUR" },
            { "Saint Vincent And The Grenadines", "XCD" },
            { "Saint-Barthélemy", "EUR" },
            { "Samoa", "WST" },
            { "San Marino", "EUR" },
            { "São Tome And Principe", "STD" },
            { "Saudi Arabia", "SAR" },
            { "Senegal", "XOF" },
            { "Serbia", "RSD" },
            { "Seychelles", "SCR" },
            { "Sierra Leone", "SLL" },
            { "Singapore", "SGD" },
            { "Slovakia", "EUR" },
            { "Slovenia", "EUR" },
            { "Solomon Islands", "SBD" },
            { "Somalia", "SOS" },
            { "South Africa", "ZAR" },
            { "Spain", "EUR" },
            { "Sri Lanka", "LKR" },
            { "Sudan", "SDG" },
            { "Suriname", "SRD" },
            { "Svalbard And Jan Mayen", "NOK" },
            { "Swaziland", "SZL" },
            { "Sweden", "SEK" },
            { "Switzerland", "CHF" },
            { "Syrian Arab Republic", "SYP" },
            { "Taiwan", "TWD" },
            { "Tajikistan", "TJS" },
            { "Tanzania, United Republic Of", "TZS" },
            { "Thailand", "THB" },
            { "Timor-Leste", "USD" },
            { "Togo", "XOF" },
            { "Tokelau", "NZD" },
            { "Tonga", "TOP" },
            { "Trinidad And Tobago", "TTD" },
            { "Tunisia", "TND" },
            { "Turkey", "TRY" },
            { "Turkmenistan", "TMT" },
            { "Turks And Caicos Islands", "USD" },
            { "Tuvalu", "AUD" },
            { "Uganda", "UGX" },
            { "Ukraine", "UAH" },
            { "United Arab Emirates", "AED" },
            { "United States", "USD" },
            { "Uruguay", "UYU" },
            { "Uzbekistan", "UZS" },
            { "Vanuatu", "VUV" },
            { "Venezuela", "VEF" },
            { "Vietnam", "VND" },
            { "Virgin Islands (British)", "USD" },
            { "Virgin Islands (U.S.)", "USD" },
            { "Wallis And Futuna", "XPF" },
            { "Western Sahara", "MAD" },
            { "Yemen", "YER" },
            { "Zambia", "ZMK" },
            { "Zimbabwe", "ZWL" }
        };

        /// <summary>
        /// Builds a fresh list on each call, so a caller can sort, filter or add to it without
        /// affecting the shared table or later callers.
        /// </summary>
        public static List<string> GetCurrencies()
        {

            // GroupBy gathers equal codes into one group, and First picks one member; every member
            // of a group equals its key, so this removes duplicates. OrderBy then sorts with the
            // default string comparer. For example, the three AED entries and the many EUR entries
            // each yield a single item, and the list begins AED, AFN, ALL.
            return new List<string>(_currencies.Values.ToList()
            .GroupBy(a => a)
            .Select(g => g.First()) // take first one
            .OrderBy(a => a));

        }

        /// <summary>
        /// Chooses between two currencies for a code: a code found in the inline list gets EUR, and
        /// every other input gets USD. Matching is exact and case-sensitive, so the argument must
        /// be an upper-case code in the same form the table stores, or it falls through to USD.
        /// </summary>
        public static string MajorCurrencyToUseInsteadOf(string currencyCode)
        {
            // String.Equals here compares ordinally, and Any stops at the first match; the array
            // is built anew on every call. A null argument matches nothing, since Equals on a
            // non-null string returns false for null, so null ends up in the USD branch. Example:
            // SEK is in the list and yields EUR, while JPY is not and yields USD.
            if (!new string[] { "ALL", "DZD", "AMD", "AZN", "BYR", "BAM", "BGN", "HRK", "CZK", "DKK", "EGP", "GEL", "GIP", "HUF", "ISK", "KZT", "LVL", "CHF", "LTL", "MKD", "MDL", "MAD", "NOK", "PLN", "RON", "RUB", "RSD", "SEK", "TND", "TRY", "UAH" }.Any(code => code.Equals(currencyCode)))
            {
                // Reached for any code outside the list, including EUR, GBP and USD themselves as
                // well as unknown strings.
                return "USD";
            }

            // Reached only when the code matched an entry of the inline list, for example PLN or
            // CHF.
            return "EUR";
        }
    }

}
