/*
 * File names of the app's icon images, exposed as static read-only properties with no shared
 * state. Some return the name as a plain string and others as an Xamarin.Forms ImageSource. For
 * the ImageSource ones, the string literal is converted implicitly on every read, so each access
 * yields a new ImageSource object.
 */
using Xamarin.Forms;

namespace ScheduleUp.Images
{
    public static class IconImage
    {
        public static string ImageAppointments { get => "outline_calendar_today_black_24.png"; }
        public static string ImageMonthlyAppointments { get => "outline_calendar_view_month_black_24.png"; }
        public static string ImageClients { get => "outline_people_alt_black_24.png"; }
        public static string ImageEmployee { get => "outline_badge_black_24.png"; }
        public static string ImageMessages { get => "outline_message_black_24.png"; }
        public static string ImageServices { get => "outline_assignment_black_24.png"; }
        /// <summary>
        /// Typed as ImageSource rather than string, so a caller that needs the bare file name
        /// cannot read it from this property.
        /// </summary>
        public static ImageSource ImageCompany { get => "outline_business_black_24.png"; }
        public static string ImageMyAccount { get => "outline_account_circle_black_24.png"; }
        public static ImageSource ImageAbout { get => "outline_info_black_24.png"; }
        public static ImageSource PhoneBlack { get => "outline_phone_black_24.png"; }
        public static ImageSource ImageShoppingCart { get => "outline_add_shopping_cart_black_24.png"; }
        public static ImageSource ImageHelp { get => "outline_help_center_black_24.png"; }
    }
}
