/*
 * Lets an async delegate act as an Android view click handler by awaiting the delegate inside the
 * click callback.
 */
using Android.Views;
using Java.Lang;
using System;
using System.Threading.Tasks;

namespace ScheduleUp.Droid.Listeners
{
    /// <summary>
    /// Workaround to create a Task supporting OnClickListener
    /// </summary>
    public class OnClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private Func<Task> _clickFunction;

        public OnClickListener(Func<Task> click)
        {
            _clickFunction = click;
        }

        /// <summary>
        /// The Java callback returns void, so the delegate's task is awaited here rather than
        /// handed back to the view.
        /// </summary>
        public async void OnClick(View v)
        {
            await _clickFunction.Invoke();
        }
    } 
}
