// Stands in for Android's side of starting and ending an app (the launcher and activity manager), and for
// the screen itself: what would be drawn is printed instead.
using System;
using System.Collections.Generic;

namespace AndroidHost;

public static class Launcher
{
    public static Android.App.Activity Activity { get; private set; }
    public static bool Exited { get; private set; }

    // On the loop: creates the activity and runs OnCreate(null) as Android does.
    // Returns the activity, or null when the loop does not run yet (it starts once Run is called).
    public static Android.App.Activity Start(Type activityType)
    {
        Action ac = () =>
        {
            Exited = false;
            Activity = (Android.App.Activity)Activator.CreateInstance(activityType);
            Activity.SubLaunch();
        };
        if (MainLoop.IsLoopThread) ac();
        else if (MainLoop.IsRunning) MainLoop.Invoke(ac);
        else { MainLoop.Post(ac); return null; }
        return Activity;
    }

    // The app ends: prints [exit] and ends MainLoop.Run; a background (test) loop goes on.
    public static void Exit()
    {
        Exited = true;
        HostLog.Write("[exit]");
        if (!MainLoop.IsBackground) MainLoop.Quit();
    }
}

// What the host prints ([page], [banner], [open], [exit]); Lines keeps them for tests.
public static class HostLog
{
    static readonly List<string> lstLines = new List<string>();

    public static string[] Lines
    {
        get { lock (lstLines) return lstLines.ToArray(); }
    }

    public static void Write(string line)
    {
        lock (lstLines) lstLines.Add(line);
        Console.WriteLine(line);
    }

    public static void Clear()
    {
        lock (lstLines) lstLines.Clear();
    }
}
