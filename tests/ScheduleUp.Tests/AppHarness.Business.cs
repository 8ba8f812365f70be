using System.Linq;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using ScheduleUp.Views.BaseViews;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {
        /// <summary>Picks a section in the menu, as the user does; returns the page shown.</summary>
        public static Page OpenMenu(MenuItemType item)
        {
            var list = Find<CollectionView>(((MainPage)Application.Current.MainPage).Master);
            list.SelectedItem = list.ItemsSource.Cast<HomeMenuItem>().First(i => i.Id == item);
            Run();
            return Current;
        }

        /// <summary>The page on top of the menu's navigation (a tabbed page itself, not its tab).</summary>
        public static T TopPage<T>() where T : Page
        {
            var navigation = ((FlyoutPage)Application.Current.MainPage).Detail.Navigation;
            return (T)(navigation.ModalStack.LastOrDefault() ?? navigation.NavigationStack.Last());
        }

        /// <summary>Taps the page's toolbar item at this index.</summary>
        public static void Toolbar(Page page, int index)
        {
            ((IMenuItemController)page.ToolbarItems[index]).Activate();
            Run();
        }

        /// <summary>Taps the page's floating action button.</summary>
        public static void Fab(Page page)
        {
            var fab = page is FabContentPage content ? content.FabClicked
                : page is CustomTabsTabbedPage tabs ? tabs.FabClicked : ((FabTabbedPage)page).FabClicked;
            fab();
            Run();
        }

        /// <summary>Taps a row of a list.</summary>
        public static void Tap(SelectableItemsView list, object item)
        {
            list.SelectedItem = item;
            Run();
        }

        /// <summary>Taps a view through its tap gesture.</summary>
        public static void TapView(View view)
        {
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            Run();
        }

        /// <summary>The owner invites an employee from the Employee page; returns the shared invite code.</summary>
        public static string InviteEmployee()
        {
            Answer(d => d.Accept);
            Fab(OpenMenu(MenuItemType.Employee));
            return Share.Requests.Last().Text.Split(' ').Last(w => w.Length == 20);
        }

        /// <summary>The link of the last invite shared, which opens the app with the invite.</summary>
        public static string InviteLink() => Share.Requests.Last().Text.Split(' ').First(w => w.StartsWith(BaseViewModel.DynamicLink));

        /// <summary>
        /// An owner (a trial: 20 employees) who invited a second user, who opened the app with the invite link,
        /// signed up and joined; the owner is signed in again.
        /// </summary>
        public static (string owner, string employee) OwnerWithEmployee()
        {
            var owner = RegisterOwner();
            InviteEmployee();
            var employee = RegisterOwner("employee", link: InviteLink());
            Toolbar(CurrentPage<NewBusinessPage>(), 0);
            Start();
            SignIn(owner, "secret1");
            ShownMainPage();
            return (owner, employee);
        }
    }
}
