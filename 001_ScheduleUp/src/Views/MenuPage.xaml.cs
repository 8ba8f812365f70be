/*
 * Builds and maintains the side navigation menu of the app's MainPage. The constructor registers
 * UserDataChanged as the static menu-update callback, asks the current user to refresh, binds the
 * resulting list and hooks selection to MainPage navigation by menu Id. UserDataChanged rebuilds
 * the list from whether the user has companies and the bool passed as sender, then reselects the
 * entry with the same Id. ForceMenuSelection lets other code select an entry, which then navigates
 * through the same selection handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.ViewModels;
using ScheduleUp.Images;

namespace ScheduleUp.Views
{
    /// <summary>
    /// Menu page.
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class MenuPage : ContentPage
    {
        #region "Class variables"
    
        /// <summary>
        /// List of menus
        /// </summary>
        List<HomeMenuItem> menuItems;
        #endregion

        /// <summary>
        /// Public constructor
        /// </summary>
        public MenuPage()
        {
            InitializeComponent();
            // Assigned, not added: the menu of an earlier MainPage stops rebuilding on the static
            // event and can be freed.
            AuthenticatedUser.UpdateMenuItem = UserDataChanged;
            BaseViewModel.Connection.CurrentUser.RefreshMenuItems();
            // menuItems is assigned only in UserDataChanged, so this line and the next rely on
            // that handler having built the list by now; otherwise menuItems is null and indexing
            // it throws.
            ListViewMenu.ItemsSource = menuItems;
            // Selecting before the SelectionChanged handler is attached keeps this initial pick
            // from triggering navigation.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.SelectionChanged += async (sender, e) =>
            {
                var item = e.CurrentSelection.FirstOrDefault() as HomeMenuItem;
                if (item == null)
                    return;
                // RootPage is null while Application.Current.MainPage is some other page type, and
                // then the selection changes without navigating.
                if (RootPage != null)
                {
                    // Menu entries map to pages by the numeric value of their MenuItemType.
                    await RootPage.NavigateFromMenu((int) item.Id);
                }
            };
            this.BindingContext = new MenuPageViewModel();
        }

        /// <summary>
        /// Forces menu selection.
        /// </summary>
        /// <param name="newMenu">Menu to select.</param>
        public void ForceMenuSelection(MenuItemType newMenu)
        {
            // Matching by Id rather than by instance matters because UserDataChanged replaces the
            // list with new objects. An Id not in the current list, such as Employee in the
            // no-client menu, leaves the selection unchanged.
            var item = menuItems.Where(m => m.Id == newMenu).FirstOrDefault();
            if (item != null)
            {
                // On the CollectionView this raises SelectionChanged, so the constructor's handler
                // navigates to the entry.
                ListViewMenu.SelectedItem = item;
            }
        }

        /// <summary>
        /// Gets the root page.
        /// </summary>
        public static MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        /// <summary>
        /// Manages if user data changed.
        /// </summary>
        /// <param name="sender">Sender Object.</param>
        /// <param name="e">Event Arguments.</param>
        private void UserDataChanged(object sender, EventArgs e)
        {
            // The sender carries the has-clients flag as a boxed bool, and any other sender makes
            // this cast throw.
            bool hasClients = (bool)sender;
            // Users without companies get a single entry for adding one instead of the business
            // menu.
            if (BaseViewModel.Connection.CurrentUser.Companies != null &&  
                    BaseViewModel.Connection.CurrentUser.Companies.Count > 0)
            {
                // hasClients only adds or removes the staff entry.
                if(hasClients)
                {
                    menuItems = new List<HomeMenuItem>
                    {
                        new HomeMenuItem {Id = MenuItemType.Appointments, Title = ApplicationMessages.Screen_ClientDetailPage_TabAppointments, ImageData = IconImage.ImageAppointments },
                        new HomeMenuItem {Id = MenuItemType.AppointmentsPerMonth, Title = ApplicationMessages.MenuItem_AppointmentsMonth, ImageData = IconImage.ImageMonthlyAppointments, EndsSection = true },
                        new HomeMenuItem {Id = MenuItemType.Clients, Title = ApplicationMessages.Screen_ClientPage_Clients, ImageData = IconImage.ImageClients },
                        new HomeMenuItem {Id = MenuItemType.Services, Title = ApplicationMessages.Screen_Services_Title, ImageData = IconImage.ImageServices },
                        new HomeMenuItem {Id = MenuItemType.Employee, Title = ApplicationMessages.Screen_Employee_Title, ImageData = IconImage.ImageEmployee },
                        new HomeMenuItem {Id = MenuItemType.Messages, Title = ApplicationMessages.Screen_Messages_Title, ImageData = IconImage.ImageMessages },
                        new HomeMenuItem {Id = MenuItemType.BusinessDescription, Title = ApplicationMessages.MenuItem_BusinessDescription, ImageData = IconImage.ImageCompany, EndsSection = true },
                    };
                }
                else
                {
                    menuItems = new List<HomeMenuItem>
                    {
                        new HomeMenuItem {Id = MenuItemType.Appointments, Title = ApplicationMessages.Screen_ClientDetailPage_TabAppointments, ImageData = IconImage.ImageAppointments},
                        new HomeMenuItem {Id = MenuItemType.AppointmentsPerMonth, Title = ApplicationMessages.MenuItem_AppointmentsMonth, ImageData = IconImage.ImageMonthlyAppointments, EndsSection = true },
                        new HomeMenuItem {Id = MenuItemType.Clients, Title = ApplicationMessages.Screen_ClientPage_Clients, ImageData = IconImage.ImageClients },
                        new HomeMenuItem {Id = MenuItemType.Services, Title = ApplicationMessages.Screen_Services_Title, ImageData = IconImage.ImageServices },
                        new HomeMenuItem {Id = MenuItemType.Messages, Title = ApplicationMessages.Screen_Messages_Title, ImageData = IconImage.ImageMessages },
                        new HomeMenuItem {Id = MenuItemType.BusinessDescription, Title = ApplicationMessages.MenuItem_BusinessDescription, ImageData = IconImage.ImageCompany, EndsSection = true },
                    };
                }
                
            }
            else
            {
                menuItems = new List<HomeMenuItem>
                {
                    new HomeMenuItem {Id = MenuItemType.AddCompanyToStartTheApp, Title = ApplicationMessages.MenuItem_BusinessDescription, ImageData = IconImage.ImageCompany, EndsSection = true },
                };
            }
            // These four entries close every variant. That gives 11 items with clients, 10 without
            // clients and 5 with no companies.
            menuItems.Add(new HomeMenuItem { Id = MenuItemType.MyAccount, Title = ApplicationMessages.MyAccountViewModel_Title, ImageData = IconImage.ImageMyAccount });
            menuItems.Add(new HomeMenuItem { Id = MenuItemType.Subscription, Title = ApplicationMessages.MySubscriptionViewModel_Title, ImageData = IconImage.ImageShoppingCart });
            menuItems.Add(new HomeMenuItem { Id = MenuItemType.Help, Title = ApplicationMessages.Help, ImageData = IconImage.ImageHelp });
            menuItems.Add(new HomeMenuItem { Id = MenuItemType.About, Title = ApplicationMessages.MenuItem_About, ImageData = IconImage.ImageAbout });
            ListViewMenu.ItemsSource = menuItems;
            // With nothing selected, the rebuilt menu stays unselected.
            if (ListViewMenu.SelectedItem != null)
            {
                // The selected object belongs to the replaced list, so only its Id is used to find
                // the matching new entry.
                var selectedItem = (HomeMenuItem)ListViewMenu.SelectedItem;
                MenuItemType menuType = selectedItem.Id;
                // index ends at menuItems.Count when the old Id is absent. Example: Employee is
                // selected and the menu is rebuilt without clients. The loop passes all 10
                // entries, index becomes 10, and the else branch selects Appointments at position
                // 0.
                int index = 0;
                foreach (var item in menuItems)
                {
                    if (item.Id == menuType)
                        break;
                    index++;
                }
                if(index <= (menuItems.Count - 1))
                    ListViewMenu.SelectedItem = menuItems[index];
                else
                    ListViewMenu.SelectedItem = menuItems[0];
            }
        }
    }
}
