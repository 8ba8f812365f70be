/*
 * Shows one help subcategory as a page bound to the given item, and opens its video on YouTube
 * from the link's last segment.
 */
using ScheduleUp.Models;
using ScheduleUp.ViewModels;
using ScheduleUp.Views.BaseViews;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace ScheduleUp.Views
{
    [DesignTimeVisible(false)]
    public partial class HelpSubItem : FabContentPage 
    {
        HelpSubCategory ViewModel;
        public HelpSubItem(HelpSubCategory Category)
        {

            InitializeComponent();
            ViewModel = Category;
            this.BindingContext = ViewModel;
        }
        [Obsolete]
        private void ViewOnYoutube_Clicked(object sender, EventArgs e)
        {
           // Takes the text after the final '/', so a link ending in "/abc123" yields "abc123"; a
           // trailing '/' yields an empty segment and nothing opens.
           string VideoLinkContent = ViewModel.LinkToVideo.Split('/').LastOrDefault();
            if (!String.IsNullOrEmpty(VideoLinkContent))
            {
                Device.OpenUri(new Uri("https://www.youtube.com/watch?v="+ VideoLinkContent));
            }
        }
    }
}
