/*
 * Base view model holding only a busy flag and a title, each kept in a backing field and assigned
 * through BaseModel's SetProperty.
 */
using ScheduleUp.Models;

namespace ScheduleUp.ViewModels.BaseViewModels
{
    public class DatalessBaseViewModel : BaseModel
    {
        public DatalessBaseViewModel()
        {
        }

        /// <summary>
        /// This field is protected, so subclasses can read or set it directly without going through
        /// SetProperty.
        /// </summary>
        protected bool _isBusy = false;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        string _title = string.Empty;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
    }
}
