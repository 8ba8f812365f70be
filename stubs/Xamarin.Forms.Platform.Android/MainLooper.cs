// Stand-in for Android's main looper as Xamarin.Forms uses it: one queue of work for the main thread,
// which the host runs (RunUntilIdle), and Device.StartTimer timers on a clock that only AdvanceTime moves.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLooper
    {
        private static readonly object Gate = new object();
        private static readonly Queue<Action> Queue = new Queue<Action>();
        private static readonly List<(TimeSpan due, TimeSpan interval, Func<bool> callback)> Timers = new List<(TimeSpan, TimeSpan, Func<bool>)>();
        private static readonly MainThreadContext Context = new MainThreadContext();
        private static int _running;

        private static Thread _thread;

        /// <summary>True on the thread that runs the queue: the last one that called Forms.Init or RunUntilIdle.</summary>
        public static bool IsMainThread => Thread.CurrentThread == _thread;
        /// <summary>The timers' clock: time since start, moved only by AdvanceTime.</summary>
        public static TimeSpan Now { get; private set; }
        /// <summary>How long RunUntilIdle waits at most for async work started on the main thread.</summary>
        public static TimeSpan MaxWait { get; set; } = TimeSpan.FromSeconds(10);
        /// <summary>How long the queue must stay empty, with nothing running, to count as idle.</summary>
        public static TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(150);

        internal static void Attach()
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        /// <summary>Queues an action for the main thread (Device.BeginInvokeOnMainThread).</summary>
        public static void Post(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>
        /// Runs the queue on the calling thread until it is empty and no async void method started on
        /// the main thread is still running (their awaits come back through this queue); waits at most
        /// MaxWait for such work. Timers do not fire here. An exception the app leaves unhandled is
        /// thrown from here, as it would crash the app. Returns false if work was still running.
        /// </summary>
        public static bool RunUntilIdle()
        {
            Attach();
            var end = DateTime.UtcNow + MaxWait;
            while (true)
            {
                Action next;
                lock (Gate)
                {
                    while (Queue.Count == 0)
                    {
                        var left = end - DateTime.UtcNow;
                        // Work the app handed to the thread pool posts back here when it ends: the queue
                        // counts as idle once it has stayed empty for QuietTime with nothing running.
                        if (_running == 0 && !Monitor.Wait(Gate, QuietTime) && Queue.Count == 0
                            && ThreadPool.PendingWorkItemCount == 0) return true;
                        if (left <= TimeSpan.Zero) return false;
                        if (_running > 0) Monitor.Wait(Gate, left);
                    }
                    next = Queue.Dequeue();
                }
                next();
            }
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (Gate) Timers.Add((Now + interval, interval, callback));
        }

        /// <summary>
        /// Moves the timers' clock forward, firing each timer whenever it comes due (a timer that
        /// returns true runs again after its interval), and runs the queue until idle between firings.
        /// </summary>
        public static void AdvanceTime(TimeSpan span)
        {
            var target = Now + span;
            RunUntilIdle();
            while (true)
            {
                (TimeSpan due, TimeSpan interval, Func<bool> callback) timer;
                lock (Gate)
                {
                    var index = -1;
                    for (var i = 0; i < Timers.Count; i++)
                        if (Timers[i].due <= target && (index < 0 || Timers[i].due < Timers[index].due)) index = i;
                    if (index < 0) break;
                    timer = Timers[index];
                    Timers.RemoveAt(index);
                    Now = timer.due;
                }
                if (timer.callback() && timer.interval > TimeSpan.Zero)
                    lock (Gate) Timers.Add((Now + timer.interval, timer.interval, timer.callback));
                RunUntilIdle();
            }
            Now = target;
        }

        /// <summary>Timers waiting to fire.</summary>
        public static int TimerCount { get { lock (Gate) return Timers.Count; } }

        /// <summary>Sends await continuations back to the queue and counts running async void methods.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                MainLooper.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }

            public override void OperationStarted() { lock (Gate) _running++; }

            public override void OperationCompleted()
            {
                lock (Gate)
                {
                    _running--;
                    Monitor.PulseAll(Gate);
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
