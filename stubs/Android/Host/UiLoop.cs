// Stand-in for the Android platform (see Android.csproj): the app's main thread. Work posted to it
// runs one item at a time, in order, on one thread; delayed work runs when due. Code awaiting on
// the main thread resumes on it, as on Android. The host asks it whether the app is idle: nothing
// due, nothing running, no HTTP request open and nothing happening for a short while.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    public static class UiLoop
    {
        private static readonly object _lock = new object();
        private static readonly List<(DateTime Due, long Seq, Action Action)> _queue = new List<(DateTime, long, Action)>();
        private static Thread _thread;
        private static long _seq;
        private static bool _running;
        private static int _openRequests;
        private static DateTime _lastActivity = DateTime.UtcNow;

        /// <summary>
        /// Run after every item, e.g. to send Appearing to pages that came on screen.
        /// </summary>
        public static event Action AfterEachItem;

        /// <summary>
        /// Exceptions that escaped the app's code on the main thread: an app crash on Android.
        /// </summary>
        public static List<Exception> Crashes { get; } = new List<Exception>();

        public static bool IsMainThread => Thread.CurrentThread == _thread;

        public static void Start()
        {
            lock (_lock)
            {
                if (_thread != null)
                {
                    return;
                }
                DiagnosticListener.AllListeners.Subscribe(new HttpObserver());
                _thread = new Thread(Run) { IsBackground = true, Name = "main" };
                _thread.Start();
            }
        }

        public static void Post(Action action, TimeSpan delay = default)
        {
            lock (_lock)
            {
                _queue.Add((DateTime.UtcNow + delay, _seq++, action));
                _lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Runs the function on the main thread and returns its result to the caller.
        /// </summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsMainThread)
            {
                return function();
            }
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public static void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// True when nothing is due or running, no HTTP request is open, no work waits for a pool
        /// thread and the app has been quiet for the given time.
        /// </summary>
        public static bool IsIdle(TimeSpan quiet)
        {
            lock (_lock)
            {
                var now = DateTime.UtcNow;
                return !_running && _openRequests == 0 && ThreadPool.PendingWorkItemCount == 0 && !_queue.Exists(x => x.Due <= now) && now - _lastActivity >= quiet;
            }
        }

        /// <summary>
        /// Waits until the app is idle (see IsIdle), at most the timeout; false if it never was.
        /// </summary>
        public static bool WaitIdle(TimeSpan timeout, int quietMilliseconds = 300)
        {
            var end = DateTime.UtcNow + timeout;
            while (!IsIdle(TimeSpan.FromMilliseconds(quietMilliseconds)))
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        private static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    while (true)
                    {
                        var now = DateTime.UtcNow;
                        var index = -1;
                        for (var i = 0; i < _queue.Count; i++)
                        {
                            if (_queue[i].Due <= now && (index < 0 || _queue[i].Due < _queue[index].Due || (_queue[i].Due == _queue[index].Due && _queue[i].Seq < _queue[index].Seq)))
                            {
                                index = i;
                            }
                        }
                        if (index >= 0)
                        {
                            action = _queue[index].Action;
                            _queue.RemoveAt(index);
                            _running = true;
                            break;
                        }
                        var wait = 1000;
                        foreach (var item in _queue)
                        {
                            wait = Math.Min(wait, Math.Max(1, (int)(item.Due - now).TotalMilliseconds));
                        }
                        Monitor.Wait(_lock, wait);
                    }
                }
                try
                {
                    action();
                    AfterEachItem?.Invoke();
                }
                catch (Exception e)
                {
                    lock (Crashes)
                    {
                        Crashes.Add(e);
                    }
                }
                finally
                {
                    lock (_lock)
                    {
                        _running = false;
                        _lastActivity = DateTime.UtcNow;
                    }
                }
            }
        }

        private class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                UiLoop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                UiLoop.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        /// <summary>
        /// Counts the HTTP requests the app has open, from HttpClient's own diagnostic events.
        /// </summary>
        private class HttpObserver : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                lock (_lock)
                {
                    if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    {
                        _openRequests++;
                    }
                    else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                    {
                        _openRequests--;
                    }
                    _lastActivity = DateTime.UtcNow;
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
