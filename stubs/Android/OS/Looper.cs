// Stand-in for Android's main looper: the app's one UI thread, which runs the work posted to it in
// turn, with a SynchronizationContext that posts back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;

        Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        }

        /// <summary>
        /// The UI thread's looper, once the device has prepared it.
        /// </summary>
        public static Looper MainLooper { get; private set; }

        /// <summary>
        /// Starts a new UI thread and makes it the main looper.
        /// </summary>
        public static Looper PrepareMainLooper()
        {
            MainLooper?.Quit();
            MainLooper = new Looper();
            MainLooper.thread.Start();
            return MainLooper;
        }

        /// <summary>
        /// The exception that escaped app code on this thread, if any; the thread stops there.
        /// </summary>
        public Exception Crash { get; private set; }

        /// <summary>
        /// Raised on the UI thread when an exception escapes app code.
        /// </summary>
        public event Action<Exception> Crashed;

        public bool IsCurrentThread
        {
            get { return Thread.CurrentThread == thread; }
        }

        /// <summary>
        /// True when no posted work is waiting or running.
        /// </summary>
        public bool IsIdle
        {
            get { return Volatile.Read(ref pending) == 0; }
        }

        /// <summary>
        /// Queues action to run on the UI thread.
        /// </summary>
        public void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            try
            {
                queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The thread has stopped: work posted after that is dropped.
                Interlocked.Decrement(ref pending);
            }
        }

        /// <summary>
        /// Runs action on the UI thread and waits for it.
        /// </summary>
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    finally { done.Set(); }
                });
                while (!done.Wait(100))
                {
                    if (Crash != null || queue.IsAddingCompleted)
                        return;
                }
            }
        }

        /// <summary>
        /// Stops the UI thread; work still queued is dropped.
        /// </summary>
        public void Quit()
        {
            queue.CompleteAdding();
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Crash = ex;
                    queue.CompleteAdding();
                    Crashed?.Invoke(ex);
                    return;
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                looper.Send(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
