/*
 * Loads text messages from MessageStore and shows them as groups keyed by AbbreviationKey, each
 * key followed by its item count. LoadItemsCommand takes a forceRefresh flag, passes it to the
 * store and rebuilds MessagesGrouped through UpdateMessagesGrouped. Failures are logged, reported
 * to App Center and shown to the user as a dialog.
 */
using ScheduleUp.Models;
using ScheduleUp.ViewModels.BaseViewModels;
using ScheduleUp.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ScheduleUp.ViewModels{
    public class MessagesViewModel : BaseViewModel
    {
        public ObservableCollection<Grouping<string, TextMessage>> MessagesGrouped { get; set; }
        public Command LoadItemsCommand { get; set; }
        public TextMessage SelectedItem { get; set; }

        public MessagesViewModel()
        {
            MessagesGrouped = new ObservableCollection<Grouping<string, TextMessage>>();
            // The command parameter is a bool, which the page supplies and which reaches
            // MessageStore.GetItemsAsync as forceRefresh.
            LoadItemsCommand = new Command<bool>(async (forceRefresh) => await ExecuteLoadItemsCommand(forceRefresh));
        }

        async Task ExecuteLoadItemsCommand(bool forceRefresh)
        {
            // While a load is running, later calls return at once, so overlapping refreshes are
            // dropped. The finally block resets IsBusy even when the load throws.
            if (IsBusy)
                return;

            IsBusy = true;
            SelectedItem = null;
            try
            {
                // The list is cleared before the fetch, so a failed or null result leaves it empty
                // rather than showing the previous messages.
                MessagesGrouped.Clear();
                var messages = await MessageStore.GetItemsAsync(forceRefresh);

                if (messages != null)
                {
                    UpdateMessagesGrouped(messages);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, ScheduleUp.Utils.ErrorUtils.createCustomMessage("CustomErrorMessage", ("E_L: " + GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString())));
                DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.HandleData_Title, ApplicationMessages.HandleData_FailedToGetData, ApplicationMessages.DialogReponse_Continue);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region "Grouping for the messages"
        void UpdateMessagesGrouped(IEnumerable<TextMessage> messages)
        {
            // Messages are ordered by Abbreviation before grouping. Items inside each group keep
            // that order, and groups appear in the order in which their first item is met.
            var sorted =
                from message in messages
                orderby message.Abbreviation
                group message by message.AbbreviationKey into messageGroup
                select new Grouping<string, TextMessage>(messageGroup.Key, messageGroup);

            MessagesGrouped.Clear();
            if (sorted.Any())
            {
                foreach (Grouping<string, TextMessage> TextMessage in sorted)
                {
                    // Appends the group size to the header text, so key "A" with a
                    // NumberOfItemsInGroup of 3 becomes "A (3)".
                    TextMessage.Key += String.Format(" ({0})", @TextMessage.NumberOfItemsInGroup);
                    MessagesGrouped.Add(TextMessage);
                }
            }
        }
        #endregion

        #region "Screen Placeholders and Texts"

        public string NoServicesAddedPlaceholder { get => ApplicationMessages.Screen_Messages_NoMessagesToSend; }

        public string MessagesHint { get => ApplicationMessages.ViewMessagesHint; }
        #endregion
    }
}
