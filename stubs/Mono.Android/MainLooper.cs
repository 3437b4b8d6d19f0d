// Stand-in for Mono.Android: the device's main (UI) thread. The thread that launches the app is
// the main thread; awaits in UI code and BeginInvokeOnMainThread from other threads resume there,
// one at a time, when the host runs the queue, as Android's main looper does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.StandIn
{
    public sealed class MainLooper : SynchronizationContext
    {
        private static readonly MainLooper Looper = new MainLooper();
        private readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        private Thread _thread;

        /// <summary>True on the main thread, or before any app was launched.</summary>
        public static bool IsMainThread => Looper._thread == null || Looper._thread == Thread.CurrentThread;

        /// <summary>Makes the calling thread the main thread.</summary>
        public static void Prepare()
        {
            lock (Looper._queue)
            {
                Looper._queue.Clear();
                Looper._thread = Thread.CurrentThread;
            }

            SetSynchronizationContext(Looper);
        }

        public static void Post(Action action)
        {
            Looper.Post(_ => action(), null);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { d(state); done.Set(); }, null);
                done.Wait();
            }
        }

        /// <summary>Runs the queued work on the main thread until the queue is empty.</summary>
        public static void RunPending()
        {
            while (true)
            {
                (SendOrPostCallback Callback, object State) item;
                lock (Looper._queue)
                {
                    if (Looper._queue.Count == 0)
                    {
                        return;
                    }

                    item = Looper._queue.Dequeue();
                }

                item.Callback(item.State);
            }
        }

        /// <summary>Runs the main thread's queue until the condition holds or the time is up.</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                RunPending();
                if (condition())
                {
                    return true;
                }

                if (watch.Elapsed > timeout)
                {
                    return false;
                }

                Thread.Sleep(5);
            }
        }
    }
}
