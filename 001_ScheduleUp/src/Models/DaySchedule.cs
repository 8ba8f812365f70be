/*
 * Groups one day's appointments and keeps a formatted income total in step with the collection.
 */
using ScheduleUp.Utils;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ScheduleUp.Models
{
    public class DaySchedule : ViewModels.BaseModel
    {
        public ObservableCollection<Models.Appointment> Appointments { get; private set; }
        public DaySchedule()
        {
            Appointments = new ObservableCollection<Appointment>();
            this.Appointments.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Appointments_CollectionChanged);

        }
        /// <summary>
        /// Runs on every add, remove, replace, move or reset and recomputes from scratch. Price
        /// edits on an appointment already in the collection do not trigger it.
        /// </summary>
        private void Appointments_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            decimal totalGains = 0;
            foreach (var app in Appointments)
            {
                decimal price = 0;
                // Prices that fail to parse, and holiday entries, add nothing; for example "50", a
                // holiday "30" and "abc" total 50.
                if (Decimal.TryParse(app.Price, out price))
                {
                    if (!app.IsHoliday)
                    {
                        totalGains += price;
                    }
                }
            }

            // Any exception from formatting is swallowed, leaving the previous total in place.
            try
            {
                this.TotalGainsInRON = StringUtils.getPriceInCurrency(totalGains.ToString("N"));
            }
            catch (Exception)
            {

            }
        }

        public DateTime? DateTime
        {
            get
            {
                // Taken from the first appointment, so it is null for an empty day.
                if (this.Appointments != null && this.Appointments.Count > 0 )
                    return this.Appointments.ElementAt(0).AppointmentDate;
                return null;
            }
        }

        private string _totalGainsInRON;
        public string TotalGainsInRON { get => _totalGainsInRON; set => SetProperty(ref this._totalGainsInRON, value); }

        public string TotalIncomeDescription { get => ApplicationMessages.Screen_Appointment_TotalIncome; }
        public string NoAppointmentsPlaceholder { get => ApplicationMessages.Screen_Appointments_NoAppointmentsPresentForSelectedDate; }
    }
}
