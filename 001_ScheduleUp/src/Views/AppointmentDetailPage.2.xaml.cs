using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using ScheduleUp.ViewModels.DataTemplateSelectors;
using ScheduleUp.Views.BaseViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ScheduleUp.Views
{
    public partial class AppointmentDetailPage : ContentPage<AppointmentDetailViewModel>
    {
    }
}
