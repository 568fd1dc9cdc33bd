// Stands in for Android's main thread (the Looper): one thread runs posted work in order, with a
// SynchronizationContext so that awaits and Device.BeginInvokeOnMainThread come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidHost
{
    /// <summary>
    /// The main-thread loop of one run of the app.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        /// <summary>The loop that runs now, or null.</summary>
        public static MainLoop Current { get; internal set; }

        /// <summary>Runs after each piece of work, while the queue is empty (the screen's refresh).</summary>
        internal Action Idle;

        /// <summary>The last exception that escaped posted work, as Android would crash with.</summary>
        public Exception LastError { get; private set; }

        internal MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>Gets whether the caller is on this loop's thread.</summary>
        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Gets whether the loop has stopped.</summary>
        public bool IsStopped => queue.IsAddingCompleted;

        /// <inheritdoc/>
        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        /// <inheritdoc/>
        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        /// <inheritdoc/>
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Queues work; work posted to a stopped loop is dropped, as in a dead process.</summary>
        public void Post(Action action)
        {
            try
            {
                queue.Add(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>Runs the function on the loop and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                return func();
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            if (!((IAsyncResult)tcs.Task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("the main thread did not answer");
            }
            return tcs.Task.GetAwaiter().GetResult();
        }

        /// <summary>Runs the action on the loop and waits for it.</summary>
        public void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        internal void Stop()
        {
            queue.CompleteAdding();
            if (!IsMainThread)
            {
                thread.Join(TimeSpan.FromSeconds(10));
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Execute(action);
                if (queue.Count == 0 && Idle != null && !IsStopped)
                {
                    Execute(Idle);
                }
            }
        }

        void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LastError = e;
                Console.Error.WriteLine("crash on the main thread: " + e);
            }
        }
    }
}
