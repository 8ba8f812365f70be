/*
 * Lets a .NET action act as a Play Services success callback, passing the task's result object to
 * the stored action unchanged.
 */
using Android.Gms.Tasks;
using Java.Lang;
using System;

namespace ScheduleUp.Droid.Listeners
{
    public class OnSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        private readonly Action<Java.Lang.Object> _successAction;

        public OnSuccessListener(Action<Java.Lang.Object> successAction)
        {
            _successAction = successAction;
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            _successAction.Invoke(result);
        }
    }
}
