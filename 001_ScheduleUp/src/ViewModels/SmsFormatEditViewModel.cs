/*
 * Lets the current user edit one of three SMS templates (confirmation, reminder, cancellation)
 * stored on Connection.CurrentUser. Stored templates contain numbered placeholders {0} to {7}.
 * GetMessage swaps these for readable token texts, so MessageToEdit shows tokens, and AppendText
 * adds tokens at the end. SaveTemplate converts tokens back to placeholders through
 * RestoreTemplateToAbstractForm before persisting through UserStore, while RestoreTemplate writes
 * the built-in default instead. Both writers change the user object first and put the old value
 * back if the update throws.
 */
using System;
using System.Threading.Tasks;

using ScheduleUp.Services;
using ScheduleUp.Models;

namespace ScheduleUp.ViewModels
{
    public class SmsFormatEditViewModel : BaseViewModel
    {
        /// <summary>
        /// Initiliaze a message formatter using its template
        /// </summary>
        public SmsFormatEditViewModel()
        {
            // This runs while _type still holds default(MessageType), so the first text loaded is
            // for that value; setting TypeOfTheMessage afterwards reloads it.
            MessageToEdit = GetMessage();
        }

        /// <summary>
        /// Every switch in this class treats any value other than Confirmation or Reminder as the
        /// cancellation message.
        /// </summary>
        private MessageType _type;

        /// <summary>
        /// Defines message editing type
        /// </summary>
        public MessageType TypeOfTheMessage
        {
            get { return _type; }
            set
            {
                _type = value;
                // Reloading here replaces any unsaved text in MessageToEdit with the stored
                // template for the new type, so the type must be set before the user starts
                // editing.
                MessageToEdit = GetMessage();
            }
        }

        /// <summary>
        /// Mirrors the title
        /// </summary>
        public string ScreenTitle
        {
            get
            {
                switch (TypeOfTheMessage)
                {
                    case MessageType.Confirmation: return ApplicationMessages.Screen_MyAccount_SMSConfirmationEdit;
                    case MessageType.Reminder: return ApplicationMessages.Screen_MyAccount_SMSReminderEdit;
                    default: return ApplicationMessages.Screen_MyAccount_SMSCancelEdit;
                }
            }
        }

        /// <summary>
        /// Appends a message template to the textfield
        /// </summary>
        /// <param name="TextType">Which of the message templates you want to appen to the message</param>
        public void AppendText(int TextType)
        {
            // Index n appends the token text that stands for placeholder {n}, the same text EntryN
            // returns, so saving turns it back into {n}. Indexes outside 0 to 7 add nothing, and
            // tokens always go at the end of the current text.
            switch (TextType)
            {
                case 0: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_Day; break;
                case 1: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_Date; break;
                case 2: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_StartAndEndHour; break;
                case 3: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName; break;
                case 4: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyAddress; break;
                case 5: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeName; break;
                case 6: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeTelephone; break;
                case 7: MessageToEdit += ApplicationMessages.Screen_Appointment_Appointment_Message_AppointmentAmount; break;
            }
        }

        /// <summary>
        /// Searches for the message or returns the default message
        /// </summary>
        private string GetMessage()
        {
            // Each branch starts from a built-in default and uses the user's own template only
            // when it has non-whitespace text, so null, empty or blank all fall back. Confirmation
            // and reminder share one default text.
            switch (TypeOfTheMessage)
            {
                case MessageType.Confirmation:
                    string confirmationMessage = ApplicationMessages.Screen_Appointment_Appointment_Message;
                    if (!string.IsNullOrEmpty(Connection.CurrentUser.MessageForAppointmentConfirmation)
                        && !string.IsNullOrWhiteSpace(Connection.CurrentUser.MessageForAppointmentConfirmation))
                    {
                        confirmationMessage = Connection.CurrentUser.MessageForAppointmentConfirmation;
                    }

                    // This expands the placeholders into tokens. For example, a stored "{0} at
                    // {2}" becomes the day token, then " at ", then the start-and-end-hour token.
                    // Placeholders other than {0} to {7} are left as typed.
                    return confirmationMessage
                            .Replace("{0}", ApplicationMessages.Screen_Appointment_Appointment_Message_Day)
                            .Replace("{1}", ApplicationMessages.Screen_Appointment_Appointment_Message_Date)
                            .Replace("{2}", ApplicationMessages.Screen_Appointment_Appointment_Message_StartAndEndHour)
                            .Replace("{3}", ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName)
                            .Replace("{4}", ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyAddress)
                            .Replace("{5}", ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeName)
                            .Replace("{6}", ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeTelephone)
                            .Replace("{7}", ApplicationMessages.Screen_Appointment_Appointment_Message_AppointmentAmount);

                case MessageType.Reminder:
                    string reminderMessage = ApplicationMessages.Screen_Appointment_Appointment_Message;
                    if (!string.IsNullOrEmpty(Connection.CurrentUser.MessageForAppointmentReminder)
                        && !string.IsNullOrWhiteSpace(Connection.CurrentUser.MessageForAppointmentReminder))
                        reminderMessage = Connection.CurrentUser.MessageForAppointmentReminder;

                    return reminderMessage
                            .Replace("{0}", ApplicationMessages.Screen_Appointment_Appointment_Message_Day)
                            .Replace("{1}", ApplicationMessages.Screen_Appointment_Appointment_Message_Date)
                            .Replace("{2}", ApplicationMessages.Screen_Appointment_Appointment_Message_StartAndEndHour)
                            .Replace("{3}", ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName)
                            .Replace("{4}", ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyAddress)
                            .Replace("{5}", ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeName)
                            .Replace("{6}", ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeTelephone)
                            .Replace("{7}", ApplicationMessages.Screen_Appointment_Appointment_Message_AppointmentAmount);

                default:
                    // Cancellation falls back to its own default, the deleted-appointment text,
                    // rather than the shared appointment text.
                    string cancelationMessage = ApplicationMessages.Screen_Appointment_Deleted_Appointment;
                    if (!string.IsNullOrEmpty(Connection.CurrentUser.MessageForAppointmentCancelation)
                        && !string.IsNullOrWhiteSpace(Connection.CurrentUser.MessageForAppointmentCancelation))
                        cancelationMessage = Connection.CurrentUser.MessageForAppointmentCancelation;

                    // The mapping is the same as in the two branches above and in
                    // SmsFormatViewModel, so a change to the token set must be made in all of them
                    // and in RestoreTemplateToAbstractForm.
                    return cancelationMessage
                            .Replace("{0}", ApplicationMessages.Screen_Appointment_Appointment_Message_Day)
                            .Replace("{1}", ApplicationMessages.Screen_Appointment_Appointment_Message_Date)
                            .Replace("{2}", ApplicationMessages.Screen_Appointment_Appointment_Message_StartAndEndHour)
                            .Replace("{3}", ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName)
                            .Replace("{4}", ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyAddress)
                            .Replace("{5}", ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeName)
                            .Replace("{6}", ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeTelephone)
                            .Replace("{7}", ApplicationMessages.Screen_Appointment_Appointment_Message_AppointmentAmount);
            }
        }

        /// <summary>
        /// Converts the edited message back into its template form
        /// </summary>
        private string RestoreTemplateToAbstractForm()
        {
            // This reverses GetMessage's expansion: each token text found word for word goes back
            // to its placeholder, in order {0} to {7}. A token the user changed by even one
            // character no longer matches and is saved as plain text. A null MessageToEdit throws
            // here, before SaveTemplate touches the user object.
            return MessageToEdit
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_Day, "{0}")
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_Date, "{1}")
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_StartAndEndHour, "{2}")
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName, "{3}")
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyAddress, "{4}")
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeName, "{5}")
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeTelephone, "{6}")
                    .Replace(ApplicationMessages.Screen_Appointment_Appointment_Message_AppointmentAmount, "{7}");
        }

        /// <summary>
        /// Restores the message to its default
        /// </summary>
        internal async Task RestoreTemplate()
        {
            // initialMessage keeps the currently stored template so it can be put back if the
            // update fails.
            string initialMessage = string.Empty;
            switch (TypeOfTheMessage)
            {
                case MessageType.Confirmation:
                    initialMessage = Connection.CurrentUser.MessageForAppointmentConfirmation;
                    // The field is reset to the same built-in default that GetMessage falls back
                    // to, so reloading afterwards would show the default text.
                    Connection.CurrentUser.MessageForAppointmentConfirmation = ApplicationMessages.Screen_Appointment_Appointment_Message;
                    break;
                case MessageType.Reminder:
                    initialMessage = Connection.CurrentUser.MessageForAppointmentReminder;
                    Connection.CurrentUser.MessageForAppointmentReminder = ApplicationMessages.Screen_Appointment_Appointment_Message;
                    break;
                default:
                    initialMessage = Connection.CurrentUser.MessageForAppointmentCancelation;
                    Connection.CurrentUser.MessageForAppointmentCancelation = ApplicationMessages.Screen_Appointment_Deleted_Appointment;
                    break;
            }

            // The user object is changed before the update call. On failure, the catch restores
            // the field for the same type and rethrows, so CurrentUser ends as it was before the
            // call.
            try { await UserStore.UpdateItemAsync(Connection.CurrentUser); }
            catch (Exception ex)
            {
                switch (TypeOfTheMessage)
                {
                    case MessageType.Confirmation:
                        Connection.CurrentUser.MessageForAppointmentConfirmation = initialMessage;
                        break;
                    case MessageType.Reminder:
                        Connection.CurrentUser.MessageForAppointmentReminder = initialMessage;
                        break;
                    default:
                        Connection.CurrentUser.MessageForAppointmentCancelation = initialMessage;
                        break;
                }

                throw ex;
            }
        }

        /// <summary>
        /// Saves the message template
        /// </summary>
        internal async Task SaveTemplate()
        {
            // SaveTemplate follows the same change-then-revert order as RestoreTemplate, but the
            // new value is MessageToEdit converted back to placeholder form.
            string initialMessage = string.Empty;
            switch (TypeOfTheMessage)
            {
                case MessageType.Confirmation:
                    initialMessage = Connection.CurrentUser.MessageForAppointmentConfirmation;
                    Connection.CurrentUser.MessageForAppointmentConfirmation = RestoreTemplateToAbstractForm();
                    break;
                case MessageType.Reminder:
                    initialMessage = Connection.CurrentUser.MessageForAppointmentReminder;
                    Connection.CurrentUser.MessageForAppointmentReminder = RestoreTemplateToAbstractForm();
                    break;
                default:
                    initialMessage = Connection.CurrentUser.MessageForAppointmentCancelation;
                    Connection.CurrentUser.MessageForAppointmentCancelation = RestoreTemplateToAbstractForm();
                    break;
            }

            // If the update throws, the previous stored template goes back on CurrentUser and the
            // exception is passed on to the caller; MessageToEdit keeps the user's edited text
            // either way.
            try { await UserStore.UpdateItemAsync(Connection.CurrentUser); }
            catch(Exception ex)
            {
                switch (TypeOfTheMessage)
                {
                    case MessageType.Confirmation:
                        Connection.CurrentUser.MessageForAppointmentConfirmation = initialMessage;
                        break;
                    case MessageType.Reminder:
                        Connection.CurrentUser.MessageForAppointmentReminder = initialMessage;
                        break;
                    default:
                        Connection.CurrentUser.MessageForAppointmentCancelation = initialMessage;
                        break;
                }

                throw ex;
            }
        }


        /// <summary>
        /// Returns the message template of its index
        /// </summary>
        public string Entry0
        {
            // Entry0 to Entry7 return the token texts for placeholders {0} to {7}, in the same
            // order as AppendText's indexes, so EntryN shows exactly the text AppendText(N) adds.
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_Day; }
        }

        public string Entry1
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_Date; }
        }

        public string Entry2
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_StartAndEndHour; }
        }

        public string Entry3
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyName; }
        }

        public string Entry4
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_CompanyAddress; }
        }

        public string Entry5
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeName; }
        }

        public string Entry6
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_EmployeeTelephone; }
        }

        public string Entry7
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_AppointmentAmount; }
        }

        /// <summary>
        /// This field holds the template in token form, the text shown and edited, and is filled by
        /// GetMessage, AppendText and the type setter.
        /// </summary>
        private string _messageToEdit;

        public string MessageToEdit
        {
            get { return _messageToEdit; }
            set { SetProperty(ref _messageToEdit, value); }
        }

        public string EditHint
        {
            get { return ApplicationMessages.Screen_Appointment_Appointment_Message_CreationHint; }
        }

        public string MessagesSentToClients
        {
            get
            {
                // The label follows the message type each time it is read, with cancellation as
                // the fallback, like the other switches here.
                switch (TypeOfTheMessage)
                {
                    case MessageType.Confirmation: return ApplicationMessages.Screen_MyAccount_SMSConfirmation;
                    case MessageType.Reminder: return ApplicationMessages.Screen_MyAccount_SMSReminder;
                    default: return ApplicationMessages.Screen_MyAccount_SMSCancel;
                }
            }
        }
    }
}
