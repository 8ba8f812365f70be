/*
 * Code-behind for a page that edits the SMS text template for one message type, passing all the
 * work to its view model. The constructor hands the message type to the view model before the XAML
 * is loaded, and each time the page appears it fetches the user's announcements and shows them.
 * Eight buttons each append a numbered entry to the text. Save and delete both ask for a Yes/No
 * confirmation before acting and then close the page.
 */
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.Views.BaseViews;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile), DesignTimeVisible(false)]
    public partial class SmsFormatEdit : ContentPage<ViewModels.SmsFormatEditViewModel>
    {
       

        public SmsFormatEdit(MessageType TypeOfTheMessage)
        {

            // The type is set on the view model before InitializeComponent, so it is already in
            // place when the XAML markup is built.
            ViewModel.TypeOfTheMessage = TypeOfTheMessage;
            InitializeComponent();

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Display waits for the fetch to finish, and this runs again on every appearance, not
            // just the first.
            var Announcements = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(Announcements);
        }

        private void Entry0_Clicked(object sender, EventArgs e)
        {
            // Each EntryN handler passes only its own index, 0 to 7; the view model decides what
            // text that index appends.
            ViewModel.AppendText(0);
        }

        private void Entry1_Clicked(object sender, EventArgs e)
        {
            ViewModel.AppendText(1);
        }

        private void Entry2_Clicked(object sender, EventArgs e)
        {
            ViewModel.AppendText(2);
        }

        private void Entry3_Clicked(object sender, EventArgs e)
        {
            ViewModel.AppendText(3);
        }

        private void Entry4_Clicked(object sender, EventArgs e)
        {
            ViewModel.AppendText(4);
        }

        private void Entry5_Clicked(object sender, EventArgs e)
        {
            ViewModel.AppendText(5);
        }

        private void Entry6_Clicked(object sender, EventArgs e)
        {
            ViewModel.AppendText(6);
        }

        private void Entry7_Clicked(object sender, EventArgs e)
        {
            ViewModel.AppendText(7);
        }

        private async void SaveItem_Clicked(object sender, EventArgs e)
        {
            if(await DisplayAlert(ApplicationMessages.Screen_Appointment_Appointment_Message_EditTemplateTitle, ApplicationMessages.Screen_Appointment_Appointment_Message_SaveTemplate,
                       ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No))
            {
                // The page is popped only after the save has been awaited, and only on Yes; No
                // leaves the page open with the edits intact.
                await ViewModel.SaveTemplate();
                await Navigation.PopAsync();
            }
        }
        private async void DeleteItem_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert(ApplicationMessages.Screen_Appointment_Appointment_Message_EditTemplateTitle, ApplicationMessages.Screen_Appointment_Appointment_Message_RestoreTemplate,
                       ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No))
            {
                // This handler calls RestoreTemplate, and its prompt uses the restore message.
                await ViewModel.RestoreTemplate();
                await Navigation.PopAsync();
            }
        }
    }
}
