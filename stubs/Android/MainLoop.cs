// Stands in for Android's main (UI) thread Looper: one thread running posted work and timers, with a
// SynchronizationContext so that `await` on it resumes on it, as on Android.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidHost;

public static class MainLoop
{
    class LoopContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    static readonly object objLock = new object();
    // Posted work has Due 0, timers their due time; the earliest due runs first, in posting order among equals.
    static readonly List<(long Due, Action Work)> lstWork = new List<(long, Action)>();
    static readonly Stopwatch swClock = Stopwatch.StartNew();
    static readonly SynchronizationContext scLoop = new LoopContext();
    static Thread thdLoop;
    static bool blnQuit, blnBusy;

    public static bool IsLoopThread => Thread.CurrentThread == thdLoop;
    public static bool IsRunning => thdLoop != null;
    // True when the loop runs on a background thread (EnsureStarted, for tests).
    public static bool IsBackground { get; private set; }
    // The last exception left unhandled on the loop; a background loop goes on after it.
    public static Exception LastError { get; private set; }

    // Runs the loop on this thread until Quit; an unhandled exception ends it (and the app) as on Android.
    public static void Run() => SubRun(false);

    public static void EnsureStarted()
    {
        lock (objLock)
        {
            if (thdLoop != null) return;
            thdLoop = new Thread(() => SubRun(true)) { IsBackground = true, Name = "main" };
            IsBackground = true;
            thdLoop.Start();
        }
    }

    public static void Quit()
    {
        lock (objLock) { blnQuit = true; Monitor.PulseAll(objLock); }
    }

    public static void Post(Action ac) => SubAdd(0, ac);

    // Runs tick on the loop every interval while it returns true (Device.StartTimer).
    public static void StartTimer(TimeSpan interval, Func<bool> tick)
    {
        long lngMs = Math.Max(1, (long)interval.TotalMilliseconds);
        Action ac = null;
        ac = () => { if (tick()) SubAdd(swClock.ElapsedMilliseconds + lngMs, ac); };
        SubAdd(swClock.ElapsedMilliseconds + lngMs, ac);
    }

    public static Task InvokeAsync(Func<Task> fn)
    {
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(async () =>
        {
            try { await fn(); tcs.SetResult(true); }
            catch (Exception ex) { tcs.SetException(ex); }
        });
        return tcs.Task;
    }

    public static Task<T> InvokeAsync<T>(Func<T> fn)
    {
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(() =>
        {
            try { tcs.SetResult(fn()); }
            catch (Exception ex) { tcs.SetException(ex); }
        });
        return tcs.Task;
    }

    // Runs ac on the loop and waits for it (inline when on the loop); rethrows.
    public static void Invoke(Action ac)
    {
        if (IsLoopThread) ac();
        else InvokeAsync(() => { ac(); return true; }).GetAwaiter().GetResult();
    }

    // Completes once nothing has run or been due within 50 ms for quietMs in a row. Not to be awaited on the loop.
    public static async Task WaitIdleAsync(int quietMs = 100)
    {
        for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < quietMs; await Task.Delay(10).ConfigureAwait(false))
        {
            lock (objLock)
            {
                long lngSoon = swClock.ElapsedMilliseconds + 50;
                if (blnBusy || lstWork.Exists(w => w.Due <= lngSoon)) sw.Restart();
            }
        }
    }

    // Evaluates condition on the loop every 20 ms: true once it holds, false after timeoutMs.
    public static async Task<bool> WaitUntilAsync(Func<bool> condition, int timeoutMs = 10000)
    {
        for (var sw = Stopwatch.StartNew(); !await InvokeAsync(condition).ConfigureAwait(false); await Task.Delay(20).ConfigureAwait(false))
        {
            if (sw.ElapsedMilliseconds > timeoutMs) return false;
        }
        return true;
    }

    static void SubAdd(long lngDue, Action ac)
    {
        lock (objLock) { lstWork.Add((lngDue, ac)); Monitor.PulseAll(objLock); }
    }

    static void SubRun(bool blnBackground)
    {
        lock (objLock)
        {
            if (thdLoop != null && thdLoop != Thread.CurrentThread) throw new InvalidOperationException("The main loop already runs.");
            thdLoop = Thread.CurrentThread;
            IsBackground = blnBackground;
            blnQuit = false;
        }
        var scOld = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(scLoop);
        try
        {
            for (Action ac = FntNext(); ac != null; ac = FntNext())
            {
                try { ac(); }
                catch (Exception ex)
                {
                    LastError = ex;
                    if (Android.Runtime.AndroidEnvironment.FntRaise(ex)) continue;
                    Console.Error.WriteLine("[crash] " + ex);
                    if (!blnBackground) ExceptionDispatchInfo.Capture(ex).Throw();
                }
            }
        }
        finally
        {
            lock (objLock) { thdLoop = null; IsBackground = blnBusy = false; lstWork.Clear(); }
            SynchronizationContext.SetSynchronizationContext(scOld);
        }
    }

    // Waits for the next due work; null once Quit was called.
    static Action FntNext()
    {
        lock (objLock)
        {
            for (blnBusy = false; !blnQuit; )
            {
                int i = -1;
                for (int j = 0; j < lstWork.Count; j++) if (i < 0 || lstWork[j].Due < lstWork[i].Due) i = j;
                long lngWait = i < 0 ? Timeout.Infinite : Math.Max(0, lstWork[i].Due - swClock.ElapsedMilliseconds);
                if (lngWait == 0)
                {
                    var ac = lstWork[i].Work;
                    lstWork.RemoveAt(i);
                    blnBusy = true;
                    return ac;
                }
                Monitor.Wait(objLock, (int)Math.Min(lngWait, int.MaxValue));
            }
            return null;
        }
    }
}
