/*
 * Static page helpers: LoadMenu chooses the first screen after sign-in, and DisplayDialogInfo
 * turns a list of strings into an alert.
 */
using System;
using System.Collections.Generic;
using ScheduleUp.Models;
using ScheduleUp.Services;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xamarin.Forms;

namespace ScheduleUp.Views.BaseViews
{
    public static class Helper
    {
        /// <summary>
        /// Without a main company the user goes to the add-company screen. With one, a pending
        /// InviteId takes priority over the appointments screen. Each replacement runs through
        /// BeginInvokeOnMainThread, so it may be called off the UI thread.
        /// </summary>
        public static void LoadMenu(Models.Authentication.AuthenticatedUser authenticatedUser)
        {
            if (authenticatedUser.MainCompanyID != null)
            {
                if (BaseViewModel.InviteId != null)
                    Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = new MainPage(MenuItemType.ExternalInvite));
                else
                    Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = new MainPage(MenuItemType.Appointments));

            }
            else
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = new MainPage(MenuItemType.AddCompanyToStartTheApp));
            }

        }

        /// <summary>
        /// Expects 4 strings (title, message, accept, cancel) or 3 (title, message, cancel). Other
        /// counts, a null payload (whose Count throws) or a failing alert all end in the toast.
        /// Being async void, its caller cannot await it.
        /// </summary>
        public static async void DisplayDialogInfo(MasterDetailPage View, object MessageItems)
        {
            try
            {
                // Inside the try block, so a non-list payload is turned into the toast below.
                var displayItems = (List<string>)MessageItems;
                if (displayItems.Count == 4)
                    await View.DisplayAlert(displayItems[0].ToString(), displayItems[1].ToString(), displayItems[2].ToString(), displayItems[3].ToString());
                else if (displayItems.Count == 3)
                    await View.DisplayAlert(displayItems[0].ToString(), displayItems[1].ToString(), displayItems[2].ToString());
                else DependencyService.Get<ScheduleUp.Services.IToast>().Show("invalid message provided to the message processor!");
            }
            catch (Exception)
            {
                DependencyService.Get<ScheduleUp.Services.IToast>().Show("invalid message provided to the message processor!");
            }
        }
    }
}
