/*
 * Picks a pastel background colour and a darker text colour for a person's initials badge, and a
 * colour for a service, by hashing a name into one of eight palette slots. The static constructor
 * fills both palettes once. Each getter takes Math.Abs of the string's hash code modulo the
 * palette length. A given name string therefore gets the same slot each time it is looked up
 * within one run.
 */
using System;
using Xamarin.Forms;

namespace ScheduleUp.Utils
{
    public static class ColorUtils
    {
        static Color[] _personBackgroundColors;
        static Color[] _personTextColors;

        static ColorUtils()
        {
            // Slot i of the text palette is a darker shade paired with slot i of this background
            // palette. Both initials getters use the same index formula, so one name yields a
            // matching background and text pair.
            _personBackgroundColors = new Color[8] {
                Color.FromHex("afeeee"),
                Color.FromHex("b8dafd"),
                Color.FromHex("bce2b1"),
                Color.FromHex("fbaed2"),
                Color.FromHex("eac0c3"),
                Color.FromHex("ffcccb"),
                Color.FromHex("ffe898"),
                Color.FromHex("fed8b1")
            };
            _personTextColors = new Color[8] {
                Color.FromHex("557070"),
                Color.FromHex("586776"),
                Color.FromHex("5a6a55"),
                Color.FromHex("765463"),
                Color.FromHex("957c7d"),
                Color.FromHex("a28382"),
                Color.FromHex("a29463"),
                Color.FromHex("a28a72")
            };
        }

        public static Color getInitialsBackgroundColor(string fullName, bool isBlocked = false)
        {
            // A blocked entry gets LightGray whatever the name. Otherwise, for example, a hash of
            // -13 becomes 13, and 13 % 8 = 5 selects the sixth background colour.
            if (isBlocked)
                return Color.LightGray;
            else
                return _personBackgroundColors[Math.Abs(fullName.GetHashCode()) % _personBackgroundColors.Length];
        }

        public static Color getInitialsTextColor(string fullName, bool isBlocked = false)
        {
            // The text colour comes from the name alone, using the same slot as
            // getInitialsBackgroundColor for that name.
            return _personTextColors[Math.Abs(fullName.GetHashCode()) % _personTextColors.Length];
        }

        public static Color getServicesColor(string serviceName)
        {
            // Services share the person background palette, so a service and a person whose
            // strings land in the same slot get the same colour.
            return _personBackgroundColors[Math.Abs(serviceName.GetHashCode()) % _personBackgroundColors.Length];
        }
    }
}
