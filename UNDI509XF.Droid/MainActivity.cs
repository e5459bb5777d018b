using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PROJECT2010XF;
using UNDI509XF.Pages;
using UNDI509XF.Public;

namespace UNDI509XF.Droid
{
    /// <summary>
    /// Rotation and screen-size changes are handled in place, so OnCreate does not rerun and the
    /// app's setup does not repeat on each turn. SingleTask reuses one running instance.
    /// </summary>
    [Activity(Icon = "@drawable/icon",
        LaunchMode = LaunchMode.SingleTask,
        Theme = "@style/MeteorTheme",
        MainLauncher = false,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MainActivity: PROJECT2010XF.Class.Droid.MainActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Any failure in framework startup or the app's setup is rethrown for the shared code
            // to handle.
            try
            {
                //Required for any project so put at the step 1 po[sition of the onCreate.
                base.OnCreate(bundle);

                //Your custom sub procedure is mandatory for all project so don't forget it.
                ModUNDIPublic.SubInitalCode();

                //Push registration: the service hands back this device's token for the push subscription.
                AndroidHost.PushService.Register(this, MeteorGeneralXF.Public.ModGenPub.SubOnGCMRegistered);
            }
            catch (Exception ex)
            {
                //Don't forget, fatal exception thrown to shared project for unified handling.
                throw ex;
            }
        }

        public override App FntCreateApplication()
        {
            // The shared application always opens at the login page.
            return new App(typeof(frmUNDILogin));
        }
    }
}
