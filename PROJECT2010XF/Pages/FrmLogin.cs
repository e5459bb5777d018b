/*
 * Builds a Xamarin.Forms login page in code. The input fields and buttons are created as fields,
 * and SubInitProperties places them into nested panels and wires their handlers. On the first
 * Shown event, SubAppearScreen resets the buttons, loads the service-URL list, checks the device's
 * registration and approval unless licensing is skipped, and, if a saved "Login" row exists in
 * SQLite, refills the form and clicks Login. A login calls FntUserLoginData and then
 * SubRetrieveGeneralInfo, copies the credentials into shared ModLibVariable fields, saves the
 * non-password values, runs SubLoginSuccess and replaces Application.Current.MainPage with the
 * root page. Handlers report errors through MessageControl, while SubAppearScreen rethrows after
 * showing Retry so that its callers report them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibVariable;
using static MeteorLibraryPL.Public.ModLibPublic;
using MeteorLibraryPL.Class;
using MeteorGeneralXF.Public;
using static MeteorGeneralXF.Public.ModGenPub;
using MeteorLibraryPL.Interface;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static PROJECT2010XF.Public.ModProjectPublic;
using static MeteorGeneralXF.Public.FontAwesome;
using static PROJECT2010XF.Public.ModProjectVariable;
using static MeteorLibraryPL.Public.ModLibVariable.EnmThemeOption;
using static MeteorLibraryPL.Public.ModLibVariable.EnmMessageType;
using System.Runtime.CompilerServices;
using CustomControl = MeteorGeneralXF.CustomControl;

namespace PROJECT2010XF.Pages
{
    /// <summary>
    /// Login page whose behaviour subclasses adjust through its virtual members (RegisterPage,
    /// SubInitProperties, SubDemoLogin, FntUserLoginData, SubUserLogin, FntCreateRootPage,
    /// SubAppearScreen, SubLoginSuccess) and its public flags.
    /// </summary>
    public class FrmLogin : CustomControl.CustomizeXContentPage
    {
        #region Common Variable
        /// <summary>
        /// True once the backend device check has passed, or as soon as SkipLicense is honoured, so
        /// SubAppearScreen (including a Retry) skips that check; SubDemoLogin clears it, so the
        /// next SubAppearScreen repeats the check.
        /// </summary>
        private bool blnIsDeviceCheck = false;
        /// <summary>
        /// Backing field for SkipLicense. SubInitProperties reads it to decide whether to add the
        /// device ID label, and SubAppearScreen reads it to choose the cached-server path.
        /// </summary>
        private bool blnIsSkipLicense = false;
        /// <summary>
        /// Upper limit for pnlContainer's width, applied by Content_SizeChanged: a 600-wide
        /// container is requested at 350, and a 300-wide one stays at 300.
        /// </summary>
        private double intContainerMaxWidth = 350;
        #endregion
        #region Called Variable
        /// <summary>
        /// Backing field for AppearingActionForRoot; SubUserLogin hands it to the root page it
        /// creates after a login.
        /// </summary>
        private Action<Object, EventArgs> acAppearringForRoot;
        #endregion
        #region Caller Variable
        /// <summary>
        /// Register page returned by RegisterPage. It is created on first use unless a subclass
        /// assigns it first.
        /// </summary>
        protected Page frmRegister;
        /// <summary>
        /// Hidden label that carries the application version (filled in SubInitProperties) under
        /// the varMobileVersion field name inside pnlLoginPanel.
        /// </summary>
        protected CustomControl.CustomizeXLabel txtMobileVersion = new CustomControl.CustomizeXLabel() { IsVisible = false, DatabaseFieldName = InterFillControl.EnmDatabseFieldName.varMobileVersion.ToString() };
        #endregion

        #region Create ControlXaml
        //Panel Detail
        protected CustomControl.CustomizeXTextBox txtUserID = new CustomControl.CustomizeXTextBox(FAUser, true)
        {
            HorizontalTextAlignment = TextAlignment.Center,
            DatabaseFieldName = InterFillControl.EnmDatabseFieldName.charUserID.ToString(),
            Placeholder = "Username",
            SelectAllWhenFocus = true
        };
        /// <summary>
        /// Password entry; SubSaveLogin skips this exact control when it stores the form values.
        /// </summary>
        protected CustomControl.CustomizeXTextBox txtPassword = new CustomControl.CustomizeXTextBox(FAKey, true)
        {
            HorizontalTextAlignment = TextAlignment.Center,
            DatabaseFieldName = InterFillControl.EnmDatabseFieldName.charPassword.ToString(),
            Placeholder = "Password",
            IsPassword = true,
            SelectAllWhenFocus = true,
        };
        /// <summary>
        /// Service-URL chooser. SubUserLogin copies its value into ServiceUrl before every login,
        /// and SubAppearScreen fills its items.
        /// </summary>
        private CustomControl.CustomizeXComboBox cmbServiceUrl = new CustomControl.CustomizeXComboBox()
        {
            HorizontalTextAlignment = TextAlignment.Center,
            DatabaseFieldName = InterFillControl.EnmDatabseFieldName.varWSUrl.ToString(),
        };
        /// <summary>
        /// Starts disabled. Only SubSetEnableControl(true) enables it, and SubAppearScreen calls
        /// that only after its setup succeeds, so Login can't be pressed before the service list
        /// and device check are done.
        /// </summary>
        private CustomControl.CustomizeXButton btnLogin = new CustomControl.CustomizeXButton()
        {
            Theme = SuccessButton,
            FontFamily = MeteorGeneralXF.Public.FontAwesome.FontFamily,
            Text = FASignIn + " Login",
            IsEnabled = false
        };
        /// <summary>
        /// Shown only when AllowToRegister is true, both in SubInitProperties and in
        /// SubAppearScreen.
        /// </summary>
        private CustomControl.CustomizeXButton btnRegister = new CustomControl.CustomizeXButton()
        {
            Theme = SuccessButton,
            Text = "Register",
            IsVisible = false,
            IsEnabled = false
        };
        /// <summary>
        /// Made visible only by SubAppearScreen, and only when AllowDemoLogin is true.
        /// </summary>
        private CustomControl.CustomizeXButton btnDemoLogin = new CustomControl.CustomizeXButton()
        {
            Theme = InfoButton,
            Text = "Guest Login",
            IsVisible = false,
            IsEnabled = false
        };
        /// <summary>
        /// Shown together with btnRegister when AllowToRegister is true; SubAppearScreen's failure
        /// path hides it.
        /// </summary>
        private CustomControl.CustomizeXButton btnForgotPassword = new CustomControl.CustomizeXButton()
        {
            Theme = DefaultButton,
            Text = "Forgot Password",
            BaseID = nameof(btnForgotPassword),
            IsVisible = false,
            IsEnabled = false
        };
        /// <summary>
        /// Hidden at the start of SubAppearScreen and shown when it fails, so the only way forward
        /// after a failed start is to rerun it.
        /// </summary>
        private CustomControl.CustomizeXButton btnRetry = new CustomControl.CustomizeXButton()
        {
            Theme = SuccessButton,
            Text = "Retry",
            IsVisible = false,
        };
        //Panel Header
        private CustomControl.CustomizeXPictureBox imgMainLogin = new CustomControl.CustomizeXPictureBox()
        {
            Aspect = Aspect.AspectFit,
            Source = ImageSource.FromFile("logo_200.png"),
        };
        //Panel General
        private CustomControl.CustomizeXPanel pnlContainer = new CustomControl.CustomizeXPanel()
        {
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(30, 5),
            Spacing = 10,
        };
        /// <summary>
        /// Hidden panel holding the device ID label. It is passed as the control set for all three
        /// device-check requests in SubAppearScreen.
        /// </summary>
        private CustomControl.CustomizeXPanel pnlDeviceInfo = new CustomControl.CustomizeXPanel()
        {
            IsVisible = false,
            JsonPostDataTableName = MeteorLibraryPL.Public.ModLibVariable.EnmWebMethodName.SearchProperty.ToString()
        };

        //Panel For Hide and Show
        public CustomControl.CustomizeXPanel pnlLoginPanel = new CustomControl.CustomizeXPanel()
        {
            IsVisible = false,
            JsonPostDataTableName = MeteorLibraryPL.Public.ModLibVariable.EnmWebMethodName.SearchProperty.ToString(),
            Spacing = Device.OS == TargetPlatform.iOS ? 5 : 0,
            BaseID = nameof(pnlLoginPanel)
        };
        #endregion
        #region Property
        #region Property Register User
        /// <summary>
        /// Virtual so that a subclass can supply another page. The default creates one
        /// frmUserLoginRegister and then returns that same instance on every later call.
        /// </summary>
        public virtual Page RegisterPage
        {
            get
            {
                // Lazy creation: the page is built on first access and cached in frmRegister.
                if (frmRegister == null)
                {
                    frmRegister = new frmUserLoginRegister();
                }
                return frmRegister;
            }
        }
        #endregion
        /// <summary>
        /// Exposes the centred container so callers or subclasses can add views below the login
        /// panel.
        /// </summary>
        public CustomControl.CustomizeXPanel ContainerPanel => pnlContainer;
        #region AppearingActionForRoot
        public Action<Object, EventArgs> AppearingActionForRoot { get => acAppearringForRoot; set => acAppearringForRoot = value; }
        #endregion
        #region SkipLicense
        /// <summary>
        /// Read by SubAppearScreen at the time it runs. SubInitProperties runs inside the
        /// constructor, so a value set after construction does not remove the device ID label
        /// already added.
        /// </summary>
        public bool SkipLicense
        {
            get { return blnIsSkipLicense; }
            set
            {
                blnIsSkipLicense = value;
            }
        }
        #endregion
        #region AllowToRegister
        /// <summary>
        /// SubInitProperties reads this during the constructor, when it is still false unless an
        /// override sets it first, so a value set later takes effect when SubAppearScreen runs on
        /// the first Shown.
        /// </summary>
        public bool AllowToRegister { get; set; } = false;
        #endregion
        #region AllowDemoLogin
        /// <summary>
        /// Read only in SubAppearScreen, so it must be set before the page is first shown (or
        /// before Retry).
        /// </summary>
        public bool AllowDemoLogin { get; set; } = false;
        #endregion
        #region LoginMethod
        /// <summary>
        /// Chooses the table, function and class names sent by btnLogin_Clicked; Email also
        /// relabels txtUserID in SubInitProperties.
        /// </summary>
        public EnmLoginMethod LoginMethod { get; set; }
        #endregion
        #endregion
        /// <summary>
        /// Order matters here: LoginMethod must be assigned before SubInitProperties, which reads
        /// it. Because SubInitProperties is virtual, an override runs before the derived
        /// constructor's body and can't rely on fields set there.
        /// </summary>
        public FrmLogin(EnmLoginMethod enmLoginMethod)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            SubInitialGlobalVariable();

            // Must precede SubInitProperties, whose Email branch changes the user field's
            // placeholder and field name.
            LoginMethod = enmLoginMethod;

            BackgroundColor = Color.White;

            SubInitProperties();
        }
        #region Initial Generator
        #region SubInitProperties
        /// <summary>
        /// Wires handlers, adapts the user field to the login method, and builds the visual tree.
        /// It runs once from the constructor; calling it again would add the handlers and children
        /// a second time.
        /// </summary>
        public virtual void SubInitProperties()
        {
            Title = "Login";

            #region Event
            // Container resizes drive the width clamp in Content_SizeChanged.
            pnlContainer.SizeChanged += Content_SizeChanged;
            btnLogin.Clicked += btnLogin_Clicked;
            btnRegister.Clicked += btnRegister_Clicked;
            btnDemoLogin.Clicked += btnDemoLogin_Clicked;
            btnForgotPassword.Clicked += BtnForgotPassword_Clicked;
            btnRetry.Clicked += BtnRetry_Clicked;
            #endregion

            // In Email mode the field name becomes charEmail, so the saved login JSON and the
            // panel data use the email key instead of charUserID.
            if (LoginMethod == EnmLoginMethod.Email)
            {
                txtUserID.Placeholder = "Email";
                txtUserID.DatabaseFieldName = InterFillControl.EnmDatabseFieldName.charEmail.ToString();
            }
            // On the base constructor path this is still false here unless an override of
            // SubInitProperties sets SkipLicense before calling the base, so the device ID label
            // is normally added.
            if (!blnIsSkipLicense)
            {
                pnlDeviceInfo.Children.Add(new CustomControl.CustomizeXLabel
                {
                    FillControlValue = FntRetrieveDeviceID(),
                    DatabaseFieldName = InterFillControl.EnmDatabseFieldName.varDeviceID.ToString()
                });
            }

            #region Only Allow Register When it is enabled
            // The same visibility is set again in SubAppearScreen, which also covers a flag that
            // was set after construction.
            if (AllowToRegister)
            {
                btnRegister.IsVisible = true;
                btnForgotPassword.IsVisible = true;
            }
            #endregion

            #region FillControlValue From device
            txtMobileVersion.FillControlValue = FntRetrieveApplicationVersion();
            #endregion
            #region Add Control To Panel
            // The list order is the on-screen order, top to bottom, inside the login panel.
            ModLibPublic.AddRange(pnlLoginPanel.Children, new List<View>()
            {
                txtUserID,
                txtPassword,
                cmbServiceUrl,
                btnLogin,
                btnRegister,
                btnDemoLogin,
                btnForgotPassword,
                btnRetry,
                txtMobileVersion
            });
            // Container layout: the padded logo, then the login panel (hidden until the first
            // Shown finishes), then the hidden device panel.
            ModLibPublic.AddRange(pnlContainer.Children, new List<View>()
            {
                    new CustomControl.CustomizeXPanel
                    {
                        Padding = 20,
                        Children = {imgMainLogin}
                    },
                    pnlLoginPanel,
                    pnlDeviceInfo
            });
            // The scroll view is required elsewhere: FrmLogin_SizeChanged casts Content to
            // CustomizeXScrollView, and SubSaveLogin casts it to InterContainerControl to search
            // for fill controls.
            Content = new CustomControl.CustomizeXScrollView() { Content = pnlContainer };

            #endregion

            // Page-level events attach last. Shown starts the first load through SubAppearScreen.
            SizeChanged += FrmLogin_SizeChanged;
            Focused += FrmLogin_Focused;
            ScreenOrientationChanged += FrmLogin_ScreenOrientationChanged;
            Shown += FrmLogin_Shown;
        }

        #endregion
        #endregion

        #region Event Handler for Generator Control
        /// <summary>
        /// Runs the start-up only on the first showing, so returning from the register or
        /// forgot-password pages does not reload the screen.
        /// </summary>
        private async void FrmLogin_Shown(object sender, MeteorLibraryPL.Public.ShownEventArgs e)
        {
            try
            {
                // ShowHowManyTimes of 2 or more means a later reappearance, and nothing runs.
                if (e.ShowHowManyTimes == 1)
                {
                    await SubAppearScreen();
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - OnAppearing", ex.Message, Warning);
                // A subclass's own start work can fail before SubAppearScreen's handler shows Retry.
                btnRetry.IsVisible = true;
            }
            finally
            {
                // Runs on success and on failure, so the panel, and with it the Retry button,
                // becomes visible either way.
                pnlLoginPanel.IsVisible = true;
            }
        }
        private void btnDemoLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Uses the same preset values as SubDemoLogin's defaults; an override of
                // SubDemoLogin decides what actually happens.
                SubDemoLogin("Mobile", "<demo-password>");
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - btnDemoLogin_Clicked", ex.Message, Warning);
            }
        }
        private void Content_SizeChanged(object sender, EventArgs e)
        {
            // Width is the laid-out size; WidthRequest then caps it, and a follow-up resize to
            // exactly 350 leaves it at 350.
            var size = pnlContainer.Width;
            pnlContainer.WidthRequest = size > intContainerMaxWidth ? intContainerMaxWidth : size;
        }
        #region Button Register Forgot Password
        /// <summary>
        /// Creates a new frmForgotPassword on each click and pushes it onto this page's navigation
        /// stack.
        /// </summary>
        private async void BtnForgotPassword_Clicked(Object sender, EventArgs e)
        {
            try
            {
                Page frmPage = new frmForgotPassword();
                await Navigation.PushAsync(frmPage);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - BtnForgotPassword_Clicked", ex.Message, Warning);
            }
        }
        private async void btnRegister_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pushes the cached RegisterPage instance, so its state carries over between
                // visits.
                await Navigation.PushAsync(RegisterPage);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - btnRegister_Clicked", ex.Message, Warning);
            }
        }
        #endregion
        /// <summary>
        /// Reruns the full start-up. SubAppearScreen rethrows after showing Retry again, so the
        /// error message comes from this catch.
        /// </summary>
        private async void BtnRetry_Clicked(object sender, EventArgs e)
        {
            try
            {
                await SubAppearScreen();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - BtnRetry_Clicked", ex.Message, Warning);
            }
        }
        #region FrmLogin
        private void FrmLogin_ScreenOrientationChanged(object sender, MeteorLibraryPL.Public.ScreenOrientationChangedEventArgs e)
        {
        }
        private void FrmLogin_Focused(object sender, FocusEventArgs e)
        {

        }
        /// <summary>
        /// On any page resize, scrolls the Login button into view only while the form is ready for
        /// input: button enabled and visible, page visible, no cancellable operation running, and
        /// nobody logged in.
        /// </summary>
        private void FrmLogin_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (btnLogin.IsEnabled &&
                IsVisible &&
                btnLogin.IsVisible &&
                !CancelToken.IsRunning &&
                !App.IsUserLoggedIn
                )
                {
                    ((CustomControl.CustomizeXScrollView)(Content)).ScrollToAsync(btnLogin, ScrollToPosition.MakeVisible, true);
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - FrmLogin_SizeChanged", ex.Message, Warning);
            }
        }
        #endregion
        #region btnLogin
        /// <summary>
        /// Disables the inputs for the length of the request and re-enables them in finally,
        /// including after a successful login has replaced MainPage.
        /// </summary>
        private async void btnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                SubSetEnableControl(false);
                // UserID mode sends InsertUpdate, SubUserByIDAndPasswordSelect and
                // MeteorLibrary.clsUser; Email mode sends SearchProperty,
                // SubForEmailPwdLoginSelect and MeteorGeneral.clsMasUser.
                await SubUserLogin(
                                varTableNameEntry: LoginMethod == EnmLoginMethod.UserID ? nameof(EnmDatabaseStoreProcedure.InsertUpdate) : nameof(EnmWebMethodName.SearchProperty),
                                varFunctionName: LoginMethod == EnmLoginMethod.UserID ? EnmUserLoginFunctionName.SubUserByIDAndPasswordSelect.ToString() : EnmUserLoginFunctionName.SubForEmailPwdLoginSelect.ToString(),
                                varClassName: LoginMethod == EnmLoginMethod.UserID ? "MeteorLibrary.clsUser" : "MeteorGeneral.clsMasUser");
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - btnLogin_Clicked", ex.Message, Warning);
            }
            finally
            {
                SubSetEnableControl(true);
            }
        }
        /// <summary>
        /// Demo Login is for preset user id and password use
        /// </summary>
        public virtual void SubDemoLogin(string varUserIDMail = "Mobile", string varPassword = "<demo-password>")
        {
            // Clearing the flag makes the next SubAppearScreen, such as a Retry, repeat the
            // backend device check.
            blnIsDeviceCheck = false;
            txtUserID.FillControlValue = varUserIDMail;
            txtPassword.FillControlValue = varPassword;
            SubReCreateCancelToken();
            // btnLogin_Clicked is async void, so this returns before the login finishes; callers
            // can't await it, and errors surface only as messages.
            btnLogin_Clicked(btnLogin, null);
        }
        /// <summary>
        /// Auto Login is for preset user id and password use
        /// </summary>
        public void SubAutoLogin(object charEmail, object charPassword)
        {
            // Same flow as SubDemoLogin, but blnIsDeviceCheck is left unchanged.
            txtUserID.FillControlValue = charEmail;
            txtPassword.FillControlValue = charPassword;
            SubReCreateCancelToken();
            btnLogin_Clicked(btnLogin, null);
        }
        private async Task SubRetrieveRefControl()
        {
            try
            {
                var CTS = new clsCustomizeCTS();

                var varServiceUrl = ModLibVariable.ServiceUrl;

                var enmRetrieveDataBehaviour = EnmRetrieveDataBehaviour.Online;

                var varWhetherListingTypeIsSentAsMain = new ObservableCollection<string>
                {
                    "true"
                };
                var varTableNameMainEntry = new ObservableCollection<string>
                {
                    EnmWebMethodName.SearchProperty.ToString()
                };
                var varParamsReturnColumnsEntryComma = new ObservableCollection<string>
                {
                    "varKeys,varValue"
                };
                var varParamsAdtnTableEntryComma = new ObservableCollection<string>
                {
                    null
                };
                var varFunctionNameEntry = new ObservableCollection<string>
                {
                    EnmGeneralFunctionName.SubSearchSelect.ToString()
                };
                var varClassNameEntry = new ObservableCollection<string>
                {
                    "MeteorGeneral.clsMasCtrl"
                };
                var varClassPropertyLoginUserIDEntry = new ObservableCollection<string>
                {
                    MeteorLibraryPL.Public.ModLibVariable.charUserID
                };
                var varClassPropertyLoginUserPasswordEntry = new ObservableCollection<string>
                {
                    MeteorLibraryPL.Public.ModLibVariable.charPassword
                };
                var varClassPropertyDocStatusNowEntry = new ObservableCollection<int>
                {
                    0,
                };
                var varClassPropertySearchKeyEntry = new ObservableCollection<string>()
                {
                    "%"
                };
                var intClassPropertyCurrentPageNoExtra = new ObservableCollection<int>
                {
                    0
                };
                var intClassPropertyCountPerPageExtra = new ObservableCollection<int>
                {
                    0
                };
                var arrControlExtra = new ObservableCollection<Layout<View>[]>
                {
                    null
                };
                var resultlt = await FntGeneralRetrieveData(
                    null,
                    CTS,
                    varServiceUrl,
                    enmRetrieveDataBehaviour,
                    varWhetherListingTypeIsSentAsMain,
                    varTableNameMainEntry,
                    varParamsReturnColumnsEntryComma,
                    varParamsAdtnTableEntryComma,
                    varFunctionNameEntry,
                    varClassNameEntry,
                    varClassPropertyLoginUserIDEntry,
                    varClassPropertyLoginUserPasswordEntry,
                    varClassPropertyDocStatusNowEntry,
                    varClassPropertySearchKeyEntry,
                    intClassPropertyCurrentPageNoExtra,
                    intClassPropertyCountPerPageExtra,
                    arrControlExtra);
                ModLibVariable.RefControl = resultlt[0];
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - SubRetrieveRefControl", ex.Message, Warning);
            }
        }
        /// <summary>
        /// Collection Length 1: Master
        /// </summary>
        /// <returns></returns>
        public virtual async Task<ObservableCollection<JArray>> FntUserLoginData(
            string varTableNameEntry,
            string varFunctionName,
            string varClassName,
            ObservableCollection<string> varParamsFunctionInputEntryCommaExtra = null,
            ObservableCollection<string> varParamsReturnTableNameEntryExtra = null,
            ObservableCollection<string> varParamsReturnColumnsEntryCommaExtra = null,
            ObservableCollection<string> varParamsAdtnTableEntryCommaExtra = null,
            ObservableCollection<string> varParamsFunctionNameEntryExtra = null,
            ObservableCollection<string> varClassPropertyClassNameEntryExtra = null,
            ObservableCollection<string> varClassPropertyLoginUserIDEntryExtra = null,
            ObservableCollection<string> varClassPropertyLoginUserPasswordEntryExtra = null,
            ObservableCollection<int> intClassPropertyDocStatusNowEntryExtra = null,
            ObservableCollection<string> varClassPropertySearchKeyEntryExtra = null,
            ObservableCollection<int> intClassPropertyCurrentPageNoExtra = null,
            ObservableCollection<int> intClassPropertyCountPerPageExtra = null,
            ObservableCollection<Layout<View>[]> arrControlExtra = null,
            ObservableCollection<InterListing[]> listingControlExtra = null)
        {
            // Reads the typed user ID and password at call time and sends them with pnlLoginPanel
            // and this page. Subclasses override this method to fill the optional parameters.
            return await MeteorGeneralXF.Public.ModGenPub.FntTryUserLogin(
                varTableNameEntry,
                varFunctionName,
                varClassName,
                pnlLoginPanel,
                (string)txtUserID.FillControlValue,
                (string)txtPassword.FillControlValue,
                this,
                varParamsFunctionInputEntryCommaExtra,
                varParamsReturnTableNameEntryExtra,
                varParamsReturnColumnsEntryCommaExtra,
                varParamsAdtnTableEntryCommaExtra,
                varParamsFunctionNameEntryExtra,
                varClassPropertyClassNameEntryExtra,
                varClassPropertyLoginUserIDEntryExtra,
                varClassPropertyLoginUserPasswordEntryExtra,
                intClassPropertyDocStatusNowEntryExtra,
                varClassPropertySearchKeyEntryExtra,
                intClassPropertyCurrentPageNoExtra,
                intClassPropertyCountPerPageExtra,
                arrControlExtra,
                listingControlExtra
            );
        }
        /// <summary>
        /// Login sequence: authenticate, fetch general info, publish the credentials, save the
        /// form, run the success hook, then switch MainPage. An exception at any step skips all
        /// later steps and is only reported, so a failed login leaves IsUserLoggedIn false and the
        /// login page in place.
        /// </summary>
        protected virtual async Task SubUserLogin(
            string varTableNameEntry,
                string varFunctionName,
                string varClassName)
        {
            try
            {
                // Removing focus from the user field before the request lets the keyboard close.
                txtUserID.Unfocus();
                var result = new ObservableCollection<JArray>();
                // The chosen server becomes the shared ServiceUrl before the request, so the login
                // goes to the selected service.
                ServiceUrl = (string)cmbServiceUrl.FillControlValue;

                result = await FntUserLoginData(varTableNameEntry, varFunctionName, varClassName);

                // Runs only after FntUserLoginData has returned without throwing.
                await SubRetrieveGeneralInfo((string)txtUserID.FillControlValue, (string)txtPassword.FillControlValue, this, false);
                // Published in the shared ModLibVariable fields after a successful login; these
                // take the controls' Text, not FillControlValue.
                MeteorLibraryPL.Public.ModLibVariable.charUserID = txtUserID.Text;
                MeteorLibraryPL.Public.ModLibVariable.charPassword = txtPassword.Text;
                // Also stops FrmLogin_SizeChanged from scrolling to the Login button.
                App.IsUserLoggedIn = true;

                // Saved only after the server accepted the login, so the next start-up's automatic
                // login replays values that worked.
                SubSaveLogin();

                #region This is for the login Success Action
                // Runs before the new root page is created, so SubLoginSuccess sees the
                // frmRootLoad from any earlier login.
                await SubLoginSuccess();
                #endregion

                MessageControl.SubSetMessage("Welcome!", $"Login Successfully", Success, false);

                if (MeteorLibraryPL.Public.ModLibVariable.UserInfo != null)
                {
                    #region Initial Root
                    // An override of FntCreateRootPage must return a FrmRoot or a subclass of it,
                    // because the as cast yields null for any other type.
                    PROJECT2010XF.Public.ModProjectVariable.frmRootLoad = FntCreateRootPage() as FrmRoot;
                    PROJECT2010XF.Public.ModProjectVariable.frmRootLoad.AppearingAction = AppearingActionForRoot;
                    #endregion
                }

                #region Application Start With Login or Master Menu(not Login Page)
                Application.Current.MainPage = PROJECT2010XF.Public.ModProjectVariable.frmRootLoad;
                #endregion
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - SubUserLogin", ex.Message, Warning);
            }
        }
        /// <summary>
        /// Virtual factory for the page shown after login; the default is a plain FrmRoot.
        /// </summary>
        public virtual object FntCreateRootPage()
        {
            return new FrmRoot();
        }
        #endregion
        #endregion

        /// <summary>
        /// Start-up sequence: reset the buttons, optionally switch the service URL, load the server
        /// list, run the device check once, enable input, then either focus the form or start the
        /// saved automatic login. An empty varServiceUrl keeps the current ServiceUrl. Any failure
        /// hides every button except Retry and rethrows to the caller.
        /// </summary>
        public virtual async Task SubAppearScreen(string varServiceUrl = "")
        {
            try
            {
                // Marks the user as logged out, which also re-allows the resize scroll in
                // FrmLogin_SizeChanged.
                App.IsUserLoggedIn = false;
                btnRetry.IsVisible = false;
                if (AllowToRegister)
                {
                    btnRegister.IsVisible = true;
                    btnForgotPassword.IsVisible = true;
                }
                if (AllowDemoLogin)
                {
                    btnDemoLogin.IsVisible = true;
                }
                btnLogin.IsVisible = true;
                // Clears any message left from an earlier failure before a retry.
                MessageControl.SubCloseMessage();

                if (varServiceUrl != "")
                {
                    ModLibVariable.ServiceUrl = varServiceUrl;
                }

                // SkipLicense path: the server list comes from the local cache or from the current
                // ServiceUrl, and the backend device check is marked as done.
                if (blnIsSkipLicense)
                {
                    blnIsDeviceCheck = true;

                    // A cached "LoginServer" row holds the server list as JSON from an earlier
                    // launch.
                    var result = MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "LoginServer");
                    if (result.Count > 0)
                    {
                        cmbServiceUrl.ItemSourceJSon = JArray.Parse(result[0].varJsonData);
                    }
                    else
                    {
                        // With no cache, the list is fetched from the current ServiceUrl, and the
                        // old row is deleted and a new one inserted, so only one cached list
                        // remains.
                        var refData = (await FntRetrieveComboBoxSource(ServiceUrl, this, CancelToken, false, "Adm_CompanyWebServiceTbl"));
                        #region Large Master Table Download

                        cmbServiceUrl.ItemSourceJSon = refData[0];
                        MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.DELETE, "LoginServer");
                        MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.INSERT, "LoginServer", refData[0].ToString());
                        #endregion
                    }
                    // With zero or one entry there is nothing to choose, so the combo is skipped
                    // for tabbing and hidden.
                    if (cmbServiceUrl.Items.Count <= 1)
                    {
                        cmbServiceUrl.TabSkip = true;
                        cmbServiceUrl.IsVisible = false;
                    }
                }
                #region Check Device in backend and check whether is activated
                // Sends three requests in one call. The parallel collections are index-aligned, so
                // element i of each one describes request i: 0 asks whether the device exists, 1
                // whether it is approved, and 2 selects its row by device ID, returning
                // intCompanyCode.
                if (!blnIsDeviceCheck)
                {
                    //Check Device Registered and need to approved
                    var resultFied = await FntGeneralRetrieveData(this, CancelToken,
                        ModLibVariable.GalrelioServiceUrl,
                        EnmRetrieveDataBehaviour.Online,
                        new ObservableCollection<string>() { null, null, null },
                        new ObservableCollection<string>() { EnmMapQueryReturnField.ReturnValue.ToString(), EnmMapQueryReturnField.ReturnValue.ToString(), EnmWebMethodName.SearchProperty.ToString() },
                        new ObservableCollection<string>() { null, null, nameof(Company_CodeCollection.intCompanyCode) },
                        new ObservableCollection<string>() { null, null, null },
                        new ObservableCollection<string>() { "FntIsDeviceExists", "FntIsDeviceApproved", EnmDatabaseStoreProcedure.SubByDeviceIDSelect.ToString() },
                        new ObservableCollection<string>() { "MeteorLibrary.clsDeviceLicense", "MeteorLibrary.clsDeviceLicense", "MeteorLibrary.clsDeviceLicense" },
                        new ObservableCollection<string>() { null, null, null },
                        new ObservableCollection<string>() { null, null, null },
                        new ObservableCollection<int>() { 0, 0, 0 },
                        new ObservableCollection<string>() { null, null, null },
                        new ObservableCollection<int>() { 0, 0, 0 },
                        new ObservableCollection<int>() { 0, 0, 0 },
                        new ObservableCollection<Layout<View>[]>
                        {
                            new Layout<View>[] { pnlDeviceInfo },
                            new Layout<View>[]
                            {
                                pnlDeviceInfo
                            },
                            new Layout<View>[]
                            {
                                pnlDeviceInfo
                            }
                        });
                    // The JSONPath filter matches any element whose objValue is true. No match
                    // means the device is unknown, so the registration page replaces MainPage and
                    // the controls stay disabled.
                    if (resultFied[0].SelectToken("[?(@.objValue == true)]") == null)
                    {
                        Application.Current.MainPage = new frmRegisterDevice();
                        return;
                    }
                    else if (resultFied[1].SelectToken("[?(@.objValue == true)]") == null)
                    {
                        Application.Current.MainPage = new frmRegisterDevice(true);
                        return;
                    }
                    else
                    {
                        // The service list is filtered by the first row's company code: a code of
                        // 12 gives the filter "intCompanyCode = 12".
                        var result = await FntRetrieveComboBoxSource(ModLibVariable.GalrelioServiceUrl, this, CancelToken, false, EnmDatabaseStoreProcedure.Adm_CompanyWebServiceTbl.ToString(), $"{nameof(Company_CodeCollection.intCompanyCode)} = {resultFied[2][0][nameof(Company_CodeCollection.intCompanyCode)].ToString()}");
                        cmbServiceUrl.ItemSourceJSon = result[0];
                        // On this path the combo stays visible and is only skipped for tabbing.
                        if (cmbServiceUrl.Items.Count <= 1)
                        {
                            cmbServiceUrl.TabSkip = true;
                        }
                    }

                    // Set only after the checks pass. A redirect or an exception leaves it false,
                    // so a Retry repeats them.
                    blnIsDeviceCheck = true;
                }
                #endregion

                // The first point at which Login becomes usable.
                SubSetEnableControl(true);

                // A saved "Login" row means an earlier successful login, so the form is refilled
                // and submitted without focusing a control; otherwise FocusContolWhenShown is set
                // for manual entry.
                if (MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "Login").Count > 0)
                {
                    FocusContolWhenShown = false;
                    SubLoadLogin();
                }
                else
                {
                    FocusContolWhenShown = true;
                }
            }
            catch (Exception ex)
            {
                // Leaves Retry as the only visible action, so the user can't log in against a
                // half-initialised screen.
                btnRetry.IsVisible = true;
                btnRegister.IsVisible = false;
                btnForgotPassword.IsVisible = false;
                btnLogin.IsVisible = false;
                btnDemoLogin.IsVisible = false;
                // Ends any progress display at 100 before the exception leaves.
                base.SubRaiseProgressChanged(new clsProgressState("", false), 100);
                // The rethrow lets FrmLogin_Shown or BtnRetry_Clicked report the message.
                throw ex;
            }
        }
        #region SubSaveLogin
        /// <summary>
        /// Replaces the single "Login" row with a JSON object that maps each fill control's field
        /// name to its value, for example {"charUserID":"user1","varWSUrl":"..."}. Controls with no
        /// field name or a null value are left out.
        /// </summary>
        public void SubSaveLogin()
        {
            try
            {
                var varUserID = txtUserID.FillControlValue.ToString();
                var varPassword = txtPassword.FillControlValue.ToString();
                // Deleting first keeps at most one saved login.
                MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.DELETE, "Login");
                // Searches the whole page tree under Content, not only pnlLoginPanel.
                var results = (Content as InterContainerControl).FntFindControl<InterFillControl>().ToList();
                var subJObject = new JObject();
                foreach (var control in results)
                {
                    var controlFill = control as InterFillControl;
                    // The password is not kept on the device: the user types it again, or the login
                    // page's start fills it (the device account).
                    if (controlFill.DatabaseFieldName != "" & controlFill.DatabaseFieldName != null & controlFill.FillControlValue != null & control != txtPassword)
                    {
                        // Values are stored as strings, whatever their type.
                        subJObject.Add(controlFill.DatabaseFieldName, controlFill.FillControlValue.ToString());
                    }
                }
                MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.INSERT, "Login", subJObject.ToString());
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - SubSaveLogin", ex.Message, Warning);
            }
        }
        #endregion
        #region SubSetEnableControl
        /// <summary>
        /// Toggles the inputs and action buttons together; cmbServiceUrl and btnRetry are not
        /// included and stay as they are.
        /// </summary>
        private void SubSetEnableControl(bool blnIsEnabled)
        {
            txtUserID.IsEnabled = blnIsEnabled;
            txtPassword.IsEnabled = blnIsEnabled;
            btnLogin.IsEnabled = blnIsEnabled;
            btnRegister.IsEnabled = blnIsEnabled;
            btnForgotPassword.IsEnabled = blnIsEnabled;
            btnDemoLogin.IsEnabled = blnIsEnabled;
        }
        #endregion
        #region SubLoadLogin
        /// <summary>
        /// Automatic login from the saved row. It acts only when btnLogin is enabled, that is after
        /// SubAppearScreen finished its setup, and it disables the controls before filling them.
        /// </summary>
        private void SubLoadLogin()
        {
            try
            {
                if (btnLogin.IsEnabled)
                {
                    var result = MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "Login");
                    if (result.Count > 0)
                    {
                        SubSetEnableControl(false);
                        // Fills the form from the saved JSON under Content and passes a callback
                        // that presses Login.
                        SubFillControl(JObject.Parse(result[0].varJsonData), null, () =>
                        {
                            // The callback calls the same handler as the button, so the table,
                            // function and class choice follows LoginMethod.
                            btnLogin_Clicked(btnLogin, new EventArgs());
                        }
                        , Content);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning - SubLoadLogin", ex.Message, Warning);
            }
        }
        #endregion
        /// <summary>
        /// This is for the login Success Action
        /// </summary>
        /// <returns></returns>
        public virtual async Task SubLoginSuccess()
        {
            #region loadTheme manually
            try
            {
                MeteorGeneralXF.Public.ModGenPub.SubLoadTheme(-1);

                #region RefreshLoad Page B4 SendAppearandSaveFontFam Action in Root
                try
                {
                    // At this point frmRootLoad comes from an earlier login, because SubUserLogin
                    // creates the new root after this method. On a first login it is null and only
                    // the theme load above runs.
                    var frmRootPage = frmRootLoad;
                    if (frmRootPage != null)
                    {
                        var detail = frmRootPage.Detail;
                        // When the detail is a navigation stack, only its visible page gets the
                        // theme reset.
                        if (detail is NavigationPage)
                        {
                            var child = (detail as NavigationPage).CurrentPage;
                            if (child is InterPage)
                            {
                                SubResetTheme(child as InterPage);
                            }
                        }
                        // A detail that is itself an InterPage is reset directly.
                        if (detail is InterPage)
                        {
                            SubResetTheme(detail as InterPage);
                        }
                    }
                }
                catch (Exception)
                { }
                #endregion
            }
            catch (Exception)
            {
            }
            #endregion
        }
    }
}
