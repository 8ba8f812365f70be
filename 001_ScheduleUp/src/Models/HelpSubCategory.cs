/*
 * Help entry with an optional video link and detail items, plus SubCategoryItem, the
 * summary-and-bullets shape of each detail.
 */
using ScheduleUp.ViewModels;
using System.Collections.ObjectModel;

namespace ScheduleUp.Models
{
    public class HelpSubCategory
    {
		public string SubCategoryDescription { get; set; }
		public string LinkToVideo { get; set; }

        public bool IsVideoVisible
        {
            get
            {
                // Videos are hidden whenever BaseViewModel.ReadOnlyFromCache is true; otherwise
                // any non-null link, even an empty one, shows the video.
                if (BaseViewModel.ReadOnlyFromCache == true)
                    return false; 
                return this.LinkToVideo != null;
            }
        }
		private ObservableCollection<SubCategoryItem> details;

		
		public ObservableCollection<SubCategoryItem> Details
		{
			get => details;

			set
			{
				// Each assignment appends the shared contact-us item to the collection passed in,
				// so the caller's own collection also gains it, and assigning the same collection
				// twice adds it twice.
				value.Add(this.ContactUsSubcategory);
				details = value;
			}
		}
		SubCategoryItem ContactUsSubcategory = new SubCategoryItem()
		{
            Summary = ApplicationMessages.Help_NoHelpFound_Summary,
			Bullets = new ObservableCollection<string>(){ ApplicationMessages.Help_NoHelpFound }
		};

        public string NoHelpFound { get => ApplicationMessages.Help_NoHelpFound; }
        public string ViewOnYoutube { get => ApplicationMessages.Help_ViewOnYoutube; }
    }

    public class SubCategoryItem
    {
        public string Summary { get; set; }
        public ObservableCollection<string> Bullets { get; set; }
    }
}
