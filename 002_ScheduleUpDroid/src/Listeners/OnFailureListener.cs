/*
 * Lets a .NET action act as a Play Services failure callback, passing the failed task's Java
 * exception straight to the stored action.
 */
using Android.Gms.Tasks;
using Java.Lang;
using System;

namespace ScheduleUp.Droid.Listeners
{
    internal class OnFailureListener : Java.Lang.Object, IOnFailureListener
    {
        private readonly Action<Java.Lang.Exception> _failureAction;

        public OnFailureListener(Action<Java.Lang.Exception> failureAction)
        {
            _failureAction = failureAction;
        }

        public void OnFailure(Java.Lang.Exception result)
        {
            _failureAction.Invoke(result);
        }
    }
}
