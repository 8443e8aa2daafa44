// Stands in for the phone's main (UI) thread: one thread running a message loop with its own
// SynchronizationContext, so the app's async continuations come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Phone
{
    /// <summary>The UI thread's message loop and its SynchronizationContext.</summary>
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;

        public UiThread() => _thread = new Thread(Run) { IsBackground = true, Name = "phone UI" };

        /// <summary>Gets what a posted callback threw (the app's unhandled exceptions).</summary>
        public event Action<Exception> Failed;

        /// <summary>Runs on the UI thread after each callback.</summary>
        public event Action Ran;

        public bool IsOnThread => Thread.CurrentThread == _thread;

        public bool IsStopped => _queue.IsAddingCompleted;

        public void Start() => _thread.Start();

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                _queue.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The phone is off: late continuations are dropped.
            }
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state), Timeout.InfiniteTimeSpan);

        public override SynchronizationContext CreateCopy() => this;

        public void Invoke(Action action, TimeSpan timeout)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            }, timeout);
        }

        /// <summary>Runs f on the UI thread and waits for it (inline when already there).</summary>
        public T Invoke<T>(Func<T> f, TimeSpan timeout)
        {
            if (IsOnThread)
            {
                return f();
            }
            if (IsStopped)
            {
                throw new ObjectDisposedException("Screen", "The phone has been switched off.");
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try
                {
                    done.SetResult(f());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            if (!((IAsyncResult) done.Task).AsyncWaitHandle.WaitOne(timeout))
            {
                throw IsStopped ? new ObjectDisposedException("Screen", "The phone has been switched off.")
                    : (Exception) new TimeoutException($"The UI thread stayed busy for more than {timeout.TotalSeconds:0} s.");
            }
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Ends the loop after what is queued; waits for it unless called on the UI thread.</summary>
        public void Stop()
        {
            _queue.CompleteAdding();
            if (!IsOnThread && _thread.IsAlive)
            {
                _thread.Join(TimeSpan.FromSeconds(10));
            }
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                Call(() => item.Callback(item.State));
                if (!IsStopped)
                {
                    Call(() => Ran?.Invoke());
                }
            }
        }

        private void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Failed?.Invoke(ex);
            }
        }
    }
}
