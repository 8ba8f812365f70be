/*
 * Extends TabbedPage with two bindable properties: a floating button's visibility, Gone by
 * default, and its async click handler. It also adds a helper that shows announcements as alerts,
 * one after another.
 */
using ScheduleUp.Models;
using ScheduleUp.Models.Enums;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScheduleUp.Views.BaseViews
{
    public class FabTabbedPage : TabbedPage
    {
        public static readonly BindableProperty FabVisibilityProperty =
           BindableProperty.Create("FabVisibility", typeof(ViewStates), typeof(ViewStates), ViewStates.Gone);

        public static readonly BindableProperty FabClickedProperty =
            BindableProperty.Create("FabClicked", typeof(Func<Task>), typeof(Func<Task>), null);

        public ViewStates FabVisibility
        {
            get { return (ViewStates)GetValue(FabVisibilityProperty); }
            set { SetValue(FabVisibilityProperty, value); }
        }

        public Func<Task> FabClicked
        {
            get { return (Func<Task>)GetValue(FabClickedProperty); }
            set { SetValue(FabClickedProperty, value); }
        }

        /// <summary>
        /// Text starting with the tutorial marker asks yes/no. Yes opens the text, with every
        /// marker removed, as a URI and returns at once, skipping the rest; No skips that
        /// announcement unseen. Other texts are shown as awaited alerts. Always returns true.
        /// </summary>
        protected async Task<bool> DisplayAnnouncements(System.Collections.Generic.List<Announcement> Announcements)
        {
            if (Announcements.Count > 0)
            {
                foreach (Announcement an in Announcements)
                {
                    if (an.TextMessage.StartsWith("#DISPLAY_TUTORIAL#"))
                    {
                        if (!await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_Announcement_Title, ApplicationMessages.Screen_MyAccount_Subscription_Announcement_TutotrialMessage, ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No))
                            continue;
                        Device.OpenUri(new Uri(an.TextMessage.Replace("#DISPLAY_TUTORIAL#", "")));
                        return true;
                    }

                    await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_Announcement_Title, an.TextMessage, ApplicationMessages.DialogReponse_Continue);
                }
            }
            return true;
        }
    }
}
