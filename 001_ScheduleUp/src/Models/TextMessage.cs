/*
 * Text message record for an appointment, with employee, client and recipient details and a
 * MessageType that chooses the heading it is shown under.
 */
using System;
using Xamarin.Forms;

namespace ScheduleUp.Models
{
    public class TextMessage
    {
        public string Id { get; set; }
        public string DestinationTelephoneNumber { get; set; }
        public string MessageText { get; set; }
        public DateTime AppointmentDate { get; set; }
        public string UserID { get; set; }
        public string CompanyID { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeTelephone { get; set; }
        public string ClientName { get; set; }
        public MessageType MessageType { get; set; }

        public string Abbreviation
        {
            get
            {
                // Confirmation and Cancelation have their own headings; Reminder and any other
                // value share the reminder heading.
                switch (this.MessageType)
                {
                    case MessageType.Confirmation:
                        return ApplicationMessages.Screen_Messages_ConfirmationMessages;
                    case MessageType.Cancelation:
                        return ApplicationMessages.Screen_Messages_CancellationMessages;
                    case MessageType.Reminder:
                    default:
                        return ApplicationMessages.Screen_Messages_ReminderMessages;
                }
            }
        }

        /// <summary>
        /// Returns the same text as Abbreviation.
        /// </summary>
        public string AbbreviationKey {
            get { return Abbreviation; }
        }

        /// <summary>
        /// Every message shows the same icon whatever its type.
        /// </summary>
        public ImageSource MessageImage => ScheduleUp.Images.IconImage.ImageMessages;
    }
}
