/*
 * Signs in with a Google account, links it to Firebase Authentication, and finds or creates the
 * app user record by email through AuthenticationManager. Interactive login only launches Google's
 * sign-in screen, and the chosen account arrives later through OnAuthCompleted. For that reason
 * the callback is kept in _onLoginComplete, which OnAuthCompleted, OnAuthException and the
 * connection callbacks all use to report. If Firebase sign-in fails with a network error, the
 * shared BaseViewModel.ReadOnlyFromCache flag is set and sign-in continues only for an existing
 * record. Logout signs out of Google first, and out of Firebase only after that succeeds.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Android.OS;
using Firebase.Auth;
using Firebase.Firestore;
using ScheduleUp.Droid.Listeners;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Services.Authentication;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using static ScheduleUp.Resources.i18n.AppResources;
using static Xamarin.Forms.Application;
using Exception = System.Exception;
using Task = System.Threading.Tasks.Task;

namespace ScheduleUp.Droid.Authentication
{
    public class GoogleAuthenticator : Java.Lang.Object, IAuthenticator, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        /// <summary>
        /// Set by Login and SilentLogin and read by every reporting method. Each new call replaces
        /// the callback stored by the previous one.
        /// </summary>
        private System.Action<AuthenticatedUser, String> _onLoginComplete;
        private GoogleSignInClient _googleSignInClient { get; set; }

        private Context _context;
        private AuthenticationManager _authManager;

        /// <summary>
        /// The context must be the MainActivity, because both this setup and Login cast it. The ID
        /// token requested here is what OnAuthCompleted turns into a Firebase credential.
        /// </summary>
        public GoogleAuthenticator(Context context)
        {
            this._context = context;
            this._authManager = new AuthenticationManager();
            GoogleSignInOptions gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                                      .RequestIdToken(context.GetString(Resource.String.default_web_client_id))
                                      .RequestEmail()
                                      .Build();
            this._googleSignInClient = GoogleSignIn.GetClient(((MainActivity)context).ApplicationContext, gso);
        }

        /// <summary>
        /// username and password are ignored. The account comes back as an activity result under
        /// request code 102, not through this method.
        /// </summary>
        public void Login(System.Action<AuthenticatedUser, String> onLoginComplete, String username, String password)
        {
            this._onLoginComplete = onLoginComplete;

            Intent signInIntent = _googleSignInClient.SignInIntent;
            ((MainActivity)_context).StartActivityForResult(signInIntent, 102);
        }

        /// <summary>
        /// Tries three sources in turn: the last signed-in account if it hasn't expired, a silent
        /// sign-in task that has already succeeded, and otherwise waiting for that task to finish.
        /// </summary>
        public async void SilentLogin(System.Action<AuthenticatedUser, String> onLoginComplete)
        {
            _onLoginComplete = onLoginComplete;

            GoogleSignInAccount lastAccount = GoogleSignIn.GetLastSignedInAccount(_context);
            if (lastAccount != null && !lastAccount.IsExpired)
            {
                OnAuthCompleted(lastAccount);
                return;
            }

            Android.Gms.Tasks.Task signInTask = _googleSignInClient.SilentSignIn();
            if (signInTask.IsSuccessful)
            {
                lastAccount = signInTask.Result as GoogleSignInAccount;
                OnAuthCompleted(lastAccount);
            }
            else
            {
                try
                {
                    // The listener is given completionSource, so awaiting its task waits until the
                    // Google sign-in task completes.
                    System.Threading.Tasks.TaskCompletionSource<GoogleSignInAccount> completionSource = new System.Threading.Tasks.TaskCompletionSource<GoogleSignInAccount>();

                    signInTask.AddOnCompleteListener(new OnCompleteListener<GoogleSignInAccount>(completionSource));
                    await completionSource.Task;

                    OnAuthCompleted(completionSource.Task.Result);
                }
                catch (Exception e)
                {
                    ApiException apiException = e as ApiException;
                    // SignInRequired means no account is available without the interactive screen.
                    // That case reports a null user with a null message, which sets "not signed
                    // in" apart from real failures, which go to OnAuthException.
                    if (apiException != null && apiException.StatusCode == CommonStatusCodes.SignInRequired)
                    {
                        //User not logged in
                    }
                    else
                    {
                        OnAuthException(e);
                        return;
                    }

                    //failed to login silently
                    _onLoginComplete(null, null);
                }
            }
        }

        public void Logout(System.Action<bool> OnLogoutComplete)
        {
            // Firebase sign-out runs only in the success listener. If Google sign-out fails, the
            // Firebase session stays and the callback gets false.
            _googleSignInClient.SignOut().AddOnSuccessListener(new OnSuccessListener((result) =>
            {
                try
                {
                    FirebaseAuth.Instance.SignOut();
                    OnLogoutComplete.Invoke(true);
                }
                catch (System.Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to logout " + e.Message +
                        ". Exception: " + e.ToString()));
                    OnLogoutComplete.Invoke(false);
                }
            })).AddOnFailureListener(new OnFailureListener((e) =>
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to logout: " +
                    e.Message + ". Exception: " + e.ToString()));
                OnLogoutComplete.Invoke(false);
            }));
        }

        public async void DeleteAccount(AuthenticatedUser user, System.Action<string> OnAccountRemoved)
        {
            await user.DeleteAccount(OnAccountRemoved);
        }

        /// <summary>
        /// Turns the Google ID token into a Firebase credential and signs in with it. It then finds
        /// or creates the stored record by the Google email and reports through _onLoginComplete.
        /// </summary>
        public async void OnAuthCompleted(GoogleSignInAccount result)
        {
            if (result != null && result.Account != null)
            {
                AuthCredential credential = GoogleAuthProvider.GetCredential(result.IdToken, null);
                try
                {
                    //login into firebase with google
                    IAuthResult firebaseResult = null;
                    try
                    {
                        firebaseResult = await FirebaseAuth.Instance
                            .SignInWithCredentialAsync(credential);
                        // A successful online sign-in clears a flag left true by an earlier
                        // offline attempt.
                        BaseViewModel.ReadOnlyFromCache = false;
                    }
                    catch (Firebase.FirebaseNetworkException)
                    {
                        //probably offline
                        BaseViewModel.ReadOnlyFromCache = true;
                    }

                    // Offline, a missing Firebase result is tolerated, but Firebase must still
                    // hold a CurrentUser from an earlier session. Online, both the result and its
                    // user are required, and short-circuiting means User is read only when the
                    // result is non-null.
                    if ((!BaseViewModel.ReadOnlyFromCache && firebaseResult == null) || (!BaseViewModel.ReadOnlyFromCache && firebaseResult.User == null)
                        || FirebaseAuth.Instance == null || FirebaseAuth.Instance.CurrentUser == null)
                    {
                        throw new Exception("Unable to sign in to firebase with google for email " + result.Email);
                    }

                    AuthenticatedUser user = await _authManager.searchForExistingUser(result.Email);
                    if (user == null)
                    {
                        // A new record can't be created from cache, so a first Google sign-in made
                        // while offline fails.
                        if (BaseViewModel.ReadOnlyFromCache)
                        {
                            throw new Exception("Unable to sign in to firebase with google for email " + result.Email);
                        }

                        // The new record is built from the Google account, then given its trial
                        // status and an expiry counted from today's midnight, as in the email
                        // flow.
                        AuthenticatedUser newUser = result.toAuthenticatedUser();
                        var trialStatus = await _authManager.getTrialDays(newUser);
                        newUser.IsTrialForFirstTime = trialStatus.Key;
                        newUser.TrialRemainingDays = trialStatus.Value;
                        newUser.Licensing.ExpiryDate = DateTime.Today.AddDays(trialStatus.Value);
                        user = await _authManager.registerUser(newUser);
                    }
                    else
                    {
                        // The stored picture is refreshed only when a Google photo URL differs
                        // from it.
                        String newGooglePictureUrl = result.PhotoUrl?.ToString() ?? user.Picture.OriginalString;
                        if (_authManager.changedProfilePicture(newGooglePictureUrl, user))
                        {
                            await _authManager.updateProfilePicture(newGooglePictureUrl, user);
                        }
                    }

                    _onLoginComplete.Invoke(user, null);
                }
                catch (System.ObjectDisposedException e)
                {
                    // Disposal errors are logged together with the offline flag and then reported
                    // as a failed sign-in.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "ObjectDisposed error, ReadOnlyFromCache is " +
                        BaseViewModel.ReadOnlyFromCache.ToString() + ", error message: " + e.Message + ".Stack Trace: " + e.ToString()));
                    _onLoginComplete.Invoke(null, Models.ApplicationMessages.Authentication_FailedToSignIn);
                }
                catch (FirebaseAuthUserCollisionException ex)
                {
                    // The credential clashes with an existing Firebase account. This is reported
                    // to the caller without being logged.
                    _onLoginComplete.Invoke(null, Models.ApplicationMessages.Authentication_UserCollision(ex.Message));
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", e.Message + ".Stack Trace: " + e.ToString()));
                    _onLoginComplete.Invoke(null, Models.ApplicationMessages.Authentication_FailedToSignIn);
                }
            }
            else
            {
                // There is no usable account. A result without an Account and a null result are
                // logged with different texts, and both then report a failed sign-in.
                if (result != null)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Failed to login with google"), ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with google. Result is not null but account is null. Stack Trace: " + Environment.StackTrace));

                }
                else
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Failed to login with google"), ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with google. Stack Trace: " + Environment.StackTrace));

                }
                _onLoginComplete.Invoke(null, Models.ApplicationMessages.Authentication_FailedToSignIn);
            }
        }

        /// <summary>
        /// Logs Google's status code when the exception is an ApiException, then reports a failed
        /// sign-in.
        /// </summary>
        public void OnAuthException(System.Exception e)
        {
            ApiException apiException = e as ApiException;

            if (apiException != null)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(apiException, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with google. Status code is " +
                apiException.StatusCode.ToString() + " and status message(deprecated) is " + apiException.StatusMessage + ". Stack Trace: " + e.ToString()));
            }
            else
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with google. No status code" +
                    " or status message.Stack Trace: " + e.ToString()));
            }

            _onLoginComplete.Invoke(null, Models.ApplicationMessages.Authentication_FailedToSignIn);
        }

        /// <summary>
        /// Connecting needs no action here; only suspension and failure report back.
        /// </summary>
        public void OnConnected(Bundle connectionHint)
        {

        }

        public void OnConnectionSuspended(int cause)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Failed to login with google"), ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with Google. Connection was suspended because of cause: " + cause.ToString()));

            _onLoginComplete.Invoke(null, Models.ApplicationMessages.Authentication_FailedToSignIn);
        }

        /// <summary>
        /// Builds the log text from the error code and message and adds a note when a resolution
        /// exists. It then reports a failed sign-in without attempting that resolution.
        /// </summary>
        public void OnConnectionFailed(ConnectionResult result)
        {
            String additionalMessage = "Failed to login with Google. Result error code is: " + result.ErrorCode.ToString() +
                " and result error message: " + result.ErrorMessage + ".Stack Trace: " + Environment.StackTrace;
            if (result.HasResolution)
            {
                additionalMessage += ". It did have a resolution. No idea how to log it :)";
            }

            Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Failed to login with google"), ErrorUtils.createCustomMessage("CustomErrorMessage", additionalMessage));
            _onLoginComplete.Invoke(null, Models.ApplicationMessages.Authentication_FailedToSignIn);
        }
    }
}
