/*
 * Page where the user picks contacts to import as clients. Each time it appears, it hands the
 * client list given to the constructor to the view model, loads items and then shows any pending
 * announcements. AddPerson moves on to the import page when at least one contact is chosen and
 * otherwise shows an alert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using Xamarin.Forms;
using ScheduleUp.Models;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class ImportSelectedContacts : ContentPage<ImportSelectedContactsViewModel>
    {
        private IEnumerable<Client> _clients;
        public ImportSelectedContacts(IEnumerable<Client> Clients)
        {
            InitializeComponent();
            _clients = Clients;
            ViewModel.Title = ApplicationMessages.Screen_ClientPage_ImportContacts;
            ViewModel.ViewClientsHint = ApplicationMessages.ViewClientsImportContactHint;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();            
            // Assigned here rather than in the constructor, so it is set again on every appearance
            // and before the load below runs.
            ViewModel.ExistingClients = _clients;
            await ViewModel.ExecuteLoadItemsCommand(false);
            //Check if announcements awaiting
            List<Announcement> announcements = await ViewModel.GetUserAnnouncements();
            await DisplayAnnouncements(announcements);
        }

        public Func<Task> AddPerson => async() =>
        {
            List<Client> contactsToSave = ViewModel.GetClientsToImport();
            if(contactsToSave.Count > 0)
            {
                // The page change runs on the UI thread and swaps the whole root page instead of
                // pushing onto navigation.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new ImportFromContactsPage(contactsToSave);
                });
            }
            else
            {
                // With nothing selected, the user stays on this page.
                await DisplayAlert(ApplicationMessages.Screen_ClientPage_ImportContacts, ApplicationMessages.Screen_ClientPage_ImportContacts_NoContactSelected, ApplicationMessages.DialogReponse_Continue);
            }
        };

        void SelectAll_Clicked(object sender, System.EventArgs e)
        {
            ViewModel.ToogleStatus();
        }
    }
}
