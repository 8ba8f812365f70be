/*
 * ViewStates carries explicit values 0, 4 and 8; EditState separates adding from updating.
 */
using Xamarin.Forms;

namespace ScheduleUp.Models.Enums
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum EditState
    {
        Add,
        Update
    }
}
