/*
 * Shows a read-only summary of the current user's three SMS templates, with placeholders {0} to
 * {7} expanded into token texts. The built-in default is used when the user's template is null,
 * empty or blank, matching SmsFormatEditViewModel.GetMessage so both screens show the same text.
 * The message getters read Connection.CurrentUser on every access and cache nothing. RefreshUI
 * therefore only has to raise change notifications for them once the user object has changed.
 */
using ScheduleUp.Models;
using System;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class SmsFormatViewModel : BaseViewModel
    {
        public SmsFormatViewModel()
        {

        }

        public void RefreshUI()
        {
            // The names are passed as strings and must match the property names exactly; renaming
            // a message property without updating these stops its refresh.
            RaisePropertyChanged("ConfirmationMessage");
            RaisePropertyChanged("ReminderMessage");
            RaisePropertyChanged("CancelationMessage");
        }

        public string ScreenTitle
        {
            get { return ApplicationMessages.Screen_MyAccount_SMSServiceMessagesTitle; }
        }

        public string MessagesSentToClients
        {
            get { return ApplicationMessages.Screen_MyAccount_SMSSentByTheService; }
        }

        /// <summary>
        /// ConfirmationTitle, ReminderTitle and CancelationTitle use the same strings that
        /// SmsFormatEditViewModel.MessagesSentToClients returns for each type.
        /// </summary>
        public string ConfirmationTitle
        {
            get { return ApplicationMessages.Screen_MyAccount_SMSConfirmation; }
        }

        public string ConfirmationMessage
        {
            get
            {
                // The shared appointment default is used unless the user's confirmation template
                // has non-whitespace text.
                string confirmationMessage = ApplicationMessages.Screen_Appointment_Appointment_Message;
                if (!string.IsNullOrEmpty(Connection.CurrentUser.MessageForAppointmentConfirmation)
                    && !string.IsNullOrWhiteSpace(Connection.CurrentUser.MessageForAppointmentConfirmation)) 
                {
                    confirmationMessage = Connection.CurrentUser.MessageForAppointmentConfirmation;
                }

                // For example, a stored "{3}: {1}" shows as the company-name token, then a colon
                // and space, then the date token.
                return confirmationMessage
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

        public string ReminderTitle
        {
            get { return ApplicationMessages.Screen_MyAccount_SMSReminder; }
        }

        public string ReminderMessage
        {
            get
            {
                // The reminder uses the same default text as the confirmation message.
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
            }
        }

        public string CancelationTitle
        {
            get { return ApplicationMessages.Screen_MyAccount_SMSCancel; }
        }

        public string CancelationMessage
        {
            get
            {
                // Cancellation falls back to its own default, the deleted-appointment text.
                string cancelationMessage = ApplicationMessages.Screen_Appointment_Deleted_Appointment;
                if (!string.IsNullOrEmpty(Connection.CurrentUser.MessageForAppointmentCancelation)
                    && !string.IsNullOrWhiteSpace(Connection.CurrentUser.MessageForAppointmentCancelation))
                    cancelationMessage = Connection.CurrentUser.MessageForAppointmentCancelation;

                // The placeholder mapping is the same as in the two getters above; any change to
                // the token set must be made in all three and in SmsFormatEditViewModel.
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

        public string EditConfirmation
        {
            // EditConfirmation, EditReminder and EditCancelation return the same strings that
            // SmsFormatEditViewModel.ScreenTitle gives for each type.
            get { return ApplicationMessages.Screen_MyAccount_SMSConfirmationEdit; }
        }
        public string EditReminder
        {
            get { return ApplicationMessages.Screen_MyAccount_SMSReminderEdit; }
        }
        public string EditCancelation
        {
            get { return ApplicationMessages.Screen_MyAccount_SMSCancelEdit; }
        }
    }
}
