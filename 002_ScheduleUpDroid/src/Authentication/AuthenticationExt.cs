/*
 * Turns sign-in results from Google and from a Facebook profile JSON into new AuthenticatedUser
 * records that start on a trial license, and deletes a signed-in user's account. Both converters
 * stamp every date from the current clock and take the trial length, the SMS-engine flag and the
 * language from shared static state. The Facebook converter reads the nested picture URL through
 * toProfilePictureUrl and its token from the Facebook SDK's current access token. DeleteAccount
 * removes the Firebase account before writing the deletion record, and always reports through its
 * callback: null on success, a user-facing message on failure.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Auth.Api.SignIn;
using Firebase.Auth;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using Org.Json;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using Xamarin.Facebook;

namespace ScheduleUp.Droid.Authentication
{
    public static class AuthenticationExt
    {
        /// <summary>
        /// Builds a fresh trial user from a Google account; the record is new and has not been
        /// stored yet.
        /// </summary>
        public static AuthenticatedUser toAuthenticatedUser(this GoogleSignInAccount result)
        {
            return new AuthenticatedUser
            {
                FirstName = result.GivenName,
                LastName = result.FamilyName,
                DisplayName = result.DisplayName,
                Email = result.Email,
                Picture = new Uri(result.PhotoUrl != null ? $"{result.PhotoUrl}" : "https://upload.wikimedia.org/wikipedia/commons/thumb/6/60/Line-style-icons-profile-male.svg/36px-Line-style-icons-profile-male.svg.png"),
                Token = result.IdToken,
                AuthenticationType = AuthenticationType.Google,
                IsServiceRunning = BaseViewModel.IsSMSEngineAlive,
                DefaultLanguage = (int) ApplicationMessages.SelectedLanguage,
                UserCreationDate = DateTime.Now,
                UserCreationDateTime = DateTime.Now,
                UserCheckDate = DateTime.Now.AddDays(BaseViewModel.TrialDays),
                UserLicenseExtensionDate = DateTime.Now.AddDays(BaseViewModel.TrialDays-30),
                HashCode = StringUtils.GetSha256Hash(result.Email),

                Licensing = new LicensingInfo
                {
                    CacheResetInterval = 1,
                    DatabaseLicenseType = LicenseType.Trial,
                    ExpiryDate = DateTime.Now.AddDays(BaseViewModel.TrialDays),
                    NumberOfCompanies = 1,
                    NumberOfEmployees = 20,
                    NumberOfServices = 50,
                }
            };
        }

        /// <summary>
        /// Builds a trial user from a Facebook Graph "me" response; each missing field stays an
        /// empty string rather than null.
        /// </summary>
        public static AuthenticatedUser toAuthenticatedUser(this JSONObject result)
        {
            string userId = string.Empty;
            string firstName = string.Empty;
            string email = string.Empty;
            string lastName = string.Empty;
            string imageUrl = string.Empty;

            if (result.Has("id"))
            {
                userId = result.GetString("id");
            }

            if (result.Has("first_name"))
            {
                firstName = result.GetString("first_name");
            }

            if (result.Has("email"))
            {
                email = result.GetString("email");
            }

            if (result.Has("last_name"))
            {
                lastName = result.GetString("last_name");
            }
            // Reads the nested picture.data.url path, which matches the picture field requested in
            // the Graph call.
            imageUrl = result.toProfilePictureUrl();


            // The fields mirror the Google converter except for DisplayName, Token,
            // AuthenticationType and HashCode.
            return new AuthenticatedUser
            {
                Email = email,
                FirstName = firstName,
                LastName = lastName,
                DisplayName = firstName + " " + lastName,
                Picture = new Uri(imageUrl),
                Token = AccessToken.CurrentAccessToken.Token,
                AuthenticationType = AuthenticationType.Facebook,
                IsServiceRunning = BaseViewModel.IsSMSEngineAlive,
                DefaultLanguage = (int)ApplicationMessages.SelectedLanguage,
                UserCreationDate = DateTime.Now,
                UserCreationDateTime = DateTime.Now,
                UserCheckDate = DateTime.Now.AddDays(BaseViewModel.TrialDays),
                UserLicenseExtensionDate = DateTime.Now.AddDays(BaseViewModel.TrialDays - 30),
                HashCode = StringUtils.GetSha256Hash(userId),

                Licensing = new LicensingInfo
                {
                    CacheResetInterval = 1,
                    DatabaseLicenseType = LicenseType.Trial,
                    ExpiryDate = DateTime.Now.AddDays(BaseViewModel.TrialDays),
                    NumberOfCompanies = 1,
                    NumberOfEmployees = 20,
                    NumberOfServices = 50,
                }
            };
        }

        /// <summary>
        /// Returns an empty string if any level of picture → data → url is absent; it never throws
        /// for a missing key.
        /// </summary>
        public static string toProfilePictureUrl(this JSONObject jSONObject)
        {
            // Picture attribute
            string profileUrl = string.Empty;

            if (jSONObject.Has("picture"))
            {
                JSONObject jSONPicture = jSONObject.GetJSONObject("picture");
                if (jSONPicture.Has("data"))
                {

                    //Create new JSONObject from the "data" results
                    JSONObject jSONData = jSONPicture.GetJSONObject("data");

                    // Check for a URL
                    if (jSONData.Has("url"))
                    {
                        // profile picture url
                        profileUrl = jSONData.GetString("url");
                    }
                }
            }

            return profileUrl;

        }
        /// <summary>
        /// Every outcome ends in one callback call: null means the account was removed, and any
        /// other value is a message to show.
        /// </summary>
        public static async Task DeleteAccount(this AuthenticatedUser user, Action<string> OnAccountRemoved)
        {
            try
            {
                // Thrown inside the try, so a null user ends in the general catch and is reported
                // as a failed removal.
                if (user == null)
                {
                    throw new Exception("User tried to delete account but user is null");
                }
                Crashes.TrackError(null, ErrorUtils.createCustomMessage("CustomErrorMessage", "User requested account deletion for email " + user.Email));
                // Deletes the Firebase auth account, then records the deletion request for the
                // stored user records.
                await FirebaseAuth.Instance.CurrentUser.DeleteAsync();
                // Runs only after the Firebase delete succeeded, which is why the stored record
                // marks the Firebase account as already deleted.
                await new AuthenticationManager().markUserForDeletion(user);
                OnAccountRemoved.Invoke(null);
            }
            catch (FirebaseAuthRecentLoginRequiredException)
            {
                // Firebase refuses the delete when the last sign-in is too old; the user is asked
                // to sign in again, and no error is tracked.
                OnAccountRemoved.Invoke(ApplicationMessages.Authentication_ReAuthenticateToRemoveAccount);

            }
            catch (Exception e)
            {
                // Any other failure, including one in markUserForDeletion after the Firebase
                // account is already gone, is tracked and reported as a failed removal.
                Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to remove account " + e.Message));
                OnAccountRemoved.Invoke(ApplicationMessages.Authentication_FailedToRemoveAccount);
            }
        }
    }
}
