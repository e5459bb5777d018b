// Stands in for the Android SDK types (Mono.Android) that App.cs and the app head's MainActivity use.
// Android is not on this host; these play Android's part and no more.
using System;

namespace Android.OS
{
    // Saved instance state; the host launches fresh, so OnCreate gets null.
    public class Bundle { }
}

namespace Android.Content
{
    public class Context { }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput { AdjustResize = 0x10 }
}

namespace Android.Graphics
{
    // The namespace is only named by a using in the app head; this type makes it exist.
    public class Bitmap { }
}

namespace Android.Widget
{
    // The namespace is only named by a using in the app head; this type makes it exist.
    public class Toast { }
}

namespace Android.App
{
    // Manifest entry of an activity; read by Android's build, not at run time.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    // An activity; AndroidHost.Launcher drives its lifecycle on the main loop.
    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        // Finishing the launched (only) activity ends the app.
        public virtual void Finish()
        {
            if (AndroidHost.Launcher.Activity == this) AndroidHost.Launcher.Exit();
        }

        internal void SubLaunch() => OnCreate(null);
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception ex) { Exception = ex; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        // Raised for an exception left unhandled on the main thread; unless Handled, the app dies.
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool FntRaise(Exception ex)
        {
            var e = new RaiseThrowableEventArgs(ex);
            UnhandledExceptionRaiser?.Invoke(null, e);
            return e.Handled;
        }
    }
}

namespace Android.Util
{
    // Android's logcat; here standard error.
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            Console.Error.WriteLine("E/" + tag + ": " + msg);
            return 0;
        }
    }
}
