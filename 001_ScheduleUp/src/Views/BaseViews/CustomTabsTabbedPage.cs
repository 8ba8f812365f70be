/*
 * Tabbed page base that carries two bindable values, the start date of the week and an async
 * handler for a floating button, and shows announcements through the same dialog routine as the
 * content-page bases. Both properties default to two-way binding, so a change made on the page
 * flows back to the bound view-model property. Announcements are walked in order; plain ones wait
 * for Continue, and a tutorial-marked one asks Yes/No, opening the link and ending the walk on
 * Yes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using ScheduleUp.Models;
using ScheduleUp.Models.Enums;

namespace ScheduleUp.Views.BaseViews
{
	public class CustomTabsTabbedPage : TabbedPage
	{
        #region Bindable Properties

        /// <summary>
        /// Bindable Property for the start of week date
        /// </summary>
        public static readonly BindableProperty StartOfWeekDateProperty =
                 BindableProperty.Create("StartOfWeekDate",
                                          typeof(DateTime),
                                          typeof(DateTime),
                                          defaultValue: null,
                                          defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Bindable Property for Content FAB 
        /// </summary>
        public static readonly BindableProperty FabClickedProperty =
                 BindableProperty.Create("FabClicked",
                                          typeof(Func<Task>),
                                          typeof(Func<Task>),
                                          defaultBindingMode: BindingMode.TwoWay);

        #endregion


        #region Bindable Properties mapping

        /// <summary>
        /// Gets or sets the start of the week date
        /// </summary>
        public DateTime StartOfWeekDate
        {
            // The value lives in the bindable store, so bound and directly set values share one
            // slot; the cast unboxes it.
            get => (DateTime)GetValue(StartOfWeekDateProperty);
            set => SetValue(StartOfWeekDateProperty, value);
        }

        /// <summary>
        /// Gets or sets the Executable function on FAB click
        /// </summary>
        public Func<Task> FabClicked
        {
            // No default is given, so this is null until assigned or bound; check it before
            // invoking.
            get => (Func<Task>)GetValue(FabClickedProperty);
            set => SetValue(FabClickedProperty, value);
        }

        #endregion

        #region Validations

        /// <summary>
        /// Diplays all announcements returned by the method
        /// </summary>
        /// <returns>The announcement.</returns>
        protected async Task<bool> DisplayAnnouncements(List<Announcement> Announcements)
        {
            // An empty list shows no dialogs and still returns true.
            if (Announcements.Count > 0)
            {
                foreach (Announcement an in Announcements)
                {
                    if (an.TextMessage.StartsWith("#DISPLAY_TUTORIAL#"))
                    {
                        var UserResponse = await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_Announcement_Title,
                                                              ApplicationMessages.Screen_MyAccount_Subscription_Announcement_TutotrialMessage,
                                                              ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

                        if (UserResponse)
                        {
                            // Replace removes every occurrence of the marker, not only the leading
                            // one, before the text is parsed as a URI.
                            Device.OpenUri(new Uri(an.TextMessage.Replace("#DISPLAY_TUTORIAL#", "")));
                            return true;
                        }
                    }
                    else
                    {
                        await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_Announcement_Title, an.TextMessage,
                                           ApplicationMessages.DialogReponse_Continue);
                    }
                }
            }

            // Every path returns true, so the result does not tell whether a link was opened.
            return true;
        }

        #endregion
    }
}
