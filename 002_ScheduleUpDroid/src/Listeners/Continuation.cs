/*
 * Hands back a completed Play Services task's result unchanged as the continuation's value.
 */
using Android.Gms.Tasks;
using Java.Lang;

namespace ScheduleUp.Droid.Listeners
{
    public class Continuation : Java.Lang.Object, IContinuation
    {
        public Java.Lang.Object Then(Task task)
        {
            return task.Result;
        }
    }
}
