// Stand-in for the Android dialogs that Xamarin.Forms pages open (DisplayAlert, DisplayActionSheet,
// DisplayPromptAsync): each is answered by a settable handler; by default it is printed and its accept
// (or first) button is taken.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public enum DialogKind { Alert, ActionSheet, Prompt }

    /// <summary>A dialog a page opened.</summary>
    public sealed class Dialog
    {
        public DialogKind Kind { get; internal set; }
        public Page Page { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public string Accept { get; internal set; }
        public string Cancel { get; internal set; }
        public string Destruction { get; internal set; }
        public IReadOnlyList<string> Buttons { get; internal set; } = Array.Empty<string>();
        public string InitialValue { get; internal set; }
        /// <summary>The button chosen (a prompt: the text entered, null for cancel).</summary>
        public string Answer { get; internal set; }

        public override string ToString() =>
            $"[{Kind}] {Title}: {Message} " +
            $"[{string.Join(" | ", new[] { Accept }.Concat(Buttons).Concat(new[] { Destruction, Cancel }).Where(b => b != null))}]";
    }

    public static class Dialogs
    {
        private static readonly object Subscriber = new object();

        /// <summary>
        /// Answers each dialog with the text of the button chosen: an alert's Accept or Cancel, one of an
        /// action sheet's Buttons (or its Cancel or Destruction), the text typed into a prompt (null cancels).
        /// </summary>
        public static Func<Dialog, string> Handler { get; set; } = PrintAndAccept;

        /// <summary>Every dialog opened, oldest first, with the answer given.</summary>
        public static readonly List<Dialog> Shown = new List<Dialog>();

        public static Dialog Last { get { lock (Shown) return Shown.LastOrDefault(); } }

        /// <summary>The default handler: prints the dialog and takes its accept or first button.</summary>
        public static string PrintAndAccept(Dialog dialog)
        {
            Console.WriteLine(dialog);
            return dialog.Kind switch
            {
                DialogKind.Alert => dialog.Accept ?? dialog.Cancel,
                DialogKind.ActionSheet => dialog.Buttons.FirstOrDefault() ?? dialog.Destruction ?? dialog.Cancel,
                _ => dialog.InitialValue ?? "",
            };
        }

        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) =>
                Show(new Dialog { Kind = DialogKind.Alert, Page = page, Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel },
                    answer => a.SetResult(answer != null && answer == a.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) =>
                Show(new Dialog { Kind = DialogKind.ActionSheet, Page = page, Title = a.Title, Cancel = a.Cancel, Destruction = a.Destruction, Buttons = a.Buttons?.ToList() ?? new List<string>() },
                    a.SetResult));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, a) =>
                Show(new Dialog { Kind = DialogKind.Prompt, Page = page, Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel, InitialValue = a.InitialValue },
                    a.SetResult));
        }

        // The dialog opens on the main thread, as on Android.
        private static void Show(Dialog dialog, Action<string> answer)
        {
            void Open()
            {
                dialog.Answer = Handler(dialog);
                lock (Shown) Shown.Add(dialog);
                answer(dialog.Answer);
            }
            if (MainLooper.IsMainThread) Open(); else MainLooper.Post(Open);
        }
    }
}
