/*
 * Lets a .NET action act as a Play Services cancel callback, running the stored action when the
 * observed task is cancelled.
 */
using Android.Gms.Tasks;
using Java.Lang;
using System;
namespace ScheduleUp.Droid.Listeners
{
    internal class OnCanceledListener : Java.Lang.Object, IOnCanceledListener
    {
        private readonly Action _completeAction;

        public OnCanceledListener(Action completeAction)
        {
            _completeAction = completeAction;
        }

        public void OnCanceled()
        {
            _completeAction.Invoke();
        }
    }
}
