/*
 * Menu entry data: the item type, title, image as a source or a string, and whether it closes a
 * section.
 */
using Xamarin.Forms;

namespace ScheduleUp.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }
        public string Title { get; set; }
        public ImageSource ImageData { get; set; }
        public string ImageDataString { get; set; }
        public bool EndsSection { get; set; }
    }
}
