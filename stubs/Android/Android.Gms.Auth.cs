// Stand-in for Google sign-in of Google Play services (Android.Gms.Auth.Api.SignIn, Android.Gms.Common,
// Android.Gms.Common.Apis, Android.Gms.Extensions). The sign-in screen is answered by the account a test sets in
// GoogleSignIn.TestAccount; with none set, the user cancels. The account's ID token is an unsigned JWT carrying
// its claims (sub, email, name, given_name, family_name, picture), which the Firebase.Auth stand-in reads.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;

namespace Android.Gms.Auth.Api.SignIn
{
    public class GoogleSignInAccount : Java.Lang.Object
    {
        /// <summary>A Google account; the id is Google's stable user id (from the e-mail when not given).</summary>
        public GoogleSignInAccount(string email, string givenName, string familyName, string photoUrl = null, string id = null)
        {
            Id = id ?? Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant())), 0, 10);
            Email = email;
            GivenName = givenName;
            FamilyName = familyName;
            DisplayName = $"{givenName} {familyName}".Trim();
            PhotoUrl = photoUrl == null ? null : Android.Net.Uri.Parse(photoUrl);
            Account = new Android.Accounts.Account(email, "com.google");
        }

        public string Id { get; }
        public string Email { get; }
        public string GivenName { get; }
        public string FamilyName { get; }
        public string DisplayName { get; }
        public Android.Net.Uri PhotoUrl { get; }
        public Android.Accounts.Account Account { get; }
        public bool IsExpired => false;
        public string IdToken => IdTokens.Encode(new Dictionary<string, string>
        {
            { "sub", Id }, { "email", Email }, { "name", DisplayName }, { "given_name", GivenName },
            { "family_name", FamilyName }, { "picture", PhotoUrl?.ToString() },
        });
    }

    public class GoogleSignInOptions : Java.Lang.Object
    {
        public static readonly GoogleSignInOptions DefaultSignIn = new GoogleSignInOptions();

        public class Builder
        {
            public Builder(GoogleSignInOptions options) { }
            /// <summary>
            /// The server client id is ignored and Build returns empty options, so the account's
            /// IdToken is always filled in here, unlike Play services, where getIdToken gives null
            /// unless RequestIdToken was called.
            /// </summary>
            public Builder RequestIdToken(string serverClientId) => this;
            public Builder RequestEmail() => this;
            public GoogleSignInOptions Build() => new GoogleSignInOptions();
        }
    }

    public static class GoogleSignInStatusCodes
    {
        public const int SignInCancelled = 12501;
    }

    public static class GoogleSignIn
    {
        internal const string SignInAction = "com.google.android.gms.auth.GOOGLE_SIGN_IN";
        private const string AccountExtra = "googleSignInAccount";
        private static readonly object _gate = new object();
        private static GoogleSignInAccount _lastSignedIn;

        /// <summary>The account the user picks on Google's sign-in screen; null: the user cancels it.</summary>
        public static GoogleSignInAccount TestAccount { get; set; }

        public static GoogleSignInClient GetClient(Context context, GoogleSignInOptions options) => new GoogleSignInClient();
        /// <summary>
        /// The last account lives only in this process's memory and the context is ignored, unlike
        /// Play services, which keeps the signed-in account across app restarts.
        /// </summary>
        public static GoogleSignInAccount GetLastSignedInAccount(Context context) { lock (_gate) return _lastSignedIn; }

        /// <summary>The account the sign-in screen returned, or ApiException(SignInCancelled).</summary>
        public static Task GetSignedInAccountFromIntent(Intent data)
        {
            if (data?.Extras.GetParcelable(AccountExtra) is GoogleSignInAccount account)
            {
                lock (_gate) _lastSignedIn = account;
                return Task.FromResult(account);
            }
            return Task.FromException(new ApiException(new Statuses(GoogleSignInStatusCodes.SignInCancelled, "Sign in action cancelled")));
        }

        internal static void SignOut() { lock (_gate) _lastSignedIn = null; }

        /// <summary>Google's sign-in screen: the test account, or cancelled.</summary>
        internal static (Result, Intent) Answer(Intent request)
        {
            var account = TestAccount;
            if (account == null) return (Result.Canceled, new Intent());
            var data = new Intent();
            data.Extras.PutParcelable(AccountExtra, account);
            return (Result.Ok, data);
        }
    }

    public class GoogleSignInClient : Java.Lang.Object
    {
        internal GoogleSignInClient() { }

        public Intent SignInIntent
        {
            get
            {
                lock (Activity.ResultProviders) Activity.ResultProviders[GoogleSignIn.SignInAction] = GoogleSignIn.Answer;
                return new Intent(GoogleSignIn.SignInAction);
            }
        }

        /// <summary>Succeeds with the account signed in before; ApiException(SignInRequired) otherwise.</summary>
        public Task SilentSignIn()
        {
            var account = GoogleSignIn.GetLastSignedInAccount(null);
            return account != null ? Task.FromResult(account)
                : Task.FromException(new ApiException(new Statuses(CommonStatusCodes.SignInRequired, "Sign in required")));
        }

        public Task SignOut()
        {
            GoogleSignIn.SignOut();
            return Task.FromResult(null);
        }
    }

    /// <summary>Google ID tokens: an unsigned JWT of the account's claims.</summary>
    public static class IdTokens
    {
        public static string Encode(IDictionary<string, string> claims) =>
            Part("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Part(JsonSerializer.Serialize(claims)) + ".";

        public static Dictionary<string, string> Decode(string token)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length != 3) throw new ArgumentException("Not an ID token");
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }

        private static string Part(string json) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public ConnectionResult(int errorCode, string errorMessage = null) { ErrorCode = errorCode; ErrorMessage = errorMessage; }
        public int ErrorCode { get; }
        public string ErrorMessage { get; }
        /// <summary>
        /// Fixed false here, unlike Play services, where a result that carries a resolution
        /// PendingIntent reports true.
        /// </summary>
        public bool HasResolution => false;
    }
}

namespace Android.Gms.Common.Apis
{
    public static class CommonStatusCodes
    {
        public const int SignInRequired = 4;
    }

    public class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode, string statusMessage = null) { StatusCode = statusCode; StatusMessage = statusMessage; }
        public int StatusCode { get; }
        public string StatusMessage { get; }
    }

    public class ApiException : Java.Lang.Exception
    {
        public ApiException(Statuses status) : base($"{status.StatusCode}: {status.StatusMessage}") { Status = status; }
        public Statuses Status { get; }
        public int StatusCode => Status.StatusCode;
        public string StatusMessage => Status.StatusMessage;
    }

    public abstract class GoogleApiClient : Java.Lang.Object
    {
        public interface IConnectionCallbacks
        {
            void OnConnected(Android.OS.Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>The task as a .NET task of its result.</summary>
        public static System.Threading.Tasks.Task<T> AsAsync<T>(this Task task) where T : Java.Lang.Object
        {
            var source = new System.Threading.Tasks.TaskCompletionSource<T>();
            task.AddOnCompleteListener(new Completion(t =>
            {
                if (t.IsSuccessful) source.TrySetResult(t.Result as T); else source.TrySetException(t.Exception);
            }));
            return source.Task;
        }

        private sealed class Completion : Java.Lang.Object, IOnCompleteListener
        {
            private readonly Action<Task> _action;
            public Completion(Action<Task> action) { _action = action; }
            public void OnComplete(Task task) => _action(task);
        }
    }
}
