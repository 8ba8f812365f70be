/*
 * Bindable wrapper around an employee's Client data, with appointment totals and their display
 * strings. LoadItemsCommand hands refresh work to whoever subscribes to NeedToRefreshEvent and
 * marks the model busy while that handler runs.
 */
using ScheduleUp.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScheduleUp.Models
{
    public class Employee : BaseModel
    {
        public Client EmployeeData { get; set; }
        /// <summary>
        /// Built from the amount's default ToString and the ApplicationMessages currency text, so
        /// 120.5 shows as 120.5 followed by that text.
        /// </summary>
        public string TotalNotPaidYetAmountAsString => this._totalNotPaidYetAmount.ToString() + ApplicationMessages.Currency;
        private decimal _totalNotPaidYetAmount;
        public decimal TotalNotPaidYetAmount { 
            get => _totalNotPaidYetAmount; 
            set { SetProperty(ref this._totalNotPaidYetAmount, value); RaisePropertyChanged(nameof(this.TotalNotPaidYetAmountAsString)); }
        }
        public string TotalAmountAsString => this.TotalAmount.ToString() + ApplicationMessages.Currency;
        private decimal _totalAmount ;
        public decimal TotalAmount { 
            get => _totalAmount; 
            set { SetProperty(ref this._totalAmount, value); RaisePropertyChanged(nameof(this.TotalAmountAsString)); }
        }
        public string TotalAppointmentsAsString => ApplicationMessages.Model_Employee_TotalAppointments + this.TotalAppointments.ToString();
        private int _totalAppointments;
        public int TotalAppointments { 
            get => _totalAppointments; 
            set { SetProperty(ref this._totalAppointments, value); RaisePropertyChanged(nameof(this.TotalAppointmentsAsString)); }
        }

        private bool _isBusy = false;
        public bool IsBusy { get => _isBusy; set => SetProperty(ref this._isBusy, value); }


        /// <summary>
        /// Public delegate field rather than an event, so any holder can replace or invoke it.
        /// </summary>
        public EventHandler NeedToRefreshEvent;
        public Command LoadItemsCommand { get; set; }
        public Employee()
        {
            this.LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(true));
            this.IsBusy = false;
        }
        public async Task ExecuteLoadItemsCommand(bool RefreshRequired)
        {
            // With no subscriber nothing happens and IsBusy is untouched. The handler is called
            // synchronously, so IsBusy is true only until it returns, not until any work it starts
            // in the background finishes.
            if (NeedToRefreshEvent != null)
            {
                this.IsBusy = true;
                NeedToRefreshEvent(this, null);
                this.IsBusy = false;
            }
        }

        public ObservableCollection<Appointment> EmployeeAppointments { get;  set; }

    }
}
