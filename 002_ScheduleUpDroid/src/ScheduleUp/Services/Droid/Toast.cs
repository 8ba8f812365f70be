/*
 * Shows a message as a long Android toast; the assembly attribute registers it for Xamarin.Forms
 * dependency lookups of IToast.
 */
using Android.App;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(ScheduleUp.Services.Droid.Toast))]
namespace ScheduleUp.Services.Droid
{
    class Toast : IToast
    {
        public void Show(string message)
        {
            Android.Widget.Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }
    }
}
