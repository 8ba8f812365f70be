// Stand-in for the Facebook SDK for Android (Xamarin.Facebook, Xamarin.Facebook.Login): the login screen is answered
// by the account a test sets in LoginManager.TestAccount; with none set, the user cancels it. As in the SDK, the
// answer comes back through the activity's OnActivityResult, which hands it to the CallbackManager. The access
// token carries the account (an unsigned JWT of its claims), which GraphRequest "me" and the Firebase.Auth
// stand-in read.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.OS;
using Org.Json;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
    /// <summary>A Facebook user, as a test sets it up.</summary>
    public class FacebookTestAccount
    {
        public FacebookTestAccount(string id, string firstName, string lastName, string email, string pictureUrl = null)
        {
            // Facebook gives every user a picture: a silhouette when none was uploaded.
            Id = id; FirstName = firstName; LastName = lastName; Email = email; PictureUrl = pictureUrl ?? $"https://graph.facebook.com/{id}/picture";
        }
        public string Id { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string Email { get; }
        public string PictureUrl { get; }
    }

    public class FacebookException : Java.Lang.Exception
    {
        public FacebookException(string message) : base(message) { }
    }

    public interface IFacebookCallback
    {
        void OnSuccess(Java.Lang.Object result);
        void OnCancel();
        void OnError(FacebookException error);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();

        private sealed class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) =>
                requestCode == LoginManager.RequestCode && LoginManager.Instance.OnActivityResult(this, (Result)resultCode, data);
        }
    }

    public class AccessToken : Java.Lang.Object
    {
        internal AccessToken(FacebookTestAccount account)
        {
            UserId = account.Id;
            Token = IdTokens.Encode(new Dictionary<string, string>
            {
                { "sub", account.Id }, { "email", account.Email }, { "name", $"{account.FirstName} {account.LastName}".Trim() },
                { "first_name", account.FirstName }, { "last_name", account.LastName }, { "picture", account.PictureUrl },
            });
        }

        /// <summary>The signed-in user's token; null after LogOut or before any login.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string Token { get; }
        public string UserId { get; }
        /// <summary>
        /// Always false here, so the token never runs out; in the SDK, IsExpired is true once the
        /// token's expiry time has passed.
        /// </summary>
        public bool IsExpired => false;
    }

    public class GraphResponse : Java.Lang.Object
    {
        internal GraphResponse(JSONObject json) { JSONObject = json; }
        public JSONObject JSONObject { get; }
    }

    public class GraphRequest : Java.Lang.Object
    {
        private readonly AccessToken _token;
        private readonly IGraphJSONObjectCallback _callback;
        private GraphRequest(AccessToken token, IGraphJSONObjectCallback callback) { _token = token; _callback = callback; }

        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(JSONObject jsonObject, GraphResponse response);
        }

        public Bundle Parameters { get; set; } = new Bundle();

        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback) => new GraphRequest(accessToken, callback);

        /// <summary>Answers "me" with the requested fields of the token's user (id when none are asked for).</summary>
        public void ExecuteAsync()
        {
            var claims = IdTokens.Decode(_token.Token);
            var me = new JSONObject();
            // With no "fields" parameter, only the id is returned; the Graph API's "me" also
            // returns the user's name by default.
            foreach (var field in (Parameters.GetString("fields") ?? "id").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var name = field.Split('.')[0];
                var key = name == "id" ? "sub" : name;
                if (!claims.TryGetValue(key, out var value) || value == null) continue;
                if (name == "picture")
                    me.Put(name, new JSONObject().Put("data", new JSONObject().Put("url", value)));
                else
                    me.Put(name, value);
            }
            Application.PostToMainThread(() => _callback.OnCompleted(me, new GraphResponse(me)));
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public enum LoginBehavior { NativeWithFallback, NativeOnly, KatanaOnly, WebOnly, DialogOnly }

    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken accessToken, ICollection<string> grantedPermissions)
        {
            AccessToken = accessToken; RecentlyGrantedPermissions = grantedPermissions;
        }
        public AccessToken AccessToken { get; }
        public ICollection<string> RecentlyGrantedPermissions { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        internal const int RequestCode = 64206;
        private const string LoginAction = "com.facebook.LOGIN";
        private const string AccountExtra = "facebookAccount";
        private readonly Dictionary<ICallbackManager, IFacebookCallback> _callbacks = new Dictionary<ICallbackManager, IFacebookCallback>();

        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>The account the user logs in with on Facebook's login screen; null: the user cancels it.</summary>
        public static FacebookTestAccount TestAccount { get; set; }

        public LoginBehavior LoginBehavior { get; private set; } = LoginBehavior.NativeWithFallback;
        /// <summary>
        /// The behaviour is only stored and never used: login here always goes to the same screen,
        /// whereas the SDK uses it to choose between the Facebook app and a web dialog.
        /// </summary>
        public void SetLoginBehavior(LoginBehavior behavior) => LoginBehavior = behavior;

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) { lock (_callbacks) _callbacks[callbackManager] = callback; }

        /// <summary>Opens Facebook's login screen for a result, request code 64206.</summary>
        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
        {
            lock (Activity.ResultProviders) Activity.ResultProviders[LoginAction] = Answer;
            var intent = new Intent(LoginAction);
            intent.PutExtra("permissions", string.Join(",", permissions));
            activity.StartActivityForResult(intent, RequestCode);
        }

        /// <summary>
        /// Only the current token is cleared; the SDK's LogOut also clears the current Profile.
        /// </summary>
        public void LogOut() => AccessToken.CurrentAccessToken = null;

        private static (Result, Intent) Answer(Intent request)
        {
            var account = TestAccount;
            if (account == null) return (Result.Canceled, new Intent());
            var data = new Intent().PutExtra("permissions", request.GetStringExtra("permissions"));
            data.Extras.PutParcelable(AccountExtra, new AccessToken(account));
            return (Result.Ok, data);
        }

        internal bool OnActivityResult(ICallbackManager callbackManager, Result resultCode, Intent data)
        {
            IFacebookCallback callback;
            lock (_callbacks) if (!_callbacks.TryGetValue(callbackManager, out callback)) return false;
            // A cancelled screen, a non-OK result and data without a token all lead to OnCancel,
            // so OnError is never called here; the SDK reports login failures through OnError.
            if (resultCode != Result.Ok || !(data?.Extras.GetParcelable(AccountExtra) is AccessToken token))
            {
                callback.OnCancel();
                return true;
            }
            AccessToken.CurrentAccessToken = token;
            // Every requested permission counts as granted, because the permissions are copied
            // from the request; on Facebook the user may decline some, and these are left out of
            // RecentlyGrantedPermissions.
            callback.OnSuccess(new LoginResult(token, data.GetStringExtra("permissions")?.Split(',')));
            return true;
        }
    }
}
