/*
 * Wraps the user stores that DependencyService resolves, offering lookup by email, registration,
 * deletion marking and profile-picture updates. Every lookup is a query keyed on the "Email"
 * field. Registration and deletion checks stop with an exception when their preconditions fail, so
 * callers need to catch. A failed picture update, by contrast, is only logged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Auth;
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using Xamarin.Forms;

namespace ScheduleUp.Droid.Authentication
{
    public class AuthenticationManager
    {
        internal async Task<AuthenticatedUser> searchForExistingUser(string email)
        {
            var queryParams = new Dictionary<string, object> { { "Email", email } };
            return await ((IUserStore)DependencyService.Get<IUserStore>()).GetItemAsync(queryParams);
        }


        /// <summary>
        /// Key tells whether this is the user's first trial and Value is the number of trial days
        /// left; FacebookAuthenticator copies both onto the new user.
        /// </summary>
        internal async Task<KeyValuePair<bool, int>> getTrialDays(AuthenticatedUser user)
        {
            return await DependencyService.Get<IUserStore>().GetRemainningTrialDays(user);
        }

        /// <summary>
        /// Being offline and a store refusal both throw the same message. On success the same
        /// instance that was passed in is returned.
        /// </summary>
        internal async Task<AuthenticatedUser> registerUser(AuthenticatedUser user)
        {
            if (!BaseViewModel.IsInternetAvailable())
            {
                throw new Exception("Could not register user");
            }
            bool success = await ((IUserStore)DependencyService.Get<IUserStore>()).AddItemAsync(user);
            if (!success)
            {
                throw new Exception("Could not register user");
            }
            return user;
        }

        /// <summary>
        /// Expects the Firebase account to be deleted already, so FirebaseAccountDeleted is always
        /// written as true.
        /// </summary>
        internal async Task<bool> markUserForDeletion(AuthenticatedUser user)
        {
            if (user == null || user.Email == null)
            {
                throw new Exception("Tried to mark account for deletion but authenticated user is null or does not have an email");
            }
            if(FirebaseAuth.Instance == null)
            {
                throw new Exception("Firebase instance is null when trying to mark for deletion account for email " + user.Email);
            }
            if (FirebaseAuth.Instance.CurrentUser == null)
            {
                new Exception("Firebase CurrentUser is null when trying to mark for deletion account for email " + user.Email);
            }
            UserToDelete userToDelete = new UserToDelete()
            {
                Email = user.Email,
                DeletionRequestDate = DateTime.Now,
                FirebaseAccountDeleted = true,
            };
            bool written = await ((IUserToDeleteStore)DependencyService.Get<IUserToDeleteStore>()).AddItemAsync(userToDelete);

            return written;
        }

        /// <summary>
        /// Only the existence of a deletion record matters here; its contents are ignored.
        /// </summary>
        internal async Task<bool> isUserMarkedForDeletion(AuthenticatedUser user)
        {
            var userToDelete = await getUserToDelete(user.Email);

            return userToDelete != null;
        }

        private async Task<UserToDelete> getUserToDelete(string email)
        {
            // IsNullOrWhiteSpace already covers null and empty, so blank emails of any kind are
            // rejected before the store is queried.
            if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email))
            {
                throw new Exception("Tried to check if account marked for deletion but authenticated user does not have an email");
            }
            if (FirebaseAuth.Instance == null)
            {
                throw new Exception("Firebase instance is null when trying to check if user is marked for deletion for email " + email);
            }
            if (FirebaseAuth.Instance.CurrentUser == null)
            {
                throw new Exception("Firebase CurrentUser is null when trying to check if user is marked for deletion for email " + email);
            }
            var args = new Dictionary<string, object> { { "Email", email } };
            var userToDelete = await ((IUserToDeleteStore)DependencyService.Get<IUserToDeleteStore>()).GetItemAsync(args);

            return userToDelete;
        }

        /// <summary>
        /// Changes the caller's user object in place before saving, so the new picture stays on
        /// that object even if the store update fails.
        /// </summary>
        internal async Task updateProfilePicture(string profilePictureUrl, AuthenticatedUser user)
        {
            user.Picture = new Uri(profilePictureUrl);
            var success = await ((IUserStore)DependencyService.Get<IUserStore>()).UpdateItemAsync(user);
            if (!success)
            {
                // A failed update is logged and not thrown, so sign-in carries on with the old
                // picture still stored.
                Crashes.TrackError(new Exception("Failed to update profile picture from Androi GoogleManager"));

            }

        }

        internal bool changedProfilePicture(string profilePictureUrl, AuthenticatedUser user)
        {
            // Compares the exact original string with ordinal, case-sensitive equality, so even a
            // change in letter case counts as a new picture.
            return !user.Picture.OriginalString.Equals(profilePictureUrl);
        }
    }
}
