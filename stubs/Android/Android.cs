// Stands in for the Android SDK types (Mono.Android) that App.cs, the app head's MainActivity and the device
// code use. Android is not on this host; these play Android's part and no more.
using System;
using System.IO;

namespace Android.OS
{
    // Saved instance state; the host launches fresh, so OnCreate gets null.
    public class Bundle { }

    public enum BuildVersionCodes { Q = 29 }

    // The device's build facts.
    public static class Build
    {
        public static string Model => "Linux host";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
    }

    // Only handed to Settings.Secure.
    public class ContentResolver { }
}

namespace Android.Content.Res
{
    // One screen: every context's resources are the system's.
    public class Resources
    {
        public static Resources System { get; } = new Resources();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };
    }
}

namespace Android.Provider
{
    public class Settings
    {
        public class Secure
        {
            public const string AndroidId = "android_id";
            static string strAndroidId;

            // The Android ID: 16 hex digits, made once and kept in HOME (so HOME isolates a run); other names are unset.
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId) return null;
                lock (typeof(Secure))
                {
                    if (strAndroidId == null)
                    {
                        string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.Create), ".android_id");
                        strAndroidId = File.Exists(strPath) ? File.ReadAllText(strPath).Trim() : "";
                        if (strAndroidId.Length == 0)
                        {
                            strAndroidId = Guid.NewGuid().ToString("N").Substring(0, 16);
                            File.WriteAllText(strPath, strAndroidId);
                        }
                    }
                    return strAndroidId;
                }
            }
        }
    }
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

        // The app's task holds this activity alone, so finishing its affinity is finishing it.
        public void FinishAffinity() => Finish();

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
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        // Pixels per density-independent unit.
        public float Density { get; set; }
    }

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
