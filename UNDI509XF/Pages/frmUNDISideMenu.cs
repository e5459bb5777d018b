/*
 * Side menu that first loads the app's general data with true as the flag, then runs the base
 * extra info retrieval.
 */
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Pages;
using System;
using System.Threading.Tasks;
using UNDI509XF.Public;
using Xamarin.Forms;

namespace UNDI509XF.Pages
{
    class frmUNDISideMenu : FrmSideMenu
    {
        public frmUNDISideMenu() {
        }

        public override async Task SubRetrieveGeneralInfoExtra()
        {
            await ModUNDIPublic.SubRetrieveGeneralData(this, true);
            await base.SubRetrieveGeneralInfoExtra();
        }
    }
}
