/*
 * Content page base for screens with a floating action button: it holds the button's visibility,
 * hidden by default as ViewStates.Gone, and the async function to run when it is pressed, both as
 * two-way bindable properties so a view model can drive them. ContentPage<T> derives from it, so
 * typed pages inherit these properties. It also shows a list of announcements in order as alerts,
 * where a tutorial-marked entry offers to open a link instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using ScheduleUp.Models;
using ScheduleUp.Models.Enums;

namespace ScheduleUp.Views.BaseViews
{
    public class FabContentPage : ContentPage
    {
        #region Bindable Properties

        /// <summary>
        /// Bindable Property for Content Button visibility
        /// </summary>
        public static readonly BindableProperty FabVisibilityProperty =
                 BindableProperty.Create("FabVisibility",
                                          typeof(ViewStates),
                                          typeof(ViewStates),
                                          defaultValue: ViewStates.Gone,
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
        /// Gets or sets the visiblitiy of the FAB
        /// </summary>
        /// <value>The Add button view state.</value>
        public ViewStates FabVisibility
        {
            // Returns Gone until something sets or binds another state.
            get => (ViewStates)GetValue(FabVisibilityProperty);
            set => SetValue(FabVisibilityProperty, value);
        }

        /// <summary>
        /// Gets or sets the Executable function on FAB click
        /// </summary>
        public Func<Task> FabClicked
        {
            // Null unless assigned or bound; invoking it yields a Task the caller can await.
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
            if (Announcements.Count > 0)
            {
                foreach (Announcement an in Announcements)
                {
                    // The marker check is case-sensitive, so a marker in other casing is shown as
                    // plain text.
                    if (an.TextMessage.StartsWith("#DISPLAY_TUTORIAL#"))
                    {
                        // The prompt shows fixed tutorial text rather than the announcement's own
                        // text.
                        var UserResponse = await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_Announcement_Title,
                                                              ApplicationMessages.Screen_MyAccount_Subscription_Announcement_TutotrialMessage,
                                                              ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

                        if (UserResponse)
                        {
                            // new Uri throws UriFormatException if the text left after removing
                            // the marker is not an absolute URI, and that exception leaves this
                            // method.
                            Device.OpenUri(new Uri(an.TextMessage.Replace("#DISPLAY_TUTORIAL#", "")));
                            // Stops at the first accepted tutorial, so later announcements stay
                            // unseen.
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

            return true;
        }

        #endregion
    }
}
