/*
 * Holds one appointment or holiday block as a bindable model. Setters store values through
 * BaseModel's SetProperty, and several also call RaisePropertyChanged for the display properties
 * derived from them, such as From, To, status color and formatted prices. Start, stop and duration
 * are linked: a later StartTime change moves StopTime by ServiceTimeDuration, and a StopTime
 * change recomputes TimeDuration. A recurring appointment is expanded by BuildAppointmentSnapshots
 * into per-day AppointmentSnapshot entries, each with its own price and paid amount. GetSnapshot
 * swaps one entry's values into the instance, UpdateSnapshot writes edits back, and RevertSnapshot
 * restores what was there before the swap.
 */
using Microsoft.AppCenter.Crashes;
using ScheduleUp.Utils;
using ScheduleUp.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ScheduleUp.Models
{
    public class Appointment : BaseModel
    {
        #region Fileds
        /// <summary>
        /// Some places write these backing values directly: the StartTime setter writes _stopTime,
        /// Copy writes _stopTime and _timeDuration, and Merge writes all three. Those writes skip
        /// the StopTime setter's duration recompute.
        /// </summary>
        private TimeSpan _startTime;
        private TimeSpan _stopTime;
        private TimeSpan _timeDuration;

        private DateTime _appointmentDate;
        private string _telephone;
        private string _clientOrCompanyName;
        private string _clientID;
        /// <summary>
        /// While true, the next StartTime assignment only stores the value and then clears the
        /// flag; every later assignment recomputes StopTime. Both constructors set it to true.
        /// </summary>
        public bool _firstTimeSettingStartTime;        
        private string _appointmentStatus;
        private System.Drawing.Color _statusColor;
        private int _appointmentDay;
        /// <summary>
        /// The empty default matters because Abreviation and ServiceDescriptionTruncated call Split
        /// and Length on this value without a null check.
        /// </summary>
        private string _serviceDescription = string.Empty;
        private string _price = string.Empty;
        /// <summary>
        /// Kept as text. UpdateAppointmentStatus and BackgroundColorForCurrency parse it with
        /// decimal.TryParse and round it to an int, and unparsable text counts as 0.
        /// </summary>
        private string _amountPaid = string.Empty;

        /// <summary>
        /// Length of the booked service. Each StartTime change after the first puts StopTime this
        /// far after the new start.
        /// </summary>
        private TimeSpan _serviceTimeDuration;
        /// <summary>
        /// Repeat step as text, parsed in BuildAppointmentSnapshots; "1" together with type index 1
        /// means every week.
        /// </summary>
        private string _repetitionInterval = "1";
        string _selectedRepetitionItem;
        /// <summary>
        /// Index into RepeatType and into the switch in BuildAppointmentSnapshots: 0 days, 1 weeks,
        /// 2 months, 3 years.
        /// </summary>
        private int _selectedRepetitonTypeIndex = 1;
        private bool _isRecursive;
        /// <summary>
        /// Besides ending a holiday, this value is the last date BuildAppointmentSnapshots
        /// generates for a recurring series. The default carries the current time of day, so an
        /// occurrence at midnight of that same day still counts as not after it.
        /// </summary>
        private DateTime _holidayEndDate = DateTime.Now.AddMonths(1);
        #endregion       



        public string Id { get; set; }

        public string EmployeeID { get; set; }

        public string UserAssociatedWithEmployeeID { get; set; }

        /// <summary>
        /// Per-day entries of a recurring series. Copy and Merge put the same entry objects into a
        /// fresh list, so an entry changed through one instance, for example by UpdateSnapshot,
        /// changes for every instance that holds it.
        /// </summary>
        public List<AppointmentSnapshot> AppointmentsSnapshots = new List<AppointmentSnapshot>();

        public string FirstTextMessageID { get; set; }

        public string SecondTextMessageID { get; set; }

        public Appointment()
        {            
            _firstTimeSettingStartTime = true;
        }

        public Appointment(TimeSpan startTime)
        {
            // Assigned to the field, not the property, so the flag stays true and the first
            // StartTime set after construction doesn't move StopTime.
            _startTime = startTime;            
            _firstTimeSettingStartTime = true;
        }

        public string ClientOrCompanyName
        {
            get
            {
                return _clientOrCompanyName;
            }
            set
            {
                SetProperty(ref _clientOrCompanyName, value);
            }
        }

        public string AppointmentStatus
        {
            get
            {
                return _appointmentStatus;
            }
            set
            {
                SetProperty(ref _appointmentStatus, value);
                // ShowAmountPaid is computed from the status text, so bindings learn of its change
                // only through this call.
                RaisePropertyChanged(nameof(ShowAmountPaid));
            }
        }

        public System.Drawing.Color StatusColor
        {
            get
            {
                return _statusColor;
            }
            set
            {
                SetProperty(ref _statusColor, value);
            }
        }

        /// <summary>
        /// Derives status text and color from the clock and the paid amount. For today, times of
        /// day are compared: with start 10:00 and stop 11:00, 09:00 gives Follows, 10:30 gives
        /// Ongoing, and 11:30 gives Complete or AmountDue. For other days the whole date is
        /// compared: earlier days use the paid rule, later days give Follows.
        /// </summary>
        public void UpdateAppointmentStatus()
        {
            try
            {
                System.DateTime currentTime = System.DateTime.Now;
                // Only the time of day is kept, so it can be compared with StartTime and StopTime,
                // which hold offsets from midnight.
                TimeSpan now = new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second);
                int amountPaid = 0;

                decimal result = 0;
                // TryParse leaves result at 0 for empty or non-numeric text. Convert.ToInt32 then
                // rounds, so "0.4" counts as 0 and "0.6" as 1. A value outside the int range
                // throws and lands in the catch, leaving the status as it was.
                decimal.TryParse(AmountPaid, out result);
                amountPaid = Convert.ToInt32(result);

                // Same calendar day as now; the time parts of AppointmentDate and of now are
                // ignored here.
                if (AppointmentDate.Year == currentTime.Year && AppointmentDate.Month == currentTime.Month && AppointmentDate.Day == currentTime.Day)
                {
                    if (this.StartTime > now)
                    {
                        this.AppointmentStatus = ApplicationMessages.Appointment_Status_Follows;
                        this.StatusColor = Color.Gray;
                    }
                    else if (this.StopTime < now)
                    {
                        // A nonzero rounded paid amount is shown as an amount due; zero or
                        // unparsable text counts as complete.
                        if (amountPaid == 0)
                        {
                            this.AppointmentStatus = ApplicationMessages.Appointment_Status_Complete;
                            this.StatusColor = Color.FromHex("2e7d32");
                        }
                        else
                        {
                            this.AppointmentStatus = ApplicationMessages.Appointment_Status_AmountDue;
                            this.StatusColor = Color.FromHex("bf360c");
                        }
                    }
                    else if (this.StartTime < now && this.StopTime > now)
                    {
                        // Start and stop are compared strictly, so at exactly the start or the
                        // stop second no branch matches and the previous status stays.
                        this.AppointmentStatus = ApplicationMessages.Appointment_Status_Ongoing;
                        this.StatusColor = Color.FromHex("1565c0");
                    }
                }
                else if (this.AppointmentDate < currentTime)
                {
                    // Any earlier day is treated as finished and uses the same paid-amount rule as
                    // a finished appointment today.
                    if (amountPaid == 0)
                    {
                        this.AppointmentStatus = ApplicationMessages.Appointment_Status_Complete;
                        this.StatusColor = Color.FromHex("2e7d32");
                    }
                    else
                    {
                        this.AppointmentStatus = ApplicationMessages.Appointment_Status_AmountDue;
                        this.StatusColor = Color.FromHex("bf360c");
                    }
                }
                else if (this.AppointmentDate > currentTime)
                {
                    this.AppointmentStatus = ApplicationMessages.Appointment_Status_Follows;
                    this.StatusColor = Color.Gray;
                }
            }
            catch (Exception ex)
            {
                // The error goes to stderr and to App Center Crashes with the type name, message
                // and full exception text; status and color keep their old values.
                Console.Error.WriteLine(ex.ToString());
                Crashes.TrackError(ex, ErrorUtils.createCustomMessage("CustomErrorMessage", "E_L: " + this.GetType().ToString() + " E_M: " + ex.Message + "  E_E:  " + ex.ToString()));
            }
        }

        public string ClientID
        {
            get
            {
                return _clientID;
            }
            set
            {
                SetProperty(ref _clientID, value);
            }
        }

        public string Price
        {
            get
            {
                return _price;
            }
            set
            {
                SetProperty(ref _price, value);
                // PriceInCurrency and BackgroundColorForCurrency are computed getters, so bindings
                // learn of a Price change only through these calls.
                RaisePropertyChanged(nameof(PriceInCurrency));
                RaisePropertyChanged(nameof(BackgroundColorForCurrency));
            }
        }

        public string RepetitionInterval
        {
            get
            {
                return _repetitionInterval;
            }
            set
            {
                SetProperty(ref _repetitionInterval, value);
            }
        }

        /// <summary>
        /// Gives up to two capital initials from ServiceDescription. For example, "hair  cut color"
        /// gives "HC". A single word gives its first character with its case unchanged, and a blank
        /// description gives an empty string. Runs of spaces leave empty entries after Split, and
        /// RemoveAll drops them so they are not taken as words.
        /// </summary>
        public string Abreviation
        {
            get
            {
                List<string> words = new List<string>(this.ServiceDescription.Split(' '));
                words.RemoveAll(str => str.Length == 0);

                if (words.Count == 0)
                {
                    return string.Empty;
                }

                if (words.Count > 1)
                {
                    return words[0].Substring(0, 1).ToUpper() + words[1].Substring(0, 1).ToUpper();
                }
                else
                {
                    return words[0].Substring(0, 1);
                }
            }
        }

        public int AppointmentDay
        {
            get
            {
                return _appointmentDay;
            }
            set
            {
                SetProperty(ref _appointmentDay, value);
            }
        }

        /// <summary>
        /// A nonzero rounded AmountPaid gives the ARGB color; zero or unparsable text gives black.
        /// An amount too large for int makes Convert.ToInt32 throw, and the catch also turns that
        /// into black.
        /// </summary>
        public System.Drawing.Color BackgroundColorForCurrency
        {
            get
            {
                try
                {
                    decimal result = 0;
                    decimal.TryParse(AmountPaid, out result);

                    int amount = Convert.ToInt32(result);

                    if (amount != 0)
                    {
                        return System.Drawing.Color.FromArgb(236, 64, 122);
                    }
                    else
                    {
                        return System.Drawing.Color.Black;
                    }
                }
                catch
                {
                    return System.Drawing.Color.Black;
                }
            }
        }

        public string GetAppointmentDay
        {
            // DayOfWeek numbers Sunday as 0, so the weekday name array must start with Sunday and
            // hold seven entries.
            get => ApplicationMessages.Model_Appointment_Weekdays_Long[(int)AppointmentDate.DayOfWeek];
        }

        /// <summary>
        /// Builds "day month-name year" for message text: day 5 of month 3 gives "5 " +
        /// Month_Long_3 + " " + the year. Starting from null is harmless because string
        /// concatenation treats null as empty.
        /// </summary>
        public string GetFormattedAppointmentDateForSMS
        {
            get
            {
                string formattedDate = null;
                formattedDate += AppointmentDate.Day + " ";
                string date = "";

                switch (AppointmentDate.Month)
                {
                    case 1: date = ApplicationMessages.Month_Long_1; break;
                    case 2: date = ApplicationMessages.Month_Long_2; break;
                    case 3: date = ApplicationMessages.Month_Long_3; break;
                    case 4: date = ApplicationMessages.Month_Long_4; break;
                    case 5: date = ApplicationMessages.Month_Long_5; break;
                    case 6: date = ApplicationMessages.Month_Long_6; break;
                    case 7: date = ApplicationMessages.Month_Long_7; break;
                    case 8: date = ApplicationMessages.Month_Long_8; break;
                    case 9: date = ApplicationMessages.Month_Long_9; break;
                    case 10:date = ApplicationMessages.Month_Long_10; break;
                    case 11: date = ApplicationMessages.Month_Long_11; break;
                    case 12: date = ApplicationMessages.Month_Long_12; break;
                }
                formattedDate += date + " ";
                formattedDate += AppointmentDate.Year;

                return formattedDate;
            }
        }

        /// <summary>
        /// Gives the month name, plus the year only when it differs from the current year. For
        /// example, month 3 of next year gives Month_Long_3 + " " + that year. The AppointmentDate
        /// setter raises it because it depends on that date.
        /// </summary>
        public string AbbreviationKey
        {
            get
            {
                DateTime dateTime = DateTime.Now;

                string date = "";

                switch (AppointmentDate.Month)
                {
                    case 1: date = ApplicationMessages.Month_Long_1; break;
                    case 2: date = ApplicationMessages.Month_Long_2; break;
                    case 3: date = ApplicationMessages.Month_Long_3; break;
                    case 4: date = ApplicationMessages.Month_Long_4; break;
                    case 5: date = ApplicationMessages.Month_Long_5; break;
                    case 6: date = ApplicationMessages.Month_Long_6; break;
                    case 7: date = ApplicationMessages.Month_Long_7; break;
                    case 8: date = ApplicationMessages.Month_Long_8; break;
                    case 9: date = ApplicationMessages.Month_Long_9; break;
                    case 10: date = ApplicationMessages.Month_Long_10; break;
                    case 11: date = ApplicationMessages.Month_Long_11; break;
                    case 12: date = ApplicationMessages.Month_Long_12; break;
                }

                if (AppointmentDate.Year != dateTime.Year)
                {
                    date = date + " " + AppointmentDate.Year;
                }

                return date;
            }
        }

        public string PriceInCurrency
        {
            get => StringUtils.getPriceInCurrency(this.Price);
        }

        public string HolidaysDays
        {
            // For holiday entries the Price text is shown followed by the Days label; ordinary
            // appointments show an empty string.
            get => IsHoliday ? this.Price + " " + ApplicationMessages.Days : string.Empty;
        }

        public string AmountPaidInCurrency
        {
            get => StringUtils.getPriceInCurrency(this.AmountPaid);
        }

        public string Telephone
        {
            get
            {
                return _telephone;
            }
            set
            {
                SetProperty(ref _telephone, value);
            }
        }

        public DateTime AppointmentDate
        {
            get
            {
                return _appointmentDate;
            }
            set
            {
                SetProperty(ref _appointmentDate, value);
                // AppointmentDay mirrors the day of month, and From, To and AbbreviationKey are
                // computed from this date, so all of them are announced together.
                this.AppointmentDay = _appointmentDate.Day;
                RaisePropertyChanged(nameof(AbbreviationKey));
                RaisePropertyChanged(nameof(From));
                RaisePropertyChanged(nameof(To));
            }
        }

        public DateTime HolidayEndDate
        {
            get
            {
                return _holidayEndDate;
            }
            set
            {
                SetProperty(ref _holidayEndDate, value);                
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. HideControlsWhenHoliday, From, To and
        /// AppointmentColor read it, but a binding is not refreshed when only this value changes.
        /// </summary>
        public bool IsHoliday { get; set; } = false;

        public bool HideControlsWhenHoliday
        {
            get => !IsHoliday;
        }

        public TimeSpan StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                SetProperty(ref _startTime, value);

                // After the first assignment, StopTime follows StartTime at ServiceTimeDuration. A
                // sum that reaches the next day is clamped: start 23:00 with 2 hours gives
                // 1.01:00, whose Days is 1, so the stop becomes 23:59.
                if (!_firstTimeSettingStartTime)
                {
                    // Writes the field, not the property, so TimeDuration is not recomputed here;
                    // only the StopTime notification is raised.
                    _stopTime = _startTime.Add(this.ServiceTimeDuration);
                    if (_stopTime.Days > 0)
                    {
                        _stopTime = new TimeSpan(23, 59, 0);
                    }

                    RaisePropertyChanged(nameof(StopTime));
                }

                // Cleared after every assignment, including one that stores an unchanged value.
                _firstTimeSettingStartTime = false;
            }
        }

        public TimeSpan StopTime
        {
            get
            {
                return _stopTime;
            }
            set
            {
                SetProperty(ref _stopTime, value);
                // TimeDuration is the difference in minutes: start 10:00 and stop 11:30 give 90
                // minutes. A stop before the start gives a negative duration.
                TimeDuration = TimeSpan.FromMinutes(_stopTime.TotalMinutes - _startTime.TotalMinutes);                
            }
        }

        public TimeSpan TimeDuration
        {
            get
            {
                return _timeDuration;
            }
            set
            {
                SetProperty(ref _timeDuration, value);
            }
        }

        public TimeSpan ServiceTimeDuration
        {
            get
            {
                return _serviceTimeDuration;
            }
            set
            {
                _serviceTimeDuration = value;
            }
        }

        public string AppointmentTime
        {
            // Uses only the Hours and Minutes components, so seconds are dropped.
            get =>
                $"{StringUtils.formatHoursOrMinutes(StartTime.Hours)}:{StringUtils.formatHoursOrMinutes(StartTime.Minutes)} - {StringUtils.formatHoursOrMinutes(StopTime.Hours)}:{StringUtils.formatHoursOrMinutes(StopTime.Minutes)}";            
        }

        public string StartTimeFormatted
        {
            get => $"{StringUtils.formatHoursOrMinutes(StartTime.Hours)}:{StringUtils.formatHoursOrMinutes(StartTime.Minutes)}";
        }

        public string StopTimeFormatted
        {
            get => $"{StringUtils.formatHoursOrMinutes(StopTime.Hours)}:{StringUtils.formatHoursOrMinutes(StopTime.Minutes)}";
        }

        /// <summary>
        /// Builds a two-line label, "value\ntext". Hours are truncated and leftover minutes rounded
        /// up. For example, 1:30 gives "1" + Hour over "30" + MinutesShort. A span of 0:01:30 gives
        /// 0 hours and 2 minutes, shown as "2" over Minutes. A zero span gives "0" over Minutes. A
        /// lone single unit uses the OneM or OneF word instead of a digit.
        /// </summary>
        public string Duration
        {
            get
            {
                TimeSpan ts = this.StopTime - this.StartTime;

                int hours = (int)System.Math.Truncate(ts.TotalHours);
                int minutes = (int)System.Math.Ceiling(ts.TotalMinutes % 60);

                string timeValue = string.Empty;
                string timeText = string.Empty;

                if (hours == 0 && minutes == 0)
                {
                    timeValue = minutes.ToString();
                    timeText = ApplicationMessages.Minutes;
                }
                else if (hours == 0)
                {
                    if (minutes == 1)
                    {
                        timeValue = ApplicationMessages.OneM;
                        timeText = ApplicationMessages.Minute;
                    }
                    else
                    {
                        timeValue = minutes.ToString();
                        timeText = ApplicationMessages.Minutes;
                    }
                }
                else if (minutes == 0)
                {
                    if (hours == 1)
                    {
                        timeValue = ApplicationMessages.OneF;
                        timeText = ApplicationMessages.Hour;
                    }
                    else
                    {
                        timeValue = hours.ToString();
                        timeText = ApplicationMessages.Hours;
                    }
                }
                else
                {
                    if (hours == 1)
                    {
                        timeValue = $"{hours} {ApplicationMessages.Hour}";
                    }
                    else
                    {
                        timeValue = $"{hours} {ApplicationMessages.Hours}";
                    }

                    if (minutes == 1)
                    {
                        timeText = $"{minutes} {ApplicationMessages.Minute}";
                    }
                    else
                    {
                        timeText = $"{minutes} {ApplicationMessages.MinutesShort}";
                    }
                }

                return timeValue + "\n" + timeText;
            }
        }

        public string ServiceDescription
        {
            get
            {
                return _serviceDescription;
            }
            set
            {
                SetProperty(ref _serviceDescription, value);
            }
        }

        /// <summary>
        /// Descriptions of 36 characters or more are cut to their first 35 plus "...", so a
        /// 40-character description becomes 38 characters.
        /// </summary>
        public string ServiceDescriptionTruncated
        {
            get
            {
                if (this.ServiceDescription.Length < 36)
                {
                    return _serviceDescription;
                }
                else
                {
                    return _serviceDescription.Substring(0, 35) + "...";
                }
            }
        }

        public string AmountPaid
        {
            get
            {
                return _amountPaid;
            }
            set
            {
                SetProperty(ref _amountPaid, value);
                // BackgroundColorForCurrency and AmountPaidInCurrency are computed from this
                // value. ShowAmountPaid is not, because it follows AppointmentStatus, which only
                // UpdateAppointmentStatus recomputes.
                RaisePropertyChanged(nameof(BackgroundColorForCurrency));
                RaisePropertyChanged(nameof(AmountPaidInCurrency));
            }
        }

        public int SelectedRepetitonTypeIndex
        {
            get
            {
                return _selectedRepetitonTypeIndex;
            }
            set
            {
                SetProperty(ref _selectedRepetitonTypeIndex, value);
            }
        }

        /// <summary>
        /// Selects the picker text for the stored type index. RepeatType has four entries, so the
        /// index must be 0 to 3 or the list indexer throws.
        /// </summary>
        public void InitializePicker()
        {
            this.SelectedRepetitonItem = this.RepeatType[this.SelectedRepetitonTypeIndex];
        }

        public string SelectedRepetitonItem
        {
            get => _selectedRepetitionItem;
            set => SetProperty(ref _selectedRepetitionItem, value);
        }

        public bool IsRecursive
        {
            get => _isRecursive;
            set
            {
                SetProperty(ref _isRecursive, value);
                // RepeatMessage is chosen from IsRecursive, so it changes whenever this value
                // does.
                RaisePropertyChanged(nameof(RepeatMessage));
            }
        }

        /// <summary>
        /// The repeat section is disabled only for company owners whose active license type is
        /// Basic.
        /// </summary>
        public bool IsRecursiveSectionEnabled
        {
            get => !BaseViewModel.Connection.CurrentUser.IsOwnerOnCurrentCompany ||
                  (BaseViewModel.Connection.CurrentUser.IsOwnerOnCurrentCompany &&
                    BaseViewModel.Connection.CurrentUser.Licensing.ActiveLicenseType != Licensing.LicenseType.Basic);
        }

        public string RepeatMessage
        {
            get => IsRecursive ? ApplicationMessages.Screen_AppointmentDetails_RepeatMessage : ApplicationMessages.Screen_AppointmentDetails_NoRepeatMessage;
        }

        public List<string> RepeatType
        {
            // A new list is built on every get. Its order must match the cases in
            // BuildAppointmentSnapshots and the stored SelectedRepetitonTypeIndex.
            get => new List<string> { ApplicationMessages.Days, ApplicationMessages.Screen_AppointmentDetails_Weeks, ApplicationMessages.Screen_AppointmentDetails_Months, ApplicationMessages.Screen_AppointmentDetails_Years, };
        }

        public string AppointmentRepetitionPeriodText
        {
            get => ApplicationMessages.Screen_AppointmentDetails_SelectRepeatTime;
        }

        public string UntilDate
        {
            get => ApplicationMessages.Screen_AppointmentDetails_RecurringAppointmentsUntilDate;
        }

        public bool ShowAmountPaid
        {
            // Compares against the localized status text, so it is true only when
            // AppointmentStatus holds exactly that string, as UpdateAppointmentStatus sets it.
            get => AppointmentStatus == ApplicationMessages.Appointment_Status_AmountDue;
        }

        #region Strings
        public string AppointmentDateText
        {
            get => ApplicationMessages.Screen_AppointmentDetails_AppointmentDate;
        }

        public string AppointmentStartText
        {
            get => ApplicationMessages.Screen_AppointmentDetails_AppointmentStart;
        }

        public string AppointmentEndText
        {
            get => ApplicationMessages.Screen_AppointmentDetails_AppointmentEnd;
        }

        public string AppointmentPriceText
        {
            get => ApplicationMessages.Screen_AppointmentDetails_AppointmentPrice;
        }

        public string AppointmentRemainingPriceText
        {
            get => ApplicationMessages.Appointment_Status_AmountDue;
        }

        public string CallClientText
        {
            get => ApplicationMessages.Screen_AppointmentDetails_CallClient;
        }

        public string SMSClientText
        {
            get => ApplicationMessages.Screen_AppointmentDetails_SMSClient;
        }

        public string ServiceDescriptionPlaceholder
        {
            get => ApplicationMessages.Screen_AppointmentDetails_ServiceDescriptionPlaceholder;
        }

        public string HolidayFrom
        {
            get => ApplicationMessages.Screen_Holiday_From;
        }

        public string HolidayTo
        {
            get => ApplicationMessages.Screen_Holiday_To;
        }
        #endregion

        /// <summary>
        /// Builds a separate instance, used by GetSnapshots. StartTime goes in through the
        /// constructor, and the stop, duration and service-duration values go straight into fields,
        /// so the linked-time setters recompute nothing. The snapshot list is new but holds the
        /// same entry objects. AppointmentStatus, StatusColor and the state saved by GetSnapshot
        /// are not carried over.
        /// </summary>
        public Appointment Copy()
        {
            Appointment copy = new Appointment(this.StartTime)
            {
                Id = this.Id,
                EmployeeID = this.EmployeeID,
                ClientOrCompanyName = this.ClientOrCompanyName,
                Telephone = this.Telephone,
                AppointmentDate = this.AppointmentDate,
                _stopTime = this.StopTime,
                _timeDuration = this.TimeDuration,
                _serviceTimeDuration = this.ServiceTimeDuration,
                ServiceDescription = this.ServiceDescription,
                ClientID = this.ClientID,
                FirstTextMessageID = this.FirstTextMessageID,
                SecondTextMessageID = this.SecondTextMessageID,
                UserAssociatedWithEmployeeID = this.UserAssociatedWithEmployeeID,
                IsHoliday = this.IsHoliday,
                HolidayEndDate = this.HolidayEndDate,
                IsRecursive = this.IsRecursive,
                RepetitionInterval = this.RepetitionInterval,
                SelectedRepetitonTypeIndex = this.SelectedRepetitonTypeIndex,

                AppointmentsSnapshots = new List<AppointmentSnapshot>()
            };

            copy.AppointmentsSnapshots.AddRange(this.AppointmentsSnapshots);

            // Unlike Merge, empty Price and AmountPaid text is copied as is.
            copy.Price = this.Price;
            copy.AmountPaid = this.AmountPaid;

            return copy;
        }

        /// <summary>
        /// Copies another appointment's values into this instance. Time fields are written
        /// directly, so no StartTime or StopTime notification is raised and nothing is recomputed.
        /// An empty Price or AmountPaid becomes "0", while null passes through unchanged. The
        /// snapshot list is rebuilt from the other instance's entry objects.
        /// </summary>
        public void Merge(Appointment ap)
        {
            this.Id = ap.Id;
            this.EmployeeID = ap.EmployeeID;
            this.ClientOrCompanyName = ap.ClientOrCompanyName;
            this.Telephone = ap.Telephone;
            this.AppointmentDate = ap.AppointmentDate;
            this._startTime = ap.StartTime;
            this._stopTime = ap.StopTime;
            this._timeDuration = ap.TimeDuration;
            this._serviceTimeDuration = ap.ServiceTimeDuration;
            this.ServiceDescription = ap.ServiceDescription;
            this.ClientID = ap.ClientID;
            this.FirstTextMessageID = ap.FirstTextMessageID;
            this.SecondTextMessageID = ap.SecondTextMessageID;
            this.UserAssociatedWithEmployeeID = ap.UserAssociatedWithEmployeeID;
            this.HolidayEndDate = ap.HolidayEndDate;
            this.IsHoliday = ap.IsHoliday;
            this.IsRecursive = ap.IsRecursive;
            this.RepetitionInterval = ap.RepetitionInterval;
            this.SelectedRepetitonTypeIndex = ap.SelectedRepetitonTypeIndex;
            this.AppointmentsSnapshots = new List<AppointmentSnapshot>();// reset it
            this.AppointmentsSnapshots.AddRange(ap.AppointmentsSnapshots);
            this.Price = ap.Price != string.Empty ? ap.Price : "0";
            this.AmountPaid = ap.AmountPaid != string.Empty ? ap.AmountPaid : "0";

            // If GetSnapshot had been applied to this instance, this writes the merged price and
            // paid amount into the entry for the merged date. It then restores the date, paid
            // amount and price saved before that snapshot was applied.
            RevertSnapshot();
        }

        /// <summary>
        /// Joins client and service with " - ". A result of 50 characters or more is cut to its
        /// first 49 plus "...".
        /// </summary>
        public string AppointmentGist
        {
            get
            {
                string gist = ClientOrCompanyName + " - " + ServiceDescription;

                if (gist.Length < 50)
                {
                    return gist;
                }
                else
                {
                    return gist.Substring(0, 49) + "...";
                }
            }
        }

        public DateTime From
        {
            get
            {
                // A holiday starts at AppointmentDate as stored. An appointment adds StartTime to
                // that date, which gives the intended moment when AppointmentDate holds midnight,
                // as the date-only values from snapshots do.
                return (IsHoliday) ? AppointmentDate : AppointmentDate.Add(StartTime);
            }
        }

        public DateTime To
        {
            get
            {
                // A holiday runs through the last second of HolidayEndDate's day, whatever time of
                // day that value carries.
                return (IsHoliday) ? new DateTime(HolidayEndDate.Year, HolidayEndDate.Month, HolidayEndDate.Day, 23, 59, 59) :
                                      AppointmentDate.Add(StopTime);
            }
        }

        /// <summary>
        /// Holiday takes precedence over recurring. Other appointments use the ColorAccent entry in
        /// the running application's resources.
        /// </summary>
        public Color AppointmentColor
        {
            get
            {
                if (this.IsHoliday)
                {
                    return Color.LightGray;
                }

                if (this.IsRecursive)
                {
                    return Color.BlueViolet;
                }

                return (Color)Xamarin.Forms.Application.Current.Resources["ColorAccent"];
            }
        }

        /// <summary>
        /// Expands a recurring appointment into dated entries, once; it does nothing when the
        /// appointment isn't recurring or already has entries. The first entry is AppointmentDate's
        /// day, and up to 5500 more follow until a date passes HolidayEndDate. Every entry copies
        /// the current Price and AmountPaid. Weekly with interval 2 from day d gives d, d+14, d+28
        /// and so on.
        /// </summary>
        public void BuildAppointmentSnapshots()
        {
            if (this.IsRecursive && AppointmentsSnapshots.Count == 0)
            {
                // The time of day is dropped so entries can be matched by calendar day in
                // GetSnapshot and UpdateSnapshot.
                DateTime appointmentDate = new DateTime(AppointmentDate.Year, AppointmentDate.Month, AppointmentDate.Day);

                AppointmentSnapshot snapshot = new AppointmentSnapshot()
                {
                    AppointmentDate = appointmentDate,
                    AmountPaid = AmountPaid,
                    Price = Price
                };

                AppointmentsSnapshots.Add(snapshot);

                for (int i = 0; i < 5500; i++)
                {
                    AppointmentSnapshot tempSnapshot = new AppointmentSnapshot()
                    {
                        AmountPaid = AmountPaid,
                        Price = Price
                    };

                    int interval = 1;
                    // TryParse sets interval to 0 when the text isn't an integer, overriding the 1
                    // above. Such text therefore ends the series after the first entry, just as an
                    // explicit "0" does.
                    int.TryParse(RepetitionInterval, out interval);

                    if (interval == 0)
                    {
                        break;
                    }

                    // Days and weeks step from the previous date; months and years are computed
                    // from the first entry.
                    switch (SelectedRepetitonTypeIndex)
                    {
                        case 0:
                            {
                                //day                                
                                appointmentDate = appointmentDate.AddDays(interval);
                                break;
                            }
                        case 1:
                            {
                                //weeks                                
                                appointmentDate = appointmentDate.AddDays(7 * interval);
                                break;
                            }
                        case 2:
                            {
                                //months, counted from the first occurrence so a day clamped to a
                                //short month's end (31 Jan -> 28 Feb) is not kept for the later ones
                                appointmentDate = snapshot.AppointmentDate.AddMonths(interval * (i + 1));
                                break;
                            }
                        case 3:
                            {
                                //years, counted from the first occurrence (29 Feb comes back)
                                appointmentDate = snapshot.AppointmentDate.AddYears(interval * (i + 1));
                                break;
                            }
                    }

                    // HolidayEndDate doubles as the series end, and a date equal to it is still
                    // added.
                    if (appointmentDate > HolidayEndDate)
                    {
                        break;
                    }

                    tempSnapshot.AppointmentDate = appointmentDate;

                    AppointmentsSnapshots.Add(tempSnapshot);
                }
            }
        }

        /// <summary>
        /// Applies the entry for TargetDate's calendar day to this instance and returns it, saving
        /// the prior date, paid amount and price for RevertSnapshot. When no entry matches, it
        /// returns null and changes nothing. The instance itself is modified, so a caller that
        /// needs the original intact applies the entry to a Copy, as GetSnapshots does.
        /// </summary>
        public Appointment GetSnapshot(DateTime TargetDate)
        {
            AppointmentSnapshot snapshot =
                          AppointmentsSnapshots.Where(a => a.AppointmentDate == new DateTime(TargetDate.Year, TargetDate.Month, TargetDate.Day)).FirstOrDefault();

            if (snapshot != null)
            {
                // Each call overwrites the saved state. Two calls without a revert in between
                // therefore save the first snapshot's values, not the appointment's own.
                _beforeSnapshotWasApplied = new AppointmentSnapshot();
                _beforeSnapshotWasApplied.AppointmentDate = AppointmentDate;
                _beforeSnapshotWasApplied.AmountPaid = AmountPaid;
                _beforeSnapshotWasApplied.Price = Price;

                AppointmentDate = snapshot.AppointmentDate;
                AmountPaid = snapshot.AmountPaid;
                Price = snapshot.Price;

                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns one Copy per entry whose date falls in the inclusive range, each with that entry
        /// applied; the original instance is left unchanged. Entries are midnight values, so an
        /// EndDate at midnight still includes its own day. The lookup inside GetSnapshot can't
        /// miss, because each date comes from the list the copy shares.
        /// </summary>
        public List<Appointment> GetSnapshots(DateTime StartDate, DateTime EndDate)
        {
            List<Appointment> appointments = new List<Appointment>();

            foreach (AppointmentSnapshot snapshot in AppointmentsSnapshots.Where(
                                                     a => a.AppointmentDate >= StartDate && a.AppointmentDate <= EndDate))
            {
                Appointment copy = this.Copy();
                appointments.Add(copy.GetSnapshot(snapshot.AppointmentDate));
            }

            return appointments;
        }


        /// <summary>
        /// Does nothing until GetSnapshot has run. The current price and paid amount are first
        /// saved into the matching entry, so edits made while a snapshot was applied are kept; then
        /// the saved values return. The saved state isn't cleared, so a later call restores the
        /// same values again.
        /// </summary>
        public void RevertSnapshot()
        {
            if (_beforeSnapshotWasApplied != null)
            {
                this.UpdateSnapshot();
                AppointmentDate = _beforeSnapshotWasApplied.AppointmentDate;
                AmountPaid = _beforeSnapshotWasApplied.AmountPaid;
                Price = _beforeSnapshotWasApplied.Price;
            }
        }

        private AppointmentSnapshot _beforeSnapshotWasApplied;

        /// <summary>
        /// Matches exact DateTime values, so TargetDate must be midnight of the day; a value with a
        /// time part removes nothing.
        /// </summary>
        public void DeleteSingleSnapshot(DateTime TargetDate)
        {
            AppointmentsSnapshots.RemoveAll(a => a.AppointmentDate == TargetDate);
        }

        /// <summary>
        /// Removes every entry on or after StartDate. Entries sit at midnight, so a StartDate with
        /// a time part keeps that day's entry.
        /// </summary>
        public void DeleteFutureSnapshot(DateTime StartDate)
        {
            AppointmentsSnapshots.RemoveAll(a => a.AppointmentDate >= StartDate);
        }

        /// <summary>
        /// Writes the current price and paid amount into the entry for AppointmentDate's day; when
        /// no entry exists, nothing changes. Copy shares entry objects, so calling this on a copy
        /// from GetSnapshots also updates the original's entry.
        /// </summary>
        public void UpdateSnapshot()
        {
            AppointmentSnapshot snapshot =
                AppointmentsSnapshots.Where(a => a.AppointmentDate == new DateTime(AppointmentDate.Year, AppointmentDate.Month, AppointmentDate.Day)).FirstOrDefault();
            
            if (snapshot != null)
            {
                snapshot.AmountPaid = AmountPaid;
                snapshot.Price = Price;
            }
        }        
    }

    /// <summary>
    /// Holds the price and paid amount for one day of a recurring appointment. AppointmentDate is
    /// midnight of that day when BuildAppointmentSnapshots creates the entry.
    /// </summary>
    public class AppointmentSnapshot
    { 
        public string Price { get; set; }
        public string AmountPaid { get; set; }
        public DateTime AppointmentDate { get; set; }
    }

    /// <summary>
    /// Pairs a validation result type with the message text to show for it.
    /// </summary>
    public class AppointmentValidationModel
    {
        public ValidationResultType MessageType { get; set; }
        public string MessageText { get; set; }
    }
}
