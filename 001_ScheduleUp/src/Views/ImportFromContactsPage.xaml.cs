/*
 * Hands a list of clients to the page's view model, starts loading contacts whenever the page
 * appears, and swaps the app's root page for the clients menu once the view model raises its
 * import-complete event.
 */
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportFromContactsPage
    {
        public ImportFromContactsPage(List<Client> NewClients)
        {
            InitializeComponent();

            ViewModel.NewClients = NewClients;
            ViewModel.ImportComplete += ImportComplete_EventHandler;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.LoadContactsCommand.Execute(null);
        }

        private async void ImportComplete_EventHandler(object sender, EventArgs e)
        {
            // Marshalled to the UI thread so the root page swap happens there, whichever thread
            // raised the event.
            Device.BeginInvokeOnMainThread(() => { Application.Current.MainPage = new MainPage(MenuItemType.Clients); });
        }
    }
}
