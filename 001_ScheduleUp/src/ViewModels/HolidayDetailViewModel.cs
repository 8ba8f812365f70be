/*
 * Backs a holiday editor built on an Appointment. The constructor keeps the passed appointment as
 * OriginalItem and puts the result of its Copy() in Item, so edits go to the copy until
 * AcceptChanges merges them back into the original. HolidayHasChanges compares only the start date
 * (AppointmentDate) and HolidayEndDate, and treats a new holiday as always changed. ValidateModel
 * returns error entries instead of throwing, and an empty list means the dates pass. The display
 * properties derive their text and colors from the edited copy's client name.
 */
using ScheduleUp.Models;
using ScheduleUp.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScheduleUp.ViewModels
{
    public class HolidayDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// _item is the working copy that the view edits; _originalItem is the appointment passed
        /// in, which changes only through AcceptChanges.
        /// </summary>
        Appointment _item;
        Appointment _originalItem;
        bool _isDeleteButtonVisible;
        private bool _isAddAppointment;

        public Command LoadItemsCommand { get; set; }

        public Appointment Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value); }
        }

        public Appointment OriginalItem
        {
            get { return _originalItem; }
            set { SetProperty(ref _originalItem, value); }
        }

        /// <summary>
        /// This constructor leaves Item and OriginalItem null, so the name-based properties,
        /// HolidayHasChanges and AcceptChanges throw NullReferenceException unless both are set
        /// first.
        /// </summary>
        public HolidayDetailViewModel()
        {

        }

        /// <summary>
        /// item must not be null. For a new holiday the delete button is hidden, and the hint and
        /// change check switch to add mode.
        /// </summary>
        public HolidayDetailViewModel(Appointment item, bool isAddAppointment = false)
        {
            OriginalItem = item;
            Item = item.Copy();

            IsDeleteButtonVisible = !(isAddAppointment);

            IsAddAppointment = isAddAppointment;
        }

        public string GetCurrency
        {
            get
            {
                return StringUtils.getCurrency();
            }
        }
        public string ClientOrCompanyName
        {
            get
            {
                return _item.ClientOrCompanyName;
            }
        }
        public string ClientInitials
        {
            get
            {
                // A blank or whitespace-only name shows "?" as its initials.
                if (string.IsNullOrWhiteSpace(_item.ClientOrCompanyName) || (_item.ClientOrCompanyName.Length == 0))
                    return "?";
                // Only the first two space-separated words reach getInitials: "First Second Third"
                // passes "First" and "Second", and a one-word name passes "" as the second word.
                string[] _currentClientNameSplitted = _item.ClientOrCompanyName.Split(' ');
                return StringUtils.getInitials(_currentClientNameSplitted[0], _currentClientNameSplitted.Length > 1 ? _currentClientNameSplitted[1] : "");
            }
        }
        public Color ClientInitialsBackgroundColor
        {
            get
            {
                return ColorUtils.getInitialsBackgroundColor(_item.ClientOrCompanyName, false);
            }
        }
        public Color ClientInitialsTextColor
        {
            get
            {
                return ColorUtils.getInitialsTextColor(_item.ClientOrCompanyName, false);
            }
        }

        public string AppointmentHint
        {
            get
            {
                if (IsAddAppointment)
                    return ApplicationMessages.HolidayEditHint;
                return ApplicationMessages.HolidayEditOrDeleteHint;
            }
        }

        public ImageSource ImageAppointments
        {
            get
            {
                return ScheduleUp.Images.IconImage.ImageAppointments;
            }
        }
        public ImageSource ImageServices
        {
            get
            {
                return ScheduleUp.Images.IconImage.ImageServices;
            }
        }

        /// <summary>
        /// Merges Item's values into OriginalItem and returns that same instance, the one given to
        /// the constructor.
        /// </summary>
        public Appointment AcceptChanges()
        {
            OriginalItem.Merge(Item);

            return OriginalItem;
        }

        /// <summary>
        /// Edits to fields other than the two dates do not count as changes.
        /// </summary>
        public bool HolidayHasChanges()
        {
            if (IsAddAppointment) { return true; }

            if (OriginalItem.AppointmentDate != Item.AppointmentDate)
                return true;

            if (OriginalItem.HolidayEndDate != Item.HolidayEndDate)
                return true;

            return false;
        }

        /// <summary>
        /// Each failed check adds its own Error entry, so several can come back together; an end
        /// date before the start adds one entry.
        /// </summary>
        public async Task<List<AppointmentValidationModel>> ValidateModel(bool IsAddingNewAppointment)
        {
            List<AppointmentValidationModel> listOfValidationMessages =
                new List<AppointmentValidationModel>();

            //  Add a new entry in the list of results for each requirement
            if (Item.HolidayEndDate < Item.AppointmentDate)
            {
                listOfValidationMessages.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Error,
                    MessageText = ApplicationMessages.Screen_AppointmentDetail_Invalid_Date_For_Holiday
                });
            }

            // The limit is strict, so exactly 30.0 days passes: 09:00 on day 1 to 09:00 on day 31
            // is accepted, while 10:00 on day 31 (30.04 days) is rejected. An end before the start
            // gives a negative span and does not trigger this check.
            if ((Item.HolidayEndDate - Item.AppointmentDate).TotalDays > 30)
            {
                listOfValidationMessages.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Error,
                    MessageText = ApplicationMessages.Screen_AppointmentDetail_Invalid_HolidayLength
                });
            }

            // Compared with the current local time, so the same holiday can pass today and fail a
            // few weeks later.
            if (Item.HolidayEndDate < DateTime.Now.AddMonths(-1))
            {
                listOfValidationMessages.Add(new AppointmentValidationModel()
                {
                    MessageType = ValidationResultType.Error,
                    MessageText = ApplicationMessages.Screen_Holiday_LimitDateExceeded
                });
            }
            return listOfValidationMessages;
        }
        /// <summary>
        /// Set by the constructor to the inverse of isAddAppointment.
        /// </summary>
        public bool IsDeleteButtonVisible
        {
            get { return _isDeleteButtonVisible; }
            set { SetProperty(ref _isDeleteButtonVisible, value); }
        }

        public bool IsAddAppointment { get => _isAddAppointment; set => SetProperty(ref _isAddAppointment, value); }
    }
}
