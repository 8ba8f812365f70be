/*
 * About screen whose XAML binds to the page itself, reading localized labels and the installed app
 * version from its properties. Tapping the entries opens a prefilled support email, the store
 * listing, a third-party software page, or the website. Errors from composing the email are
 * swallowed, so a failed tap leaves the page as it was.
 */
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class About : Views.BaseViews.FabContentPage
    {
        public About()
        {
            InitializeComponent();

            // The page is its own binding source, so XAML bindings resolve directly to the string
            // properties below.
            BindingContext = this;

            VersionTracking.Track();
        }

        #region Strings
        public string AboutTitle
        {
            get => ApplicationMessages.MenuItem_About;
        }

        public string AboutSection
        {
            get => ApplicationMessages.Screen_About_Section;
        }

        public string AboutVersionTitle
        {
            get => ApplicationMessages.Screen_About_Version;
        }

        public string AboutVersionValue
        {
            // Taken from the installed package through Xamarin.Essentials, not from the localized
            // messages.
            get => VersionTracking.CurrentVersion;
        }

        public string AboutShare
        {
            get => ApplicationMessages.Screen_About_Share;
        }

        public string AboutContact
        {
            get => ApplicationMessages.Screen_About_Contact;
        }

        public string AboutOpenWebsite
        {
            get => ApplicationMessages.Screen_About_AccessWebsite;
        }

        public string AboutRateUs
        {
            get => ApplicationMessages.Screen_About_Review;
        }

        public string ThirdPartySoftware
        {
            get => ApplicationMessages.Screen_ThirdPartySoftware_Title;
        }
        #endregion

        async void AboutContact_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The subject format receives seven arguments in order: user ID, main company ID,
                // app version, manufacturer, model, platform and OS version. A missing current
                // user throws here and falls into the general catch.
                var MessageForEmail = new EmailMessage
                {
                    Subject = string.Format(ApplicationMessages.Screen_About_MailSubject, BaseViewModel.Connection.CurrentUser.ID, BaseViewModel.Connection.CurrentUser.MainCompanyID, VersionTracking.CurrentVersion, DeviceInfo.Manufacturer, DeviceInfo.Model, DeviceInfo.Platform, DeviceInfo.VersionString),
                    Body = string.Empty,
                    To = new System.Collections.Generic.List<string> { BaseViewModel.ContactEmailAddress },
                };

                // Opens the device mail composer; devices without email support raise
                // FeatureNotSupportedException, which is ignored.
                await Email.ComposeAsync(MessageForEmail);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
            }
            catch (Exception)
            {
            }
        }

        [Obsolete]
        void AboutRateUs_Tapped(object sender, EventArgs e)
        {
            // The market scheme targets the Android store listing for AppIdInStore.
            Device.OpenUri(new Uri("market://details?id=" + BaseViewModel.AppIdInStore));
        }

        async void ThirdPartySoftware_Tapped(object sender, EventArgs e)
        {
            // Pushed onto the navigation stack, so going back returns to this page.
            await Navigation.PushAsync(new ThirdPartySoftware());
        }

        async void AboutOpenWebsite_Tapped(object sender, EventArgs e)
        {
            // SystemPreferred lets the platform choose an in-app browser where one exists.
            await Browser.OpenAsync(BaseViewModel.WebsiteURL, BrowserLaunchMode.SystemPreferred);
        }
    }
}
