/*
 * Runs the page for creating or joining a business. The constructor seeds the view model with a
 * pending invite. OnAppearing shows the user's announcements. Typing a 20-character code loads
 * that company's data. The save handler validates, asks for confirmation, saves, and then replaces
 * the app's main page with the appointments screen.
 */
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class NewBusinessPage
    { 
        public NewBusinessPage(bool IsSaveVisible = false)
        {
            
            ViewModel.IsSaveButtonVisible = IsSaveVisible;
            // The shared InviteId is copied into the new company and then cleared, so a pending
            // invite is picked up by one page only.
            ViewModel.NewBusiness.CompanyData.InviteCode = BaseViewModel.InviteId;
            BaseViewModel.InviteId = null;
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            var AnnouncementList = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(AnnouncementList);
        }

        async void SaveItem_Clicked(object sender, EventArgs e)
        {
            var isValid = await ViewModel.Validate();

            // Key says whether the data is valid; Value is reused, either as the error text or as
            // the argument of the join message.
            if (isValid.Key)
            {
                // A null invite code means a new company is being created; otherwise the user is
                // joining an existing one.
                var BusinessMessage=ViewModel.NewBusiness.CompanyData.InviteCode == null ? ApplicationMessages.Screen_NewBusinesses_AddNewCompanyMessage: string.Format(ApplicationMessages.Screen_NewBusinesses_JoinToCompanyMessage,isValid.Value);
                if (await DisplayAlert(ApplicationMessages.Screen_NewBusinesses_AddNewCompanyTitle,
                    BusinessMessage,
                    ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No))
                {
                    await ViewModel.SaveCompanyChange();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Replacing MainPage leaves this page behind and opens the appointments
                        // screen.
                        Application.Current.MainPage = new MainPage(MenuItemType.Appointments);
                    });

                }
            }
            else
            {
                await DisplayAlert(ApplicationMessages.Screen_NewBusinesses_InvalidNewCompanyData, isValid.Value, ApplicationMessages.DialogReponse_Continue);
            }
        }

        async void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a text of exactly 20 characters triggers a lookup; any other length re-enables
            // the screen.
            if ((sender as Entry).Text.Length == 20) 
            {
                if (ViewModel.NewBusiness.CompanyData.InviteCode != null)
                {
                    if (!(await ViewModel.PopulateWithData()))
                    {
                        await DisplayAlert(ApplicationMessages.DialogTitle_Warning, ApplicationMessages.Screen_NewBusinesses_InvalidInvitationCode, ApplicationMessages.DialogReponse_Continue);
                    }
                }
            }
            else ViewModel.NewBusiness.IsScreenEnable = true;
        }

    }
}
