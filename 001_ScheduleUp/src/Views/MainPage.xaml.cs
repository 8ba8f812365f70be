/*
 * Acts as the app's master-detail shell, with a MenuPage as master and one navigation page as
 * detail. The constructor registers HandleError as the shared error handler and picks the first
 * detail page from the requested menu item type. For AddCompanyToStartTheApp it first creates a
 * default company for the current user and refreshes that user's menu. Detail pages are cached by
 * menu id, and NavigateFromMenu builds a page the first time its id is requested and reuses it
 * afterwards.
 */
using ScheduleUp.Models;
using ScheduleUp.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Keyed by the integer value of MenuItemType; a cached page keeps its navigation stack and
        /// state when the user switches away and back.
        /// </summary>
        Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();

        public MainPage(MenuItemType TargetPage)
        {
            // The handler is static, so each MainPage built replaces the one before; otherwise
            // every earlier MainPage would show the same error dialog once more.
            ViewModels.BaseViewModel.MessageProcessorEventHandler = HandleError;

            InitializeComponent();

            var masterPage = new MenuPage();
            Master = masterPage;

            NavigationPage mainPage = null;

            switch (TargetPage)
            {
                // Cached under the Appointments key, so NavigateFromMenu reuses this page instead
                // of building another.
                case MenuItemType.Appointments:
                    mainPage = new NavigationPage(new AppointmentsPage());
                    if (!MenuPages.ContainsKey((int)TargetPage))
                        MenuPages.Add((int)TargetPage, mainPage);
                    break;

                case MenuItemType.Clients:
                    mainPage = new NavigationPage(new ClientsPage());
                    if (!MenuPages.ContainsKey((int)TargetPage))
                    {
                        MenuPages.Add((int)TargetPage, mainPage);
                        // Marks Clients in the menu only when the page was newly cached, which is
                        // always the case in a fresh constructor.
                        masterPage.ForceMenuSelection(MenuItemType.Clients);
                    }
                    break;

                // Cached under ExternalInvite while the menu shows BusinessDescription, so
                // choosing BusinessDescription later builds a separate BusinessPage through
                // NavigateFromMenu.
                case MenuItemType.ExternalInvite:
                    mainPage = new NavigationPage(new NewBusinessPage(IsSaveVisible: false));
                    if (!MenuPages.ContainsKey((int)TargetPage))
                    {
                        MenuPages.Add((int)TargetPage, mainPage);
                        masterPage.ForceMenuSelection(MenuItemType.BusinessDescription);
                    }
                    break;

                case MenuItemType.AddCompanyToStartTheApp:
                    // The default company's name is built from the current user's display name;
                    // currency, address and phone come from resource defaults.
                    Company newBusiness = new Company() { CompanyData = new Client() { Type = ClientType.Company } };
                    newBusiness.CompanyData.FirstName = string.Format(ApplicationMessages.Screen_NewBusinesses_MyCompany, ViewModels.BaseViewModel.Connection.CurrentUser.DisplayName);
                    newBusiness.Owner = ViewModels.BaseViewModel.Connection.CurrentUser.ID;
                    newBusiness.Currency = ApplicationMessages.DefaultCurrency;
                    newBusiness.CompanyData.Address = ApplicationMessages.DefaultAddress;
                    newBusiness.CompanyData.TelephoneNumber = ApplicationMessages.DefaultTelephone;

                    // internally we write in the table to add a company for a user... that will automatically be reflected aftwrwards.
                    _ = Task.Run(() => DependencyService.Get<IUserStore>().AddNewCompanyAndLinkItToTheUserCompanyAsync(ViewModels.BaseViewModel.Connection.CurrentUser, newBusiness, new List<Company>())).Result;

                    // Update local app
                    ViewModels.BaseViewModel.Connection.CurrentUser.RefreshMenuItems();

                    // With a pending invite the user sees the new-business form, as for
                    // ExternalInvite; otherwise the menu is refreshed again and appointments are
                    // shown. Both pages are cached under AddCompanyToStartTheApp, an id
                    // NavigateFromMenu never builds, so choosing Appointments later creates a new
                    // AppointmentsPage.
                    if (ViewModels.BaseViewModel.InviteId != null)
                    {
                        mainPage = new NavigationPage(new NewBusinessPage(IsSaveVisible: false));

                        if (!MenuPages.ContainsKey((int)TargetPage))
                        {
                            MenuPages.Add((int)TargetPage, mainPage);
                            masterPage.ForceMenuSelection(MenuItemType.BusinessDescription);
                        }
                    }
                    else
                    {
                        ViewModels.BaseViewModel.Connection.CurrentUser.RefreshMenuItems();

                        mainPage = new NavigationPage(new AppointmentsPage());

                        if (!MenuPages.ContainsKey((int)TargetPage))
                        {
                            MenuPages.Add((int)TargetPage, mainPage);
                        }
                    }

                    break;
            }

            Detail = mainPage;
            // Keeps the master menu beside the detail page in landscape; in portrait it is shown
            // by setting IsPresented.
            MasterBehavior = MasterBehavior.SplitOnLandscape;
        }

        /// <summary>
        /// The sender carries the message items to show, and this page is passed as the view that
        /// hosts the dialog.
        /// </summary>
        public void HandleError(object sender, System.EventArgs e)
        {
            // Display the alert asking for more information
            BaseViews.Helper.DisplayDialogInfo(View: this, MessageItems: sender);
        }

        /// <summary>
        /// The id is an integer MenuItemType value; each page is built only the first time its id
        /// is requested.
        /// </summary>
        public async Task NavigateFromMenu(int id)
        {
            // An id missing from this switch adds nothing, so the MenuPages lookup below throws
            // KeyNotFoundException unless the constructor already cached that id.
            if (!MenuPages.ContainsKey(id))
            {
                switch (id)
                {
                    case (int)MenuItemType.Appointments:
                        MenuPages.Add(id, new NavigationPage(new AppointmentsPage()));
                        break;
                    case (int)MenuItemType.AppointmentsPerMonth:
                        MenuPages.Add(id, new NavigationPage(new AppointmentsMonthPage()));
                        break;
                    case (int)MenuItemType.MyAccount:
                        MenuPages.Add(id, new NavigationPage(new MyAccount()));
                        break;
                    case (int)MenuItemType.BusinessDescription:
                        MenuPages.Add(id, new NavigationPage(new BusinessPage()));
                        break;
                    case (int)MenuItemType.Clients:
                        MenuPages.Add(id, new NavigationPage(new ClientsPage()));
                        break;
                    case (int)MenuItemType.Services:
                        MenuPages.Add(id, new NavigationPage(new ServicesPage()));
                        break;
                    case (int)MenuItemType.Messages:
                        MenuPages.Add(id, new NavigationPage(new MessagesPage()));
                        break;
                    case (int)MenuItemType.Employee:
                        MenuPages.Add(id, new NavigationPage(new EmployeePage()));
                        break;
                    case (int)MenuItemType.About:
                        MenuPages.Add(id, new NavigationPage(new About()));
                        break;
                    case (int)MenuItemType.Subscription:
                        MenuPages.Add(id, new NavigationPage(new MySubscription()));
                        break;
                    case (int)MenuItemType.Help:
                        MenuPages.Add(id, new NavigationPage(new Help()));
                        break;
                }
            }

            var newPage = MenuPages[id];

            // Selecting the page already shown changes nothing, and the menu is not closed in that
            // case.
            if (newPage != null && Detail != newPage)
            {
                Detail = newPage;

                // On Android the code waits 100 ms after swapping the detail before closing the
                // menu; other platforms close it at once.
                if (Device.RuntimePlatform == Device.Android)
                    await Task.Delay(100);

                // Setting IsPresented to false hides the master menu so the new detail page is
                // visible.
                IsPresented = false;
            }
        }
    }
}
