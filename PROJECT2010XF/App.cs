/*
 * Picks the first page the app shows. The login page is built once from the supplied type. If a
 * user ID is already set, the root page is shown in a navigation bar using the primary colours;
 * otherwise the login page is shown. It also attaches an Android handler that writes unhandled
 * exceptions to the log.
 */
using System;
using Xamarin.Forms;

using PROJECT2010XF.Public;
using PROJECT2010XF.Pages;

using MeteorLibraryPL.Public;
using MeteorGeneralXF.Public;

using Newtonsoft.Json.Linq;


namespace PROJECT2010XF
{
    public class App : Xamarin.Forms.Application
    {
        public static bool IsUserLoggedIn { get; set; }

        public App(Type frmLoginType)
        {
            if (ModProjectVariable.frmLoginLoad == null) 
            {
                // The cast requires frmLoginType to derive from FrmLogin and have a public
                // parameterless constructor, or this line throws.
                ModProjectVariable.frmLoginLoad = (FrmLogin)Activator.CreateInstance(frmLoginType);
            }
            // Any user ID other than the empty string counts as logged in, so a saved ID skips the
            // login page.
            IsUserLoggedIn = ModLibVariable.charUserID != "";

            if (IsUserLoggedIn)
            {
                Xamarin.Forms.Application.Current.MainPage = 
                    new NavigationPage(ModProjectVariable.frmRootLoad)
                    {
                        /* Primary Color & Text */
                        BarBackgroundColor = ModGenVariable.MeteorColor.Primary
                        , BarTextColor = ModGenVariable.MeteorColor.PrimaryText
                    };
            }
            else
            {
                Xamarin.Forms.Application.Current.MainPage =
                    new NavigationPage(ModProjectVariable.frmLoginLoad);
            }

            // The handler is static and removed before it is added, so a new App instance (the
            // activity recreated) keeps one handler and holds no old App.
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
        }

        static void AndroidEnvironment_UnhandledExceptionRaiser(object sender, Android.Runtime.RaiseThrowableEventArgs e)
        {
            // Stack trace, source and message are written as three separate error entries under
            // the same tag. The handler does not set e.Handled, so the runtime's default handling
            // still follows.
            Android.Util.Log.Error("TAKE A LOOK", e.Exception.StackTrace);
            Android.Util.Log.Error("TAKE A LOOK", e.Exception.Source);
            Android.Util.Log.Error("TAKE A LOOK", e.Exception.Message);
        }
    }
}
