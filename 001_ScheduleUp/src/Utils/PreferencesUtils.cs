/*
 * Keeps track of which sign-in method was used, stored as an integer under the
 * "AuthenticationManagerType" key of the Xamarin.Forms application properties. Both store and
 * clear write the key and then await SavePropertiesAsync so the change is persisted.
 * authenticationTypeExists treats a missing key and a null value alike, which matches what
 * clearAuthenticationType leaves behind.
 */
using ScheduleUp.Models.Authentication;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScheduleUp.Utils
{
    public static class PreferencesUtils
    {
        public static async Task storeAuthenticationType(AuthenticationType authenticationType)
        {
            // Only Facebook, Google and EmailPassword are written; any other value leaves the
            // stored entry as it was, though the properties are still saved.
            switch(authenticationType)
            {
                case AuthenticationType.Facebook: Application.Current.Properties["AuthenticationManagerType"] = (int)AuthenticationType.Facebook; break;
                case AuthenticationType.Google: Application.Current.Properties["AuthenticationManagerType"] = (int)AuthenticationType.Google; break;
                case AuthenticationType.EmailPassword: Application.Current.Properties["AuthenticationManagerType"] = (int)AuthenticationType.EmailPassword; break;
            }

            await Application.Current.SavePropertiesAsync();
        }

        public static async Task clearAuthenticationType()
        {
            if (Application.Current.Properties.ContainsKey("AuthenticationManagerType"))
                Application.Current.Properties["AuthenticationManagerType"] = null;

            await Application.Current.SavePropertiesAsync();
        }

        public static bool authenticationTypeExists()
        {
            // Both checks are needed: indexing a missing key would throw, and a cleared key is
            // present but null.
            return Application.Current.Properties.ContainsKey("AuthenticationManagerType")
                        && Application.Current.Properties["AuthenticationManagerType"] != null;
        }
    }
}
