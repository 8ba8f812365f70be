/*
 * License tiers with explicit, gapped values, so new members can sit between them without
 * renumbering existing ones.
 */
using Plugin.InAppBilling;
using ScheduleUp.Models.Authentication;
using ScheduleUp.Models.Licensing;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScheduleUp.Models.Licensing
{
    public enum LicenseType
    {
        Basic = 0,
        Trial = 4,
        SingleUser = 100,
        Company = 200,
        Corporate = 300
    }
}
