using System;
using System.Linq;
using Firebase.Firestore;
using ScheduleUp.Droid.Extensions;
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Forms;

namespace ScheduleUp.Tests
{
    public static partial class AppHarness
    {

        /// <summary>The views in a TableView's cells (a TableView's cells are not its logical children).</summary>
        public static T FindInTable<T>(Page page, Func<T, bool> match = null) where T : Element =>
            Find<TableView>(page).Root.SelectMany(section => section).OfType<ViewCell>()
                .SelectMany(cell => new Element[] { cell.View }.Concat(Descendants(cell.View))).OfType<T>().First(e => match == null || match(e));

        /// <summary>Taps the table cell that shows this text, then runs the main thread.</summary>
        public static void TapCell(Page page, string text)
        {
            var table = Find<TableView>(page);
            ((ITableViewController)table).Model.RowSelected(table.Root.SelectMany(section => section).OfType<ViewCell>()
                .First(cell => new Element[] { cell.View }.Concat(Descendants(cell.View)).OfType<Label>().Any(l => l.Text == text)));
            Run();
        }

        /// <summary>Taps the page's toolbar item whose icon file starts with this name, then runs the main thread.</summary>
        public static void PressToolbarItem(Page page, string icon)
        {
            ((IMenuItemController)page.ToolbarItems.First(t => ((FileImageSource)t.IconImageSource).File.StartsWith(icon))).Activate();
            Run();
        }

        /// <summary>Queues a text message for the signed-in user (or another user), as the appointment store writes one.</summary>
        public static TextMessage QueueMessage(DateTime day, string text, string telephone = "0700000001", string userId = null)
        {
            var doc = FirebaseFirestore.Instance.Collection("Messages").Document();
            var message = new TextMessage
            {
                Id = doc.Id, AppointmentDate = day, MessageText = text, DestinationTelephoneNumber = telephone,
                UserID = userId ?? BaseViewModel.Connection.CurrentUser.ID, EmployeeName = "Ana Pop", EmployeeTelephone = "0711111111",
                ClientName = "Ion", MessageType = MessageType.Reminder
            };
            var batch = FirebaseFirestore.Instance.Batch();
            batch.Set(doc, message.toFirestoreTextMessage());
            Android.Gms.Tasks.TasksClass.Await(batch.Commit());
            return message;
        }

        public static bool MessageExists(string id) =>
            ((DocumentSnapshot)Android.Gms.Tasks.TasksClass.Await(FirebaseFirestore.Instance.Collection("Messages").Document(id).Get())).Exists();

        /// <summary>The texts queued in Messages for the signed-in user, whatever their day.</summary>
        public static string[] QueuedTexts() =>
            ((QuerySnapshot)Android.Gms.Tasks.TasksClass.Await(FirebaseFirestore.Instance.Collection("Messages")
                .WhereEqualTo("UserID", BaseViewModel.Connection.CurrentUser.ID).Get())).Documents.Select(d => d.toTextMessage().MessageText).ToArray();

        /// <summary>Waits (up to 20 s) for something another thread does, such as the SMS service's pass.</summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            for (var until = DateTime.UtcNow.AddSeconds(20); !condition(); System.Threading.Thread.Sleep(50))
                Assert(DateTime.UtcNow < until, "timed out waiting for " + what);
        }
    }
}
