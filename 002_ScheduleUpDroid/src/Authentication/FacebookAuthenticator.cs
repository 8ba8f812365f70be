/*
 * Runs Facebook sign-in on Android and finishes it with Firebase and the app's user store. Login
 * opens the Facebook SDK flow, and its result comes back to OnSuccess, which exchanges the
 * Facebook token for a Firebase sign-in. OnSuccess then sends a Graph "me" request with this
 * object as the callback. OnCompleted finds the stored user by email or registers a new trial
 * user, then reports through _onLoginComplete. SilentLogin skips the SDK and Firebase steps and
 * goes straight to the Graph request when an unexpired token exists. Every callback uses the
 * delegate saved by the latest Login or SilentLogin.
 */
using System;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Extensions;
using Android.OS;
using Android.Runtime;
using Firebase;
using Firebase.Auth;
using Java.Lang;
using Microsoft.AppCenter.Crashes;
using Org.Json;
using ScheduleUp.Droid.Authentication;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Services.Authentication; 
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Context = Android.Content.Context;

namespace ScheduleUp.Droid.Authentication
{
    public class FacebookAuthenticator : Java.Lang.Object, IAuthenticator, IFacebookCallback, GraphRequest.IGraphJSONObjectCallback
    {
        /// <summary>
        /// Created in the constructor and registered with the LoginManager; Facebook login results
        /// are delivered through it to this object.
        /// </summary>
        public ICallbackManager CallbackManager;

        /// <summary>
        /// Shared by every asynchronous callback; it must be set by Login or SilentLogin before any
        /// of them fires.
        /// </summary>
        private Action<AuthenticatedUser, string> _onLoginComplete;
        private AuthenticationManager _authManager;
        private Context _context;

        public FacebookAuthenticator(Context context)
        {
            _context = context;
            _authManager = new AuthenticationManager();
            CallbackManager = CallbackManagerFactory.Create();
            LoginManager.Instance.RegisterCallback(CallbackManager, this);
        }


        /// <summary>
        /// Only saves the callback and starts the SDK flow. The result arrives later in OnSuccess,
        /// OnCancel or OnError.
        /// </summary>
        public void Login(Action<AuthenticatedUser, string> onLoginComplete, string username, string password)
        {
            _onLoginComplete = onLoginComplete;

            // Uses the native Facebook app when it is present, and falls back to another login
            // method otherwise.
            LoginManager.Instance.SetLoginBehavior(LoginBehavior.NativeWithFallback);
            // The context is cast to an Activity, so this authenticator must be built with an
            // Activity context.
            LoginManager.Instance.LogInWithReadPermissions(_context as Android.App.Activity, new System.Collections.Generic.List<string> { "public_profile", "email" });
        }

        /// <summary>
        /// With no current token, or only an expired one, nothing is requested and OnLoginComplete
        /// is not called.
        /// </summary>
        public void SilentLogin(Action<AuthenticatedUser, string> OnLoginComplete)
        {
           
            _onLoginComplete =  OnLoginComplete;

            if (AccessToken.CurrentAccessToken != null && !AccessToken.CurrentAccessToken.IsExpired)
            {
                GraphRequest request = GraphRequest.NewMeRequest(AccessToken.CurrentAccessToken, this);

                Bundle parameters = new Bundle();
                // Asks for a 500×500 picture, which comes back under picture.data.url, the path
                // that toProfilePictureUrl reads.
                parameters.PutString("fields", "id, first_name, email, last_name, picture.width(500).height(500)");
                request.Parameters = parameters;
                request.ExecuteAsync();
            }

        }


        /// <summary>
        /// Signs out of both Facebook and Firebase. An exception from either reports false, and
        /// success reports true.
        /// </summary>
        public void Logout(Action<bool> OnLogoutComplete)
        {
            try
            {
                LoginManager.Instance.LogOut();
                FirebaseAuth.Instance.SignOut();
                OnLogoutComplete.Invoke(true);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
                OnLogoutComplete.Invoke(false);
            }
        }

        public async void DeleteAccount(AuthenticatedUser user, Action<string> OnAccountRemoved)
        {
            await user.DeleteAccount(OnAccountRemoved);
        }

        /// <summary>
        /// Handles a successful Facebook login: Firebase sign-in first, then the Graph profile
        /// request whose result arrives in OnCompleted.
        /// </summary>
        public async void OnSuccess(Java.Lang.Object result)
        {
            if (result is LoginResult loginResult)
            {
                try
                {
                    AuthCredential credential = FacebookAuthProvider.GetCredential(loginResult.AccessToken.Token);
                    try
                    {
                        var authResult = await FirebaseAuth.Instance.SignInWithCredentialAsync(credential);


                        BaseViewModel.ReadOnlyFromCache = false;

                    }
                    catch (FirebaseNetworkException)
                    {
                        // A network failure does not stop sign-in. The flag is set so later reads
                        // come from cache, and the CurrentUser check below decides whether to go
                        // on.
                        BaseViewModel.ReadOnlyFromCache = true;
                    }

                    // Fails when Firebase has no signed-in user, including after a network error
                    // with no earlier session.
                    if (FirebaseAuth.Instance == null || FirebaseAuth.Instance.CurrentUser == null)
                    {
                        throw new System.Exception("Firebase authentication failed");
                    }


                    GraphRequest request = GraphRequest.NewMeRequest(loginResult.AccessToken, this);

                    Bundle parameters = new Bundle();
                    parameters.PutString("fields", "id, first_name, email, last_name, picture.width(500).height(500)");
                    request.Parameters = parameters;
                    request.ExecuteAsync();
                }
                catch (FirebaseAuthUserCollisionException e)
                {
                    //If this user exists but was register with another provider return the following message
                    _onLoginComplete.Invoke(null, ApplicationMessages.Authentication_UserCollision((e as Throwable).Message));
                }
                catch (System.Exception e)
                {
                    Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", e.Message));
                    _onLoginComplete.Invoke(null, ApplicationMessages.Authentication_FailedToSignIn);
                }
            }
            else
            {
                // Reached when the SDK reports success with something other than a LoginResult.
                Crashes.TrackError(null, ErrorUtils.createCustomMessage("CustomErrorMessage", "Failed to login with facebook. Login result is null "));
                _onLoginComplete.Invoke(null, ApplicationMessages.Authentication_FailedToSignIn);
            }
        }

        public void OnCancel()
        {
            _onLoginComplete.Invoke(null, ApplicationMessages.Authentication_CanceledSignIn);
        }

        public void OnError(FacebookException error)
        {
            System.Console.WriteLine("Cannot login with Facebook. Error description is" + (error as Throwable).Message + " and tostring: " + error.ToString());
            _onLoginComplete.Invoke(null, ApplicationMessages.Authentication_FailedToSignIn);

        }

        /// <summary>
        /// Gets the Graph profile for both Login and SilentLogin. Any exception, such as a store
        /// failure or being offline during registration, ends as a generic sign-in failure.
        /// </summary>
        public async void OnCompleted(JSONObject jSONObject, GraphResponse response)
        {
            try
            {
                string email = string.Empty;
                if (jSONObject.Has("email"))
                {
                    email = jSONObject.GetString("email");
                }

                AuthenticatedUser user = null;
                //Check if user Exists in the database if so then login
                if (!string.IsNullOrEmpty(email))

                {
                    user = await _authManager.searchForExistingUser(email);
                }

                //If user does not exists then register it
                if (user == null)
                {
                    AuthenticatedUser newUser = jSONObject.toAuthenticatedUser();

                    var trialState = await _authManager.getTrialDays(newUser);
                    newUser.IsTrialForFirstTime = trialState.Key;
                    newUser.TrialRemainingDays = trialState.Value;
                    // Replaces the expiry date set by the converter with local midnight today plus
                    // the remaining days; for example, 10 remaining days gives midnight ten days
                    // from today.
                    newUser.Licensing.ExpiryDate = DateTime.Today.AddDays(trialState.Value);
                    user = await _authManager.registerUser(newUser);
                }
                else
                {
                    // A stored account made with Google or another provider blocks Facebook
                    // sign-in for that email; the callback gets an error and no user.
                    if (user.AuthenticationType != AuthenticationType.Facebook)
                    {
                        
                        _onLoginComplete.Invoke(null, AuthenticationErrorMessages.EmailInUse(user.AuthenticationType));
                        return;
                    }
                    else
                    {
                        // Existing Facebook users get their stored picture refreshed only when the
                        // URL has changed.
                        var profileUrl = jSONObject.toProfilePictureUrl();
                        if (_authManager.changedProfilePicture(profileUrl, user))
                        {
                            await _authManager.updateProfilePicture(profileUrl, user);
                        }
                    }

                }

                // A null message together with a user signals success.
                _onLoginComplete.Invoke(user, null);
            }
            catch (System.Exception e)
            {
                Crashes.TrackError(e, ErrorUtils.createCustomMessage("CustomErrorMessage", e.Message));
                _onLoginComplete.Invoke(null, ApplicationMessages.Authentication_FailedToSignIn);
            }


        }
    }
}
