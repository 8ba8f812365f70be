/*
 * Bridges Play Services task completion into .NET TaskCompletionSource objects so that code can
 * await a Java task. OnCompleteListener<T> passes on the successful result cast to T.
 * OnBoolCompleteListener reports only whether the task succeeded. Because both use TrySet calls,
 * only the first outcome set on a source takes effect.
 */
using Android.Gms.Tasks;
using Java.Lang;
using System.Threading.Tasks;

namespace ScheduleUp.Droid.Listeners
{
    public class OnCompleteListener<T> : Java.Lang.Object, IOnCompleteListener where T : class
    {
        private TaskCompletionSource<T> _tcs;

        public OnCompleteListener(TaskCompletionSource<T> tcs)
        {
            _tcs = tcs;
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                // The as cast yields null when the result is not a T, so the awaiter receives null
                // instead of an exception.
                _tcs.TrySetResult(task.Result as T);
            }
            else
            {
                // A failure with no exception (a cancelled task) cancels _tcs, so an awaiter does not hang.
                if (task.Exception != null)
                {
                    _tcs.TrySetException(task.Exception);
                }
                // After TrySetException this call does nothing, because the source is already
                // faulted.
                _tcs.TrySetCanceled();
            }
        }
    }

    public class OnBoolCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        private TaskCompletionSource<bool> _tcs;

        public OnBoolCompleteListener(TaskCompletionSource<bool> tcs)
        {
            _tcs = tcs;
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                var dataSnapshot = task.Result;
                System.Console.WriteLine(dataSnapshot);
                _tcs.TrySetResult(true);
            }
            else
            {
                if (task.Exception != null)
                {
                    _tcs.TrySetException(task.Exception);
                }
                // False only reaches the awaiter when no exception was set; otherwise awaiting
                // throws that exception.
                _tcs.TrySetResult(false);
            }
        }
    }
}
