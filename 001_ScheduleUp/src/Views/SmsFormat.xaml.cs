/*
 * Page that refreshes its view model and shows the user's announcements each time it appears, and
 * opens an edit page for one message type per tap handler.
 */
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsFormat : ContentPage<SmsFormatViewModel>
    {
        public SmsFormat()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The view model refreshes before the announcement fetch is awaited, so the page
            // updates without waiting on that call.
            ViewModel.RefreshUI();
            var announcements = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(announcements);
        }

        /// <summary>
        /// Each handler pushes a new edit page for its message type, and returning from it raises
        /// OnAppearing again, which refreshes this page.
        /// </summary>
        async void EditCancelation_Tapped(object sender, EventArgs e)
        => await Navigation.PushAsync(new SmsFormatEdit(MessageType.Cancelation));

        async void EditReminder_Tapped(object sender, EventArgs e)
        => await Navigation.PushAsync(new SmsFormatEdit(MessageType.Reminder));

        async void EditConfirmation_Tapped(object sender, EventArgs e)
        => await Navigation.PushAsync(new SmsFormatEdit(MessageType.Confirmation));

    }
}
