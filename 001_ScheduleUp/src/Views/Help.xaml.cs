/*
 * Code-behind for the help page, which binds to its own view model: tapping a category lets the
 * view model show or hide its details, and tapping a subcategory opens a detail page for it.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScheduleUp.Models;
using ScheduleUp.Views.BaseViews;
using ScheduleUp.ViewModels;
using Xamarin.Essentials;
using System.Xml.Serialization;

namespace ScheduleUp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class Help : FabContentPage
    {
        private HelpViewModel ViewModel;

        public Help()
        {
            InitializeComponent();
            ViewModel = new HelpViewModel();
            BindingContext = ViewModel;
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The view model decides whether this tap shows or hides the category's details.
            ViewModel.HideOrShowDetailsList(e.Item as HelpCategory);
        }

        async void SubListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            HelpSubCategory tappedSubCategory = e.Item as HelpSubCategory;

            // The page is pushed onto the navigation stack, so going back returns here.
            await Navigation.PushAsync(new HelpSubItem(tappedSubCategory));
        }
    }
}
