/*
 * Drives the app through a test harness to check sign-up, sign-in by e-mail, Google and Facebook,
 * password reset, and what the first and later starts leave behind. Each fact sets up its own user
 * with the harness, either a fresh address or a registered owner, then starts the app and presses
 * controls by their localized captions. It then checks the dialogs shown, the current page, the
 * signed-in user held on the shared static connection, and the Firestore documents written. The
 * last facts call the user store and view models directly to pin down the rules the page flows
 * rest on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Auth.Api.SignIn;
using Firebase.Auth;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Droid.Services;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xunit;
using static ScheduleUp.Tests.AppHarness;

namespace ScheduleUp.Tests
{
    /// <summary>Jobs 2-7: sign up, sign in (e-mail, Google, Facebook), reset password, first and next start.</summary>
    public class SignUpTests
    {
        [Fact]
        public void ANewOwnerSignsUpToAHundredDayTrial()
        {
            var email = NewEmail("owner");
            Start();
            Press(Current, ApplicationMessages.LoginPage_NoAccount);
            var register = CurrentPage<RegisterPage>();
            // Mismatched passwords are refused and the same register page stays open, so the retry
            // reuses the page object captured above.
            SignUp(register, email, "secret1", "secret2");
            Said(ApplicationMessages.Authentication_PasswordsDoNotMatch);

            SignUp(register, email, "secret1", "secret1");
            ShownMainPage();
            // The user document is found by its Email field; the expected display name is the
            // first and last name SignUp uses when none are passed, joined by a space.
            Assert.Equal("Ana Pop", Documents("Users", "Email", email).Single().Data["DisplayName"].ToNetObject());
            var licence = BaseViewModel.Connection.CurrentUser.Licensing;
            Assert.Equal(LicenseType.Trial, licence.ActiveLicenseType);
            // The trial runs exactly 100 days from today's date, with no time of day.
            Assert.Equal(DateTime.Today.AddDays(100), licence.ExpiryDate);
            // Trials are looked up by the SHA-256 hash of the address rather than the address
            // itself, and exactly one record exists for it.
            Assert.Single(Documents("Trials", "Email", StringUtils.GetSha256Hash(email)));
            // The welcome announcement is shown once by the week page, which then deletes it.
            Said(ApplicationMessages.Screen_UserThanks);
        }

        [Fact]
        public void AnOwnerSignsInWithEmailAndPassword()
        {
            var email = RegisterOwner();
            Start();
            SignIn(email, "wrong-password");
            // A wrong password for a known address is expected to give the same invalid-email
            // message as a malformed address, formatted with an empty argument.
            Said(ApplicationMessages.Authentication_InvalidEmail(""));

            // The address may be typed in another case than at sign-up.
            SignIn(email.ToUpperInvariant(), "secret1");
            ShownMainPage();
            // The user keeps the address as registered, not the upper-case form typed at sign-in.
            Assert.Equal(email, BaseViewModel.Connection.CurrentUser.Email);
            // A fresh owner is linked to exactly one company, and that company is the main one.
            Assert.Equal(BaseViewModel.Connection.CurrentUser.MainCompanyID, BaseViewModel.Connection.CurrentUser.Companies.Single().CompanyID);
        }

        [Fact]
        public void TheFirstGoogleSignInRegistersTheUser()
        {
            var email = NewEmail("google");
            Start();
            GoogleSignIn.TestAccount = null; // the user closes Google's sign-in screen
            Press(Current, ApplicationMessages.LoginPage_LogInWithGoogle);
            // Closing the Google screen ends with the failed-sign-in message.
            Said(ApplicationMessages.Authentication_FailedToSignIn);

            GoogleSignIn.TestAccount = new GoogleSignInAccount(email, "Gia", "Ion", null);
            Press(Current, ApplicationMessages.LoginPage_LogInWithGoogle);
            ShownMainPage();
            var user = BaseViewModel.Connection.CurrentUser;
            // A Google registration gets the same trial licence as an e-mail sign-up.
            Assert.Equal((AuthenticationType.Google, LicenseType.Trial), (user.AuthenticationType, user.Licensing.ActiveLicenseType));

            // The next sign-in finds the user it registered, though the account has no photo.
            Start();
            // TestAccount is not reset, so this press signs in with the same Google account as
            // before.
            Press(Current, ApplicationMessages.LoginPage_LogInWithGoogle);
            ShownMainPage();
            Assert.Equal(user.ID, BaseViewModel.Connection.CurrentUser.ID);
            // The single Users document for the address has the user's ID as its document id, so
            // the second sign-in added no second user.
            Assert.Equal(user.ID, Documents("Users", "Email", email).Single().Id);
        }

        [Fact]
        public void FacebookRegistersANewUserAndRefusesAnEmailOfAnotherProvider()
        {
            var taken = RegisterOwner();
            Start();
            // The Facebook id is a fresh GUID in N format (32 hex digits, no hyphens), while the
            // address already belongs to an owner registered by e-mail.
            LoginManager.TestAccount = new FacebookTestAccount(Guid.NewGuid().ToString("N"), "Fay", "Bee", taken);
            Press(Current, ApplicationMessages.LoginPage_LogInWithFacebook);
            Said(ApplicationMessages.Authentication_EmailIsUsed);
            // After the refusal the app stays on the login page instead of opening the main page.
            CurrentPage<LoginPage>();

            var email = NewEmail("facebook");
            LoginManager.TestAccount = new FacebookTestAccount(Guid.NewGuid().ToString("N"), "Fay", "Bee", email);
            Press(Current, ApplicationMessages.LoginPage_LogInWithFacebook);
            ShownMainPage();
            Assert.Equal(AuthenticationType.Facebook, BaseViewModel.Connection.CurrentUser.AuthenticationType);
            // Only one Users document exists for the new address.
            Assert.Single(Documents("Users", "Email", email));
        }

        [Fact]
        public void ResetPasswordSendsTheMail()
        {
            var email = RegisterOwner();
            Start();
            TapLabel(Current, ApplicationMessages.Authentication_ForgotPassword);
            Said(ApplicationMessages.Authentication_EmptyResetPassword_Content);

            // The login page's e-mail field is found by its placeholder, which reuses the client
            // page's e-mail placeholder text.
            Type(Current, ApplicationMessages.Screen_ClientPage_EmailPlaceholder, email);
            TapLabel(Current, ApplicationMessages.Authentication_ForgotPassword);
            Said(ApplicationMessages.Authentication_ResetPasswordSent_Content);
            // FirebaseAuth.PasswordResetEmails collects the addresses that reset mails went to,
            // which is how the send is checked.
            Assert.Contains(email, FirebaseAuth.PasswordResetEmails);
        }

        [Fact]
        public void TheFirstStartMakesTheOwnersCompanyAndShowsTheOwnersMenu()
        {
            RegisterOwner();
            // RegisterOwner leaves the main page shown; its Detail must be a NavigationPage, or
            // the cast throws, and that page's current page must be the appointments page.
            Assert.IsType<AppointmentsPage>(((Xamarin.Forms.NavigationPage)ShownMainPage().Detail).CurrentPage);
            var user = BaseViewModel.Connection.CurrentUser;
            var company = Company(user.MainCompanyID);
            // CompanyData is read as a Java map, and its FirstName is the my-company text
            // formatted with the owner's display name.
            Assert.Equal(string.Format(ApplicationMessages.Screen_NewBusinesses_MyCompany, "Ana Pop"), ((IDictionary<string, Java.Lang.Object>)company["CompanyData"])["FirstName"].ToNetObject());
            Assert.Equal(user.MainCompanyID, Documents("Users", "Email", user.Email).Single().Data["MainCompanyID"].ToNetObject());
            // The user has exactly one UserCompanies entry, which links to the main company as its
            // owner and points at the owner's contact through RemoteClientID.
            var link = Documents($"Users/{user.ID}/UserCompanies").Single().toCompaniesID();
            var owner = Documents($"Companies/{user.MainCompanyID}/Contacts").Single().toClient();
            Assert.Equal((user.MainCompanyID, true, owner.Id), (link.CompanyID, link.IsOwner, link.RemoteClientID));
            // The owner's contact is an employee, marked as the owner-based employee and bound to
            // the signed-in user's ID.
            Assert.Equal((true, true, user.ID), (owner.IsEmployee, owner.IsEmployeeBasedOnCompanyOwner, owner.UserBindedToThisEmployee));
            // A first start also seeds exactly one sample service and one appointment, and that
            // appointment is assigned to the owner's contact.
            Assert.Equal(ApplicationMessages.DummyServiceDescription, Documents($"Companies/{user.MainCompanyID}/Services").Single().toCompanyService().Description);
            Assert.Equal(owner.Id, Documents($"Companies/{user.MainCompanyID}/Appointments").Single().toAppointment().EmployeeID);
            // Assert.Equal on the two sequences checks the owner's eleven menu titles in this
            // exact order.
            Assert.Equal(new[]
            {
                ApplicationMessages.Screen_ClientDetailPage_TabAppointments, ApplicationMessages.MenuItem_AppointmentsMonth,
                ApplicationMessages.Screen_ClientPage_Clients, ApplicationMessages.Screen_Services_Title, ApplicationMessages.Screen_Employee_Title,
                ApplicationMessages.Screen_Messages_Title, ApplicationMessages.MenuItem_BusinessDescription, ApplicationMessages.MyAccountViewModel_Title,
                ApplicationMessages.MySubscriptionViewModel_Title, ApplicationMessages.Help, ApplicationMessages.MenuItem_About,
            }, MenuTitles());
        }

        [Fact]
        public void TheNextStartSignsInSilentlyToTheMenu()
        {
            var email = RegisterOwner();
            // With keepSignIn the saved sign-in stays in place, so the app opens the main page
            // without passing through the login page.
            Start(keepSignIn: true);
            ShownMainPage();
            Assert.Equal(email, BaseViewModel.Connection.CurrentUser.Email);
            Assert.DoesNotContain(ShownDialogs(), d => d.Title == ApplicationMessages.Authentication_Title);
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void RegisterPageAndLoginPageRefuseWhatTheyCheck()
        {
            var taken = RegisterOwner();
            Start();
            var login = CurrentPage<LoginPage>();
            // Each case runs on the same login page: a password of a single space counts as
            // missing, and an unknown but well-formed address gets the no-such-user message.
            foreach (var (email, password, expected) in new[]
            {
                ("", "secret1", ApplicationMessages.Authentication_MissingEmail),
                (taken, " ", ApplicationMessages.Authentication_MissingPassword),
                ("not-an-email", "secret1", ApplicationMessages.Authentication_InvalidEmail("")),
                (NewEmail("nobody"), "secret1", ApplicationMessages.Authentication_NoSuchUser("")),
            })
            {
                SignIn(email, password);
                Said(expected);
            }

            // The login page captured before the loop is still the one shown after all the
            // refusals.
            Press(login, ApplicationMessages.LoginPage_NoAccount);
            var register = CurrentPage<RegisterPage>();
            var fresh = NewEmail("new");
            foreach (var (first, last, email, password, expected) in new[]
            {
                ("", "Pop", fresh, "secret1", ApplicationMessages.Authentication_MissingFirstName),
                ("Ana", " ", fresh, "secret1", ApplicationMessages.Authentication_MissingLastName),
                ("Ana", "Pop", "", "secret1", ApplicationMessages.Authentication_MissingEmail),
                ("Ana", "Pop", fresh, "", ApplicationMessages.Authentication_MissingPassword),
                ("Ana", "Pop", fresh, "abc", ApplicationMessages.Authentication_WeakPassword("")),
                ("Ana", "Pop", taken, "secret1", ApplicationMessages.Authentication_UserCollision("")),
            })
            {
                // The password is passed twice, so the mismatch check never fires and each case
                // reaches only the rule it tests; a last name of one space counts as missing, and
                // a three-letter password is weak.
                SignUp(register, email, password, password, first, last);
                Said(expected);
                Assert.Same(register, Current);
            }
            // The fresh address appears in four of the refused cases, and none of them wrote a
            // user document.
            Assert.Empty(Documents("Users", "Email", fresh));
        }

        [Theory]
        [InlineData(10)]
        [InlineData(-1)]
        public void AnEarlierTrialOfTheSameEmailIsNotRenewed(int daysLeft)
        {
            var email = RegisterOwner("again", earlierTrialDaysLeft: daysLeft);
            var licence = BaseViewModel.Connection.CurrentUser.Licensing;
            // The remaining days are kept, not reset to 100: with 10 the expiry is today plus 10
            // days, and with -1 it is yesterday and the licence falls to Basic.
            Assert.Equal(DateTime.Today.AddDays(daysLeft), licence.ExpiryDate);
            Assert.Equal(daysLeft > 0 ? LicenseType.Trial : LicenseType.Basic, licence.ActiveLicenseType);
            // Registering again adds no second trial record for the hashed address.
            Assert.Single(Documents("Trials", "Email", StringUtils.GetSha256Hash(email)));
            Said(daysLeft > 0 ? ApplicationMessages.Screen_UserThanks : ApplicationMessages.Screen_UserTrialLicenseExpired);
        }

        [Fact]
        public void TheUserStoreReadsBackWhatItWrote()
        {
            // The store is called directly, without pages, and each call blocks on Result.
            var store = new UserStore();
            var email = NewEmail("store");
            var user = new AuthenticatedUser
            {
                FirstName = "Ana", LastName = "Pop", DisplayName = "Ana Pop", Email = email, Telephone = "0722000111", Address = "Str. 1",
                Picture = new Uri("https://example.com/a.png"), Token = "t", DefaultLanguage = (int)LanguageType.German, HashCode = StringUtils.GetSha256Hash(email),
                UserCreationDate = new DateTime(2024, 5, 6, 7, 8, 9), LastConnectedDate = new DateTime(2024, 5, 7), IsSendSMSInRoaming = true,
                AuthenticationType = AuthenticationType.Google, TrialRemainingDays = 100,
                Licensing = new LicensingInfo { DatabaseLicenseType = LicenseType.Trial, ExpiryDate = DateTime.Today.AddDays(100), NumberOfCompanies = 1, NumberOfEmployees = 20, NumberOfServices = 50, CacheResetInterval = 1 },
            };
            Assert.True(store.AddItemAsync(user).Result);
            // Adding a user also stores exactly one announcement for it, the thanks message.
            Assert.Equal(ApplicationMessages.Screen_UserThanks, store.GetAnnouncementsAsync(user).Result.Single().TextMessage);

            BaseViewModel.Connection.CurrentUser = user;
            var company = new Company { CompanyData = new Client { FirstName = "Firm" }, Owner = user.ID, Currency = "RON" };
            // An empty list of existing companies is passed, and the call must report success.
            Assert.True(store.AddNewCompanyAndLinkItToTheUserCompanyAsync(user, company, new List<Company>()).Result);

            // Every field in the filter must match: the same address with another first name
            // returns null below.
            var read = store.GetItemAsync(new Dictionary<string, object> { { "Email", email }, { "FirstName", "Ana" } }).Result;
            Assert.Equal(
                (user.ID, "Ana", "Pop", "Ana Pop", "0722000111", "Str. 1", user.Picture, "t", (int)LanguageType.German, user.HashCode, user.UserCreationDate, user.LastConnectedDate, true, AuthenticationType.Google),
                (read.ID, read.FirstName, read.LastName, read.DisplayName, read.Telephone, read.Address, read.Picture, read.Token, read.DefaultLanguage, read.HashCode, read.UserCreationDate, read.LastConnectedDate, read.IsSendSMSInRoaming, read.AuthenticationType));
            // Of the licensing data, only the type, the expiry and the three limits are compared.
            Assert.Equal((LicenseType.Trial, DateTime.Today.AddDays(100), 1, 20, 50), (read.Licensing.DatabaseLicenseType, read.Licensing.ExpiryDate, read.Licensing.NumberOfCompanies, read.Licensing.NumberOfEmployees, read.Licensing.NumberOfServices));
            // Reading the user back also fills the main company, its single company link, the
            // currency and the owner flag from the company just added.
            Assert.Equal((company.Id, company.Id, "RON", true), (read.MainCompanyID, read.Companies.Single().CompanyID, read.MainCompanyCurrencyCode, read.IsOwnerOnCurrentCompany));
            Assert.Null(store.GetItemAsync(new Dictionary<string, object> { { "Email", email }, { "FirstName", "Other" } }).Result);
        }

        /// <summary>
        /// Reads a company document by id from the Companies collection, blocking on the Firestore
        /// task, and returns its field map.
        /// </summary>
        private static IDictionary<string, Java.Lang.Object> Company(string id) =>
            ((DocumentSnapshot)Android.Gms.Tasks.TasksClass.Await(FirebaseFirestore.Instance.Collection("Companies").Document(id).Get())).Data;
    }
}
