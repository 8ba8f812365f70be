/*
 * These tests drive the account, help and about screens the way a user would, through AppHarness.
 * Every test first registers an owner, then opens a menu section, taps table cells, types into
 * entries and presses toolbar items. Dialog answers are set with Answer before the tap that raises
 * the dialog. Outcomes are checked in what Firestore holds, the dialogs shown, the stored
 * preferences and the addresses, mail, browser and launcher calls the app made. Each helper call
 * runs the main thread, so the next line sees the page that resulted.
 */
using System.Collections;
using System.Collections.Generic;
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
        /// <summary>
        /// Reads one document synchronously and returns a field as text, or null when the stored
        /// value is null; numbers come back as their decimal text, as the DefaultLanguage check
        /// below relies on.
        /// </summary>
        private static string Field(string collection, string id, string name) =>
            ((DocumentSnapshot)TasksClass.Await(FirebaseFirestore.Instance.Collection(collection).Document(id).Get())).Data[name]?.ToString();

        [Fact]
        public void EditMyProfileSavesTheUserAndItsCompanyRecord()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.MyAccount);
            AppHarness.TapCell(AppHarness.CurrentPage<MyAccount>(), ApplicationMessages.Screen_MyAccount_Edit);
            var edit = AppHarness.CurrentPage<EditAccountInfo>();

            // Clearing both names must block the save: the missing-name dialog is shown and the
            // edit page stays on screen.
            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_FirstNamePlaceholder, "");
            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_LasttNamePlaceholder, "");
            AppHarness.Toolbar(edit, 0);
            Assert.Equal(ApplicationMessages.ClientBaseViewModel_MissingClientName, AppHarness.ShownDialogs().Last().Message);
            Assert.Same(edit, AppHarness.Current);

            // With a first name set, "0722-333" is still refused, so the save fails on the
            // telephone check instead.
            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_FirstNamePlaceholder, "Ioana");
            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_TelephonePlaceholder, "0722-333");
            AppHarness.Toolbar(edit, 0);
            Assert.Equal(ApplicationMessages.ClientBaseViewModel_MissingTelephoneName, AppHarness.ShownDialogs().Last().Message);

            // A full international number passes every check; the save returns to MyAccount, which
            // CurrentPage expects.
            AppHarness.Type(edit, ApplicationMessages.Screen_ClientPage_TelephonePlaceholder, "+40722333444");
            AppHarness.Toolbar(edit, 0);
            AppHarness.CurrentPage<MyAccount>();
            var user = BaseViewModel.Connection.CurrentUser;
            Assert.Equal("Ioana", Field("Users", user.ID, "FirstName"));
            Assert.Equal("+40722333444", Field("Users", user.ID, "Telephone"));
            // Single also asserts the owner is linked to exactly one company. That company's
            // Contacts record mirrors the edited names, with LastName kept empty as it was cleared
            // above.
            var company = user.AllCompanies.Single();
            Assert.Equal("Ioana", Field($"Companies/{company.CompanyID}/Contacts", company.RemoteClientID, "FirstName"));
            Assert.Equal("", Field($"Companies/{company.CompanyID}/Contacts", company.RemoteClientID, "LastName"));

            // A linked company that no longer holds the user's record is passed over; the user is still saved.
            TasksClass.Await(FirebaseFirestore.Instance.Collection($"Companies/{company.CompanyID}/Contacts").Document(company.RemoteClientID).Delete());
            // The record deleted just above is that company's copy; this edit sets only the last
            // name and checks that Users was still written.
            AppHarness.TapCell(AppHarness.CurrentPage<MyAccount>(), ApplicationMessages.Screen_MyAccount_Edit);
            AppHarness.Type(AppHarness.CurrentPage<EditAccountInfo>(), ApplicationMessages.Screen_ClientPage_LasttNamePlaceholder, "Pop");
            AppHarness.Toolbar(AppHarness.Current, 0);
            AppHarness.CurrentPage<MyAccount>();
            Assert.Equal("Pop", Field("Users", user.ID, "LastName"));
        }

        /// <summary>
        /// Signing out clears the Firebase user and shows LoginPage at once.
        /// </summary>
        [Fact]
        public void SignOutShowsTheLoginPageNowAndAtTheNextStart()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.MyAccount);
            AppHarness.TapCell(AppHarness.CurrentPage<MyAccount>(), ApplicationMessages.Screen_MyAccount_Sign_Out);
            AppHarness.CurrentPage<LoginPage>();
            Assert.Null(Firebase.Auth.FirebaseAuth.Instance.CurrentUser);

            // Even when the restart keeps sign-in state, LoginPage comes back, since no user is
            // left to restore.
            AppHarness.Start(keepSignIn: true);
            AppHarness.CurrentPage<LoginPage>();
        }

        [Fact]
        public void DeleteMyAccountAfterTwoConfirmations()
        {
            var email = AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.MyAccount);
            var account = AppHarness.CurrentPage<MyAccount>();

            // Cancelling the first confirmation leaves everything as it was: the page stays and
            // the user is still signed in.
            AppHarness.Answer(d => d.Cancel);
            AppHarness.TapCell(account, ApplicationMessages.Screen_MyAccount_Delete_Account);
            Assert.Same(account, AppHarness.Current);
            Assert.NotNull(Firebase.Auth.FirebaseAuth.Instance.CurrentUser);

            // Answers Cancel only to the dialog carrying the irreversible-changes message and
            // Accept to any other; with these answers the account is removed and LoginPage
            // appears.
            AppHarness.Answer(d => d.Message == ApplicationMessages.Screen_MyAccount_Delete_Account_IrreversibleChanges ? d.Cancel : d.Accept);
            AppHarness.TapCell(account, ApplicationMessages.Screen_MyAccount_Delete_Account);
            var login = AppHarness.CurrentPage<LoginPage>();
            AppHarness.Type(login, ApplicationMessages.Screen_ClientPage_EmailPlaceholder, email);
            AppHarness.Type(login, ApplicationMessages.LoginPage_PasswordPlaceholder, "secret1");
            // Signing in again with the same e-mail and password must fail. NoSuchUser("") gives
            // the message's fixed part, hence StartsWith.
            AppHarness.Press(login, ApplicationMessages.LoginPage_LogIn);
            AppHarness.CurrentPage<LoginPage>();
            Assert.StartsWith(ApplicationMessages.Authentication_NoSuchUser(""), AppHarness.ShownDialogs().Last().Message);
            // The deletion leaves exactly one UsersToDelete document for this e-mail.
            Assert.Single(AppHarness.Documents("UsersToDelete", "Email", email));
        }

        [Fact]
        public void ChangeTheLanguageChangesTheTextsAndIsKeptForTheNextStart()
        {
            // The finally block puts the stored language back to English so that later tests start
            // in English whatever this one does.
            try
            {
                AppHarness.RegisterOwner();
                var english = ApplicationMessages.MyAccountViewModel_Title;
                AppHarness.OpenMenu(MenuItemType.MyAccount);
                AppHarness.TapCell(AppHarness.CurrentPage<MyAccount>(), ApplicationMessages.Screen_MyAccount_SelectLanguage);
                var select = AppHarness.CurrentPage<SelectLanguage>();

                // Refusing the confirmation keeps English selected.
                AppHarness.Answer(d => d.Cancel);
                AppHarness.TapCell(select, "German");
                Assert.Equal(LanguageType.English, ApplicationMessages.SelectedLanguage);

                // Accepting switches the selection; the title text is read again and must differ
                // from the English one.
                AppHarness.Answer(d => d.Accept);
                AppHarness.TapCell(select, "German");
                Assert.Equal(LanguageType.German, ApplicationMessages.SelectedLanguage);
                var german = ApplicationMessages.MyAccountViewModel_Title;
                Assert.NotEqual(english, german);
                // Reopening the section builds MyAccount afresh, so its title uses the new
                // language.
                AppHarness.OpenMenu(MenuItemType.MyAccount);
                Assert.Equal(german, AppHarness.CurrentPage<MyAccount>().Title);
                // The choice is stored as the enum's integer under ApplicationLanguage; -1 would
                // mean nothing was stored.
                Assert.Equal((int)LanguageType.German, Xamarin.Essentials.Preferences.Get("ApplicationLanguage", -1));
                // The account keeps the choice: it is saved before the app reloads its pages.
                AppHarness.WaitFor(() => Field("Users", BaseViewModel.Connection.CurrentUser.ID, "DefaultLanguage") == ((int)LanguageType.German).ToString(), "the user's DefaultLanguage");

                // After a restart the choice can be switched back, and both the selection and the
                // stored preference follow it.
                AppHarness.Start(keepSignIn: true);
                AppHarness.OpenMenu(MenuItemType.MyAccount);
                AppHarness.TapCell(AppHarness.CurrentPage<MyAccount>(), ApplicationMessages.Screen_MyAccount_SelectLanguage);
                AppHarness.TapCell(AppHarness.CurrentPage<SelectLanguage>(), "English");
                Assert.Equal(LanguageType.English, ApplicationMessages.SelectedLanguage);
                Assert.Equal((int)LanguageType.English, Xamarin.Essentials.Preferences.Get("ApplicationLanguage", -1));
            }
            finally
            {
                Xamarin.Essentials.Preferences.Set("ApplicationLanguage", (int)LanguageType.English);
            }
        }

        [Fact]
        public void ReadHelpAndWatchItsVideo()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.Help);
            // The help list's ItemsSource holds HelpCategory items; the account topic is picked by
            // its description.
            var topics = AppHarness.Find<ListView>(AppHarness.CurrentPage<Help>());
            var account = ((IEnumerable<HelpCategory>)topics.ItemsSource).Single(c => c.Description == ApplicationMessages.Help_Account);
            // Tapping the topic's row opens its details.
            AppHarness.TapRow(topics, account);
            Assert.True(account.AreDetailsVisible);

            // The subtopics sit in a nested ListView inside the topic's own cell, found at the
            // topic's index among the templated rows.
            var row = (ViewCell)((ITemplatedItemsView<Cell>)topics).TemplatedItems[((IList)topics.ItemsSource).IndexOf(account)];
            var signOut = account.SubCategories.Single(c => c.SubCategoryDescription == ApplicationMessages.Help_Account_Disconect);
            AppHarness.TapRow(AppHarness.Find<ListView>(row), signOut);
            var item = AppHarness.CurrentPage<HelpSubItem>();
            Assert.Equal(ApplicationMessages.Help_Account_Disconect, item.Title);
            // The subtopic page lists items whose first summary names the sign-out action.
            Assert.Equal(ApplicationMessages.Screen_MyAccount_Sign_Out, ((IEnumerable<SubCategoryItem>)AppHarness.Find<ListView>(item).ItemsSource).First().Summary);

            // Tapping the YouTube label opens the video through Device.OpenUri, which
            // Screen.OpenedUris records.
            var youtube = AppHarness.Find<Label>(item, l => l.Text == ApplicationMessages.Help_ViewOnYoutube);
            ((TapGestureRecognizer)youtube.GestureRecognizers[0]).SendTapped(youtube);
            Assert.Equal("https://www.youtube.com/watch?v=bD6ujzFSovI", Screen.OpenedUris.Last().OriginalString);
        }

        [Fact]
        public void AboutOpensMailWebsiteRatingAndTheThirdPartyList()
        {
            AppHarness.RegisterOwner();
            AppHarness.OpenMenu(MenuItemType.About);
            var about = AppHarness.CurrentPage<About>();
            // The app version appears as a label inside the About table.
            Assert.NotNull(AppHarness.FindInTable<Label>(about, l => l.Text == Xamarin.Essentials.AppInfo.VersionString));

            AppHarness.TapCell(about, ApplicationMessages.Screen_About_Contact);
            // Contact composes a mail to the contact address whose subject includes the user's ID.
            var mail = Xamarin.Essentials.Email.Composed.Last();
            Assert.Equal(new[] { BaseViewModel.ContactEmailAddress }, mail.To);
            Assert.Contains(BaseViewModel.Connection.CurrentUser.ID, mail.Subject);
            AppHarness.TapCell(about, ApplicationMessages.Screen_About_AccessWebsite);
            Assert.Equal(BaseViewModel.WebsiteURL, Xamarin.Essentials.Browser.Opened.Last());
            AppHarness.TapCell(about, ApplicationMessages.Screen_About_Review);
            // Review opens the store page built from AppIdInStore.
            Assert.Equal("market://details?id=" + BaseViewModel.AppIdInStore, Screen.OpenedUris.Last().OriginalString);

            AppHarness.TapCell(about, ApplicationMessages.Screen_ThirdPartySoftware_Title);
            var list = AppHarness.Find<CollectionView>(AppHarness.CurrentPage<ThirdPartySoftware>());
            var first = ((IEnumerable<string>)list.ItemsSource).First();
            // The item view is built from the template by hand, since nothing renders the
            // collection's items; binding the first entry gives the label its tappable span.
            var link = (Label)list.ItemTemplate.CreateContent();
            link.BindingContext = first;
            ((TapGestureRecognizer)link.FormattedText.Spans[0].GestureRecognizers[0]).Command.Execute(null);
            // Runs the main thread so the work started by the span's command completes before
            // Launcher.Opened is checked.
            AppHarness.Run();
            Assert.Equal(first, Xamarin.Essentials.Launcher.Opened.Last());
        }
    }
}
