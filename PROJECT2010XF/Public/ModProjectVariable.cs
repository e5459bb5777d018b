/*
 * Static fields shared app-wide: the default page instances used by App, and link strings filled
 * by ModProjectPublic.SubInitialGlobalVariable.
 */
using Xamarin.Forms;
using PROJECT2010XF.Pages;

using MeteorLibraryPL.Public;
using MeteorGeneralXF.CustomControl;

using Newtonsoft.Json.Linq;

namespace PROJECT2010XF.Public
{
    public static class ModProjectVariable
    {
        #region Global Variable

        /* Default Page */
        public static FrmRoot frmRootLoad;
        public static FrmLogin frmLoginLoad;

        /* basic information of company */
        public static string varFBAppInstallName = "";
        public static string varMapsDirectionLink = ""; //google maps

        /// <summary>
        /// Stays null until SubInitialGlobalVariable runs; it then holds one entry per candidate
        /// email app or URI.
        /// </summary>
        public static string[] varEmailAppInstallName; // app name: gmail -> com.android.email

        public static bool blnIsSkipLicense = false;
        public static bool blnIsSec = false;
        #endregion


    }
}
