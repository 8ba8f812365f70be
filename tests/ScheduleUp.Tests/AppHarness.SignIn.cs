using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Gms.Tasks;
using Firebase.Firestore;
using ScheduleUp.Models;
using ScheduleUp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {
        /// <summary>Fills RegisterPage (the retyped password may differ) and presses its button.</summary>
        public static void SignUp(RegisterPage page, string email, string password, string retyped, string first = "Ana", string last = "Pop")
        {
            Type(page, ApplicationMessages.Screen_ClientPage_FirstNamePlaceholder, first);
            Type(page, ApplicationMessages.Screen_ClientPage_LasttNamePlaceholder, last);
            Type(page, ApplicationMessages.Screen_ClientPage_EmailPlaceholder, email);
            Type(page, ApplicationMessages.LoginPage_PasswordPlaceholder, password);
            Type(page, ApplicationMessages.RegisterPage_ReTypePasswordPlaceholder, retyped);
            Press(page, ApplicationMessages.Screen_RegisterPage_Title);
        }

        /// <summary>Types the e-mail and password into LoginPage and presses Log in.</summary>
        public static void SignIn(string email, string password)
        {
            var login = CurrentPage<LoginPage>();
            Type(login, ApplicationMessages.Screen_ClientPage_EmailPlaceholder, email);
            Type(login, ApplicationMessages.LoginPage_PasswordPlaceholder, password);
            Press(login, ApplicationMessages.LoginPage_LogIn);
        }

        /// <summary>Taps the label that shows this text.</summary>
        public static void TapLabel(Element root, string text)
        {
            var label = Find<Label>(root, l => l.Text == text);
            foreach (var tap in label.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(label);
            Run();
        }

        /// <summary>Runs the main thread until the condition holds (at most 10 s), for work the app runs on the thread pool.</summary>
        public static void RunUntil(Func<bool> done)
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); !done() && DateTime.UtcNow < end; Run())
                Thread.Sleep(50);
        }

        /// <summary>
        /// Asserts that a dialog said this (for a format, its fixed part) since the last such check, waiting for work
        /// the app runs on the thread pool; then forgets the dialogs shown.
        /// </summary>
        public static void Said(string expected)
        {
            RunUntil(() => ShownDialogs().Any(d => d.Message?.StartsWith(expected) == true));
            var shown = ShownDialogs();
            Assert(shown.Any(d => d.Message?.StartsWith(expected) == true), $"no dialog said \"{expected}\"; shown: {string.Join("; ", shown)}");
            lock (Dialogs.Shown) Dialogs.Shown.Clear();
        }

        /// <summary>The documents of a collection (path) whose field equals the value (all when field is null).</summary>
        public static IList<DocumentSnapshot> Documents(string path, string field = null, Java.Lang.Object value = null)
        {
            Query query = FirebaseFirestore.Instance.Collection(path);
            if (field != null) query = query.WhereEqualTo(field, value);
            return ((QuerySnapshot)TasksClass.Await(query.Get())).Documents;
        }

        /// <summary>
        /// The app's MainPage (the menu and its detail), which must come on screen: sign-in work runs on the
        /// thread pool and may stay away from the main thread longer than RunUntilIdle waits.
        /// </summary>
        public static MainPage ShownMainPage()
        {
            RunUntil(() => Application.Current.MainPage is MainPage);
            var page = Application.Current.MainPage as MainPage;
            Assert(page != null, $"expected MainPage, found {Application.Current.MainPage?.GetType().Name} ({Current?.GetType().Name})");
            return page;
        }

        /// <summary>The titles of the menu that MainPage shows.</summary>
        public static List<string> MenuTitles()
        {
            var menu = (MenuPage)ShownMainPage().Master;
            return ((IEnumerable<HomeMenuItem>)Find<CollectionView>(menu).ItemsSource).Select(i => i.Title).ToList();
        }
    }
}
