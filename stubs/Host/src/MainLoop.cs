// Stand-in for the phone's main (UI) thread: one thread that runs posted work and timers in order.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Dalberex.Host
{
    public sealed class MainLoop : IDisposable
    {
        private readonly object _gate = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<LoopTimer> _timers = new List<LoopTimer>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Thread _thread;
        private long _timerSequence;
        private bool _running;
        private bool _stopped;
        private TimeSpan _lastActivity;

        public MainLoop()
        {
            Context = new LoopSynchronizationContext(this);
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public event Action<Exception> Error;

        public event Action AfterWork;

        public SynchronizationContext Context { get; }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            lock (_gate)
            {
                if (_stopped)
                {
                    return;
                }

                _queue.Enqueue(action);
                Monitor.PulseAll(_gate);
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback, bool background = false)
        {
            lock (_gate)
            {
                _timers.Add(new LoopTimer(_clock.Elapsed + interval, interval, callback, background, _timerSequence++));
                Monitor.PulseAll(_gate);
            }
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                return func();
            }

            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                while (!done.Wait(100))
                {
                    lock (_gate)
                    {
                        if (_stopped)
                        {
                            throw new ObjectDisposedException(nameof(MainLoop));
                        }
                    }
                }
            }

            error?.Throw();
            return result;
        }

        public bool WaitIdle(TimeSpan settle, TimeSpan timeout)
        {
            var end = _clock.Elapsed + timeout;
            lock (_gate)
            {
                while (true)
                {
                    var now = _clock.Elapsed;
                    var busy = _queue.Count > 0 || _running || HttpWatch.InFlight > 0 || _timers.Exists(t => !t.Background && t.Due <= now + settle);
                    if (busy)
                    {
                        _lastActivity = now;
                    }
                    else if (now - _lastActivity >= settle)
                    {
                        return true;
                    }

                    if (now >= end || _stopped)
                    {
                        return false;
                    }

                    Monitor.Wait(_gate, 10);
                }
            }
        }

        public void Dispose()
        {
            lock (_gate)
            {
                _stopped = true;
                _queue.Clear();
                _timers.Clear();
                Monitor.PulseAll(_gate);
            }
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action next = null;
                lock (_gate)
                {
                    while (next == null)
                    {
                        if (_stopped)
                        {
                            return;
                        }

                        if (_queue.Count > 0)
                        {
                            next = _queue.Dequeue();
                            break;
                        }

                        LoopTimer first = null;
                        foreach (var timer in _timers)
                        {
                            if (first == null || timer.Due < first.Due || (timer.Due == first.Due && timer.Sequence < first.Sequence))
                            {
                                first = timer;
                            }
                        }

                        var now = _clock.Elapsed;
                        if (first != null && first.Due <= now)
                        {
                            _timers.Remove(first);
                            next = () => Fire(first);
                            break;
                        }

                        var wait = first == null ? Timeout.InfiniteTimeSpan : first.Due - now;
                        Monitor.Wait(_gate, wait);
                    }

                    _running = true;
                }

                try
                {
                    next();
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    // Exceptions from posted work, timer callbacks or AfterWork handlers go to
                    // Error, and the loop goes on with the next item, whereas an unhandled
                    // exception on a phone's UI thread ends the app.
                    Error?.Invoke(e);
                }
                finally
                {
                    lock (_gate)
                    {
                        _running = false;
                        _lastActivity = _clock.Elapsed;
                        Monitor.PulseAll(_gate);
                    }
                }
            }
        }

        private void Fire(LoopTimer timer)
        {
            if (timer.Callback())
            {
                lock (_gate)
                {
                    _timers.Add(new LoopTimer(_clock.Elapsed + timer.Interval, timer.Interval, timer.Callback, timer.Background, _timerSequence++));
                }
            }
        }

        private sealed class LoopTimer
        {
            public LoopTimer(TimeSpan due, TimeSpan interval, Func<bool> callback, bool background, long sequence)
            {
                Due = due;
                Interval = interval;
                Callback = callback;
                Background = background;
                Sequence = sequence;
            }

            public TimeSpan Due { get; }

            public TimeSpan Interval { get; }

            public Func<bool> Callback { get; }

            public bool Background { get; }

            public long Sequence { get; }
        }
    }

    public sealed class LoopSynchronizationContext : SynchronizationContext
    {
        private readonly MainLoop _loop;

        public LoopSynchronizationContext(MainLoop loop)
        {
            _loop = loop;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _loop.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            _loop.Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    internal static class HttpWatch
    {
        private static int _inFlight;
        private static IDisposable _subscription;

        public static int InFlight => Volatile.Read(ref _inFlight);

        public static void Start()
        {
            _subscription ??= DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent), name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
                }
            }));
        }

        private static void OnEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request")
            {
                Interlocked.Increment(ref _inFlight);
            }
            else if (e.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref _inFlight);
            }
        }

        private sealed class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _next;

            public Observer(Action<T> next)
            {
                _next = next;
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            public void OnNext(T value)
            {
                _next(value);
            }
        }
    }
}
