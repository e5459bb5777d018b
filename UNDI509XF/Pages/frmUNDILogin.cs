/*
 * Sets up the login page so each device signs in on its own. When the page appears, the hidden
 * credential fields are filled with the device ID and a fixed password. The page then asks the
 * server whether that user exists and creates it with a register-save call if it does not. It then
 * saves the login and hands over to the base login flow. After a successful login it loads general
 * data, and the root page it builds picks the landing screen.
 */
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Pages;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UNDI509XF.Public;
using Xamarin.Forms;

namespace UNDI509XF.Pages
{
    public class frmUNDILogin : FrmLogin
    {
        public override object FntCreateRootPage()
        {
            return new frmUNDIRoot();
        }

        /// <summary>
        /// Logs in by user ID. The license step is skipped and registration and demo login are
        /// switched off before the page appears.
        /// </summary>
        public frmUNDILogin() : base(ModLibVariable.EnmLoginMethod.UserID)
        {
            SkipLicense = true;
            AllowToRegister = false;
            AllowDemoLogin = false;
            ModLibVariable.AdUnitID = "ca-app-pub-0000000000000000/0000000000";
        }

        /// <summary>
        /// Ignores the arguments it is given and always forwards the fixed demo account to the base
        /// demo login.
        /// </summary>
        public override void SubDemoLogin(string varUserIDMail = "Mobile", string varPassword = "13579")
        {
            base.SubDemoLogin("demo@demo.com", "123456789");
        }

        public override async Task SubLoginSuccess()
        {
            // The base success handling finishes before general data is loaded with false as the
            // flag; the side menu passes true instead.
            await base.SubLoginSuccess();
            await ModUNDIPublic.SubRetrieveGeneralData(this, false);
        }

        public override async Task SubAppearScreen(string varServiceUrl = "")
        {
            // The service URL is assigned before the existence check and user creation, and the
            // same URL is passed to the base handler at the end.
            ModLibVariable.ServiceUrl = "http://service-host.example:140/";

            // The user never types credentials: the fields are hidden and filled with the device
            // ID and a fixed password, so each device maps to one account.
            txtUserID.IsVisible = false;
            txtPassword.IsVisible = false;
            txtUserID.Text = ModLibPublic.FntRetrieveDeviceID();
            //Business Logic
            txtPassword.Text = "UNDI509";

            // Only a device whose user is not found gets a new account; an existing one goes
            // straight to saving the login.
            if (!(await FntIsUserExists())) {
                await SubAutoCreateUser();
            }
            SubSaveLogin();
            await base.SubAppearScreen("http://service-host.example:140/");
        }

        public override async void SubInitProperties()
        {
            base.SubInitProperties();
        }

        /// <summary>
        /// Sends one InsertUpdate request that runs SubForRegisterSave on clsUserUndi, passing the
        /// login panel as its layout and setting ClearRowsWhenInsert to true. The returned data is
        /// not read.
        /// </summary>
        private async Task SubAutoCreateUser()
        {
            ObservableCollection<JArray> tmpResult = await ModLibPublic.FntGeneralRetrieveData(
                             this, CancelToken
                         , ""
                         , default(ModLibVariable.EnmRetrieveDataBehaviour)
                         , new ObservableCollection<string>{ "" }
                         , new ObservableCollection<string>{ "InsertUpdate" }
                         , new ObservableCollection<string>{ null }
                         , new ObservableCollection<string>{ "" }
                         , new ObservableCollection<string>{ "SubForRegisterSave" }
                         , new ObservableCollection<string>{ "Undi509Class.clsUserUndi" }
                         , new ObservableCollection<string>{ null }
                         , new ObservableCollection<string>{ null }
                         , new ObservableCollection<int>{ 2 }
                         , new ObservableCollection<string>{ null }
                         , new ObservableCollection<int>{ 0 }
                         , new ObservableCollection<int>{ 0 }
                         , new ObservableCollection<Layout<View>[]>{ new Layout<View>[] { pnlLoginPanel } }
                         , null
                         , new ObservableCollection<object[,]>{ new object[,] { {"ClearRowsWhenInsert"}, {true}} }
                         , null);
        }

        /// <summary>
        /// Calls IsUserIDFoundSelect on clsUserUndi with the current user ID and password as
        /// parameters, asking for a return value. Each single-item collection describes that one
        /// request.
        /// </summary>
        private async Task<bool> FntIsUserExists()
        {
            ObservableCollection<JArray> tmpResult = await ModLibPublic.FntGeneralRetrieveData(
                this, CancelToken
                , ""
                , default(ModLibVariable.EnmRetrieveDataBehaviour)
                , new ObservableCollection<string>{ null }
                , new ObservableCollection<string>{ "ReturnValue" }
                , new ObservableCollection<string>{ null }
                , new ObservableCollection<string>{ null }
                , new ObservableCollection<string>{ "IsUserIDFoundSelect" }
                , new ObservableCollection<string>{ "Undi509Class.clsUserUndi" }
                , new ObservableCollection<string>{ ModLibVariable.charUserID }
                , new ObservableCollection<string>{ ModLibVariable.charPassword }
                , new ObservableCollection<int>{ 2 }
                , new ObservableCollection<string>{ null }
                , new ObservableCollection<int>{ 0 }
                , new ObservableCollection<int>{ 0 }
                , new ObservableCollection<Layout<View>[]>{ new Layout<View>[] { pnlLoginPanel } }
                , null
                , null
                , null);
            // Returns true only if the first result array holds an element whose objValue is true.
            // For example, an array with objValue true gives true, while objValue false or an
            // empty array gives false.
            if (tmpResult[0].SelectToken("[?(@.objValue == true)]") == null)
                return false;
            return true;
        }
    }
}
