/*
 * Date picker that invalidates its measure each time its Date changes, so layout resizes it to fit
 * the new date text.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace ScheduleUp.Views.Controls
{
    public class ResizingDatePicker : DatePicker
    {
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == DatePicker.DateProperty.PropertyName)
            {
                this.InvalidateMeasure();
            }
        }
    }
}
