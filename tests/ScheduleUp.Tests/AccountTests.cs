using System.Linq;
using Android.Gms.Tasks;
using Firebase.Firestore;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScheduleUp.Tests
{
    public class AccountTests
    {
        private static string Field(string collection, string id, string name) =>
            ((DocumentSnapshot)TasksClass.Await(FirebaseFirestore.Instance.Collection(collection).Document(id).Get())).Data[name]?.ToString();

        [Fact]
        public void EditMyProfileSavesTheUserAndItsCompanyRecord()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(ApplicationMessages.MyAccountViewModel_Title);
            AppHarness.Tap(AppHarness.CurrentPage<MyAccount>(), ApplicationMessages.Screen_MyAccount_Edit);
            var edit = AppHarness.CurrentPage<EditAccountInfo>();

            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_FirstNamePlaceholder, "");
            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_LasttNamePlaceholder, "");
            AppHarness.PressToolbar(edit);
            Assert.Equal(ApplicationMessages.ClientBaseViewModel_MissingClientName, AppHarness.ShownDialogs().Last().Message);
            Assert.Same(edit, AppHarness.Current);

            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_FirstNamePlaceholder, "Ioana");
            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_TelephonePlaceholder, "0722-333");
            AppHarness.PressToolbar(edit);
            Assert.Equal(ApplicationMessages.ClientBaseViewModel_MissingTelephoneName, AppHarness.ShownDialogs().Last().Message);

            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_TelephonePlaceholder, "+40722333444");
            AppHarness.PressToolbar(edit);
            AppHarness.CurrentPage<MyAccount>();
            var user = BaseViewModel.Connection.CurrentUser;
            Assert.Equal("Ioana", Field("Users", user.ID, "FirstName"));
            Assert.Equal("+40722333444", Field("Users", user.ID, "Telephone"));
            var company = user.AllCompanies.Single();
            Assert.Equal("Ioana", Field($"Companies/{company.CompanyID}/Contacts", company.RemoteClientID, "FirstName"));
            Assert.Equal("", Field($"Companies/{company.CompanyID}/Contacts", company.RemoteClientID, "LastName"));
        }
    

        [Fact]
        public void SignOutShowsTheLoginPageNowAndAtTheNextStart()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(ApplicationMessages.MyAccountViewModel_Title);
            AppHarness.Tap(AppHarness.CurrentPage<MyAccount>(), ApplicationMessages.Screen_MyAccount_Sign_Out);
            AppHarness.CurrentPage<LoginPage>();
            Assert.Null(Firebase.Auth.FirebaseAuth.Instance.CurrentUser);

            AppHarness.Start(keepSignIn: true);
            AppHarness.CurrentPage<LoginPage>();
        }

        [Fact]
        public void DeleteMyAccountAfterTwoConfirmations()
        {
            var email = AppHarness.RegisterOwner();
            AppHarness.OpenMenu(ApplicationMessages.MyAccountViewModel_Title);
            var account = AppHarness.CurrentPage<MyAccount>();

            AppHarness.Answer(d => d.Cancel);
            AppHarness.Tap(account, ApplicationMessages.Screen_MyAccount_Delete_Account);
            Assert.Same(account, AppHarness.Current);
            Assert.NotNull(Firebase.Auth.FirebaseAuth.Instance.CurrentUser);

            AppHarness.Answer(d => d.Message == ApplicationMessages.Screen_MyAccount_Delete_Account_IrreversibleChanges ? d.Cancel : d.Accept);
            AppHarness.Tap(account, ApplicationMessages.Screen_MyAccount_Delete_Account);
            var login = AppHarness.CurrentPage<LoginPage>();
            AppHarness.Type(login, ApplicationMessages.Screen_ClientPage_EmailPlaceholder, email);
            AppHarness.Type(login, ApplicationMessages.LoginPage_PasswordPlaceholder, "secret1");
            AppHarness.Press(login, ApplicationMessages.LoginPage_LogIn);
            AppHarness.CurrentPage<LoginPage>();
        }
    }
}
