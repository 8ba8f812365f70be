/*
 * Drives the company, licence and employee screens through AppHarness, reading results back from
 * the stores: StoredCompany uses the company store, and Stored reads Firestore directly. Licence
 * tests buy a licence type through BuyLicence and check the refusal dialogs the app shows when a
 * company or employee would exceed it. Text turns a resource key name given in InlineData into its
 * message, so the theories can name expected messages as strings. The last two theories check the
 * Company and holiday validation on model objects alone.
 */
using System;
using System.Linq;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ScheduleUp.Tests
{
    public class BusinessTests
    {
        /// <summary>
        /// Blocks on the store's task until the company is read.
        /// </summary>
        static Company StoredCompany(string id) => DependencyService.Get<ICompanyStore>().GetItemAsync(id).Result;

        [Fact]
        public void TheOwnerEditsTheCompany()
        {
            AppHarness.RegisterOwner();
            // A second start builds a second MainPage; a view model's message is still shown once.
            AppHarness.Start(keepSignIn: true);
            AppHarness.ShownMainPage();
            var page = AppHarness.OpenMenu(MenuItemType.BusinessDescription);
            // The carousel's CurrentView is the card of the company being shown; all lookups are
            // made inside it.
            var card = AppHarness.Find<PanCardView.CarouselView>(page).CurrentView;
            var name = AppHarness.Find<Entry>(card, e => e.Placeholder == ApplicationMessages.Screen_ClientPage_CompanyPlaceholder);
            Assert.True(((View)name.Parent).IsVisible);
            name.Text = "";
            // Toolbar item 0 is the save. With an empty name it is refused with the missing-name
            // message.
            AppHarness.Toolbar(page, 0);
            Assert.Equal(ApplicationMessages.Screen_NewBusinesses_Missing_Company_Name, AppHarness.ShownDialogs().Last().Message);

            AppHarness.Type(card, ApplicationMessages.Screen_ClientPage_CompanyPlaceholder, "Salon Ana");
            AppHarness.Type(card, ApplicationMessages.Screen_ClientPage_TelephonePlaceholder, "0721000111");
            AppHarness.Toolbar(page, 0);
            // The company is read back under the user's MainCompanyID. Its name is kept in
            // CompanyData.FirstName.
            var company = StoredCompany(BaseViewModel.Connection.CurrentUser.MainCompanyID);
            Assert.Equal("Salon Ana", company.CompanyData.FirstName);
            Assert.Equal("0721000111", company.CompanyData.TelephoneNumber);

            // With no main company the view model refuses the save, in one dialog.
            AppHarness.Find<Switch>(AppHarness.Find<PanCardView.CarouselView>(page).CurrentView).IsToggled = false;
            AppHarness.Toolbar(page, 0);
            Assert.Single(AppHarness.ShownDialogs(), d => d.Message == ApplicationMessages.Screen_Businesses_Missing_Main_Company);
        }

        [Fact]
        public void TheOwnerAddsACompanyWithinTheLicenceAndChoosesTheMainOne()
        {
            AppHarness.RegisterOwner();
            var user = BaseViewModel.Connection.CurrentUser;
            var first = user.MainCompanyID;
            // A fresh owner's trial allows one company, so the add button only shows the
            // company-licence message.
            AppHarness.Fab(AppHarness.OpenMenu(MenuItemType.BusinessDescription));
            Assert.Equal(ApplicationMessages.Screen_Services_CompanyLicenseExceeded, AppHarness.ShownDialogs().Last().Message);

            // A Corporate licence, bought through My subscription, is for two companies.
            AppHarness.BuyLicence(ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCorporationType);
            AppHarness.Fab(AppHarness.OpenMenu(MenuItemType.BusinessDescription));
            var page = AppHarness.CurrentPage<NewBusinessPage>();
            AppHarness.Type(page, ApplicationMessages.Screen_ClientPage_CompanyPlaceholder, "Second shop");
            // The telephone of a new company is typed into the page's first Editor, not into an
            // Entry.
            AppHarness.Find<Editor>(page).Text = "0721000222";
            AppHarness.Type(page, ApplicationMessages.Screen_ClientPage_AddressLine1Placeholder, "Main street 2");
            AppHarness.Toolbar(page, 0);
            // Saving the new company makes it the main one, so MainCompanyID changes.
            var second = user.MainCompanyID;
            Assert.NotEqual(first, second);
            Assert.Equal("Second shop", StoredCompany(second).CompanyData.FirstName);

            var business = AppHarness.OpenMenu(MenuItemType.BusinessDescription);
            var list = ((BusinessPage)business).ViewModel.Businesses;
            Assert.Equal(2, list.Count);
            var cards = AppHarness.Find<PanCardView.CarouselView>(business);
            // Selecting the first company's card by its index in the list, then toggling its
            // switch and saving, makes it the main company again.
            cards.SelectedIndex = list.IndexOf(list.Single(c => c.Id == first));
            AppHarness.Find<Switch>(cards.CurrentView).IsToggled = true;
            AppHarness.Toolbar(business, 0);
            Assert.Equal(first, user.MainCompanyID);
            Assert.True(StoredCompany(first).IsMainCompany);
        }

        [Fact]
        public void TheOwnerInvitesAnEmployeeWithinTheLicence()
        {
            AppHarness.RegisterOwner();
            var shared = Share.Requests.Count;
            var code = AppHarness.InviteEmployee();
            // Inviting shares exactly one request, and its link carries the code as inviteId.
            Assert.Equal(shared + 1, Share.Requests.Count);
            Assert.Contains("inviteId=" + code, AppHarness.InviteLink());
            var invite = DependencyService.Get<ICompanyStore>().GetInvite(code).Result;
            Assert.Equal(BaseViewModel.Connection.CurrentUser.MainCompanyID, invite.CompanyId);
            // An invite expires 48 hours after creation. The lower bound of 47.9 hours leaves six
            // minutes for the test's own run.
            Assert.InRange(invite.InviteExpiryDate, DateTime.Now.AddHours(47.9), DateTime.Now.AddHours(48));

            // A licence for a single user leaves no room for an employee.
            AppHarness.BuyLicence(ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseUserType);
            AppHarness.Fab(AppHarness.OpenMenu(MenuItemType.Employee));
            Assert.Equal(ApplicationMessages.Screen_Services_EmployeeLicenseExceeded, AppHarness.ShownDialogs().Last().Message);
            // With a single-user licence the refused invite shares nothing more.
            Assert.Equal(shared + 1, Share.Requests.Count);
        }

        [Fact]
        public void ASecondUserJoinsWithTheCodeAndTheOwnerSeesThem()
        {
            var owner = AppHarness.RegisterOwner();
            var company = BaseViewModel.Connection.CurrentUser.MainCompanyID;
            var expired = AppHarness.InviteEmployee();
            // Expires the first invite by writing an InviteExpiryDate a minute in the past
            // straight to its Firestore document.
            var batch = FirebaseFirestore.Instance.Batch();
            batch.Update(FirebaseFirestore.Instance.Collection("Invites").Document(expired),
                new Android.Runtime.JavaDictionary<string, Java.Lang.Object> { { "InviteExpiryDate", DateTime.Now.AddMinutes(-1).toJavaDate() } });
            batch.Commit();
            var code = AppHarness.InviteEmployee();

            // A new user opens the app with the invite link and signs up: a trial, whose one company is their own,
            // yet the link leads to joining, with the code filled in.
            var employee = AppHarness.RegisterOwner("employee", link: AppHarness.InviteLink());
            var page = AppHarness.CurrentPage<NewBusinessPage>();
            Assert.Equal(code, page.ViewModel.NewBusiness.CompanyData.InviteCode);
            int Refusals() => AppHarness.ShownDialogs().Count(d => d.Message == ApplicationMessages.Screen_NewBusinesses_InvalidInvitationCode);
            // Each code typed is checked once the main thread runs. An unknown code and the
            // expired one give two refusals, and saving with the expired code gives a third.
            AppHarness.Type(page, ApplicationMessages.Screen_ClientPage_InvitePlaceholder, "abcdefghij0123456789");
            AppHarness.Run();
            AppHarness.Type(page, ApplicationMessages.Screen_ClientPage_InvitePlaceholder, expired);
            AppHarness.Run();
            Assert.Equal(2, Refusals());
            AppHarness.Toolbar(page, 0);
            Assert.Equal(3, Refusals());
            AppHarness.Type(page, ApplicationMessages.Screen_ClientPage_InvitePlaceholder, code);
            AppHarness.Run();
            AppHarness.Toolbar(page, 0);
            // With the valid code saved, the new user's main company is the owner's.
            Assert.Equal(company, BaseViewModel.Connection.CurrentUser.MainCompanyID);

            // A start without keepSignIn forgets the employee's sign-in. The owner signs in again
            // with RegisterOwner's default password.
            AppHarness.Start();
            AppHarness.SignIn(owner, "secret1");
            AppHarness.ShownMainPage();
            var employees = (EmployeePage)AppHarness.OpenMenu(MenuItemType.Employee);
            Assert.Contains(employees.ViewModel.PersonsGrouped.SelectMany(g => g), e => e.Email == employee);
        }

        /// <summary>
        /// Reads the static property of that name from AppResources by reflection, so InlineData
        /// keys must match property names exactly.
        /// </summary>
        static string Text(string key) => (string)typeof(ScheduleUp.Resources.i18n.AppResources).GetProperty(key).GetValue(null);

        /// <summary>
        /// Searches every group and requires exactly one contact with this e-mail.
        /// </summary>
        static Client Employee(EmployeePage page, string email) => page.ViewModel.PersonsGrouped.SelectMany(g => g).Single(e => e.Email == email);

        /// <summary>
        /// Reads the contact document under the main company's Contacts in Firestore, bypassing the
        /// view model, and converts it to a Client.
        /// </summary>
        static Client Stored(Client employee) => ((Firebase.Firestore.DocumentSnapshot)Android.Gms.Tasks.TasksClass.Await(Firebase.Firestore.FirebaseFirestore.Instance
            .Collection("Companies").Document(BaseViewModel.Connection.CurrentUser.MainCompanyID).Collection("Contacts").Document(employee.Id).Get())).toClient();

        [Fact]
        public void TheOwnerBlocksUnblocksAndRemovesAnEmployeeAndPicksACalendar()
        {
            var (_, email) = AppHarness.OwnerWithEmployee();
            var page = (EmployeePage)AppHarness.OpenMenu(MenuItemType.Employee);
            // The irreversible-changes dialog is answered with Cancel and every other dialog with
            // Accept. Saving with nothing selected is refused.
            AppHarness.Answer(d => d.Message == ApplicationMessages.Screen_MyAccount_Delete_Account_IrreversibleChanges ? d.Cancel : d.Accept);
            AppHarness.Toolbar(page, 0);
            Assert.Equal(ApplicationMessages.Screen_Employee_Delete_No_Item_Selected, AppHarness.ShownDialogs().Last().Message);
            var list = AppHarness.Find<CollectionView>(page);

            // Toolbar item 0 toggles the block of the selected employee: the first save blocks and
            // the second unblocks, as the stored record shows.
            AppHarness.Tap(list, Employee(page, email));
            AppHarness.Toolbar(page, 0);
            Assert.True(Stored(Employee(page, email)).BlockEmployeeAccess);
            AppHarness.Tap(list, Employee(page, email));
            AppHarness.Toolbar(page, 0);
            Assert.False(Stored(Employee(page, email)).BlockEmployeeAccess);

            AppHarness.OpenMenu(MenuItemType.Appointments);
            // The Frame in the week page's title view opens EmployeePage as a picker. Tapping an
            // employee there makes them the SelectedEmployee.
            AppHarness.TapView(AppHarness.Find<Frame>(NavigationPage.GetTitleView(AppHarness.TopPage<AppointmentsPage>())));
            var picker = AppHarness.CurrentPage<EmployeePage>();
            AppHarness.Tap(AppHarness.Find<CollectionView>(picker), Employee(picker, email));
            Assert.Equal(email, BaseViewModel.SelectedEmployee.Email);

            page = (EmployeePage)AppHarness.OpenMenu(MenuItemType.Employee);
            var employee = Employee(page, email);
            AppHarness.Tap(AppHarness.Find<CollectionView>(page), employee);
            // Toolbar item 1 removes the employee. The record is marked EmployeeLeft, and the
            // selection, which was that employee, is cleared.
            AppHarness.Toolbar(page, 1);
            Assert.True(Stored(employee).EmployeeLeft);
            Assert.Null(BaseViewModel.SelectedEmployee);
        }

        [Fact]
        public void TheOwnerRecordsAnEmployeesHoliday()
        {
            var (_, email) = AppHarness.OwnerWithEmployee();
            var clients = (ClientsPage)AppHarness.OpenMenu(MenuItemType.Clients);
            AppHarness.Tap(AppHarness.Find<CollectionView>(clients), clients.ViewModel.PersonsGrouped.SelectMany(g => g).Single(c => c.Email == email));
            var detail = AppHarness.TopPage<ClientDetailPage>();
            // The detail page's last tab holds the holidays, and its add button opens
            // HolidayDetailPage.
            detail.CurrentPage = detail.Children.Last();
            AppHarness.Run();
            AppHarness.Fab(detail);
            var holiday = AppHarness.CurrentPage<HolidayDetailPage>();
            var dates = AppHarness.Descendants(holiday).OfType<DatePicker>().ToList();
            var start = DateTime.Today.AddDays(3);
            dates[0].Date = start;
            // An end one day before the start is refused with the invalid-holiday-date message.
            dates[1].Date = start.AddDays(-1);
            AppHarness.Toolbar(holiday, 0);
            Assert.Equal(ApplicationMessages.Screen_AppointmentDetail_Invalid_Date_For_Holiday, AppHarness.ShownDialogs().Last().Message);

            dates[1].Date = start.AddDays(2);
            AppHarness.Toolbar(holiday, 0);
            Assert.Same(detail, AppHarness.TopPage<ClientDetailPage>());
            var recorded = ((ClientDetailViewModel)detail.BindingContext).HolidaysGrouped.SelectMany(g => g).Single();
            Assert.Equal(start, recorded.AppointmentDate.Date);
            // A holiday from today plus 3 to today plus 5 is recorded with Price "3", counting
            // both end days.
            Assert.Equal("3", recorded.Price);
        }

        [Fact]
        public void OverTheEmployeeLicenceOthersAreBlockedAndNoneCanBeUnblockedOrInvited()
        {
            var (_, email) = AppHarness.OwnerWithEmployee();
            // Buying a single-user licence leaves the existing employee blocked, and unblocking is
            // not offered.
            AppHarness.BuyLicence(ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseUserType);
            var page = (EmployeePage)AppHarness.OpenMenu(MenuItemType.Employee);
            var employee = Employee(page, email);
            Assert.True(Stored(employee).BlockEmployeeAccess);
            Assert.False(page.ViewModel.CanUnBlockEmployees());
            AppHarness.Tap(AppHarness.Find<CollectionView>(page), employee);
            AppHarness.Toolbar(page, 0);
            // Unblocking and inviting are each refused with their own licence message.
            Assert.Equal(ApplicationMessages.Screen_Employee_EmployeeNumberExceeded, AppHarness.ShownDialogs().Last().Message);
            AppHarness.Fab(page);
            Assert.Equal(ApplicationMessages.Screen_Services_EmployeeLicenseExceeded, AppHarness.ShownDialogs().Last().Message);

            // A Company licence is for two users.
            AppHarness.BuyLicence(ApplicationMessages.Screen_MyAccount_ExtendLicenseLicenseCompanyType);
            Assert.True(page.ViewModel.CanUnBlockEmployees());
        }

        [Theory]
        [InlineData("Shop", "0721", "Street", "USD", null)]
        [InlineData("", "0721", "Street", "USD", "Screen_NewBusinesses_Missing_Company_Name")]
        [InlineData("Shop", "", "Street", "USD", "Screen_NewBusinesses_Missing_Company_Telephone")]
        [InlineData("Shop", "0721", "", "USD", "Screen_NewBusinesses_Missing_Company_Address")]
        [InlineData("Shop", "+40 721", "Street", "USD", "Screen_NewBusinesses_Title_Missing_Company_Wrong_Telephone_Number")]
        [InlineData("Shop", "0721", "Street", "", "Screen_NewBusinesses_Missing_Company_Currency")]
        public void CompanyValidateNamesTheFirstMissingOrWrongField(string name, string phone, string address, string currency, string message)
        {
            // Validate returns a pair: Key is true on success, and Value holds the message, or an
            // empty string when nothing is wrong. Each row leaves one field empty or wrong.
            var company = new Company { CompanyData = new Client { Type = ClientType.Company, FirstName = name, TelephoneNumber = phone, Address = address }, Currency = currency };
            var result = company.Validate().Result;
            Assert.Equal(message == null, result.Key);
            Assert.Equal(message == null ? string.Empty : Text(message), result.Value);
        }

        [Theory]
        [InlineData(1, 1, null)]
        [InlineData(1, 31, null)]
        [InlineData(1, 32, "Screen_AppointmentDetail_Invalid_HolidayLength")]
        [InlineData(5, 4, "Screen_AppointmentDetail_Invalid_Date_For_Holiday")]
        [InlineData(-45, -40, "Screen_Holiday_LimitDateExceeded")]
        public void AHolidayEndsAfterItStartsLastsAtMost30DaysAndIsNotOlderThanAMonth(int startDay, int endDay, string message)
        {
            // Offsets are days from today. 1 to 31, a 30-day difference, passes; 1 to 32 is too
            // long; 5 to 4 ends before it starts; and -45 to -40 is older than allowed.
            var holiday = new Appointment { IsHoliday = true, AppointmentDate = DateTime.Today.AddDays(startDay), HolidayEndDate = DateTime.Today.AddDays(endDay) };
            // Blocks on the validation task and keeps only the message texts, so a valid holiday
            // gives an empty sequence.
            var errors = new HolidayDetailViewModel(holiday, true).ValidateModel(true).Result.Select(e => e.MessageText);
            Assert.Equal(message == null ? new string[0] : new[] { Text(message) }, errors);
        }
    }
}
