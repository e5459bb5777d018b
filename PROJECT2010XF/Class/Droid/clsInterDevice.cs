using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Provider;
using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;
using static MeteorLibraryPL.Public.ModLibVariable;

[assembly: Dependency(typeof(PROJECT2010XF.Class.Droid.clsInterDevice))]
namespace PROJECT2010XF.Class.Droid
{
    /// <summary>
    /// Android side of InterDevice: what the shared pages ask of the device.
    /// </summary>
    public class clsInterDevice : MeteorLibraryPL.Interface.InterDevice
    {
        public int ScreenHeight()
        {
            return MainActivity.Current.Resources.DisplayMetrics.HeightPixels;
        }

        public int ScreenWidth()
        {
            return MainActivity.Current.Resources.DisplayMetrics.WidthPixels;
        }

        /// <summary>
        /// No other app is installed beside this one.
        /// </summary>
        public bool ApplicationInstalled(string apps)
        {
            return false;
        }

        public EnmScreenOrientation CurrentScreenOrientation()
        {
            return ScreenHeight() >= ScreenWidth() ? EnmScreenOrientation.Portrait : EnmScreenOrientation.Landscape;
        }

        public void ForceUnFocus()
        {
        }

        public string DeviceID => Settings.Secure.GetString(MainActivity.Current.ContentResolver, Settings.Secure.AndroidId);

        public string DeviceModel => Build.Model;

        public void ExitApplication()
        {
            MainActivity.Current.FinishAffinity();
        }

        public void FocusExtraAction(View v)
        {
        }

        public bool FingerInScreen => false;

        public void CustomEventAdded(VisualElement v)
        {
        }

        /// <summary>
        /// The version of the app head's assembly (Android's package version name).
        /// </summary>
        public string ApplicationVersion()
        {
            var asmApp = MainActivity.Current != null ? MainActivity.Current.GetType().Assembly : typeof(MainActivity).Assembly;
            return asmApp.GetName().Version.ToString();
        }

        public void SetStatusBarColor(Color colorNew)
        {
        }

        public double GetStatusBarHeight()
        {
            return 0;
        }

        public string GetOSVersion()
        {
            return ((int)Build.VERSION.SdkInt).ToString();
        }

        /// <summary>
        /// Raises the page's Shown once it is on screen: after the Appearing work now running on
        /// the main loop.
        /// </summary>
        public void SubSetShowEventListener(VisualElement pg)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                (pg as CustomizeXContentPage)?.OnShown();
            });
        }

        /// <summary>
        /// No sound device: playback ends at once and the after-play work runs on the main loop.
        /// </summary>
        public Task PlayAudioFile(string fileName, Action acAfterPlay)
        {
            if (acAfterPlay != null)
            {
                Device.BeginInvokeOnMainThread(acAfterPlay);
            }
            return Task.CompletedTask;
        }
    }
}
