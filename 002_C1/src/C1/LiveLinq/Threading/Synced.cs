/*
 * Captures the constructing thread's SynchronizationContext, Trampoline and Dispatcher in field
 * initializers, so a Synced instance targets the thread it was created on. Post wraps each action
 * through the captured trampoline. It then runs the action inline when there was no context, or
 * queues it on that context. A background request goes either at Background dispatcher priority or
 * after a one-shot delay timer. StartTimer uses a DispatcherTimer under a dispatcher context and
 * otherwise a thread-pool Timer whose ticks are re-posted through Post. Its returned IDisposable
 * stops the timer and makes any already-queued ticks do nothing.
 */
namespace C1.LiveLinq.Threading
{
    using System;
    using System.Threading;
    using System.Windows.Threading;
    using C1.LiveLinq.Utils;

    public class Synced
    {
        internal IDisposable StartTimer(TimeSpan interval, Action action, bool once = false)
        {
            var stopped = false;
            Action stop = null;
            var origAction = action;
            // The wrapper checks the shared stopped flag, so ticks queued before disposal are
            // skipped. In once mode it stops the timer before running the action, so the action
            // runs a single time.
            action = () =>
            {
                if (stopped)
                    return;
                if (once)
                    stop();
                origAction();
            };

            if (_ctx is DispatcherSynchronizationContext)
            {
                var t = new DispatcherTimer(DispatcherPriority.Normal, _dispatcher);
                stop = t.Stop;
                t.Interval = interval;
                t.Tick += (s, e) => action();
                t.Start();
            }
            // Reached when no DispatcherTimer was made, so ticks arrive on pool threads and must
            // be marshalled back with Post.
            if (stop == null)
            {
                Timer timer = null;
                timer = new Timer(state =>
                {
                    if (once)
                        timer.Dispose();
                    if (!stopped)
                        Post(action);
                }, null, interval, interval);
                stop = timer.Dispose;
            }
            // Appended after the timer-specific stop, so every path through stop, including
            // disposal by the caller, also sets stopped.
            stop += () => stopped = true;
            return Disposable.Create(stop);
        }

        public TimeSpan BackgroundTaskDelay = TimeSpan.FromMilliseconds(100);

        SynchronizationContext _ctx = SynchronizationContext.Current;
        Trampoline _trampoline = Trampoline.Current;
        Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public void Post(Action action, bool backgroundTask = false)
        {
            // The trampoline wrapping happens before any of the branches, so inline runs and
            // queued runs are both wrapped.
            action = _trampoline.MakePosted(action);
            if (_ctx == null)
                action();
            else
            {
                if (!backgroundTask)
                    _ctx.Post(aw => action(), null);
                else if (_ctx is DispatcherSynchronizationContext)
                    _dispatcher.BeginInvoke(action, DispatcherPriority.Background, null);
                else
                    StartTimer(BackgroundTaskDelay, () =>
                        _ctx.Post(aw => action(), null), true);
            }
        }

        public IDisposable Post(Action action, TimeSpan dueTime)
        {
            return StartTimer(dueTime, action, true);
        }

        public EventHandler MakeSynced(EventHandler handler)
        {
            return (s, e) =>
            {
                Post(() => handler(s, e));
            };
        }

        public Action MakeSynced(Action handler)
        {
            return () =>
            {
                Post(handler);
            };
        }

        /// <summary>
        /// Constructs a fresh Synced on the calling thread, so the action targets the caller's
        /// context.
        /// </summary>
        public static void PostToCurrent(Action action, bool backgroundTask = false)
        {
            new Synced().Post(action, backgroundTask);
        }

        /// <summary>
        /// Unlike Post, this path does not use a trampoline, and it reads
        /// SynchronizationContext.Current at call time.
        /// </summary>
        public static void PostToCurrentSyncContextIfAny(Action action)
        {
            if (SynchronizationContext.Current == null)
                action();
            else
                SynchronizationContext.Current.Post(aw => action(), null);
        }
    }
}
