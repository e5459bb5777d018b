// Stands in for Xamarin.Forms' Android platform: Forms.Init and the platform services it sets (main-thread
// work and timers on AndroidHost.MainLoop, screen facts from Android's system resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms;

public static class Forms
{
    static bool blnInit;

    // Sets Device.PlatformServices, Device.Info and the system resources; starts a background
    // main loop when none runs (tests). Idempotent.
    public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
    {
        lock (typeof(Forms))
        {
            if (!blnInit)
            {
                blnInit = true;
                Device.PlatformServices = new HostPlatformServices();
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, HostResourcesProvider>();
            }
        }
        if (!MainLoop.IsRunning) MainLoop.EnsureStarted();
    }
}

class HostResourcesProvider : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

class HostDeviceInfo : DeviceInfo
{
    static global::Android.Util.DisplayMetrics Metrics => global::Android.Content.Res.Resources.System.DisplayMetrics;

    public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
    public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
    public override double ScalingFactor => Metrics.Density;
}

// Animation frames every 16 ms on the main loop while enabled.
class HostTicker : Ticker
{
    int intGeneration;

    protected override void EnableTimer()
    {
        int intMine = ++intGeneration;
        MainLoop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
        {
            if (intMine != intGeneration) return false;
            SendSignals();
            return intMine == intGeneration;
        });
    }

    protected override void DisableTimer() => intGeneration++;
}

class HostPlatformServices : IPlatformServices
{
    public bool IsInvokeRequired => !MainLoop.IsLoopThread;
    public string RuntimePlatform => Device.Android;
    public OSAppTheme RequestedTheme => OSAppTheme.Light;

    public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);
    public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);
    public Ticker CreateTicker() => new HostTicker();
    public void QuitApplication() => Launcher.Exit();
    public void OpenUriAction(Uri uri) => HostLog.Write("[open] " + uri);
    // Image loading and its cache belong to the renderers; nothing is drawn here.
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    public string GetHash(string input) => throw new NotSupportedException();
    public string GetMD5Hash(string input) => throw new NotSupportedException();
    public Color GetNamedColor(string name) => Color.Default;
    // No native views measure anything here.
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

    // Sizes from the Material type scale (sp).
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Large or NamedSize.Title => 20, NamedSize.Header => 96, _ => 14
    };

    // The app's assemblies as an Android package holds them: those loaded and all they reference,
    // framework ones left out (DependencyService scans these for [assembly: Dependency]).
    public Assembly[] GetAssemblies()
    {
        var dicFound = new Dictionary<string, Assembly>();
        var stkTodo = new Stack<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
        while (stkTodo.Count > 0)
        {
            var asm = stkTodo.Pop();
            string strName = asm.GetName().Name;
            if (asm.IsDynamic || FntFramework(strName) || dicFound.ContainsKey(strName)) continue;
            dicFound[strName] = asm;
            foreach (var anRef in asm.GetReferencedAssemblies())
                if (!FntFramework(anRef.Name) && !dicFound.ContainsKey(anRef.Name)) try { stkTodo.Push(Assembly.Load(anRef)); } catch (Exception) { }
        }
        return dicFound.Values.ToArray();
    }

    static bool FntFramework(string name) =>
        name.StartsWith("System") || name.StartsWith("Microsoft") || name == "netstandard" || name == "mscorlib";
}
