using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using ScheduleUp.Droid;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ScheduleUp.Tests
{
    /// <summary>
    /// Starts the app as Android does (MainActivity, then the main thread until idle) and acts as the user:
    /// types into entries, presses buttons, answers dialogs.
    /// </summary>
    public static partial class AppHarness
    {
        private static int _counter;

        static AppHarness()
        {
            // Each SMS service a test starts sleeps on a pool thread for minutes, as on the phone; with
            // several in one process the pool would otherwise be slow to run the app's own work.
            System.Threading.ThreadPool.SetMinThreads(64, 64);
        }

        /// <summary>A fresh e-mail address, so tests sharing the process's stand-ins never collide.</summary>
        public static string NewEmail(string name) => $"{name}{++_counter}x{Guid.NewGuid().ToString("N").Substring(0, 8)}@example.com";

        /// <summary>
        /// Starts the app as the host does, opened with the link if one is given; without keepSignIn the saved
        /// sign-in of an earlier run is forgotten first.
        /// </summary>
        public static MainActivity Start(bool keepSignIn = false, string link = null)
        {
            if (!keepSignIn && Application.Current != null)
            {
                Application.Current.Properties.Remove("AuthenticationManagerType");
                Application.Current.SavePropertiesAsync().Wait();
            }
            // A service an earlier test started would go on sending in this one.
            ScheduleUp.ViewModels.BaseViewModel.StopSMSService?.Invoke(null, null);
            // A new start of the app: the employee picked in an earlier run is not remembered.
            ScheduleUp.ViewModels.BaseViewModel.SelectedEmployee = null;
            Dialogs.Handler = Dialogs.PrintAndAccept;
            lock (Dialogs.Shown) Dialogs.Shown.Clear();
            ApplicationMessages.SelectedLanguage = LanguageType.English;
            var activity = ScheduleUp.AndroidHost.Program.Launch(link);
            // SilentLoginPage hands the sign-in to the thread pool, which may take longer than a quiet main thread.
            RunUntil(() => !(Current is ScheduleUp.Views.SilentLoginPage));
            return activity;
        }

        /// <summary>
        /// Signs up a new owner through LoginPage and RegisterPage, in the app opened with the link if one is
        /// given; the app then makes the owner's first company and shows the menu, which is waited for.
        /// With earlierTrialDaysLeft, an earlier account of this e-mail had a trial with that many days left
        /// (its Trials record, as UserStore writes it; -1 for a trial that has ended). Returns the e-mail address.
        /// </summary>
        public static string RegisterOwner(string name = "owner", string password = "secret1", string link = null, int? earlierTrialDaysLeft = null)
        {
            var email = NewEmail(name);
            if (earlierTrialDaysLeft != null)
            {
                var earlier = new AuthenticatedUser { HashCode = StringUtils.GetSha256Hash(email), Licensing = new LicensingInfo { ExpiryDate = DateTime.Today.AddDays(earlierTrialDaysLeft.Value) } };
                var batch = FirebaseFirestore.Instance.Batch();
                batch.Set(FirebaseFirestore.Instance.Collection("Trials").Document(), earlier.toFirestoreUserHashCode());
                Android.Gms.Tasks.TasksClass.Await(batch.Commit());
            }
            Start(link: link);
            Press(Current, ApplicationMessages.LoginPage_NoAccount);
            SignUp(CurrentPage<ScheduleUp.Views.RegisterPage>(), email, password, password);
            ShownMainPage();
            return email;
        }

        public static void Run() => Assert(MainLooper.RunUntilIdle(), "the main thread did not become idle");

        public static Page Current => Screen.CurrentPage;

        public static T CurrentPage<T>() where T : Page
        {
            var page = Current as T;
            Assert(page != null, $"expected {typeof(T).Name} on screen, found {Current?.GetType().Name}");
            return page;
        }

        public static IEnumerable<Element> Descendants(Element root)
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                yield return child;
                foreach (var below in Descendants(child)) yield return below;
            }
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            var found = Descendants(root).OfType<T>().FirstOrDefault(e => match == null || match(e));
            Assert(found != null, $"no {typeof(T).Name} found on {root.GetType().Name}");
            return found;
        }

        /// <summary>Types into the entry that shows this placeholder.</summary>
        public static void Type(Element root, string placeholder, string text)
        {
            Find<Entry>(root, e => e.Placeholder == placeholder).Text = text;
        }

        /// <summary>Presses the button that shows this text (or the first one matching), then runs the main thread.</summary>
        public static void Press(Element root, string text)
        {
            ((IButtonController)Find<Button>(root, b => b.Text == text)).SendClicked();
            Run();
        }

        public static void Press(Button button)
        {
            ((IButtonController)button).SendClicked();
            Run();
        }

        /// <summary>Answers every dialog with the given choice (an alert's Accept or Cancel text, a sheet's button).</summary>
        public static void Answer(Func<Dialog, string> chooser) => Dialogs.Handler = d => { Console.WriteLine(d); return chooser(d); };

        public static List<Dialog> ShownDialogs() { lock (Dialogs.Shown) return Dialogs.Shown.ToList(); }

        private static void Assert(bool condition, string message)
        {
            if (!condition) throw new Xunit.Sdk.XunitException(message);
        }
    }
}
