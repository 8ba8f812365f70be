// Stand-in for Android.Gms.Tasks (Google Play services): a task that completes with a result or an exception.
using System;
using System.Collections.Generic;
using Java.Util.Concurrent;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener { void OnComplete(Task task); }
    public interface IOnSuccessListener { void OnSuccess(Java.Lang.Object result); }
    public interface IOnFailureListener { void OnFailure(Java.Lang.Exception e); }
    public interface IOnCanceledListener { void OnCanceled(); }
    public interface IContinuation { Java.Lang.Object Then(Task task); }

    public class Task : Java.Lang.Object
    {
        private readonly object _gate = new object();
        private readonly List<Action> _waiting = new List<Action>();
        private Java.Lang.Object _result;
        private Java.Lang.Exception _exception;

        public bool IsComplete { get; private set; }
        /// <summary>
        /// Fixed false: a task here never ends as cancelled, unlike Play services tasks, which can.
        /// </summary>
        public bool IsCanceled => false;
        public bool IsSuccessful => IsComplete && _exception == null;
        public Java.Lang.Exception Exception => _exception;

        public Java.Lang.Object Result
        {
            get
            {
                // Both failures throw InvalidOperationException here, unlike Play services, where
                // an incomplete task throws IllegalStateException and a failed one
                // RuntimeExecutionException.
                if (!IsComplete) throw new InvalidOperationException("Task is not yet complete");
                if (_exception != null) throw new InvalidOperationException("Task failed", _exception);
                return _result;
            }
        }

        public static Task FromResult(Java.Lang.Object result) { var t = new Task(); t.SetResult(result); return t; }
        public static Task FromException(System.Exception e) { var t = new Task(); t.SetException(e); return t; }

        public void SetResult(Java.Lang.Object result) => Complete(result, null);
        public void SetException(System.Exception e) =>
            Complete(null, e as Java.Lang.Exception ?? new Java.Lang.Exception(e.Message, e));

        private void Complete(Java.Lang.Object result, Java.Lang.Exception e)
        {
            Action[] waiting;
            lock (_gate)
            {
                // A second completion is silently dropped here, unlike TaskCompletionSource in
                // Play services, which throws when the task is already complete.
                if (IsComplete) return;
                _result = result; _exception = e; IsComplete = true;
                waiting = _waiting.ToArray(); _waiting.Clear();
                System.Threading.Monitor.PulseAll(_gate);
            }
            // Listeners run on whichever thread completes the task, or at once on the adding
            // thread, unlike Play services, which runs them on the main thread by default.
            foreach (var action in waiting) action();
        }

        private Task Then(Action action)
        {
            lock (_gate)
            {
                if (!IsComplete) { _waiting.Add(action); return this; }
            }
            action();
            return this;
        }

        public Task AddOnCompleteListener(IOnCompleteListener listener) => Then(() => listener.OnComplete(this));
        public Task AddOnSuccessListener(IOnSuccessListener listener) => Then(() => { if (IsSuccessful) listener.OnSuccess(_result); });
        public Task AddOnFailureListener(IOnFailureListener listener) => Then(() => { if (!IsSuccessful) listener.OnFailure(_exception); });

        internal bool Wait(TimeSpan timeout)
        {
            lock (_gate)
            {
                var end = DateTime.UtcNow + timeout;
                while (!IsComplete)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !System.Threading.Monitor.Wait(_gate, left)) return IsComplete;
                }
                return true;
            }
        }
    }

    public static class TasksClass
    {
        /// <summary>Blocks until the task completes; its result, or its exception thrown.</summary>
        public static Java.Lang.Object Await(Task task) => Await(task, long.MaxValue / 4, TimeUnit.Milliseconds);

        public static Java.Lang.Object Await(Task task, long timeout, TimeUnit unit)
        {
            var span = unit switch
            {
                TimeUnit.Seconds => TimeSpan.FromSeconds(timeout),
                TimeUnit.Minutes => TimeSpan.FromMinutes(timeout),
                _ => TimeSpan.FromMilliseconds(Math.Min(timeout, int.MaxValue))
            };
            if (!task.Wait(span)) throw new TimeoutException("Timed out waiting for Task");
            if (task.Exception != null) throw new Java.Util.Concurrent.ExecutionException(task.Exception);
            return task.Result;
        }
    }
}

namespace Java.Util.Concurrent
{
    public class ExecutionException : Java.Lang.Exception
    {
        public ExecutionException(System.Exception cause) : base(cause.Message, cause) { }
    }
}
