/*
 * Hosts the shared Xamarin.Forms app on Android. OnCreate initialises Forms, creates the Google
 * and Facebook authenticators, and hands them with an email/password one to App. It also sets
 * BaseViewModel's static hooks before LoadApplication. Sign-in results return through
 * OnActivityResult, which sends request code 102 to the Google authenticator and every other code
 * to Facebook's callback manager, reaching the same instances OnCreate stored in the fields.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.OS;
using ScheduleUp.Droid.Authentication;
using ScheduleUp.ViewModels;

namespace ScheduleUp.Droid
{
    [Activity(Label = "@string/app_name", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static Intent _mainIntent;
        GoogleAuthenticator _googleAuthenticator;
        FacebookAuthenticator _facebookAuthenticator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the Forms activity uses this layout for its toolbar.
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            _googleAuthenticator = new GoogleAuthenticator(this);
            _facebookAuthenticator = new FacebookAuthenticator(this);
            App.InitAuthentication(_googleAuthenticator, _facebookAuthenticator, new EmailPasswordAuthenticator());

            // Kept for UserStore.GetIntentData, which reads an invite from the launch link.
            _mainIntent = Intent;

            // View models start and stop SMSService through these static delegates; the sender and
            // args they pass are ignored.
            BaseViewModel.StartSMSService = (sender, args) => StartService(new Intent(this, typeof(SMSService)));
            BaseViewModel.StopSMSService = (sender, args) => StopService(new Intent(this, typeof(SMSService)));
            BaseViewModel.PackageName = PackageName;
            BaseViewModel.DynamicLink = "https://link.appointment-planner.example";

            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // 102 is the request code GoogleAuthenticator.Login starts the sign-in with.
            if (requestCode == 102)
            {
                // GetSignedInAccountFromIntent gives a completed task, so its success flag decides
                // between passing on the account and passing on the exception.
                Android.Gms.Tasks.Task signInTask = GoogleSignIn.GetSignedInAccountFromIntent(data);
                if (signInTask.IsSuccessful)
                    _googleAuthenticator.OnAuthCompleted(signInTask.Result as GoogleSignInAccount);
                else
                    _googleAuthenticator.OnAuthException(signInTask.Exception);
            }
            else
            {
                _facebookAuthenticator.CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
        }
    }
}
