// Stand-in for Firebase Authentication (Xamarin.Firebase.Auth) and Firebase Dynamic Links: accounts kept in memory
// for the life of the process. E-mail accounts: create, sign in, reset mail (recorded in PasswordResetEmails),
// update profile, delete, sign out, with Firebase's refusals (badly formed e-mail, password under 6 characters,
// e-mail already used, unknown user, wrong password, deletion long after signing in). Google and Facebook
// credentials sign in the account of their provider's user (an account per provider user, the same uid each time).
// A dynamic link resolves to the deep link it carries when the app is opened with it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Gms.Auth.Api.SignIn;

namespace Firebase
{
    public class FirebaseException : Java.Lang.Exception
    {
        public FirebaseException(string message) : base(message) { }
    }

    /// <summary>
    /// Nothing in this stub throws it, even with InetAddress.NetworkAvailable turned off; Firebase
    /// fails its requests with this exception when the network cannot be reached.
    /// </summary>
    public class FirebaseNetworkException : FirebaseException
    {
        public FirebaseNetworkException(string message) : base(message) { }
    }
}

namespace Firebase.Auth
{
    public class FirebaseAuthException : FirebaseException
    {
        public FirebaseAuthException(string errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public string ErrorCode { get; }
    }

    public class FirebaseAuthInvalidCredentialsException : FirebaseAuthException
    {
        public FirebaseAuthInvalidCredentialsException(string errorCode, string message) : base(errorCode, message) { }
    }

    public class FirebaseAuthWeakPasswordException : FirebaseAuthInvalidCredentialsException
    {
        public FirebaseAuthWeakPasswordException(string errorCode, string message, string reason) : base(errorCode, message) { Reason = reason; }
        public string Reason { get; }
    }

    public class FirebaseAuthInvalidUserException : FirebaseAuthException
    {
        public FirebaseAuthInvalidUserException(string errorCode, string message) : base(errorCode, message) { }
    }

    public class FirebaseAuthUserCollisionException : FirebaseAuthException
    {
        public FirebaseAuthUserCollisionException(string errorCode, string message) : base(errorCode, message) { }
    }

    public class FirebaseAuthRecentLoginRequiredException : FirebaseAuthException
    {
        public FirebaseAuthRecentLoginRequiredException(string errorCode, string message) : base(errorCode, message) { }
    }

    public interface IAuthResult
    {
        FirebaseUser User { get; }
    }

    public class AuthCredential : Java.Lang.Object
    {
        internal AuthCredential(string provider, string token) { Provider = provider; Token = token; }
        public string Provider { get; }
        internal string Token { get; }
    }

    public static class GoogleAuthProvider
    {
        public const string ProviderId = "google.com";
        /// <summary>
        /// Only the ID token goes into the credential and the access token is dropped, whereas
        /// Firebase's Google credential carries both.
        /// </summary>
        public static AuthCredential GetCredential(string idToken, string accessToken) => new AuthCredential(ProviderId, idToken);
    }

    public static class FacebookAuthProvider
    {
        public const string ProviderId = "facebook.com";
        public static AuthCredential GetCredential(string accessToken) => new AuthCredential(ProviderId, accessToken);
    }

    public class GetTokenResult : Java.Lang.Object
    {
        internal GetTokenResult(string token) { Token = token; }
        public string Token { get; }
    }

    public class UserProfileChangeRequest : Java.Lang.Object
    {
        private UserProfileChangeRequest() { }
        public string DisplayName { get; private set; }

        public class Builder
        {
            private readonly UserProfileChangeRequest _request = new UserProfileChangeRequest();
            public Builder SetDisplayName(string displayName) { _request.DisplayName = displayName; return this; }
            public UserProfileChangeRequest Build() => _request;
        }
    }

    public class FirebaseUser : Java.Lang.Object
    {
        internal FirebaseUser(string providerId, string providerUserId, string email)
        {
            Uid = Guid.NewGuid().ToString("N").Substring(0, 28);
            ProviderId = providerId;
            ProviderUserId = providerUserId;
            Email = email;
        }

        public string Uid { get; }
        public string ProviderId { get; }
        internal string ProviderUserId { get; }
        public string Email { get; }
        public string DisplayName { get; internal set; }
        internal string Password { get; set; }

        /// <summary>
        /// forceRefresh is ignored, so every call makes a new token; Firebase returns its cached
        /// token while it is still valid unless a refresh is forced.
        /// </summary>
        public Task<GetTokenResult> GetIdTokenAsync(bool forceRefresh) =>
            FirebaseAuth.Instance.Run(() => new GetTokenResult(IdTokens.Encode(new Dictionary<string, string>
            {
                { "sub", Uid }, { "email", Email }, { "iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() },
            })));

        /// <summary>
        /// A null display name keeps the old one here, whereas Firebase removes the display name
        /// when the request sets it to null.
        /// </summary>
        public Task UpdateProfileAsync(UserProfileChangeRequest request) =>
            FirebaseAuth.Instance.Run(() => DisplayName = request.DisplayName ?? DisplayName);

        public Task DeleteAsync() => FirebaseAuth.Instance.Run(() => FirebaseAuth.Instance.Delete(this));
    }

    public class FirebaseAuth : Java.Lang.Object
    {
        private const string EmailProvider = "password";
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private readonly object _gate = new object();
        private readonly List<FirebaseUser> _accounts = new List<FirebaseUser>();
        private DateTime _signedInAt;

        public static FirebaseAuth Instance { get; } = new FirebaseAuth();
        /// <summary>Addresses that a password reset mail was sent to, in order.</summary>
        public static readonly List<string> PasswordResetEmails = new List<string>();

        public FirebaseUser CurrentUser { get; private set; }

        public void SignOut() { lock (_gate) CurrentUser = null; }

        /// <summary>
        /// The task returned here, as from every request of this stub, is already completed with no
        /// network round trip; Firebase's tasks complete later.
        /// </summary>
        public Task<IAuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password) => Run(() =>
        {
            CheckEmail(email);
            if (password == null || password.Length < 6)
                throw new FirebaseAuthWeakPasswordException("ERROR_WEAK_PASSWORD",
                    "The given password is invalid. [ Password should be at least 6 characters ]", "Password should be at least 6 characters");
            if (FindByEmail(email) != null)
                throw new FirebaseAuthUserCollisionException("ERROR_EMAIL_ALREADY_IN_USE", "The email address is already in use by another account.");
            var user = new FirebaseUser(EmailProvider, email, email) { Password = password };
            _accounts.Add(user);
            return SignIn(user);
        });

        public Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password) => Run(() =>
        {
            CheckEmail(email);
            var user = FindByEmail(email) ?? throw NoSuchUser();
            if (user.Password != password)
                throw new FirebaseAuthInvalidCredentialsException("ERROR_WRONG_PASSWORD", "The password is invalid or the user does not have a password.");
            return SignIn(user);
        });

        /// <summary>Signs in the provider's user that the credential names; its first sign-in makes the account.</summary>
        public Task<IAuthResult> SignInWithCredentialAsync(AuthCredential credential) => Run(() =>
        {
            Dictionary<string, string> claims;
            try { claims = IdTokens.Decode(credential.Token); }
            catch (Exception) { throw new FirebaseAuthInvalidCredentialsException("ERROR_INVALID_CREDENTIAL", "The supplied auth credential is malformed or has expired."); }
            claims.TryGetValue("sub", out var providerUserId);
            claims.TryGetValue("email", out var email);
            claims.TryGetValue("name", out var name);
            var user = _accounts.FirstOrDefault(u => u.ProviderId == credential.Provider && u.ProviderUserId == providerUserId);
            if (user == null)
            {
                user = new FirebaseUser(credential.Provider, providerUserId, email);
                _accounts.Add(user);
            }
            user.DisplayName = name;
            return SignIn(user);
        });

        public Task SendPasswordResetEmailAsync(string email) => Run(() =>
        {
            CheckEmail(email);
            if (FindByEmail(email) == null) throw NoSuchUser();
            PasswordResetEmails.Add(email);
            // Writes to standard output where Firebase sends the mail.
            Console.WriteLine($"[firebase auth] password reset mail sent to {email}");
            return true;
        });

        /// <summary>Runs the request under the lock; its result or its exception completes the task.</summary>
        internal Task<T> Run<T>(Func<T> request)
        {
            try
            {
                lock (_gate) return Task.FromResult(request());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        internal bool Delete(FirebaseUser user)
        {
            if (DateTime.UtcNow - _signedInAt > TimeSpan.FromMinutes(5))
                throw new FirebaseAuthRecentLoginRequiredException("ERROR_REQUIRES_RECENT_LOGIN",
                    "This operation is sensitive and requires recent authentication. Log in again before retrying this request.");
            _accounts.Remove(user);
            if (CurrentUser == user) CurrentUser = null;
            return true;
        }

        private IAuthResult SignIn(FirebaseUser user)
        {
            CurrentUser = user;
            _signedInAt = DateTime.UtcNow;
            return new AuthResult(user);
        }

        private FirebaseUser FindByEmail(string email) =>
            _accounts.FirstOrDefault(u => u.ProviderId == EmailProvider && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

        private static void CheckEmail(string email)
        {
            if (email == null || !EmailPattern.IsMatch(email))
                throw new FirebaseAuthInvalidCredentialsException("ERROR_INVALID_EMAIL", "The email address is badly formatted.");
        }

        private static FirebaseAuthInvalidUserException NoSuchUser() => new FirebaseAuthInvalidUserException("ERROR_USER_NOT_FOUND",
            "There is no user record corresponding to this identifier. The user may have been deleted.");

        private sealed class AuthResult : Java.Lang.Object, IAuthResult
        {
            public AuthResult(FirebaseUser user) { User = user; }
            public FirebaseUser User { get; }
        }
    }
}

namespace Firebase.DynamicLinks
{
    public class PendingDynamicLinkData : Java.Lang.Object
    {
        internal PendingDynamicLinkData(Android.Net.Uri link) { Link = link; }
        public Android.Net.Uri Link { get; }
    }

    public class FirebaseDynamicLinks : Java.Lang.Object
    {
        public static FirebaseDynamicLinks Instance { get; } = new FirebaseDynamicLinks();
        /// <summary>The deep link of the dynamic link the app was opened with: its "link" parameter. An intent
        /// without a link (or no intent) has none pending: the task's result is null.</summary>
        public Android.Gms.Tasks.Task GetDynamicLink(Android.Content.Intent intent)
        {
            var link = intent?.Data?.GetQueryParameter("link");
            return Android.Gms.Tasks.Task.FromResult(link == null ? null : new PendingDynamicLinkData(Android.Net.Uri.Parse(link)));
        }
    }
}
