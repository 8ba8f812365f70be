/*
 * Code-behind for a page that lists the user's businesses. Each time it appears, it starts loading
 * items, shows the user's announcements, then warns if the user owns more companies than the
 * licence allows. Saving asks for confirmation and validates owner companies in order, stopping at
 * the first failure before the view model saves. Adding a business opens a new-business page only
 * while the company count is below the licence limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScheduleUp.ViewModels;
using ScheduleUp.Models;
using Xamarin.Essentials;

namespace ScheduleUp.Views
{
    [System.ComponentModel.DesignTimeVisible(false)]
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class BusinessPage : ScheduleUp.Views.BaseViews.ContentPage<BusinessViewModel>
    {
        public BusinessPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Execute returns void, so the announcement steps below do not wait for any loading
            // the command starts.
            ViewModel.LoadItemsCommand.Execute(null);

            List<Announcement> announcements = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(announcements);

            await CheckForBlockedCompaniesWhereUserIsOwner();
        }

        protected async System.Threading.Tasks.Task<bool> CheckForBlockedCompaniesWhereUserIsOwner()
        {
            int numberOfOwners = BaseViewModel.Connection.CurrentUser.Companies.Where(c => c.IsOwner).Count();
            // For example, owning 3 companies under a licence for 2 gives 3 > 2, so the alert
            // shows, with numberOfOwners - 1 = 2 formatted into the message.
            if (numberOfOwners > BaseViewModel.Connection.CurrentUser.Licensing.NumberOfCompanies)
            {
                await DisplayAlert(ApplicationMessages.MenuItem_BusinessDescription, String.Format(ApplicationMessages.Business_AreCompaniesWithNoLicenseMessage, numberOfOwners - 1), ApplicationMessages.DialogReponse_Continue);
            }
            // The result is true whether or not the alert was shown.
            return true;
        }

        private async void SaveItem_Clicked(object sender, EventArgs e)
        {
            var exit = await DisplayAlert(ApplicationMessages.Screen_Businesses_Save_Title, ApplicationMessages.Screen_Businesses_Save_Message, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

            if (exit)
            {
                //Keep validating the companies until one of the Companies fail validation, show a warning and return 
                foreach (Company co in ViewModel.Businesses)
                {
                    // Companies not flagged IsOwnersCompany are not validated.
                    if (co.IsOwnersCompany)
                    {
                        var validationResult = await (co.Validate());
                        // Key false means the company failed validation, and Value holds the
                        // message to show.
                        if (validationResult.Key == false)
                        {
                            await DisplayAlert(ApplicationMessages.Screen_NewBusinesses_EditExistingCompanyTitle, validationResult.Value, ApplicationMessages.DialogReponse_Continue);
                            return; // one of the companies failed validation so return
                        }
                    }
                }

                await ViewModel.SaveCompanyChange();
            }
        }

        public Func<System.Threading.Tasks.Task> AddNewBusiness => async () =>
        {
            // With a licence for 3 companies and 2 existing, 2 < 3 opens the page; at 3 existing,
            // the licence-exceeded alert shows instead.
            if (ViewModel.NumberOfExistingCompanies < BaseViewModel.Connection.CurrentUser.Licensing.NumberOfCompanies)
            {
                var newBusinessPage = new NewBusinessPage(false);
                newBusinessPage.ViewModel.NewBusiness.IsMainCompany = false; // Set it to false as its not the main company we are adding
                await this.Navigation.PushAsync(newBusinessPage);
            }
            else
            {
                await DisplayAlert(ApplicationMessages.MenuItem_BusinessDescription, ApplicationMessages.Screen_Services_CompanyLicenseExceeded, ApplicationMessages.DialogReponse_Continue);
            }
        };
    }
}
