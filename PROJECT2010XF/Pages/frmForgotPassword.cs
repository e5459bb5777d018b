/*
 * Runs a three-step password reset built entirely in code: an email panel, a six-box
 * verification-code panel and a new-password panel, all stacked in one parent panel with only the
 * email panel visible at first. Retrieve sends the email to the server function
 * SubForgotMobilePassword and keeps the returned user row. Verify sends that user ID and the six
 * joined digits to SubMobileCodeVerification. Confirm adds the user ID and typed code to the
 * password panel and posts it to the reset function. Each step shows the next panel only when its
 * server call returns without throwing, and the shared fields jUserData and
 * varResetPasswordTokenKeyIn make the steps depend on running in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MeteorGeneralXF;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Public;
using Xamarin.Forms;

namespace PROJECT2010XF.Pages
{
    /// <summary>
    /// The constructor builds all three panels once; moving between steps afterwards only toggles
    /// IsVisible on them and never rebuilds controls.
    /// </summary>
    public class frmForgotPassword : CustomizeXContentPage
    {
        /// <summary>
        /// Holds the row returned by the email lookup. Verify and Confirm both read
        /// jUserData[0][0]["intUserID"], so they rely on a successful Retrieve having filled it first.
        /// </summary>
        ObservableCollection<JArray> jUserData = new ObservableCollection<JArray>();
        /// <summary>
        /// Parent of all three step panels and the page's Content. Handlers find pnlEmail,
        /// pnlContent, pnlPassword, txtEmail and btnRetry through it by BaseID, so that lookup
        /// reaches controls nested inside the group panels and the IDs must stay distinct.
        /// </summary>
        CustomizeXPanel pnlForgotPassword = new CustomizeXPanel();

        /// <summary>
        /// Filled by Verify from the six boxes before its server call, so it holds the last code
        /// read whether or not verification passed; Confirm sends this value as
        /// varResetPasswordToken.
        /// </summary>
        string varResetPasswordTokenKeyIn = "";

        public frmForgotPassword()
        {
            // Must run first: it adds the email panel as the parent's first child and assigns the
            // parent to Content; the next two calls append hidden panels to that same parent.
            FntRequestEmail();
            FntInsertCode();
            FntConfirmPassword();
        }

        public CustomizeXPanel FntRequestEmail()
        {
            #region Panel

            // End alignment places the button at the bottom of the email group panel.
            CustomizeXButton btnRetrieve = new CustomizeXButton { Text = "Retrieve Password", BaseID = "btnRetrieve", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.SuccessButton, VerticalOptions = LayoutOptions.End };

            const string varJsonPostDataTableName = "SearchProperty";
            CustomizeXPanel pnlEmail = ModProjectPublic.FntGenerateGroupPanel("Email Address:", new List<View>
            {
                ModProjectPublic.FntGenerateStandardTextBox(FontAwesome.FAEnvelope, "Please enter your email address", "charEmail", "txtEmail"),
                btnRetrieve
            }, "pnlEmail", varJsonPostDataTableName);


            // The lambda captures pnlEmail so the handler can read txtEmail from it without a
            // field.
            btnRetrieve.Clicked += (sender, e) => { BtnRetrieve_Clicked(sender, e, pnlEmail); };

            
            #endregion

            
            #region Main
            pnlForgotPassword.Children.Add(pnlEmail);
            
            // Assigning Content here makes the parent panel the page body from construction on;
            // panels added later appear in it automatically.
            Content = pnlForgotPassword;
            Title = "Forget Your Password?";
            #endregion

            return pnlForgotPassword;
        }

        public CustomizeXPanel FntInsertCode()
        {

            #region Panel 2
            #region left
            CustomizeXButton btnVerify = new CustomizeXButton { Text = "Verify", BaseID = "btnVerify", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.SuccessButton };
            CustomizeXButton btnBack = new CustomizeXButton { Text = "Back", BaseID = "btnBack", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.SuccessButton };
            // Starts disabled; Retrieve enables it only about ten seconds after the code panel is
            // shown, and Retry disables it again for fifteen seconds after each resend.
            CustomizeXButton btnRetry = new CustomizeXButton { Text = "Resend Code to Email", BaseID = "btnRetry", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.SuccessButton, IsEnabled = false };

            // Each box takes a single numeric character (MaxLength 1); its TextChanged handler
            // moves focus to the next box once a character is entered, so the user can type the
            // code straight through.
            var txtCode1 = new CustomizeXTextBox { BaseID = "txtCode1", FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 30, MaxLength = 1 };
            var txtCode2 = new CustomizeXTextBox { BaseID = "txtCode2", FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 30, MaxLength = 1 };
            var txtCode3 = new CustomizeXTextBox { BaseID = "txtCode3", FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 30, MaxLength = 1 };
            var txtCode4 = new CustomizeXTextBox { BaseID = "txtCode4", FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 30, MaxLength = 1 };
            var txtCode5 = new CustomizeXTextBox { BaseID = "txtCode5", FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 30, MaxLength = 1 };
            var txtCode6 = new CustomizeXTextBox { BaseID = "txtCode6", FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 30, MaxLength = 1 };

            // Hidden carrier for the joined code: SubCodeGenerate writes the six digits into it,
            // and it sits inside pnlContent, which Verify passes to the server call, under the
            // field name varResetPasswordToken.
            var lblCode = new CustomizeXLabel { DatabaseFieldName = "varResetPasswordToken", BaseID = "lblCode", IsVisible = false };


            var pnlRight = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    txtCode1, txtCode2, txtCode3, txtCode4, txtCode5, txtCode6
                }
            };

            // The handlers below look up txtCode1 to txtCode6, lblCode and btnRetry by BaseID
            // inside this panel, so the IDs given above must match those lookups.
            var pnlContent = ModProjectPublic.FntGenerateGroupPanel("Verification Code:", new List<View> { pnlRight, lblCode, btnVerify, btnBack, btnRetry }, "pnlContent", "SearchProperty");
            #endregion

            #endregion

            #region EventHandler
            // Every handler receives pnlContent and finds its own box by ID rather than using the
            // sender.
            txtCode1.TextChanged += (sender, e) => { txtCode1_TextChanged(sender, e, pnlContent); };
            txtCode2.TextChanged += (sender, e) => { txtCode2_TextChanged(sender, e, pnlContent); };
            txtCode3.TextChanged += (sender, e) => { txtCode3_TextChanged(sender, e, pnlContent); };
            txtCode4.TextChanged += (sender, e) => { txtCode4_TextChanged(sender, e, pnlContent); };
            txtCode5.TextChanged += (sender, e) => { txtCode5_TextChanged(sender, e, pnlContent); };
            txtCode6.TextChanged += (sender, e) => { txtCode6_TextChanged(sender, e, pnlContent); };

            // Focusing a box clears it, so tapping back into a filled box lets the new digit
            // replace the old one; the clear raises TextChanged with empty text, which takes the
            // empty branch and leaves focus where it is.
            txtCode1.Focused += (sender, e) => { txtCode1_Focused(sender, e, pnlContent); };
            txtCode2.Focused += (sender, e) => { txtCode2_Focused(sender, e, pnlContent); };
            txtCode3.Focused += (sender, e) => { txtCode3_Focused(sender, e, pnlContent); };
            txtCode4.Focused += (sender, e) => { txtCode4_Focused(sender, e, pnlContent); };
            txtCode5.Focused += (sender, e) => { txtCode5_Focused(sender, e, pnlContent); };
            txtCode6.Focused += (sender, e) => { txtCode6_Focused(sender, e, pnlContent); };

            btnVerify.Clicked += (sender, e) => { BtnVerify_Clicked(sender, e, pnlContent); };
            btnBack.Clicked += (sender, e) => { BtnBack_Clicked(sender, e, pnlContent); };
            // Retry gets the parent panel instead of pnlContent because it must read txtEmail,
            // which lives in the email panel.
            btnRetry.Clicked += (sender, e) => { BtnRetry_Clicked(sender, e, pnlForgotPassword); };
            #endregion

            #region Main
            // Hidden until Retrieve succeeds.
            pnlContent.IsVisible = false;
            pnlForgotPassword.Children.Add(pnlContent);

            #endregion

            return pnlContent;
        }

        public CustomizeXPanel FntConfirmPassword()
        {
            #region Panel

            const string varJsonPostDataTableName = "InsertUpdate";
            CustomizeXButton btnConfirm = new CustomizeXButton { Text = "Confirm", BaseID = "btnConfirm", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.SuccessButton };

            CustomizeXPanel pnlPassword = ModProjectPublic.FntGenerateGroupPanel("Enter your new password:", new List<View>
            {
                ModProjectPublic.FntGenerateStandardTextBox(FontAwesome.FAKey, "New password", "charPassword", "txtPassword"),
                ModProjectPublic.FntGenerateStandardTextBox(FontAwesome.FAKey, "Confirm password", "charPasswordCfm", "txtNewPassword"),
                btnConfirm
            }, "pnlPassword", varJsonPostDataTableName);

            (pnlPassword.FntFindControlByID("txtPassword") as CustomizeXTextBox).IsPassword = true;
            (pnlPassword.FntFindControlByID("txtNewPassword") as CustomizeXTextBox).IsPassword = true;

            // The server function and class names are passed in as arguments, so the confirm
            // handler itself names neither.
            btnConfirm.Clicked += (sender, e) => { BtnConfirm_Clicked(sender, e, pnlPassword, "SubResetPasswordUpdateSelect", "MeteorGeneral.clsMasUser"); };

            #endregion

            #region Main
            // Hidden until Verify succeeds.
            pnlPassword.IsVisible = false;
            pnlForgotPassword.Children.Add(pnlPassword);

            #endregion

            return pnlForgotPassword;
        }

        /// <summary>
        /// Concatenates the six boxes in order into the hidden label and returns that label. For
        /// example, boxes holding 1,2,3,4,5,6 give "123456"; a blank box adds nothing, so
        /// 1,2,blank,4,5,6 gives "12456" and the result can be shorter than six characters.
        /// </summary>
        public CustomizeXLabel SubCodeGenerate(CustomizeXPanel pnl)
        {
            #region KeyIn Field
            string varCode1 = (pnl.FntFindControlByID("txtCode1") as CustomizeXTextBox).Text;
            string varCode2 = (pnl.FntFindControlByID("txtCode2") as CustomizeXTextBox).Text;
            string varCode3 = (pnl.FntFindControlByID("txtCode3") as CustomizeXTextBox).Text;
            string varCode4 = (pnl.FntFindControlByID("txtCode4") as CustomizeXTextBox).Text;
            string varCode5 = (pnl.FntFindControlByID("txtCode5") as CustomizeXTextBox).Text;
            string varCode6 = (pnl.FntFindControlByID("txtCode6") as CustomizeXTextBox).Text;

            var lblCode = (pnl.FntFindControlByID("lblCode") as CustomizeXLabel);
            lblCode.FillControlValue = string.Format("{0}{1}{2}{3}{4}{5}", varCode1, varCode2, varCode3, varCode4, varCode5, varCode6);
            #endregion

            return lblCode;
        }

        /// <summary>
        /// Sends the email, stores the returned user row, then after two seconds swaps the email
        /// panel for the code panel and after ten more seconds enables Resend. The Retrieve button
        /// is re-enabled in finally, which runs only after both delays, so on success it stays
        /// disabled for about twelve seconds.
        /// </summary>
        async void BtnRetrieve_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            var btnRetrieve = sender as CustomizeXButton;

            #region KeyIn Field
            string varEmail = (pnl.FntFindControlByID("txtEmail") as CustomizeXTextBox).Text;
            var btnRetry = pnlForgotPassword.FntFindControlByID("btnRetry") as CustomizeXButton;
            #endregion

            #region Panel
            // Throwaway panel that carries the email as the charEmail field under the InsertUpdate
            // table name; it goes to the server call together with the email panel in arrControl.
            CustomizeXPanel pnlParameter = new CustomizeXPanel
            {
                JsonPostDataTableName = "InsertUpdate",
                Children =
                {
                    new CustomizeXLabel {  FillControlValue =  varEmail, DatabaseFieldName = "charEmail" }
                }
            };
            #endregion

            try
            {
                // Resend is turned off while a request is in flight; on failure the catch does not
                // turn it back on, so it stays disabled until a later Retrieve succeeds.
                btnRetry.IsEnabled = false;
                btnRetrieve.IsEnabled = false;
                #region Retrieve
                // Stores the result in jUserData, which later steps read for the user ID.
                jUserData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online,
                varParamsFunctionInputEntryComma: new ObservableCollection<string> { varEmail },
                varParamsReturnTableNameEntry: new ObservableCollection<string> { "InsertUpdate" },
                varParamsReturnColumnsEntryComma: new ObservableCollection<string> { "intUserID", "charEmail" },
                varParamsAdtnTableEntryComma: new ObservableCollection<string> { null },
                varParamsFunctionNameEntry: new ObservableCollection<string> { "SubForgotMobilePassword" },
                varClassPropertyClassNameEntry: new ObservableCollection<string> { "MeteorGeneral.clsMasUser" },
                varClassPropertyLoginUserIDEntry: new ObservableCollection<string> { null },
                varClassPropertyLoginUserPasswordEntry: new ObservableCollection<string> { null },
                intClassPropertyDocStatusNowEntry: new ObservableCollection<int> { 0 },
                varClassPropertySearchKeyEntry: new ObservableCollection<string> { null },
                intClassPropertyCurrentPageNo: new ObservableCollection<int> { 0 },
                intClassPropertyCountPerPage: new ObservableCollection<int> { 0 },
                arrControl: new ObservableCollection<Layout<View>[]>
                {
                    new [] { pnl, pnlParameter },
                },
                listingControl: new ObservableCollection<InterListing[]> { null });
                #endregion

                #region Control
                // Reached only when the retrieve call returned without throwing.
                MessageControl.SubSetMessage("Success", "Verification code has been sent to your email.", ModLibVariable.EnmMessageType.Success, true);

                await Task.Delay(2000);

                // A two-second pause before this swap leaves the success message on screen before
                // the code panel replaces the email panel.
                pnl.IsVisible = false;
                (pnlForgotPassword.FntFindControlByID("pnlContent") as CustomizeXPanel).IsVisible = true;

                // Delays enabling Resend so another code cannot be requested at once after the
                // first.
                await Task.Delay(10000);

                btnRetry.IsEnabled = true;
                #endregion
            }
            catch (Exception exc)
            {
                // Shows the server or client exception text as is.
                MessageControl.SubSetMessage("Warning", exc.Message, ModLibVariable.EnmMessageType.Danger, true);
            }
            finally
            {
                btnRetrieve.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends the user ID and typed code to the server as one comma-joined input; for user ID 42
        /// and code 123456 the input is "42,123456". Reading jUserData happens inside the try, so
        /// any exception, including a lookup on an empty result, ends in the same invalid-code
        /// message.
        /// </summary>
        async void BtnVerify_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            #region KeyIn Field
            // Captured before the try and kept in the field so Confirm sends the same code that
            // was checked here.
            varResetPasswordTokenKeyIn = SubCodeGenerate(pnl).Text;
            #endregion

            var btnVerify = (CustomizeXButton)sender;

            var btnRetry = pnl.FntFindControlByID("btnRetry");
            try
            {
                // Disabled during the call and restored in finally whether or not verification
                // passes.
                btnVerify.IsEnabled = false;
                #region Retrieve
                await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online,
                varParamsFunctionInputEntryComma: new ObservableCollection<string> { jUserData[0][0]["intUserID"] + "," + varResetPasswordTokenKeyIn },
                varParamsReturnTableNameEntry: new ObservableCollection<string> { "InsertUpdate" },
                varParamsReturnColumnsEntryComma: new ObservableCollection<string> { null },
                varParamsAdtnTableEntryComma: new ObservableCollection<string> { null },
                varParamsFunctionNameEntry: new ObservableCollection<string> { "SubMobileCodeVerification" },
                varClassPropertyClassNameEntry: new ObservableCollection<string> { "MeteorGeneral.clsMasUser" },
                varClassPropertyLoginUserIDEntry: new ObservableCollection<string> { null },
                varClassPropertyLoginUserPasswordEntry: new ObservableCollection<string> { null },
                intClassPropertyDocStatusNowEntry: new ObservableCollection<int> { 0 },
                varClassPropertySearchKeyEntry: new ObservableCollection<string> { null },
                intClassPropertyCurrentPageNo: new ObservableCollection<int> { 0 },
                intClassPropertyCountPerPage: new ObservableCollection<int> { 0 },
                arrControl: new ObservableCollection<Layout<View>[]>
                {
                    new [] { pnl },
                },
                listingControl: new ObservableCollection<InterListing[]> { null });
                #endregion

                #region Control
                MessageControl.SubSetMessage("Success", "Verification successful! We will redirect you to password change page shortly",
                                             ModLibVariable.EnmMessageType.Success, true);

                await Task.Delay(2000);

                // Hides the code panel and shows the password panel after the two-second message
                // delay.
                pnl.IsVisible = false;
                (pnlForgotPassword.FntFindControlByID("pnlPassword") as CustomizeXPanel).IsVisible = true;
                #endregion
            }
            catch (Exception)
            {
                // The exception text is dropped; every failure is reported as a wrong code.
                MessageControl.SubSetMessage("Warning", "Invalid verification code. Please try again.", ModLibVariable.EnmMessageType.Danger, true);
            }
            finally
            {
                btnVerify.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns to the email step. Values already typed in the code boxes and jUserData are kept.
        /// </summary>
        void BtnBack_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            pnl.IsVisible = false;
            (pnlForgotPassword.FntFindControlByID("pnlEmail") as CustomizeXPanel).IsVisible = true;
        }

        /// <summary>
        /// Requests another code by calling SubForgotMobilePassword again with the email typed in
        /// the first step. The result is not stored, so jUserData keeps the row from the original
        /// Retrieve. On success the button stays disabled for fifteen seconds; on failure the catch
        /// enables it right away.
        /// </summary>
        async void BtnRetry_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            var btnRetry = sender as CustomizeXButton;

            #region KeyIn Field
            // pnl here is the parent panel, so this lookup finds txtEmail inside the hidden email
            // panel.
            string varEmail = (pnl.FntFindControlByID("txtEmail") as CustomizeXTextBox).Text;
            #endregion

            try
            {
                btnRetry.IsEnabled = false;
                #region Retrieve
                await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online,
                varParamsFunctionInputEntryComma: new ObservableCollection<string> { varEmail },
                varParamsReturnTableNameEntry: new ObservableCollection<string> { "InsertUpdate" },
                varParamsReturnColumnsEntryComma: new ObservableCollection<string> { "intUserID" },
                varParamsAdtnTableEntryComma: new ObservableCollection<string> { null },
                varParamsFunctionNameEntry: new ObservableCollection<string> { "SubForgotMobilePassword" },
                varClassPropertyClassNameEntry: new ObservableCollection<string> { "MeteorGeneral.clsMasUser" },
                varClassPropertyLoginUserIDEntry: new ObservableCollection<string> { null },
                varClassPropertyLoginUserPasswordEntry: new ObservableCollection<string> { null },
                intClassPropertyDocStatusNowEntry: new ObservableCollection<int> { 0 },
                varClassPropertySearchKeyEntry: new ObservableCollection<string> { null },
                intClassPropertyCurrentPageNo: new ObservableCollection<int> { 0 },
                intClassPropertyCountPerPage: new ObservableCollection<int> { 0 },
                arrControl: new ObservableCollection<Layout<View>[]>
                {
                    new [] { pnl },
                },
                listingControl: new ObservableCollection<InterListing[]> { null });
                #endregion

                #region Control
                MessageControl.SubSetMessage("Success", "A new verification code has been sent to your email.", ModLibVariable.EnmMessageType.Success, true);

                // Fifteen-second wait before another resend is allowed.
                await Task.Delay(15000);

                btnRetry.IsEnabled = true;
                #endregion
            }
            catch (Exception exc)
            {
                MessageControl.SubSetMessage("Warning", exc.Message, ModLibVariable.EnmMessageType.Danger, true);
                // Re-enabled here instead of in a finally, so the success path keeps its
                // fifteen-second lockout.
                btnRetry.IsEnabled = true;
            }
        }

        /// <summary>
        /// Posts the password panel, with the user ID and verified code added as hidden labels, to
        /// the function and class given by the caller. On success it waits three seconds and
        /// replaces the app's main page with the login page.
        /// </summary>
        async void BtnConfirm_Clicked(object sender, EventArgs e, CustomizeXPanel pnl, string varFunction, string varClass)
        {
            #region KeyIn Field 
            string varNewPassword = (pnl.FntFindControlByID("txtPassword") as CustomizeXTextBox).Text;
            string varNewPasswordCfm = (pnl.FntFindControlByID("txtNewPassword") as CustomizeXTextBox).Text;
            #endregion

            #region KeyIn Control
            var btnConfirm = (CustomizeXButton)sender;
            #endregion

            try
            {
                btnConfirm.IsEnabled = false;
                #region Panel
                // The labels become part of pnl, which is the control passed in arrControl, so the
                // server call receives intUserIDChangePassword and varResetPasswordToken beside
                // the password fields. jUserData is read inside the try, so a missing user row
                // lands in the catch.
                pnl.Children.AddRange(new List<View>
                {
                    new CustomizeXLabel {  DatabaseFieldName = "intUserIDChangePassword", FillControlValue =  jUserData[0][0]["intUserID"].ToString(), IsVisible = false },
                    new CustomizeXLabel {  DatabaseFieldName = "varResetPasswordToken", FillControlValue =  varResetPasswordTokenKeyIn, IsVisible = false },
                });
                #endregion

                #region Retrieve
                // Function input, doc status and the other arguments are fixed here; only the
                // function and class names come from the parameters.
                await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online,
                varParamsFunctionInputEntryComma: new ObservableCollection<string> { "True" },
                varParamsReturnTableNameEntry: new ObservableCollection<string> { "InsertUpdate" },
                varParamsReturnColumnsEntryComma: new ObservableCollection<string> { null },
                varParamsAdtnTableEntryComma: new ObservableCollection<string> { null },
                varParamsFunctionNameEntry: new ObservableCollection<string> { varFunction },
                varClassPropertyClassNameEntry: new ObservableCollection<string> { varClass },
                varClassPropertyLoginUserIDEntry: new ObservableCollection<string> { null },
                varClassPropertyLoginUserPasswordEntry: new ObservableCollection<string> { null },
                intClassPropertyDocStatusNowEntry: new ObservableCollection<int> { 3 },
                varClassPropertySearchKeyEntry: new ObservableCollection<string> { null },
                intClassPropertyCurrentPageNo: new ObservableCollection<int> { 0 },
                intClassPropertyCountPerPage: new ObservableCollection<int> { 0 },
                arrControl: new ObservableCollection<Layout<View>[]>
                {
                    new [] { pnl },
                },
                listingControl: new ObservableCollection<InterListing[]> { null });
                #endregion

                #region Control
                MessageControl.SubSetMessage("Success", "Password has been changed. Now you can login with your new password.", ModLibVariable.EnmMessageType.Success, true);

                await Task.Delay(3000);

                // Replaces the root page with a new NavigationPage on the stored login page,
                // discarding this page and its navigation stack instead of popping back.
                Application.Current.MainPage = new NavigationPage(ModProjectVariable.frmLoginLoad);
                #endregion
            }
            catch (Exception exc)
            {
                // Any failure keeps the user on the password panel with the exception text shown.
                MessageControl.SubSetMessage("Warning", exc.Message, ModLibVariable.EnmMessageType.Danger, true);
            }
            finally
            {
                btnConfirm.IsEnabled = true;
            }
        }

        /// <summary>
        /// Each focus handler clears its own box, found by ID in the code panel.
        /// </summary>
        void txtCode1_Focused(object sender, FocusEventArgs e, CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode1") as CustomizeXTextBox).Text = "";
        }

        void txtCode2_Focused(object sender, FocusEventArgs e, CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode2") as CustomizeXTextBox).Text = "";
        }

        void txtCode3_Focused(object sender, FocusEventArgs e, CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode3") as CustomizeXTextBox).Text = "";
        }

        void txtCode4_Focused(object sender, FocusEventArgs e, CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode4") as CustomizeXTextBox).Text = "";
        }

        void txtCode5_Focused(object sender, FocusEventArgs e, CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode5") as CustomizeXTextBox).Text = "";
        }

        void txtCode6_Focused(object sender, FocusEventArgs e, CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode6") as CustomizeXTextBox).Text = "";
        }

        /// <summary>
        /// A lone "." is wiped, since a numeric keyboard can offer a decimal point; setting Text to
        /// "" raises TextChanged again, which takes this same branch and stops. Any other single
        /// character moves focus to the next control.
        /// </summary>
        void txtCode1_TextChanged(object sender, TextChangedEventArgs e, CustomizeXPanel pnl)
        {
            var txtCode1 = (pnl.FntFindControlByID("txtCode1") as CustomizeXTextBox);
            if (txtCode1.Text == "." || txtCode1.Text == "")
            {
                txtCode1.Text = "";
            }
            else
            {
                txtCode1.SubSelectNextControl();
            }
        }

        void txtCode2_TextChanged(object sender, TextChangedEventArgs e, CustomizeXPanel pnl)
        {
            var txtCode2 = (pnl.FntFindControlByID("txtCode2") as CustomizeXTextBox);
            if (txtCode2.Text == "." || txtCode2.Text == "")
            {
                txtCode2.Text = "";
            }
            else
            {
                txtCode2.SubSelectNextControl();
            }
        }

        void txtCode3_TextChanged(object sender, TextChangedEventArgs e, CustomizeXPanel pnl)
        {
            var txtCode3 = (pnl.FntFindControlByID("txtCode3") as CustomizeXTextBox);
            if (txtCode3.Text == "." || txtCode3.Text == "")
            {
                txtCode3.Text = "";
            }
            else
            {
                txtCode3.SubSelectNextControl();
            }
        }

        void txtCode4_TextChanged(object sender, TextChangedEventArgs e, CustomizeXPanel pnl)
        {
            var txtCode4 = (pnl.FntFindControlByID("txtCode4") as CustomizeXTextBox);
            if (txtCode4.Text == "." || txtCode4.Text == "")
            {
                txtCode4.Text = "";
            }
            else
            {
                txtCode4.SubSelectNextControl();
            }
        }

        void txtCode5_TextChanged(object sender, TextChangedEventArgs e, CustomizeXPanel pnl)
        {
            var txtCode5 = (pnl.FntFindControlByID("txtCode5") as CustomizeXTextBox);
            if (txtCode5.Text == "." || txtCode5.Text == "")
            {
                txtCode5.Text = "";
            }
            else
            {
                txtCode5.SubSelectNextControl();
            }
        }

        /// <summary>
        /// The last box has no next-control step, so focus stays on it after the final digit is
        /// typed.
        /// </summary>
        void txtCode6_TextChanged(object sender, TextChangedEventArgs e, CustomizeXPanel pnl)
        {
            var txtCode6 = (pnl.FntFindControlByID("txtCode6") as CustomizeXTextBox);
            if (txtCode6.Text == "." || txtCode6.Text == "")
            {
                txtCode6.Text = "";
            }
        }
    }
}
