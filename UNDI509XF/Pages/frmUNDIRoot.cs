/*
 * Root page that chooses the landing screen and supplies the side menu page.
 */
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Pages;
using Xamarin.Forms;

namespace UNDI509XF.Pages
{
    class frmUNDIRoot : FrmRoot
    {
        public frmUNDIRoot() {}

        /// <summary>
        /// A non-empty notification class name wins, and its page is created by that name.
        /// Otherwise the match list opens when IsAskRecordExists is set and the info page when it
        /// is not.
        /// </summary>
        public override object FntCreateDefaultPage()
        {
            if (MeteorLibraryPL.Public.ModLibVariable.NotificationClassName != "")
                return MeteorLibraryPL.Public.ModLibPublic.FntCreateDynamicInstance(MeteorLibraryPL.Public.ModLibVariable.NotificationClassName);
            if (UNDI509XF.Public.ModUndiVariable.IsAskRecordExists) {
                return new UNDI509XF.ShareMarket.frmMatchList();
            }
            else {
                return new frmInfo();
            }
        }

        public override object FntCreateMenuPage()
        {
            return new frmUNDISideMenu();
        }
    }
}
