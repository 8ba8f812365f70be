/*
 * Pairs a page with a view model of type T, either passed in or built by the parameterless
 * constructor, and makes that same object the binding context; floating-button properties come
 * from FabContentPage. DisplayAnnouncements shows announcements in list order, a plain one as a
 * Continue alert and a tutorial-marked one as a Yes/No prompt that opens a link and stops on Yes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin;
using Xamarin.Forms;

using ScheduleUp.Models;
using ScheduleUp.ViewModels.BaseViewModels;

namespace ScheduleUp.Views.BaseViews
{
    /// <summary>
    /// The new() constraint is what lets the parameterless constructor create its own view model.
    /// </summary>
    public class ContentPage<T> : FabContentPage where T : DatalessBaseViewModel, new()
    {
        public T ViewModel { get; }

        public ContentPage(T ViewModel)
        {
            this.ViewModel = ViewModel;
            BindingContext = ViewModel;
        }

        public ContentPage()
        {
            ViewModel = new T();
            BindingContext = ViewModel;
        }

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
                    // A tutorial message is the marker followed by an address; after Replace
                    // strips the marker, new Uri throws if what remains is not an absolute URI.
                    if (an.TextMessage.StartsWith("#DISPLAY_TUTORIAL#"))
                    {
                        var UserResponse = await DisplayAlert(ApplicationMessages.Screen_MyAccount_Subscription_Announcement_Title,
                                                              ApplicationMessages.Screen_MyAccount_Subscription_Announcement_TutotrialMessage,
                                                              ApplicationMessages.DialogReponse_Yes, ApplicationMessages.DialogReponse_No);

                        if (UserResponse)
                        {
                            Device.OpenUri(new Uri(an.TextMessage.Replace("#DISPLAY_TUTORIAL#", "")));
                            // A Yes ends the walk here, so later announcements are not shown; a No
                            // moves on to the next one.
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
