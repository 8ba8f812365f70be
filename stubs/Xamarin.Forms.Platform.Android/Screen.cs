// Stand-in for what the Android screen shows of a Xamarin.Forms app: the page on top and the
// addresses the app asked the device to open (Device.OpenUri). Nothing draws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        /// <summary>Every address passed to Device.OpenUri, oldest first.</summary>
        public static readonly List<Uri> OpenedUris = new List<Uri>();

        internal static void Open(Uri uri)
        {
            Console.WriteLine($"[Open] {uri}");
            lock (OpenedUris) OpenedUris.Add(uri);
        }

        /// <summary>The top page: the last modal page, else the application's MainPage.</summary>
        public static Page TopPage
        {
            get
            {
                var app = Application.Current;
                return app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            }
        }

        /// <summary>The page the user sees: the top page, followed into the detail, current tab or top of a navigation stack.</summary>
        public static Page CurrentPage => Innermost(TopPage);

        public static Page Innermost(Page page)
        {
            while (true)
            {
                var inner = page switch
                {
                    FlyoutPage flyout => flyout.Detail,
                    IPageContainer<Page> container => container.CurrentPage,
                    _ => null,
                };
                if (inner == null) return page;
                page = inner;
            }
        }
    }
}
