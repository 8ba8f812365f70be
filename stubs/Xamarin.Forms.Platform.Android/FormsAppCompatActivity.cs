// Stand-in for FormsAppCompatActivity of Xamarin.Forms.Platform.Android: the activity that hosts a
// Xamarin.Forms Application. It starts the app, keeps the modal stack, and raises Appearing and
// Disappearing as pages come and go (MainPage, modal pages, pushes and pops, detail and tab changes).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        internal static FormsAppCompatActivity Current { get; private set; }

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");
            Current = this;
            Xamarin.Forms.Application.Current = application;
            var navigation = new HeadlessNavigation(application);
            application.NavigationProxy.Inner = navigation;
            navigation.Update();
            application.SendStart();
        }
    }

    /// <summary>
    /// The application's navigation, as the Android platform gives it: modal pages on top of MainPage;
    /// PushAsync outside a NavigationPage is refused. It keeps the chain of pages on screen and sends
    /// Disappearing to the pages that leave it and Appearing to those that enter it.
    /// </summary>
    internal sealed class HeadlessNavigation : INavigation
    {
        private readonly Xamarin.Forms.Application _application;
        private readonly List<Page> _modals = new List<Page>();
        private readonly HashSet<Page> _watched = new HashSet<Page>();
        private List<Page> _shown = new List<Page>();

        public HeadlessNavigation(Xamarin.Forms.Application application)
        {
            _application = application;
            application.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(application.MainPage)) _modals.Clear();
            };
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(application.MainPage)) Update();
            };
        }

        public IReadOnlyList<Page> ModalStack => _modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated)
        {
            _modals.Add(page);
            Update();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0) throw new InvalidOperationException("No modal page to pop");
            var page = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Update();
            return Task.FromResult(page);
        }

        private static Exception NoNavigationPage() =>
            new InvalidOperationException("Outside a NavigationPage there is no navigation stack: push the page in a NavigationPage");
        public Task PushAsync(Page page) => throw NoNavigationPage();
        public Task PushAsync(Page page, bool animated) => throw NoNavigationPage();
        public Task<Page> PopAsync() => throw NoNavigationPage();
        public Task<Page> PopAsync(bool animated) => throw NoNavigationPage();
        public Task PopToRootAsync() => throw NoNavigationPage();
        public Task PopToRootAsync(bool animated) => throw NoNavigationPage();
        public void InsertPageBefore(Page page, Page before) => throw NoNavigationPage();
        public void RemovePage(Page page) => throw NoNavigationPage();

        /// <summary>The pages on screen, outermost first: the top page and, within it, the detail, menu, current tab or top of a stack.</summary>
        private List<Page> OnScreen()
        {
            var pages = new List<Page>();
            var todo = new Stack<Page>();
            var top = _modals.LastOrDefault() ?? _application.MainPage;
            if (top != null) todo.Push(top);
            while (todo.Count > 0)
            {
                var page = todo.Pop();
                pages.Add(page);
                switch (page)
                {
                    case FlyoutPage flyout:
                        if (flyout.Detail != null) todo.Push(flyout.Detail);
                        if (flyout.Flyout != null) todo.Push(flyout.Flyout);
                        break;
                    case IPageContainer<Page> container when container.CurrentPage != null:
                        todo.Push(container.CurrentPage);
                        break;
                }
            }
            return pages;
        }

        internal void Update()
        {
            var old = _shown;
            _shown = OnScreen();
            foreach (var page in _shown.Where(_watched.Add))
            {
                // What a renderer does when it is made for the page: DisplayAlert waits for it.
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.PropertyChanged += OnPagePropertyChanged;
            }
            foreach (var page in old.AsEnumerable().Reverse().Where(p => !_shown.Contains(p)).ToList())
                page.SendDisappearing();
            foreach (var page in _shown.Where(p => !old.Contains(p)).ToList())
                if (_shown.Contains(page))
                    page.SendAppearing();
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "Flyout")
                Update();
        }
    }
}
