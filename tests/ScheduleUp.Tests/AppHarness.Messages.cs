using System;
using System.Collections.Generic;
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

        /// <summary>The cells of the page's table, which are not among its logical descendants.</summary>
        public static IEnumerable<ViewCell> Cells(Page page) => Find<TableView>(page).Root.SelectMany(section => section).OfType<ViewCell>();

        /// <summary>The views in a TableView's cells.</summary>
        public static T FindInTable<T>(Page page, Func<T, bool> match = null) where T : Element =>
            Cells(page).SelectMany(cell => new Element[] { cell.View }.Concat(Descendants(cell.View))).OfType<T>().First(e => match == null || match(e));

        /// <summary>Taps the table cell that shows this text, then runs the main thread.</summary>
        public static void TapCell(Page page, string text)
        {
            var label = FindInTable<Label>(page, l => l.Text == text);
            ((ITableViewController)Find<TableView>(page)).Model.RowSelected(Cells(page).First(cell => cell.View == label || Descendants(cell.View).Contains(label)));
            Run();
        }

        /// <summary>Taps the page's toolbar item whose icon file names this ("save", "baseline_delete"), then runs the main thread.</summary>
        public static void PressToolbarItem(Page page, string icon)
        {
            ((IMenuItemController)page.ToolbarItems.First(t => ((FileImageSource)t.IconImageSource).File.Contains(icon))).Activate();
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
            Documents("Messages", "UserID", BaseViewModel.Connection.CurrentUser.ID).Select(d => d.toTextMessage().MessageText).ToArray();

        /// <summary>Waits for something another thread does, such as the SMS service's pass.</summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            RunUntil(condition);
            Assert(condition(), "timed out waiting for " + what);
        }
    }
}
