/*
 * Builds a two-tab user profile page from the signed-in user's record in
 * ModLibVariable.UserInfo[0]. The first tab scrolls a panel that holds a read-only details view
 * and a hidden edit form, and the second tab builds its email and password control the first time
 * it is selected. The constructor builds both panels, hides the form and fills the details. Edit
 * and Cancel swap which of the two panels is visible. Save posts the form's fields, runs a login
 * call with the hidden pnlUserInfo labels, then shows the details again and refills them. State
 * and country lists load asynchronously after the form is built, and the form is filled once they
 * arrive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Public;
using MeteorLibraryPL.Interface;


using FontAwesome = MeteorGeneralXF.Public.FontAwesome;
namespace PROJECT2010XF.Pages
{
    using Public = MeteorLibraryPL.Public;

    /// <summary>
    /// The page is a tab control whose first tab shows svPanel and whose second tab shows
    /// pnlEmailPassword.
    /// </summary>
    public class FrmUserProfile : CustomizeXContentPage
    {
        #region Declare Controls
        /// <summary>
        /// Created in the constructor with pnlUserProfile as its content, and used as the view of
        /// the first tab.
        /// </summary>
        private CustomizeXScrollView svPanel;
        /// <summary>
        /// Holds both the details panel and the edit panel; only one of them is visible at a time.
        /// </summary>
        private CustomizeXPanel pnlUserProfile = new CustomizeXPanel();

        /// <summary>
        /// Replaced in the constructor by the panel that FntUserInfoDetails returns; the button
        /// handlers toggle the IsVisible of that panel.
        /// </summary>
        private CustomizeXPanel pnlUserInfoDetails = new CustomizeXPanel();
        /// <summary>
        /// Replaced in the constructor by the panel that FntUserInfoUpdate returns, so this
        /// instance and its table name only last until that assignment.
        /// </summary>
        private CustomizeXPanel pnlUserInfoUpdate = new CustomizeXPanel()
        {
            JsonPostDataTableName = "InsertUpdate"
        };
        private CustomizeXPictureBox picAvatar = new CustomizeXPictureBox()
        {
            Aspect = Aspect.AspectFill,
            Source = ImageSource.FromFile("avatar.png"),
            WidthRequest = 150,
            HeightRequest = 150,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        /// <summary>
        /// Starts empty. TctTopTabs_TabPageChanged adds the email and password control on the first
        /// visit to this tab, and its child count serves as the built-or-not test.
        /// </summary>
        private CustomizeXPanel pnlEmailPassword = new CustomizeXPanel();
        /// <summary>
        /// Generates its control only when asked, and gets this page as its argument.
        /// </summary>
        private frmUserEmailPassword ccUserEmailPassword = new frmUserEmailPassword();

        //Tab Control
        public CustomizeXTabControl tctTopTabs = new CustomizeXTabControl()
        {
            Theme = Public.ModLibVariable.EnmThemeOption.Tab
        };

        //Combo Box
        private CustomizeXComboBox cmbServiceUrl = new CustomizeXComboBox()
        {
            DatabaseFieldName = "varWSUrl"
        };

        /// <summary>
        /// Has two fixed items whose values are M and F, which are the same codes that
        /// SubRetrieveData turns into Male and Female for the details view.
        /// </summary>
        private CustomizeXComboBox cmbGender = new CustomizeXComboBox()
        {
            WidthRequest = 100,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BaseID = "cmbGender",
            DatabaseFieldName = "charGender",
            DisplayMember = "varDM",
            ValueMember = "varVM",
            ItemSourceJSon = Newtonsoft.Json.Linq.JArray.Parse(@"[{ 'varDM': 'Male', 'varVM': 'M' },
                                                          { 'varDM': 'Female', 'varVM': 'F' }]")
        };

        /// <summary>
        /// Bound to intStateID. It has no items until SubCreateStateCountry assigns the loaded
        /// state list.
        /// </summary>
        private CustomizeXComboBox cmbStateNm = new CustomizeXComboBox()
        {
            WidthRequest = 150,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BaseID = "cmbStateNm",
            DatabaseFieldName = "intStateID",
            TabSkip = true,
            TabStop = true
        };

        /// <summary>
        /// Bound to intCountryID. Its items come from the country list that SubCreateStateCountry
        /// loads after the state list.
        /// </summary>
        private CustomizeXComboBox cmbCountryNm = new CustomizeXComboBox()
        {
            WidthRequest = 200,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BaseID = "cmbCountryNm",
            DatabaseFieldName = "intCountryID",
            TabSkip = true,
            TabStop = true
        };
        //Panel
        private CustomizeXPanel pnlUserInfo = new CustomizeXPanel()
        {
            BaseID = "pnlUserInfo",
            JsonPostDataTableName = "SearchProperty",
            Children =
            {
                new CustomizeXLabel()
                {
                    // Field initializers run before the constructor body, so UserInfo must already
                    // hold a first row with charEmail when the page is created, or construction
                    // throws. These label values are read once, and BtnSave_Clicked passes this
                    // panel to the login call.
                    DatabaseFieldName = "charEmail",
                    FillControlValue = Public.ModLibVariable.UserInfo[0]["charEmail"].ToString() 
                },
                new CustomizeXLabel()
                {
                    DatabaseFieldName = "charPassword",
                    FillControlValue = Public.ModLibVariable.charPassword 
                },
                new CustomizeXLabel()
                {
                    DatabaseFieldName = "varWSUrl",
                    FillControlValue = Public.ModLibVariable.varServiceUrl
                },
                new CustomizeXLabel()
                {
                    IsVisible = false,
                    DatabaseFieldName = "varMobileVersion",
                    FillControlValue = Public.ModLibPublic.FntRetrieveApplicationVersion()
                }
            }
        };
        #endregion
        /// <summary>
        /// The order matters: svPanel has to exist before the tabs are inserted, and the details
        /// panel has to exist before the data is filled.
        /// </summary>
        public FrmUserProfile()
        {
            Title = "User Profile";
            // Must come before SubInsertTab, which puts svPanel into the first tab page; if it ran
            // later, that page would get a null view.
            svPanel = new CustomizeXScrollView()
            {
                Content = pnlUserProfile
            };
            // This handler is the only place that builds the content of the email and password
            // tab.
            tctTopTabs.TabPageChanged += TctTopTabs_TabPageChanged;
            SubInsertTab();
            // Both fields are reassigned before they are added to pnlUserProfile, so the panels
            // that are shown are the ones the handlers later toggle.
            pnlUserInfoDetails = FntUserInfoDetails();
            pnlUserInfoUpdate = FntUserInfoUpdate();

            pnlUserProfile.Children.Add(pnlUserInfoDetails);
            pnlUserProfile.Children.Add(pnlUserInfoUpdate);
            // The page opens on the details view; Edit, Cancel and a successful Save are the only
            // code that changes this.
            pnlUserInfoUpdate.IsVisible = false;
            // The page shows the tab control, and svPanel is reached through the first tab rather
            // than set as content directly.
            Content = tctTopTabs;
            // Runs last, because it fills pnlUserInfoDetails and looks up its device labels, which
            // only exist once FntUserInfoDetails has run.
            SubRetrieveData();
        }

        #region Create Control

        #region FntUserInfoDetails
        /// <summary>
        /// Builds three titled groups of label and value rows, each bound by its varDBNm key to a
        /// field of the user record, plus an Edit button, all stacked in one panel.
        /// </summary>
        public CustomizeXPanel FntUserInfoDetails()
        {
            CustomizeXButton btnEdit = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(varPlaceholder: null, 
                varDBNm: "",
                varValue: "Edit",
                varBaseID: "btnEdit");
            btnEdit.VerticalOptions = LayoutOptions.End;
            btnEdit.TabSkip = true;
            btnEdit.Theme = Public.ModLibVariable.EnmThemeOption.SuccessButton;
            // Edit stays disabled for one fixed demo user ID; the Save button uses the same check.
            btnEdit.IsEnabled = Public.ModLibVariable.charUserID != "demo@demo.example" ? true : false;

            // The Gender row is bound to charGenders, the readable text that SubRetrieveData
            // derives from charGender, and not to the raw M or F code.
            var pnlLeftInfoGroup = ModGenPub.FntBuildGroupPanel("Personal Details",
                ModGenPub.FntBuildGroupBodyPanel(new List<View>
                {
                    ModGenPub.FntBuildInfoLabelsAndFields("Name", varDBNm: "varUserNm"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Email", varDBNm: "charEmail"),
                    ModGenPub.FntBuildInfoLabelsAndFields("I/C No.", varDBNm: "charICNo"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Gender", varDBNm: "charGenders"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Mobile Phone", varDBNm: "charMobilePhone"),
                    ModGenPub.FntBuildInfoLabelsAndFields("User Type", varDBNm: "varUserType"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Company Name", varDBNm: "varCompanyNm"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Access Group", varDBNm: "varAccessGrp"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Status", varDBNm: "varStatus"),
                },
                objOri: StackOrientation.Vertical),
                null,
                "pnlUserProfileDetails"
            );

            var pnlRightInfoGroup = ModGenPub.FntBuildGroupPanel("Address",
                ModGenPub.FntBuildGroupBodyPanel(new List<View>
                {
                    ModGenPub.FntBuildInfoLabelsAndFields("Address 1", varDBNm: "varAddr1"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Address 2", varDBNm: "varAddr2"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Address 3", varDBNm: "varAddr3"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Post Code", varDBNm: "charPostCode"),
                    ModGenPub.FntBuildInfoLabelsAndFields("City Phone", varDBNm: "varCity"),
                },
                objOri: StackOrientation.Vertical),
                null,
                "pnlUserProfileAddress"
            );

            // The device rows get a wider label of 90. SubRetrieveData sets their values from
            // device queries, not from the user record.
            var pnlBottomInfoGroup = ModGenPub.FntBuildGroupPanel("Device Information",
                ModGenPub.FntBuildGroupBodyPanel(new List<View>
                {
                    ModGenPub.FntBuildInfoLabelsAndFields("Device ID", intLabelWidth: 90, varDBNm: "varDeviceID"),
                    ModGenPub.FntBuildInfoLabelsAndFields("Device Model", intLabelWidth: 90, varDBNm: "varDeviceModel")
                },
                objOri: StackOrientation.Vertical),
                null,
                "pnlUserProfileDevice"
            );

            var pnlMain = new CustomizeXPanel
            {
                BaseID = "pnlDetails"
            };
            pnlMain.Children.Add(pnlLeftInfoGroup);
            pnlMain.Children.Add(pnlRightInfoGroup);
            pnlMain.Children.Add(pnlBottomInfoGroup);
            // The Edit button is wrapped in its own body panel so it sits below the three groups.
            pnlMain.Children.Add(ModGenPub.FntBuildGroupBodyPanel(new List<View> { btnEdit }));

            //Events
            btnEdit.Clicked += (sender, e)=> { this.BtnEdit_Clicked(sender, e, pnlMain); };
            // The click lambda captures pnlMain, but BtnEdit_Clicked changes visibility through
            // the page fields.
            return pnlMain;
        }
        #endregion

        #region FntUserInfoUpdate
        /// <summary>
        /// Builds the edit form: text boxes and combo rows grouped under Personal Information,
        /// Contacts and Address, a Cancel and Save row, and a hidden intUserID label. It then
        /// starts the async load of the state and country lists.
        /// </summary>
        public CustomizeXPanel FntUserInfoUpdate()
        {
            CustomizeXButton btnCancel = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(varPlaceholder: null,
                varDBNm: "",
                varValue: "Cancel",
                varBaseID: "btnCancel");
            CustomizeXButton btnSave = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(varPlaceholder: null,
                varDBNm: "",
                varValue: "Save",
                varBaseID: "btnSave");

            // All three rows pass true; with the default of false, FntGenerateComboBoxRow would
            // build the rows hidden.
            CustomizeXPanel pnlGender = this.FntGenerateComboBoxRow(FontAwesome.FAVenusMars, this.cmbGender, true);
            CustomizeXPanel pnlState = this.FntGenerateComboBoxRow(FontAwesome.FAFlag, this.cmbStateNm, true);
            CustomizeXPanel pnlCountry = this.FntGenerateComboBoxRow(FontAwesome.FAGlobe, this.cmbCountryNm, true);
            // The string "InsertUpdate" given to the body panel builder is the same post control
            // name that BtnSave_Clicked sends with this panel.
            var pnlInfo = ModGenPub.FntBuildGroupPanel(varGroupNm: "Edit User Profile",
                vwBody: ModGenPub.FntBuildGroupBodyPanel(new List<View>
                {
                    ModGenPub.FntBuildFormGroup(varGroupNm: "Personal Information",
                        lstFormControls: new List<View>()
                        {
                            ModGenPub.FntBuildFormTextBox("Full Name", 
                                "varUserNm", 
                                "", 
                                FontAwesome.FAUser, "txtBillingUserNm"),
                            pnlGender
                       }
                    ),

                    ModGenPub.FntBuildFormGroup(varGroupNm: "Contacts",
                        lstFormControls: new List<View>()
                        {
                            ModGenPub.FntBuildFormTextBox("Mobile Phone", 
                                "charMobilePhone", 
                                "", 
                                FontAwesome.FAMobilePhone, 
                                "txtBillMobileTelephone"),
                       }
                    ),
                    ModGenPub.FntBuildFormGroup(varGroupNm: "Address",
                        lstFormControls: new List<View>()
                        {
                            ModGenPub.FntBuildFormTextBox("Address Line 1", 
                                "varAddr1", 
                                "", 
                                FontAwesome.FAHome, 
                                "txtBillAddr1"),
                            ModGenPub.FntBuildFormTextBox("Address Line 2", 
                                "varAddr2", 
                                "", 
                                FontAwesome.FAHome, 
                                "txtBillAddr2"),
                            ModGenPub.FntBuildFormTextBox("Address Line 3", 
                                "varAddr3", 
                                "", 
                                FontAwesome.FAHome, 
                                "txtBillAddr3"),
                            ModGenPub.FntBuildHorizontalPanel("",
                                new List<View>
                                {
                                    ModGenPub.FntBuildFormTextBox("Post Code", 
                                        "charPostCode", 
                                        "", 
                                        FontAwesome.FAEnvelope, 
                                        "txtBillPostCode"),
                                    ModGenPub.FntBuildFormTextBox("City", 
                                        "varCity", 
                                        "", 
                                        FontAwesome.FAMapMarker, 
                                        "txtBillCityNm")
                                }
                            ),
                            pnlState,
                            pnlCountry
                        }
                    ),

                    ModGenPub.FntBuildHorizontalPanel("",new List<View>
                    {
                       btnCancel,
                       btnSave
                    })
                },
                "InsertUpdate",
                objOri: StackOrientation.Vertical)
            );
            ((CustomizeXPanel)pnlInfo.Children[1]).Children.Add(new CustomizeXLabel()
            {
                IsVisible = false,
                DatabaseFieldName = "intUserID",
                FillControlValue = Public.ModLibVariable.UserInfo[0]["intUserID"].ToString() 
            });
            // This is an async void call, so it returns at its first await, and this method
            // returns the form before the combos have items. The form is filled from UserInfo only
            // after both lists arrive.
            this.SubCreateStateCountry(this.cmbStateNm, this.cmbCountryNm, pnlInfo);

            btnCancel.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnSave.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnCancel.TabSkip = true;
            btnSave.TabSkip = true;
            // Cancel gets the danger theme and Save the default theme; both fill the row width.
            btnCancel.Theme = Public.ModLibVariable.EnmThemeOption.DangerButton;
            btnSave.Theme = Public.ModLibVariable.EnmThemeOption.DefaultButton;
            // Same demo user check as the Edit button, so that account can open the form but
            // cannot save.
            btnSave.IsEnabled = Public.ModLibVariable.charUserID != "demo@demo.example" ? true : false;
            // Both handlers receive pnlInfo, which Save posts as its data group; Cancel only
            // toggles visibility.
            btnSave.Clicked += (sender, e) => { this.BtnSave_Clicked(sender, e, pnlInfo); };
            btnCancel.Clicked += (sender, e) => { this.BtnCancel_Clicked(sender, e, pnlInfo); };
            return pnlInfo;
        }
        #endregion

        #region SubInsertTab
        /// <summary>
        /// Adds the two tab pages in order, Personal Info showing svPanel and then Email &amp;
        /// Password showing pnlEmailPassword. Because it is virtual, a derived page can supply a
        /// different set.
        /// </summary>
        protected virtual void SubInsertTab()
        {
            Public.ModLibPublic.AddRange(tctTopTabs.TabPages, new List<CustomizeXTabPagesCollection>()
            {
                new CustomizeXTabPagesCollection(svPanel, Public.ModLibVariable.EnmTabControlSwipeBehaviour.None, "Personal Info",true),
                new CustomizeXTabPagesCollection(pnlEmailPassword, Public.ModLibVariable.EnmTabControlSwipeBehaviour.None, "Email & Password",true)
            });
             
        }
        #endregion
        #endregion

        #region Main Function
        #region Retrieve Data
        /// <summary>
        /// Fills the details view from the shared user record, then replaces the device labels with
        /// values read from the device. Any failure ends as a warning message.
        /// </summary>
        private void SubRetrieveData(params Layout<View>[] arrControl)
        {
            try
            {
                var jData = Public.ModLibVariable.UserInfo;
                // Writes charGenders back into the shared UserInfo row, so it stays there for
                // later fills. For example, charGender "F" stores "Female", which the Gender row
                // then shows. Any other code leaves charGenders as it was.
                if (jData[0]["charGender"].ToString() == "M")
                {
                    jData[0]["charGenders"] = "Male";
                }
                else if (jData[0]["charGender"].ToString() == "F")
                {
                    jData[0]["charGenders"] = "Female";
                }
                // The device labels are set after the fill, so they win over any varDeviceID or
                // varDeviceModel value in the row. The casts throw if a label is not found, and
                // the catch reports that.
                Public.ModLibPublic.SubFillControl((Newtonsoft.Json.Linq.JObject)jData[0], null, null,pnlUserInfoDetails);
                ((CustomizeXLabel)pnlUserInfoDetails.FntFindMeteorControl("varDeviceID")).FillControlValue = Public.ModLibPublic.FntRetrieveDeviceID();
                ((CustomizeXLabel)pnlUserInfoDetails.FntFindMeteorControl("varDeviceModel")).FillControlValue = Public.ModLibPublic.FntRetrieveDeviceMode();
            }
            catch (Exception es)
            {
                // A missing first row or a failed lookup lands here: the remaining steps are
                // skipped and a warning is shown.
                this.MessageControl.SubSetMessage("Warning", es.Message, Public.ModLibVariable.EnmMessageType.Warning, true);
            }
        }
        #endregion

        #region Tab Control Event
        /// <summary>
        /// Builds the email and password control only when its tab is selected while its panel is
        /// still empty, so visiting the tab again keeps the existing control.
        /// </summary>
        protected virtual void TctTopTabs_TabPageChanged(object sender, Public.TabPageChangedEventArgs e)
        {
            try
            {
                // The Children.Count test keeps the control from being added twice.
                if (e.CurrentTabPageCollection.View == this.pnlEmailPassword && this.pnlEmailPassword.Children.Count == 0)
                {
                    this.pnlEmailPassword.Children.Add(this.SubUserEmailPassword());
                }
            }
            catch (Exception es)
            {
                this.MessageControl.SubSetMessage("Warning", es.Message, Public.ModLibVariable.EnmMessageType.Warning, true);
            }
        }
        #endregion

        #region User Email & Password Function
        #region SubUserEmailPassword
        /// <summary>
        /// Returns the generated panel for the second tab; being virtual, a derived page can
        /// replace it.
        /// </summary>
        protected virtual CustomizeXPanel SubUserEmailPassword()
        {
            return ccUserEmailPassword.FntGenerateControl(this);
        }
        #endregion
        #endregion

        //Combobox Selection
        #region SubCreateStateCountry
        private async void SubCreateStateCountry(CustomizeXComboBox cmbStateNm, CustomizeXComboBox cmbCountryNm, CustomizeXPanel pnl)
        {
            try
            {
                // Because this method is async void, no caller sees an exception from these
                // fetches; a failure is shown as a warning and the page stays open.
                var jStateData = await Public.ModLibPublic.FntRetrieveComboBoxSource(Public.ModLibVariable.ServiceUrl, this, this.CancelToken, false,
                    "Adm_StateTbl");

                // The country request starts only after the state request has finished, and both
                // use the page's cancel token.
                var jCountryData = await Public.ModLibPublic.FntRetrieveComboBoxSource(Public.ModLibVariable.ServiceUrl, this, this.CancelToken, false,
                    "Adm_CountryTbl");

                // Each combo takes the first element of its result, so an empty result throws and
                // ends in the warning below.
                cmbStateNm.ItemSourceJSon = jStateData[0];
                cmbCountryNm.ItemSourceJSon = jCountryData[0];
                // The form is filled after both item lists are set, so the stored intStateID and
                // intCountryID can be matched against loaded items. This also fills the text boxes
                // with the current user values.
                ModLibPublic.SubFillControl((Newtonsoft.Json.Linq.JObject)Public.ModLibVariable.UserInfo[0], null, null, pnl);
            }
            catch (Exception es)
            {
                this.MessageControl.SubSetMessage("Warning", es.Message, Public.ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        #endregion

        #region Render Combo
        /// <summary>
        /// Puts a combo into a white panel, gives that panel a thin gray border on Android only,
        /// and wraps it in a standard field with an icon. The row is hidden unless blnIsVisible is
        /// true.
        /// </summary>
        private CustomizeXPanel FntGenerateComboBoxRow(string varIcon, CustomizeXComboBox cmbCtrl, bool blnIsVisible = false)
        {
            CustomizeXPanel pnlCmbRow = new CustomizeXPanel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White,
                Padding = 0,
                Children =
                {
                    cmbCtrl
                }
            };
            // This is a second reference to the same panel, not a copy, so the border settings
            // apply to pnlCmbRow itself.
            CustomizeXPanel pnlBorder = pnlCmbRow;
            cmbCtrl.HorizontalOptions = LayoutOptions.FillAndExpand;
            cmbCtrl.VerticalOptions = LayoutOptions.CenterAndExpand;

            // The action runs only on Android; other platforms get the white panel with no border.
            Device.OnPlatform(Android: () =>
            {
                pnlBorder.BorderColor = ModGenPub.MeteorColor.Gray;
                pnlBorder.BorderWidth = 1;
                pnlBorder.BorderRadius = 1;
            });

            var pnlCmbGroup = PROJECT2010XF.Public.ModProjectPublic.FntGenerateStandardField(varIcon, new List<View>() { pnlBorder });
            pnlCmbGroup.Spacing = 10;
            pnlCmbGroup.IsVisible = blnIsVisible;
            // Whenever the row's visibility changes, the handler sets its width back to filling
            // the available space.
            pnlCmbGroup.PropertyChanged += PnlCmb_PropertyChanged;

            return pnlCmbGroup;
        }
        #endregion


        #region PnlCmb_PropertyChanged
        /// <summary>
        /// Only reacts to IsVisible changes and then sets the sender's HorizontalOptions to
        /// FillAndExpand; every other property change is ignored.
        /// </summary>
        private void PnlCmb_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var ctrl = sender as View;

            if (e.PropertyName == "IsVisible")
            {
                ctrl.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
        }
        #endregion

        //Button Event
        #region BtnEdit_Clicked
        private void BtnEdit_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            // Shows the form and hides the details. The form already holds the values from its
            // last fill, or edits left from an earlier Cancel.
            pnlUserInfoUpdate.IsVisible = true;
            pnlUserInfoDetails.IsVisible = false;
        }
        #endregion

        #region BtnCancel_Clicked
        private void BtnCancel_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            // Only swaps visibility back. The form is not refilled, so any values typed before
            // Cancel are still there on the next Edit.
            pnlUserInfoUpdate.IsVisible = false;
            pnlUserInfoDetails.IsVisible = true;
        }
        #endregion

        #region BtnSave_Clicked
        /// <summary>
        /// Builds one element in each of several parallel collections, all describing a single
        /// request that posts pnl under the name InsertUpdate. After that succeeds, it runs a login
        /// call and returns to the refreshed details view.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            try
            {
                string strUserID = "", strOrigEmail = "";
                string strOverrideServiceUrl = "";
                Public.ModLibVariable.EnmRetrieveDataBehaviour enmRetrieveDataBehaviour = Public.ModLibVariable.EnmRetrieveDataBehaviour.Online;
                // The function input is the signed-in user's intUserID, so the update targets the
                // current user's row.
                ObservableCollection<string> jFunctionInput = new ObservableCollection<string>() { ModLibVariable.UserInfo[0]["intUserID"].ToString() };
                // Must match the name that FntUserInfoUpdate gave the form's body panel.
                ObservableCollection<string> jRetrieveDataPostControlName = new ObservableCollection<string>() { "InsertUpdate" };
                ObservableCollection<string> jReturnColumns = new ObservableCollection<string>() { null };
                ObservableCollection<string> jAdtnTable = new ObservableCollection<string>() { null };
                // The update is named by this statement name and object name; jDocStatusNow is
                // sent as 3 and is not interpreted here.
                ObservableCollection<string> jSqlStatementName = new ObservableCollection<string>() { "SubForPersonalInfoUpdate" };
                ObservableCollection<string> jObjectName = new ObservableCollection<string>() { "MeteorGeneral.clsMasUser" };
                ObservableCollection<string> jLoginUserID = new ObservableCollection<string>() { null };
                ObservableCollection<string> jLoginUserPassword = new ObservableCollection<string>() { null };
                ObservableCollection<int> jDocStatusNow = new ObservableCollection<int>() { 3 };
                ObservableCollection<string> jSearchKey = new ObservableCollection<string>() { null };
                ObservableCollection<int> jCurrentPageNo = new ObservableCollection<int>() { 0 };
                ObservableCollection<int> jCountPerPage = new ObservableCollection<int> { 0 };
                // The edit panel is the only data group posted, so only the fields inside it are
                // sent.
                ObservableCollection<Layout<View>[]> jRetrieveDataGroupControl =
                    new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnl } };
                ObservableCollection<InterListing[]> jInterListing =
                    new ObservableCollection<InterListing[]>() { null };

                var jRetrieveData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, strOverrideServiceUrl, enmRetrieveDataBehaviour, jFunctionInput,
                    jRetrieveDataPostControlName, jReturnColumns, jAdtnTable,
                    jSqlStatementName, jObjectName, jLoginUserID, jLoginUserPassword, jDocStatusNow,
                    jSearchKey, jCurrentPageNo, jCountPerPage,
                    jRetrieveDataGroupControl, jInterListing, null);

                // Picks the login route. If charUserID equals charEmail, the call uses
                // SearchProperty, SubForEmailPwdLoginSelect and MeteorGeneral.clsMasUser;
                // otherwise it uses InsertUpdate, SubUserByIDAndPasswordSelect and
                // MeteorLibrary.clsUser. Either way it passes pnlUserInfo, the user ID and the
                // stored password.
                strUserID = ModLibVariable.UserInfo[0]["charUserID"].ToString();
                strOrigEmail = ModLibVariable.UserInfo[0]["charEmail"].ToString();
                await ModGenPub.FntTryUserLogin(strUserID == strOrigEmail ? "SearchProperty" : "InsertUpdate",
                    strUserID == strOrigEmail ? "SubForEmailPwdLoginSelect" : "SubUserByIDAndPasswordSelect",
                    strUserID == strOrigEmail ? "MeteorGeneral.clsMasUser" : "MeteorLibrary.clsUser",
                    pnlUserInfo, strUserID, ModLibVariable.charPassword, this);

                // Reached only if both awaited calls succeed. On an exception the form stays open
                // and a warning is shown instead.
                pnlUserInfoUpdate.IsVisible = false;
                pnlUserInfoDetails.IsVisible = true;
                // Refills the details from ModLibVariable.UserInfo, so the view shows saved
                // changes only if that row was updated by the calls above.
                SubRetrieveData();
            }
            catch (Exception es)
            {
                // Errors from the save or the login call are shown as a warning. Because the
                // method is async void, nothing is thrown back to the button.
                MessageControl.SubSetMessage("Warning", es.Message, Public.ModLibVariable.EnmMessageType.Warning, true);
            }
        }
        #endregion
        #endregion
    }
}
