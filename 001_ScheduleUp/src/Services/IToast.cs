/*
 * Contract for showing one text message, with the display left to implementations of Show.
 */
namespace ScheduleUp.Services
{
    public interface IToast
    {
        void Show(string message);
    }
}
