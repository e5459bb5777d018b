/*
 * Gathers the device-level queries and actions the library needs into one contract: screen size
 * and orientation, device and app identity, OS version, focus handling, status bar colour and
 * height, app exit and audio playback.
 */
using System.Threading.Tasks;
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibVariable;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    public interface InterDevice
    {
        int ScreenHeight();
        int ScreenWidth();
        bool ApplicationInstalled(string apps);
        EnmScreenOrientation CurrentScreenOrientation();
        void ForceUnFocus();
        string DeviceID { get; }
        string DeviceModel { get; }
        void ExitApplication();
        void FocusExtraAction(View v);
        bool FingerInScreen { get; }
        void CustomEventAdded(VisualElement v);
        string ApplicationVersion();
        void SetStatusBarColor(Color colorNew);
        double GetStatusBarHeight();
        string GetOSVersion();
        void SubSetShowEventListener(VisualElement pg);
        /// <summary>
        /// Returns a Task the caller can await, and also takes acAfterPlay as a separate callback
        /// parameter.
        /// </summary>
        Task PlayAudioFile(string fileName, System.Action acAfterPlay);
    }
}
