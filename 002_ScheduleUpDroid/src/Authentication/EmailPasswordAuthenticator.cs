/*
 * Registers, signs in, signs out and resets passwords for email-and-password accounts. Each
 * account pairs a Firebase Authentication account with an app user record that
 * AuthenticationManager finds and stores by email. The public methods report through the caller's
 * callback rather than a return value: a user with a null message on success, or a null user with
 * a localized message on failure. Input checks run first and can stop the call early, Firebase is
 * called next, and the stored record is handled last. Because of that order, a Firebase account
 * can exist without a stored record, and signing in with it then fails.
 */
using Android.Locations;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Services.Authentication;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using System;
using Xamarin.Forms;
using static ScheduleUp.Models.ApplicationMessages;

namespace ScheduleUp.Droid.Authentication
{
    class EmailPasswordAuthenticator : IAuthenticator
    {
        /// <summary>
        /// Created once in the constructor and used for every record lookup, trial query and insert
        /// made by this authenticator.
        /// </summary>
        private AuthenticationManager _authManager;

        public EmailPasswordAuthenticator()
        {
            _authManager = new AuthenticationManager();
        }

        /// <summary>
        /// Runs as async void, so callers can't await it and learn the outcome only through
        /// OnRegisterComplete. The catch blocks below turn thrown exceptions into failure
        /// callbacks.
        /// </summary>
        public async void Register(Action<AuthenticatedUser, String> OnRegisterComplete, AuthenticatedUser user)
        {
            try
            {
                // ValidUser has already reported the first missing or mismatched field, so this
                // only stops the call.
                if (ValidUser(OnRegisterComplete, user) == false)
                {
                    return;
                }

                IAuthResult firebaseResult = await FirebaseAuth.Instance
                    .CreateUserWithEmailAndPasswordAsync(user.Email, user.Password);
                // Both checks are needed because the profile update below goes through
                // CurrentUser, while the record is built from firebaseResult.User.
                if (firebaseResult == null || firebaseResult.User == null || FirebaseAuth.Instance == null ||
                    FirebaseAuth.Instance.CurrentUser == null)
                {
                    throw new Exception("Failed to create firebase user with email and pass for email " + user.Email);
                }

                // false asks for the current ID token without forcing a refresh. The token is
                // written back onto the caller's object and into any new record.
                GetTokenResult tokenResult = await firebaseResult.User.GetIdTokenAsync(false);
                user.Token = tokenResult.Token;

                UserProfileChangeRequest.Builder changeRequest = new UserProfileChangeRequest.Builder();
                // First and last name are joined by one space, e.g. "Ana" and "Li" give "Ana Li".
                // The same string becomes the stored record's DisplayName.
                changeRequest.SetDisplayName(user.FirstName + " " + user.LastName);
                await FirebaseAuth.Instance.CurrentUser.UpdateProfileAsync(changeRequest.Build());

                // If a record with this email is already stored, it is handed back unchanged, and
                // no new record or trial is created.
                AuthenticatedUser existingUser = await _authManager.searchForExistingUser(firebaseResult.User.Email);
                if (existingUser == null)
                {
                    // Check date and licence expiry both start TrialDays after now, and the
                    // extension date is 30 days before the check date. For example, with TrialDays
                    // 14 the extension date is 16 days in the past.
                    AuthenticatedUser newUser = new AuthenticatedUser
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        DisplayName = user.FirstName + " " + user.LastName,
                        Email = firebaseResult.User.Email,
                        Picture = new Uri(Utils.StringUtils.EmailAndPassURI),
                        Token = tokenResult.Token,
                        AuthenticationType = AuthenticationType.EmailPassword,
                        IsServiceRunning = BaseViewModel.IsSMSEngineAlive,
                        DefaultLanguage = (int)SelectedLanguage,
                        UserCreationDate = DateTime.Now,
                        UserCreationDateTime = DateTime.Now,
                        UserCheckDate = DateTime.Now.AddDays(BaseViewModel.TrialDays),
                        UserLicenseExtensionDate = DateTime.Now.AddDays(BaseViewModel.TrialDays - 30),
                        HashCode = Utils.StringUtils.GetSha256Hash(firebaseResult.User.Email),
                        Licensing = new Models.Licensing.LicensingInfo
                        {
                            CacheResetInterval = 1,
                            DatabaseLicenseType = Models.Licensing.LicenseType.Trial,
                            ExpiryDate = DateTime.Now.AddDays(BaseViewModel.TrialDays),
                            NumberOfCompanies = 1,
                            NumberOfEmployees = 20,
                            NumberOfServices = 50
                        }
                    };

                    // Key says whether this is a first trial and Value gives the remaining days.
                    // The expiry set above is then replaced by one counted from today's midnight,
                    // e.g. Value 10 gives an expiry ten days from today at 00:00.
                    var trialStatus = await _authManager.getTrialDays(newUser);
                    newUser.IsTrialForFirstTime = trialStatus.Key;
                    newUser.TrialRemainingDays = trialStatus.Value;
                    newUser.Licensing.ExpiryDate = DateTime.Today.AddDays(trialStatus.Value);

                    AuthenticatedUser addedUser = await _authManager.registerUser(newUser);
                    // A null here means the Firebase account now exists without a stored record.
                    // The exception lands in the generic catch, which logs it with the email.
                    if (addedUser == null)
                    {
                        throw new Exception("User successfully created with username and password in firebase but failed to" +
                            " create it in firestore for email " + user.Email);
                    }

                    OnRegisterComplete(addedUser, null);
                }
                else
                {
                    OnRegisterComplete(existingUser, null);
                }
            }
            catch (Firebase.Auth.FirebaseAuthUserCollisionException ex)
            {
                // The email already has a Firebase account, and Firebase's own message is passed
                // into the localized text.
                OnRegisterComplete(null, ApplicationMessages.Authentication_UserCollision(ex.Message));
            }
            catch (Firebase.Auth.FirebaseAuthWeakPasswordException ex)
            {
                OnRegisterComplete(null, ApplicationMessages.Authentication_WeakPassword(ex.Message));
            }
            catch (Firebase.Auth.FirebaseAuthInvalidCredentialsException ex)
            {
                // Firebase rejects a malformed email with this exception during sign-up, hence the
                // invalid-email message.
                OnRegisterComplete(null, ApplicationMessages.Authentication_InvalidEmail(ex.Message));
            }
            catch (Exception e)
            {
                // Any other error, including the missing-record case above, is logged with the
                // email, and the user sees only a generic failure.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to register with email and pass for email " +
                user.Email + ". Error message is " + e.Message));
                OnRegisterComplete(null, ApplicationMessages.Authentication_FailedToRegister);
            }
        }

        /// <summary>
        /// Follows the same order and callback contract as Register: local checks, then Firebase
        /// sign-in, then the record lookup. A Firebase sign-in without a stored record counts as a
        /// failure, not as a new registration.
        /// </summary>
        public async void Login(Action<AuthenticatedUser, String> onLoginComplete, String email, String password)
        {
            try
            {
                if (ValidCredentials(onLoginComplete, email, password) == false)
                {
                    return;
                }

                IAuthResult firebaseResult = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(email, password);
                if (firebaseResult == null || firebaseResult.User == null || FirebaseAuth.Instance == null ||
                    FirebaseAuth.Instance.CurrentUser == null)
                {
                    throw new Exception("Failed to sign in to firebase with email and pass for email " + email);
                }

                // Looked up by the address Firebase keeps, as at sign-up, not as typed (its case may differ).
                AuthenticatedUser user = await _authManager.searchForExistingUser(firebaseResult.User.Email);
                if (user == null)
                {
                    // Firebase accepted the password, but no stored record exists, so the generic
                    // catch reports a failed sign-in.
                    throw new Exception("Existing user with username and password in firebase but not found in firestore for email " + email);
                }

                onLoginComplete(user, null);
            }
            catch (Firebase.Auth.FirebaseAuthInvalidCredentialsException ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with username and pass for email + " +
                    email + " . Result is null and error message is " + ex.Message));
                // A wrong password and a malformed email both arrive as invalid credentials, so
                // both map to the invalid-email message.
                onLoginComplete(null, ApplicationMessages.Authentication_InvalidEmail(ex.Message));
            }
            catch (Firebase.Auth.FirebaseAuthInvalidUserException ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with username and pass for email + " +
                                    email + " . Result is null and error message is " + ex.Message));
                // Firebase has no usable account for this email, for example none at all or a
                // disabled one.
                onLoginComplete(null, ApplicationMessages.Authentication_NoSuchUser(ex.Message));
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with username and pass for email + " +
                    email + " . Result is null and error message is " + e.Message));
                onLoginComplete(null, ApplicationMessages.Authentication_FailedToSignIn);
            }
        }

        /// <summary>
        /// Relies on Firebase still holding a signed-in user from an earlier session. If
        /// CurrentUser is null, reading its Email throws, and the catch below reports a failed
        /// sign-in.
        /// </summary>
        public async void SilentLogin(Action<AuthenticatedUser, String> OnLoginComplete)
        {

            try
            {
                AuthenticatedUser user = await _authManager.searchForExistingUser(FirebaseAuth.Instance.CurrentUser.Email);
                if (user != null)
                {
                    OnLoginComplete(user, null);
                    return;
                }

                // The user is signed in to Firebase but has no stored record. This is logged
                // without an exception object and reported as a failed sign-in.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(null, ErrorUtils.createCustomMessage("CustomErrorMessage", "Did not find user in database but user" +
                    " is still signed in to firebase?!?"));
                OnLoginComplete(null, ApplicationMessages.Authentication_FailedToSignIn);
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login in silently with username and pass. Error message is "
                    + e.Message));
                OnLoginComplete(null, ApplicationMessages.Authentication_FailedToSignIn);
            }
        }

        /// <summary>
        /// Only the Firebase session is cleared, and no stored data is touched. The callback gets
        /// true unless SignOut throws.
        /// </summary>
        public void Logout(Action<bool> OnLogoutComplete)
        {
            try
            {
                FirebaseAuth.Instance.SignOut();
                OnLogoutComplete(true);
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to logout " + e.Message));
                OnLogoutComplete(false);
            }
        }

        /// <summary>
        /// The email gets no local check. The callback receives either the success text or an error
        /// text as a single string, so callers can tell them apart only by content.
        /// </summary>
        public async void ResetPassword(Action<String> OnResetPasswordComplete, String email)
        {
            try
            {
                await FirebaseAuth.Instance.SendPasswordResetEmailAsync(email);
                OnResetPasswordComplete(ApplicationMessages.Authentication_ResetPasswordSent_Content);
            }
            catch (Firebase.Auth.FirebaseAuthInvalidCredentialsException ex)
            {
                OnResetPasswordComplete(ApplicationMessages.Authentication_InvalidEmail(ex.Message));
            }
            catch (Firebase.Auth.FirebaseAuthInvalidUserException ex)
            {
                // The can't-send message naming the address and the no-such-user message are
                // joined with a space.
                OnResetPasswordComplete(ApplicationMessages.Authentication_CannotSendEmail(email)
                    + " " + ApplicationMessages.Authentication_NoSuchUser(ex.Message));
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to send reset password email" + e.Message));
                OnResetPasswordComplete(ApplicationMessages.Authentication_ResetPasswordError_Content);
            }
        }

        /// <summary>
        /// Removal and its reporting are handed entirely to the user object.
        /// </summary>
        public async void DeleteAccount(AuthenticatedUser user, Action<string> OnAccountRemoved)
        {
            await user.DeleteAccount(OnAccountRemoved);
        }

        /// <summary>
        /// Checks fields in a fixed order and reports only the first failure; whitespace-only
        /// values count as missing. For example, a user missing both last name and password gets
        /// only the missing-last-name message. The retyped password must match exactly, case
        /// included.
        /// </summary>
        private bool ValidUser(Action<AuthenticatedUser, String> OnRegisterComplete, AuthenticatedUser user)
        {
            if (String.IsNullOrEmpty(user.FirstName) || String.IsNullOrWhiteSpace(user.FirstName))
            {
                OnRegisterComplete(null, ApplicationMessages.Authentication_MissingFirstName);
                return false;
            }

            if (String.IsNullOrEmpty(user.LastName) || String.IsNullOrWhiteSpace(user.LastName))
            {
                OnRegisterComplete(null, ApplicationMessages.Authentication_MissingLastName);
                return false;
            }

            if (String.IsNullOrEmpty(user.Email) || String.IsNullOrWhiteSpace(user.Email))
            {
                OnRegisterComplete(null, ApplicationMessages.Authentication_MissingEmail);
                return false;
            }

            if (String.IsNullOrEmpty(user.Password) || String.IsNullOrWhiteSpace(user.Password))
            {
                OnRegisterComplete(null, ApplicationMessages.Authentication_MissingPassword);
                return false;
            }

            if (user.Password != user.ReTypePassword)
            {
                OnRegisterComplete(null, ApplicationMessages.Authentication_PasswordsDoNotMatch);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same rule to the two login fields: email first, then password, with
        /// whitespace-only counted as missing. Only the first failure is reported.
        /// </summary>
        private bool ValidCredentials(Action<AuthenticatedUser, String> onLoginComplete, String email, String password)
        {
            if (String.IsNullOrEmpty(email) || String.IsNullOrWhiteSpace(email))
            {
                onLoginComplete(null, ApplicationMessages.Authentication_MissingEmail);
                return false;
            }

            if (String.IsNullOrEmpty(password) || String.IsNullOrWhiteSpace(password))
            {
                onLoginComplete(null, ApplicationMessages.Authentication_MissingPassword);
                return false;
            }

            return true;
        }
    }
}
