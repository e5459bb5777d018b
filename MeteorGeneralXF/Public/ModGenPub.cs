/*
 * Static helpers for a Xamarin.Forms app, grouped by the job they do. Some walk up an element's
 * parent chain to find the nearest enclosing content page, master-detail page or navigation page.
 * Others register the device push token with the server, download and apply themes, build standard
 * labelled form panels, scrape web pages, share links, and load language, reference-control and
 * login data. Server calls go through ModLibPublic.FntGeneralRetrieveData, which takes parallel
 * collections in which position i of every collection describes request i, and returns one JArray
 * per request at the same position. Results live in shared static state (ModLibVariable,
 * ModGenVariable) and in local SQLite tables named "Setting", "OfflineData", "GeneralInfo" and
 * "LoginServer". The theme path runs from a download with OnlineStoreOffLine behaviour, to
 * SubLoadTheme reading rows back by the same class and function names, to SubResetTheme calling
 * SubSetTheme on every control of a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using AngleSharp;
using MeteorLibraryPL.Interface;
using System.Net.Http;
using Plugin.Share.Abstractions;
using Plugin.Share;
using MeteorLibraryPL.Public;
using MeteorLibraryPL.Class;

using MeteorGeneralXF.CustomControl;

namespace MeteorGeneralXF.Public
{
    /// <summary>
    /// Kept static and top-level because it declares extension methods (SubSetTheme, RootPage,
    /// ParentPage, NavigationPage), which C# allows only in a non-nested, non-generic static class.
    /// </summary>
    public static class ModGenPub
    {
        ///<summary>
        ///FntSubFindMainPage base on Control.Parent.Parent .....
        ///</summary>
        public static void SubFindMainPage(ref CustomizeXContentPage pgMain, View
            ctrlPass)
        {
            //If the pgMain is not Nothing then it is replaced as Main page, exit directly
            //If the Parent is Nothing of ctrlPass ,return that it has no Main page
            if (pgMain != null || ctrlPass.Parent == null)
                return;
            //Else find it again
            Element node = ctrlPass.Parent;
            // The loop starts at the parent, never at ctrlPass itself, and the null-parent case
            // has already returned, so the first pass has a node. For an Entry inside a
            // StackLayout inside a CustomizeXContentPage, the first pass sees the StackLayout and
            // moves up, and the second pass finds the page. If no ancestor matches, pgMain stays
            // null.
            do
            {
                // The is test also matches subclasses, so the nearest ancestor deriving from
                // CustomizeXContentPage wins even when an outer page would match too.
                if (node is CustomizeXContentPage)
                {
                    //If something want to use the Main page then it will also replace main page,
                    //So by putting this here it will only be called one time.
                    pgMain = (CustomizeXContentPage)node;
                    return;
                }
                // Reaching the root leaves node null, which ends the loop with the caller's
                // variable unchanged.
                node = node.Parent;
            } while (node != null);
        }

        #region Google Cloud to device

        /// <summary>
        /// Receives a new push token and saves it to the server. A fresh page object is passed only
        /// so the save has a page and a CancelToken to hand to the request. The save is async void,
        /// so this method returns before the request finishes and cannot see whether it failed.
        /// </summary>
        public static void SubOnGCMRegistered(string varToken)
        {
            // Must be stored before the save, because SubSaveGCMSubscription reads the token from
            // this shared field and has no token parameter.
            ModGenVariable.CurrentGCMDeviceToken = varToken;
            //After refresh token the GCM

            SubSaveGCMSubscription(new CustomizeXContentPage());
        }

        /// <summary>
        /// jData/Trash will be null for some reasons for IOS
        /// When app is in the background , will display msg and will enter this message
        /// </summary>
        public static void SubOnGCMNotificationReceived(JObject jData)
        {
        }

        /// <summary>
        /// Posts the user id, push token, platform code, device id, device model and logout flag to
        /// the server. It returns without any request when UserInfo is null, the platform is
        /// neither Android nor iOS, the token is null or "", or the user id is not positive. Being
        /// async void, callers cannot await it. Every exception inside the try, including a failed
        /// result check, is swallowed, so the caller gets no signal of success or failure.
        /// </summary>
        public static async void SubSaveGCMSubscription(CustomizeXContentPage pgThis, bool blnIsLogout = false)
        {

            //Register GCM Server here
            if (ModLibVariable.UserInfo != null)
            {
                // Reads the first row of the user info stored by FntTryUserLogin. This read sits
                // outside the try below, so an exception here is not handled by its catch.
                int intUserID = (int)ModLibVariable.UserInfo[0]["intUserID"];
                string varTokenNo = ModGenVariable.CurrentGCMDeviceToken;
                // -1 marks "no supported platform". Android sets 2 and iOS sets 3, and any other
                // platform keeps -1, which skips the request.
                int intType = -1;
                // Device.OnPlatform runs only the action for the platform the app is running on.
                Device.OnPlatform(Android: () =>
                {
                    intType = 2;
                },
                    iOS: () =>
                    {
                        intType = 3;
                    }
                );
                if (intType != -1)
                {
                    // Both a non-empty token and a positive user id are required. With intUserID 0
                    // (for example, a missing login), nothing is sent.
                    if (varTokenNo != null && varTokenNo != "" && intUserID > 0)
                    {
                        try
                        {
                            // The control tree carries the values to send. Two child panels are
                            // tagged "InsertUpdate" and "InsertUpdate_Notification", and each
                            // control pairs a DatabaseFieldName with a FillControlValue. The same
                            // two names appear below as the return table and the additional table
                            // of the request.
                            Layout<View> loWhole = new CustomizeXPanel()
                            {
                                Children =
                                {
                                    new CustomizeXPanel()
                                    {
                                        // The user id is placed in both panels, once on its own
                                        // and once beside the notification fields.
                                        JsonPostDataTableName="InsertUpdate",
                                        Children=
                                        {
                                            new CustomizeXNumericUpDown()
                                            {
                                                DatabaseFieldName="intUserID",
                                                FillControlValue=intUserID
                                            }
                                        }
                                    },
                                    new CustomizeXPanel()
                                    {
                                        JsonPostDataTableName="InsertUpdate_Notification",
                                        Children=
                                        {
                                            new CustomizeXNumericUpDown()
                                            {
                                                // The notification panel holds the user id, the
                                                // platform code chosen above, a fixed sub type of 4,
                                                // the token, the device id and model from
                                                // ModLibPublic, and the logout flag passed by the
                                                // caller.
                                                DatabaseFieldName="intUserID",
                                                FillControlValue=intUserID
                                            },
                                            new CustomizeXNumericUpDown()
                                            {
                                                DatabaseFieldName="intTypeID",
                                                FillControlValue=intType
                                            },
                                            new CustomizeXNumericUpDown()
                                            {
                                                DatabaseFieldName="intSubTypeID",
                                                FillControlValue=4
                                            },
                                            new CustomizeXTextBox()
                                            {
                                                DatabaseFieldName="varRegIDS",
                                                FillControlValue=varTokenNo
                                            },
                                            new CustomizeXTextBox()
                                            {
                                                DatabaseFieldName="varDeviceID",
                                                FillControlValue=ModLibPublic.FntRetrieveDeviceID()
                                            },
                                            new CustomizeXTextBox()
                                            {
                                                DatabaseFieldName="varDeviceModel",
                                                FillControlValue=ModLibPublic.FntRetrieveDeviceMode()
                                            },
                                            new CustomizeXCheckBox()
                                            {
                                                DatabaseFieldName="blnIsLogout",
                                                FillControlValue=blnIsLogout
                                            }
                                        }
                                    }
                                  }
                            };
                            // These collections describe one request at position 0, which calls
                            // Notification.FntSave on MeteorGeneral.clsMasUser with doc status 2
                            // and paging values of 0.
                            var varParamsFunctionInputEntryCommaExtra = new ObservableCollection<string>() { null };
                            var varParamsReturnTableNameEntryExtra = new ObservableCollection<string>() { "InsertUpdate" };
                            var varParamsReturnColumnsEntryCommaExtra = new ObservableCollection<string>() { null };
                            var varParamsAdtnTableEntryCommaExtra = new ObservableCollection<string>() { "InsertUpdate_Notification" };
                            var varParamsFunctionNameEntryExtra = new ObservableCollection<string>() { "Notification.FntSave" };
                            var varClassPropertyClassNameEntryExtra = new ObservableCollection<string>() { "MeteorGeneral.clsMasUser" };
                            // The credentials come from the shared login values in ModLibVariable,
                            // not from parameters.
                            var varClassPropertyLoginUserIDEntryExtra = new ObservableCollection<string>() { ModLibVariable.charUserID };
                            var varClassPropertyLoginUserPasswordEntryExtra = new ObservableCollection<string>() { ModLibVariable.charPassword };
                            var intClassPropertyDocStatusNowEntryExtra = new ObservableCollection<int>() { 2 };
                            var varClassPropertySearchKeyEntryExtra = new ObservableCollection<string>() { null, null };
                            var intClassPropertyCurrentPageNoExtra = new ObservableCollection<int>() { 0 };
                            var intClassPropertyCountPerPageExtra = new ObservableCollection<int>() { 0 };
                            // The whole tree is wrapped as the one-element control array for
                            // request 0.
                            var arrControlExtra = new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { loWhole } };
                            // Online behaviour and pgThis.CancelToken are used, so pgThis must not
                            // be null, and cancelling that page's token cancels the save.
                            var varResult = await ModLibPublic.FntGeneralRetrieveData(
                                                    pgThis, pgThis.CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online,
                                                    varParamsFunctionInputEntryCommaExtra, varParamsReturnTableNameEntryExtra,
                                                    varParamsReturnColumnsEntryCommaExtra, varParamsAdtnTableEntryCommaExtra,
                                                    varParamsFunctionNameEntryExtra, varClassPropertyClassNameEntryExtra,
                                                    varClassPropertyLoginUserIDEntryExtra, varClassPropertyLoginUserPasswordEntryExtra,
                                                    intClassPropertyDocStatusNowEntryExtra, varClassPropertySearchKeyEntryExtra,
                                                    intClassPropertyCurrentPageNoExtra, intClassPropertyCountPerPageExtra,
                                                    arrControlExtra, null, null, null);
                            // Success means the first row of result 0 carries an
                            // intUserNotificationID of at least 1. Anything else throws, and the
                            // empty catch below absorbs it.
                            if ((int)varResult[0][0]["intUserNotificationID"] < 1)
                                throw new Exception();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears a device registration. It reads the user id from ModLibVariable.UserID rather
        /// than from the UserInfo rows, and applies the same guard on a non-empty stored token and
        /// a positive user id. The control tree uses the same two table names as
        /// SubSaveGCMSubscription but carries only the user id and the token. Any exception inside
        /// the try is swallowed.
        /// </summary>
        public static async void SubDeleteGCMSubscription(CustomizeXContentPage pgThis)
        {
            int intUserID = ModLibVariable.UserID;
            string varTokenNo = ModGenVariable.CurrentGCMDeviceToken;
            if (varTokenNo != null && varTokenNo != "" && intUserID > 0)
            {
                try
                {
                    Layout<View> loWhole = new CustomizeXPanel()
                    {
                        Children =
                                {
                                    new CustomizeXPanel()
                                    {
                                        JsonPostDataTableName="InsertUpdate",
                                        Children=
                                        {
                                            new CustomizeXNumericUpDown()
                                            {
                                                DatabaseFieldName="intUserID",
                                                FillControlValue=intUserID
                                            }
                                        }
                                    },
                                    new CustomizeXPanel()
                                    {
                                        JsonPostDataTableName="InsertUpdate_Notification",
                                        Children=
                                        {
                                            new CustomizeXNumericUpDown()
                                            {
                                                DatabaseFieldName="intUserID",
                                                FillControlValue=intUserID
                                            },
                                            new CustomizeXTextBox()
                                            {
                                                DatabaseFieldName="varRegIDS",
                                                FillControlValue=varTokenNo
                                            }
                                        }
                                    }
                                  }
                    };

                    var varResult = new ObservableCollection<JArray>();
                    if (varResult != null && (int)varResult[0][0]["intUserNotificationID"] < 1)
                        throw new Exception();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion


        #region Theme

        /// <summary>
        /// Requests the theme list and theme details with OnlineStoreOffLine behaviour and no page. The results are
        /// used only for the emptiness check, and every exception, including "No theme found!", is
        /// swallowed.
        /// </summary>
        public static async Task SubDownloadTheme()
        {
            // Two requests run side by side: position 0 is the theme list (SubSearchSelect) and
            // position 1 is the theme details (Details.SubSearchSelect), both on
            // MeteorGeneral.clsTheme with search key "%". They pass no page and no credentials.
            try
            {
                // Because no page is passed, this new token is the only cancellation source for
                // the call, and nothing in this method cancels it.
                clsCustomizeCTS ctsToken = new clsCustomizeCTS();
				// The service URL is passed explicitly from shared state.
				string varURL = ModLibVariable.ServiceUrl;
                var varParamsFunctionInputEntryCommaExtra = new ObservableCollection<string>() { "true", "true" };
                var varParamsReturnTableNameEntryExtra = new ObservableCollection<string>() { "SearchProperty", "SearchProperty" };
                var varParamsReturnColumnsEntryCommaExtra = new ObservableCollection<string>() { null, null };
                var varParamsAdtnTableEntryCommaExtra = new ObservableCollection<string>() { null, null };
                var varParamsFunctionNameEntryExtra = new ObservableCollection<string>() { "SubSearchSelect", "Details.SubSearchSelect" };
                var varClassPropertyClassNameEntryExtra = new ObservableCollection<string>() { "MeteorGeneral.clsTheme", "MeteorGeneral.clsTheme" };
                var varClassPropertyLoginUserIDEntryExtra = new ObservableCollection<string>() { null, null };
                var varClassPropertyLoginUserPasswordEntryExtra = new ObservableCollection<string>() { null, null };
                var intClassPropertyDocStatusNowEntryExtra = new ObservableCollection<int>() { 0, 0 };
                var varClassPropertySearchKeyEntryExtra = new ObservableCollection<string>() { "%", "%" };
                var intClassPropertyCurrentPageNoExtra = new ObservableCollection<int>() { 0, 0 };
                var intClassPropertyCountPerPageExtra = new ObservableCollection<int>() { 0, 0 };
                var arrControlEntryExtra = new ObservableCollection<Layout<View>[]>() { null, null };
                // intThemeID is the primary key for both requests. SubLoadTheme filters stored
                // detail rows by the same column.
                var varPrimaryKeysExtra = new ObservableCollection<string>() { "intThemeID", "intThemeID" };
                // OnlineStoreOffLine behaviour is used. SubLoadTheme later reads rows from
                // OfflineData under names formed from this class name and these function names.
                var varRetrieveDB = await ModLibPublic.FntGeneralRetrieveData(null, ctsToken,
                    varURL, ModLibVariable.EnmRetrieveDataBehaviour.OnlineStoreOffLine,
                    varParamsFunctionInputEntryCommaExtra, varParamsReturnTableNameEntryExtra, varParamsReturnColumnsEntryCommaExtra, varParamsAdtnTableEntryCommaExtra,
                    varParamsFunctionNameEntryExtra, varClassPropertyClassNameEntryExtra,
                    varClassPropertyLoginUserIDEntryExtra, varClassPropertyLoginUserPasswordEntryExtra, intClassPropertyDocStatusNowEntryExtra,
                    varClassPropertySearchKeyEntryExtra, intClassPropertyCurrentPageNoExtra, intClassPropertyCountPerPageExtra,
                    arrControlEntryExtra, null, null, varPrimaryKeysExtra);
                // Results are read by position: 0 is the list and 1 is the details. An empty list
                // or empty details throws "No theme found!", which the catch swallows, so callers
                // see success either way.
                JArray varListItems = varRetrieveDB[0], varListItems2 = varRetrieveDB[1];
                if (varListItems.Count <= 0 || varListItems2.Count <= 0)
                    throw new Exception("No theme found!");
            }
            catch (Exception)
            {
            }

        }

      
        ///Load Theme from Library then access from Library
        public static  void SubLoadTheme(int intThemeID = -1)
        {
			// The theme id is resolved in order: a positive argument first, then the intThemeID in
			// the first "Setting" row, then a stored theme marked blnIsDefault. For example,
			// SubLoadTheme() with a Setting row of {"intThemeID":5} resolves to 5 and skips the
			// default search. If Setting yields 0 and a stored list row has blnIsDefault true with
			// id 3, it resolves to 3. Any exception ends the method with no theme applied.
			try
			{ 
           
	            // Zero and negative ids, including the -1 default, both mean "not given".
	            if (intThemeID <= 0)
	            {
	                //Retrieve layout here
	                //Query theme for the setting first
	                var varListItems = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.SELECT, "Setting");
	                if (varListItems.Count > 0)
	                {
	                    // Only the first Setting row is used. A missing or non-numeric intThemeID
	                    // field throws, and the outer catch ends the method.
	                    intThemeID = int.Parse(JObject.Parse(varListItems[0].varJsonData)["intThemeID"].ToString());
            }
			}
                //Then find from Local lib db to see if default exist
                if (intThemeID <= 0)
            {
                    // Filters OfflineData to rows whose varOfflineNm equals the name used for the
                    // stored theme list.
                    var varListItems = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.SELECT, "OfflineData",
                            null,
                            new ObservableCollection<string>() { 
                                "varOfflineNm" },
                            new ObservableCollection<object>() { 
                                "MeteorGeneral.clsTheme.SubSearchSelect" });
            
                    if (varListItems.Count > 0)
                    {
                        // The loop does not break, so when several rows are marked default, the
                        // last one in query order sets the id.
                        foreach (var item in varListItems)
                        {
                            var k = JObject.Parse(item.varJsonData);
							// The bool cast throws when blnIsDefault is absent, which ends the
							// whole method through the outer catch.
							if ((bool)k["blnIsDefault"] && k["intThemeID"] != null)
                            {
								intThemeID = (int)k["intThemeID"];
                        }
                    }
                }
            }
				// Reached with a positive id from any of the three sources. Otherwise the else
				// branch throws, and the catch swallows it.
				if (intThemeID > 0)
				{
					// Filters on two columns at once: the stored theme-details name and the
					// resolved theme id.
					var varListItems = ModLibVariable.SQLiteDatabase.SubProcessData(
                            ModLibVariable.EnmQueryType.SELECT, "OfflineData",
                            null,
                            new ObservableCollection<string>() { "varOfflineNm", "intThemeID" },
                         new ObservableCollection<object>() { "MeteorGeneral.clsTheme.Details.SubSearchSelect", intThemeID });
					// All matching detail rows are gathered into one array. If none match, an
					// empty array is still passed on.
					var k = new JArray();
					foreach (var item in varListItems)
					{
						k.Add(JObject.Parse(item.varJsonData));
					}
					// The theme is handed to the library first. The status bar is then coloured
					// from ModGenVariable.MeteorColor.PrimaryDark, read after this call.
					ModLibPublic.SubSetThemeVariable(k);
					
                    // DependencyService.Get resolves the platform-specific InterDevice
                    // implementation registered with Xamarin.Forms.
                    DependencyService.Get<InterDevice>().SetStatusBarColor(ModGenVariable.MeteorColor.PrimaryDark);
				}
				else
					throw new Exception("Cannot find intThemeID");
			}
			catch (Exception) { }
        }

		/// <summary>
		/// Re-applies themes to a whole page, so call it after SubLoadTheme when the new values
		/// should show. Every view in pg.AllViews that implements InterBaseControl is restyled
		/// through SubSetTheme. The navigation bar colours are reset only when the page's direct
		/// parent is a NavigationPage. A null page does nothing.
		/// </summary>
		public static void SubResetTheme(InterPage pg)
        {
            
            if (pg != null)
			{
				// ModLibPublic.ForEach visits each view. Views not implementing InterBaseControl
				// are skipped.
				ModLibPublic.ForEach(pg.AllViews, m =>
				{
					if (m is InterBaseControl)
						((InterBaseControl)m).SubSetTheme();
				});
                if (pg is Page)
                {
                    // Only the immediate parent is checked. A page nested deeper under a
                    // NavigationPage is not matched here, unlike the NavigationPage extension
                    // method, which walks the whole chain.
                    var k = (pg as Page).Parent as NavigationPage;
                    if (k != null)
                    {
                        k.BarBackgroundColor = ModGenVariable.MeteorColor.Primary;
                        k.BarTextColor = ModGenVariable.MeteorColor.PrimaryText;
                    }
                }
			}
        }
		/// <summary>
		/// Extension that styles one control according to its Theme value. The typed locals are
		/// each set only when v is of that type and stay null otherwise. The switch then writes the
		/// matching colours, font sizes, padding and spacing from ModGenVariable. Any exception,
		/// including a failed cast or a null typed local, ends the method through the empty catch,
		/// leaving any properties already set in place.
		/// </summary>
		public static void SubSetTheme(this InterBaseControl v)
        {
            try
            {
				

				// The implementer must also be a View. Otherwise this cast throws and nothing is
				// styled.
				View c = (View)v;
                Layout pnl = null;
                if (v is Layout)
                    pnl = (Layout)v;

                StackLayout sl = null;
                if (v is StackLayout)
                    sl = (StackLayout)v;

                CustomizeXPanel xp = null;
                if (v is CustomizeXPanel)
                    xp = (CustomizeXPanel)v;

                // InterFontControl is the label-like type that exposes TextColor and FontSize for
                // the text cases below.
                InterFontControl xLabel = null;
                if (v is InterFontControl)
                    xLabel = (InterFontControl)v;

				CustomizeXGridView xGrid = null;
                if (v is CustomizeXGridView)
                    xGrid = (CustomizeXGridView)v;
				
				CustomizeXTextBox xText = null;
				if (v is CustomizeXTextBox)
					xText = (CustomizeXTextBox)v;

                CustomizeXDateTimePicker xDate = null;
                if (v is CustomizeXDateTimePicker)
                    xDate = (CustomizeXDateTimePicker)v;

                CustomizeXButton xBtn = null;
                if (v is CustomizeXButton)
                    xBtn = (CustomizeXButton)v;

                CustomizeXComboBox xCmb = null;
                if (v is CustomizeXComboBox)
                    xCmb = (CustomizeXComboBox)v;

                CustomizeXTabControl xTab = null;
                if (v is CustomizeXTabControl)
                    xTab = (CustomizeXTabControl)v;

                // The switch matches the exact enum value, so a combined or unknown value matches
                // no case and changes nothing. Cases with null checks apply only what fits the
                // control's type. Cases without them require the matching type: for MenuGroupPanel
                // on a Grid, Padding is set, then sl is null, the catch ends the method, and
                // Spacing is never applied.
                switch (v.Theme)
                {
                    case ModLibVariable.EnmThemeOption.PrimaryTitle:
                        xLabel.TextColor = ModGenVariable.MeteorColor.PrimaryText;
                        xLabel.FontSize = ModGenVariable.MeteorFontSize.Primary;
                        break;
                    // Settings are layered by type. Any Layout gets the Primary background and
                    // group-title padding, a StackLayout also gets group-title spacing, and a
                    // CustomizeXPanel also gets a separator-coloured border.
                    case ModLibVariable.EnmThemeOption.GroupTitlePanel:
							if (pnl != null)
							{
                            pnl.BackgroundColor = ModGenVariable.MeteorColor.Primary;
                                pnl.Padding = ModGenVariable.MeteorPadding.GroupTitle;
							}
                    //Support Stacklayout Only
							if (sl != null)
								sl.Spacing = ModGenVariable.MeteorSpacing.GroupTitle;
                            //Support Panel Control Only
							if (xp != null)
                            {
                                xp.BorderColor = ModGenVariable.MeteorColor.Separator;
                                // The border width is a fixed 2 rather than a theme value.
                                xp.BorderWidth = 2;
						}
                                break;
                    case ModLibVariable.EnmThemeOption.GroupTitleLabel:
                        xLabel.TextColor = ModGenVariable.MeteorColor.PrimaryText;
                            xLabel.FontSize = ModGenVariable.MeteorFontSize.GroupTitle;
                                break;
                    case ModLibVariable.EnmThemeOption.GroupBodyPanel:
							if (pnl != null)
                            {
                                pnl.Padding = ModGenVariable.MeteorPadding.GroupBody;
                            }
                    //Support Stacklayout Only
							if (sl != null)
                                sl.Spacing = ModGenVariable.MeteorSpacing.GroupBody;
                            break;
                    case ModLibVariable.EnmThemeOption.ControlIcon:
                        xLabel.TextColor = ModGenVariable.MeteorColor.Control;
                            xLabel.FontSize = ModGenVariable.MeteorFontSize.ControlIcons;
                                break;
                    case ModLibVariable.EnmThemeOption.ControlLabel:
                        xLabel.TextColor = ModGenVariable.MeteorColor.Control;
                        xLabel.FontSize = ModGenVariable.MeteorFontSize.Control;
                        break;
                    // A combo box gets the control font size as a float TextSize, and a font
                    // control gets the ControlField colour and control size. A control that is
                    // neither is left unchanged.
                    case ModLibVariable.EnmThemeOption.ControlField:
							if (xCmb != null)
                            {
                                xCmb.TextSize = (float)ModGenVariable.MeteorFontSize.Control;
                }
                        if (xLabel != null)
                        {
                            xLabel.TextColor = ModGenVariable.MeteorColor.ControlField;
                            xLabel.FontSize = ModGenVariable.MeteorFontSize.Control;
                        }
                                break;
                    case ModLibVariable.EnmThemeOption.Page:
							if (pnl != null)
                            {
                                pnl.BackgroundColor = ModGenVariable.MeteorColor.WindowBackground;
                                pnl.Padding = ModGenVariable.MeteorPadding.Page;
						}
                    //Support Stacklayout Only
							if (sl != null)
                                sl.Spacing = ModGenVariable.MeteorSpacing.Page;
                            break;

                    // Each colour-button case pairs a text colour with a background from the same
                    // palette family, such as DefaultText over Default.
                    case ModLibVariable.EnmThemeOption.DefaultButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.DefaultText;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.Default;
                        break;
                    case ModLibVariable.EnmThemeOption.PrimaryButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.PrimaryText;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.Primary;
                        break;
                    // The primary pair inverted: Primary text on a PrimaryText background.
                    case ModLibVariable.EnmThemeOption.PrimaryInvertButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.Primary;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.PrimaryText;
                        break;
                    case ModLibVariable.EnmThemeOption.WarningButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.WarningText;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.Warning;
                        break;
                    case ModLibVariable.EnmThemeOption.InfoButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.InfoText;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.Info;
                        break;
                    case ModLibVariable.EnmThemeOption.SuccessButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.SuccessText;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.Success;
                        break;
                    case ModLibVariable.EnmThemeOption.DangerButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.DangerText;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.Danger;
                        break;
                    case ModLibVariable.EnmThemeOption.DisabledButton:
                        xBtn.TextColor = ModGenVariable.MeteorColor.DisabledText;
                                xBtn.BackgroundColor = ModGenVariable.MeteorColor.Disabled;
                                break;

                    // Size cases set only FontSize. Since one Theme value selects one case, a
                    // single call applies either a colour case or a size case to a button, never
                    // both.
                    case ModLibVariable.EnmThemeOption.SmallButton:
                                xBtn.FontSize = ModGenVariable.MeteorFontSize.Small;
                        break;
                    case ModLibVariable.EnmThemeOption.NormalButton:
                                xBtn.FontSize = ModGenVariable.MeteorFontSize.Normal;
                        break;
                    case ModLibVariable.EnmThemeOption.LargeButton:
                                xBtn.FontSize = ModGenVariable.MeteorFontSize.Large;
                                break;

                    // The control must be both a Layout and a StackLayout. Padding is written
                    // before Spacing, so a non-StackLayout keeps the new padding.
                    case ModLibVariable.EnmThemeOption.MenuGroupPanel:

                        pnl.Padding = ModGenVariable.MeteorPadding.MenuGroup;
                            //Support Stacklayout Only
                        sl.Spacing = ModGenVariable.MeteorSpacing.MenuGroup;
                                    break;
                    case ModLibVariable.EnmThemeOption.MenuGroupLabel:
                                xLabel.TextColor = ModGenVariable.MeteorColor.Primary;
                                break;
                    case ModLibVariable.EnmThemeOption.MenuItemPanel:

                        pnl.Padding = ModGenVariable.MeteorPadding.MenuItems;
                            //Support Stacklayout Only
                        sl.Spacing = ModGenVariable.MeteorSpacing.MenuItems;
                        break;
                    case ModLibVariable.EnmThemeOption.MenuItemLabel:
                                xLabel.TextColor = ModGenVariable.MeteorColor.DefaultText;
                                break;
                    case ModLibVariable.EnmThemeOption.MenuItemIcon:
                                xLabel.TextColor = ModGenVariable.MeteorColor.DefaultText;
                                xLabel.FontSize = ModGenVariable.MeteorFontSize.MenuIcons;
                                break;
                    // The selected header button gets PrimaryDark, and unselected buttons are
                    // transparent so the Primary header shows through. The body background uses
                    // the PrimaryText colour.
                    case ModLibVariable.EnmThemeOption.Tab:
							if (xTab != null)
							{
                                xTab.TabHeaderButtonSelectedBackgroundColor = ModGenVariable.MeteorColor.PrimaryDark;
                                xTab.TabHeaderBackgroundColor = ModGenVariable.MeteorColor.Primary;
                                xTab.TabHeaderButtonBackgroundColor = Color.Transparent;
                                xTab.BackgroundColor = ModGenVariable.MeteorColor.Primary;
                                xTab.TabHeaderButtonSelectedTextColor = ModGenVariable.MeteorColor.PrimaryText;
                                xTab.TabHeaderButtonTextColor = ModGenVariable.MeteorColor.PrimaryText;
                                xTab.TabBodyBackgroundColor = ModGenVariable.MeteorColor.PrimaryText;
						}
							break;
                    // The control must be a CustomizeXGridView. Even rows get PrimaryFade and odd
                    // rows White.
                    case ModLibVariable.EnmThemeOption.Repeater:
                        xGrid.AlternateEvenRowsColor = ModGenVariable.MeteorColor.PrimaryFade;
							xGrid.AlternateOddRowsColor = ModGenVariable.MeteorColor.White;
							break;
					// Uses the same layering as GroupTitlePanel, but with repeater-header padding
					// and spacing.
					case ModLibVariable.EnmThemeOption.RepeaterHeaderPanel:
							if (pnl != null)
							{
								pnl.BackgroundColor = ModGenVariable.MeteorColor.Primary;
								pnl.Padding = ModGenVariable.MeteorPadding.RepeaterHeader;
							}
                            //Support Stacklayout Only
							if (sl != null)
								sl.Spacing = ModGenVariable.MeteorSpacing.RepeaterHeader;
                            //Support Panel Control Only
							if (xp != null)
							{
								xp.BorderColor = ModGenVariable.MeteorColor.Separator;
								xp.BorderWidth = 2;
							}
							break;
					case ModLibVariable.EnmThemeOption.RepeaterHeaderText:
						xLabel.TextColor = ModGenVariable.MeteorColor.PrimaryText;
						break;
					case ModLibVariable.EnmThemeOption.SearchPanel:
						pnl.Padding = ModGenVariable.MeteorPadding.SearchPanel;
							//Support Stacklayout Only
						sl.Spacing = ModGenVariable.MeteorSpacing.SearchPanel;
						break;
					// Only a CustomizeXPanel gets the faded background. Any other type is left as
					// it is.
					case ModLibVariable.EnmThemeOption.FadePanel:
						if (xp != null)
							xp.BackgroundColor = ModGenVariable.MeteorColor.PrimaryFade;
						break;
					case ModLibVariable.EnmThemeOption.RepeaterItems:
							pnl.Padding = ModGenVariable.MeteorPadding.RepeaterItems;
							//Support Stacklayout Only
							sl.Spacing = ModGenVariable.MeteorSpacing.RepeaterItems;
						break;
					case ModLibVariable.EnmThemeOption.Title:
						xLabel.TextColor = ModGenVariable.MeteorColor.Title;
						xLabel.FontSize = ModGenVariable.MeteorFontSize.Title;
						break;
					case ModLibVariable.EnmThemeOption.Subtitle:
						xLabel.TextColor = ModGenVariable.MeteorColor.Subtitle;
						xLabel.FontSize = ModGenVariable.MeteorFontSize.Subtitle;
						break;
					// None deliberately leaves the control untouched.
					case ModLibVariable.EnmThemeOption.None:
						break;

                }
                    }
            catch (Exception)
            {
                //Do nothing
            }
        }

        /// <summary>
        /// The ad unit id is read from shared state each time a view is built, so a later change
        /// applies to views built afterwards.
        /// </summary>
        public static CustomizeXGoogleAdsView FntGenerateAdsView()
        {
            return new CustomizeXGoogleAdsView()
            {
                AdUnitID = ModLibVariable.AdUnitID
            };
        }

        #endregion

        #region UI Component Builder

        /// <summary>
        /// Find the root MasterDetailPage of the current view/element
        /// </summary>
        public static CustomizeXMasterDetailPage RootPage(this Element v)
        {
            // The walk starts at the parent, so calling this on a master-detail page returns an
            // enclosing one, not the page itself. The nearest matching ancestor is returned, or
            // null at the root.
            Element p = v.Parent;
            do
            {
                if (p == null)
                    return null;
                if (p is CustomizeXMasterDetailPage)
                    return (CustomizeXMasterDetailPage)p;
                p = p.Parent;
            } while (p != null);
            //Will not reach here  
            return null;
        }

        /// <summary>
        /// Builds a group made of a header panel with a title label, followed by the caller's body
        /// view, all inside an outer panel tagged with the optional table name and id. The Theme
        /// values set here (GroupTitlePanel, GroupTitleLabel, GroupBodyPanel) are the ones
        /// SubSetTheme switches on.
        /// </summary>
        public static CustomizeXPanel FntBuildGroupPanel(
            string varGroupNm, View vwBody, string varJsonPostDataTableName = null,
            string varBaseID = null, string varHeaderBaseID = null)
        {
            // Only a CustomizeXPanel body is given the group-body theme. Any other view keeps its
            // own theme.
            if (vwBody is CustomizeXPanel)
                ((CustomizeXPanel)vwBody).Theme = ModLibVariable.EnmThemeOption.GroupBodyPanel;
            return new CustomizeXPanel()
            {
                JsonPostDataTableName = varJsonPostDataTableName,
                BaseID = varBaseID,
                BaseClass = "mts-grp",
                Children =
                {
                    //Header, the title lies side by side in it
                    new CustomizeXPanel()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Theme = ModLibVariable.EnmThemeOption.GroupTitlePanel,
                        BaseClass = "mts-grph",
                        Children =
                        {
                            //Title
                            new CustomizeXLabel
                            {
                                VerticalOptions = LayoutOptions.Center,
                                Theme = ModLibVariable.EnmThemeOption.GroupTitleLabel,
                                BaseID = varHeaderBaseID,
                                BaseClass = "mts-grph-t",
                                Text= varGroupNm
                            }
                        }
                    },
                    //Body below the header
                    vwBody
                }
            };
        }
        /// <summary>
        /// ModLibPublic.AddRange copies the caller's views into Children in list order. The
        /// orientation defaults to vertical.
        /// </summary>
        public static CustomizeXPanel FntBuildGroupBodyPanel(
            IList<View> lstControls, string varJsonPostDataTableName = "", StackOrientation objOri = StackOrientation.Vertical)
        {
            var k= new CustomizeXPanel()
            {
                JsonPostDataTableName = varJsonPostDataTableName,
                Theme = ModLibVariable.EnmThemeOption.GroupBodyPanel,
                BaseClass="mts-grpb",
                Orientation=objOri
            };
			ModLibPublic.AddRange(k.Children, lstControls);
            return k;
        }
        /// <summary>
        /// Builds one form row: an icon label 25 units wide, a caption label, and the field, which
        /// is set to fill the remaining width. Passing the default intLabelWidth of -1 leaves the
        /// caption at its natural width, while 100 fixes it to 100. The field's own layout options
        /// are overwritten.
        /// </summary>
        public static CustomizeXPanel FntBuildGroupRowPanel(
            string varIcon, string varLabel, View vwControlField,
            string varJsonPostDataTableName = "", string varIconFontFamily = "FontAwesome", double intLabelWidth = -1)
        {
            //For SubAll Theme purpose , only the XPanel that is Group_row then Theme Applicable
            if (vwControlField is InterBaseControl)
                ((InterBaseControl)vwControlField).Theme = ModLibVariable.EnmThemeOption.ControlField;
            vwControlField.HorizontalOptions = LayoutOptions.FillAndExpand;
            vwControlField.VerticalOptions = LayoutOptions.Center;
            var lblLabel = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.ControlLabel,
                BaseClass="mts-grpr-l",
                Text = varLabel
            };
            // -1 is the "automatic width" sentinel. Any other value, including 0, becomes the
            // caption's WidthRequest.
            if (intLabelWidth != -1)
                lblLabel.WidthRequest = intLabelWidth;
            return new CustomizeXPanel()
            {
                JsonPostDataTableName = varJsonPostDataTableName,
                Orientation = StackOrientation.Horizontal,
                BaseClass = "mts-grpr",
                Children =
                {
                    {
                        new CustomizeXLabel()
                        {
                            // The literal "FontAwesome" maps to the FontAwesome.FontFamily value.
                            // Any other family name is used as given.
                            FontFamily = varIconFontFamily=="FontAwesome"?FontAwesome.FontFamily:varIconFontFamily,
                            HorizontalTextAlignment=TextAlignment.Center ,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            Theme = ModLibVariable.EnmThemeOption.ControlIcon,
                            BaseClass="mts-grpr-i",
                            WidthRequest = 25,
                            Text= varIcon
                        }
                    },
                    lblLabel,
                    vwControlField
                }
            };
        }

        /// <summary>
        /// Creates T through its public parameterless constructor; Activator throws when T has
        /// none. Settings are applied by the interfaces and types T turns out to have. A
        /// CustomizeXButton first gets ControlField and then DefaultButton, because the later check
        /// overwrites the earlier one.
        /// </summary>
        public static T FntBuildStandardControlField<T>(
            string varPlaceholder = null, string varDBNm = "", object varValue = null, string varBaseID = "")
        {
            T k = Activator.CreateInstance<T>();
            if (k is InterBaseControl)
            {
                InterBaseControl v = ((InterBaseControl)k);
                v.Theme = ModLibVariable.EnmThemeOption.ControlField;
                v.BaseID = varBaseID;
                v.BaseClass = "mts-ctrl";
            }
            if (k is InterFillControl)
            {
                InterFillControl v = ((InterFillControl)k);
                v.DatabaseFieldName = varDBNm;
                // A fill control that is an Entry gets "" in place of a null value, and other
                // controls receive varValue unchanged. For example, a null value on an Entry-based
                // control becomes "".
                v.FillControlValue = v is Xamarin.Forms.Entry ? (varValue == null ? "" : varValue) : varValue;
            }
            // Casting through object is needed because C# does not allow a direct cast from an
            // unconstrained type parameter to a class type.
            if (k is CustomizeXTextBox)
            {
                //Placeholder doesn't exist for all controls
                ((CustomizeXTextBox)(k as object)).Placeholder = varPlaceholder;
            }
            // Overrides the ControlField theme set above, so a button built here is styled as a
            // default button.
            if (k is CustomizeXButton)
            {
                ((CustomizeXButton)(k as object)).Theme = ModLibVariable.EnmThemeOption.DefaultButton;
            }
            // Entry-based controls get the placeholder even when they are not CustomizeXTextBox.
            if (k is Entry)
            {
                ((Entry)(k as object)).Placeholder = varPlaceholder;
            }
            return k;
        }
        /// <summary>
        /// The icon and the clear-button flag go to the CustomizeXTextBox constructor, and the
        /// remaining values are set as properties.
        /// </summary>
        public static CustomizeXTextBox FntBuildFormTextBox(
            string varPlaceholder = "", string varDBNm = "", string varValue = "", string varIcon = "", string varBaseID = "", bool blnShowClearBtn = true)
        {
            return new CustomizeXTextBox(varIcon, blnShowClearBtn)
            {
                Theme = ModLibVariable.EnmThemeOption.ControlField,
                Placeholder = varPlaceholder,
                DatabaseFieldName = varDBNm,
                FillControlValue = varValue,
                BaseID = varBaseID,
                BaseClass = "mts-ctrl"
            };
        }
        /// <summary>
        /// Unlike FntBuildGroupPanel, there is no themed header panel: a Subtitle label sits
        /// directly above a plain panel holding the caller's controls in order.
        /// </summary>
        public static CustomizeXPanel FntBuildFormGroup(
            string varGroupNm, IList<View> lstFormControls, string varJsonPostDataTableName = "",
            string varBaseID = "", string varHeaderBaseID = "")
        {
            var pnlBody = new CustomizeXPanel();
            ModLibPublic.AddRange(pnlBody.Children, lstFormControls);
            return new CustomizeXPanel()
            {
                Children =
                {
                //Group title
                    new CustomizeXLabel
                    {
                        Theme = ModLibVariable.EnmThemeOption.Subtitle,
                        BaseID = varHeaderBaseID,
                        Text= varGroupNm
                    },
                    //Group Content
                    pnlBody
                },
                JsonPostDataTableName = varJsonPostDataTableName,
                BaseID = varBaseID
            };
        }
        /// <summary>
        /// Builds a three-label row of caption, separator and value. The caption is fixed at
        /// intLabelWidth (80 by default) so rows line up. The separator is ":" for a non-empty
        /// caption and a space otherwise. For example, "Name" shows "Name : value", while "" leaves
        /// both the caption and separator blank. The value label binds through varDBNm and formats
        /// with varFieldBindFormat.
        /// </summary>
        public static CustomizeXPanel FntBuildInfoLabelsAndFields(
            string varLabel, double intLabelWidth = 80, string varDBNm = "", string varValue = "", string varJsonPostDataTableName = "",
            string varBaseID = "", string varLabelBaseID = "", string varFieldBaseID = "", string varFieldBindFormat = "")
        {
            return new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new CustomizeXLabel()
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Theme = ModLibVariable.EnmThemeOption.ControlLabel,
                        MinimumWidthRequest = intLabelWidth,
                        WidthRequest = intLabelWidth,
                        BaseID = varLabelBaseID,
                        Text = varLabel
                    },
                    new CustomizeXLabel()
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Theme = ModLibVariable.EnmThemeOption.ControlLabel,
                        Text = varLabel != "" ? ":" : " "
                    },
                    new CustomizeXLabel()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Theme = ModLibVariable.EnmThemeOption.ControlField,
                        DatabaseFieldName = varDBNm,
                        FillControlValue = varValue,
                        BaseID = varFieldBaseID,
                        BindFormat=varFieldBindFormat
                    }
                },
                JsonPostDataTableName = varJsonPostDataTableName,
                BaseID = varBaseID
            };
        }
        /// <summary>
        /// A null list yields an empty horizontal panel. Otherwise items are added in list order.
        /// </summary>
        public static CustomizeXPanel FntBuildHorizontalPanel(string varBaseID = "", List<View> vChild = null)
        {
            var k = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
                BaseID = varBaseID
            };
            if (vChild != null)
            {
                foreach (View item in vChild)
                {
                    k.Children.Add(item);
                }
            }
            return k;
        }
        #endregion


        /// <summary>
        /// Delegates to the platform InterDevice service, whose implementation decides how apps are
        /// identified and detected.
        /// </summary>
        public static bool FntAppsInstalled(string apps)
        {
            return DependencyService.Get<InterDevice>().ApplicationInstalled(apps);
        }

        #region Website

        /// <summary>
        /// AngleSharp's default loader fetches the URL over the network and parses the response
        /// into a document.
        /// </summary>
        public static async Task<AngleSharp.Dom.IDocument> FntGetWebPage(string varURL)
        {
            return await BrowsingContext.New(Configuration.Default.WithDefaultLoader()).OpenAsync(varURL);
        }

        /// <summary>
        /// Returns every element matching the CSS selector, in document order.
        /// </summary>
        public static AngleSharp.Dom.IHtmlCollection<AngleSharp.Dom.IElement> FntSelectTagsOnWebPage(
            AngleSharp.Dom.IDocument docToSelect, string varCssSelector)
        {
            return docToSelect.QuerySelectorAll(varCssSelector);
        }

        /// <summary>
        /// Select is lazy, so the text is read only when the result is enumerated. TextContent
        /// includes the text of all descendants.
        /// </summary>
        public static IEnumerable<string> FntGetTagValueOnWebPage(AngleSharp.Dom.IHtmlCollection<AngleSharp.Dom.IElement> cells)
        {
            return cells.Select(m => m.TextContent);
        }
        #endregion

        #region Miss
        /// <summary>
        /// Shares through Plugin.Share with default options. Null message or title values are
        /// passed through as given.
        /// </summary>
        public static async Task ShareLink(string url, string message = null, string title = null)
        {
            await CrossShare.Current.Share(new ShareMessage { Text = message, Title = title, Url = url }, null);
        }
        #endregion



        #region Ext

        /// <summary>
        /// Returns the nearest CustomizeXContentPage ancestor, starting from the parent, or null at
        /// the root. It is the same walk as SubFindMainPage, but returns the page instead of
        /// filling a ref variable.
        /// </summary>
        public static CustomizeXContentPage ParentPage(this Element v)
        {
            Element p = v.Parent;
            do
            {
                if (p == null)
                    return null;
                if (p is CustomizeXContentPage)
                    return (CustomizeXContentPage)p;
                p = p.Parent;
            } while (p != null);
            //Will not reach here
            return null;
        }
        /// <summary>
        /// Walks the whole parent chain, so a page nested under tabs or other containers still
        /// finds its NavigationPage.
        /// </summary>
        public static NavigationPage NavigationPage(this Element v)
        {
            Element p = v.Parent;
            do
            {
                if (p == null)
                    return null;
                if (p is NavigationPage)
                    return (NavigationPage)p;
                p = p.Parent;
            } while (p != null);
            //Will not reach here
            return null;
        }

        /// <summary>
        /// Load Language Control , General Info and others
        /// Throw Exception from each fnt
        /// </summary>
        public static async Task SubLoadAllInfo(string charUserID, string charPassword, CustomizeXContentPage cpg)
        {
            // Always calls without forcing, so a cached GeneralInfo row is reused and LoginServer
            // is not refreshed.
            try
            {
            //Retrieve Language and RefControl
				await ModGenPub.SubRetrieveGeneralInfo(charUserID, charPassword, cpg,false);
            }
            catch (Exception)
            {
                // The bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Loads language and reference-control data into ModLibVariable. The first run, with an
        /// empty GeneralInfo table, fetches four results and caches them as one row. Later unforced
        /// runs read that row back without a request. A forced run fetches again, replaces the
        /// cache, and also refreshes the LoginServer table.
        /// </summary>
        public static async Task SubRetrieveGeneralInfo(string charUserID, string charPassword, CustomizeXContentPage cpg, bool blnForceRetrieve)
        {
            try
            {
                //+ Language and RefControl
                //- Get from local db if saved before
                //- Else, or when forced, retrieve from the service
                var varData = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.SELECT, "GeneralInfo");
                // The cache is used only when a row exists and the caller did not force a refresh.
                if (varData.Count > 0 && !blnForceRetrieve)
                {
                    // The cached row is the JSON array of the four results written below. Only
                    // positions 0 (language) and 1 (reference controls) are read back here.
                    var varData2 = JArray.Parse(varData[0].varJsonData);
                    ModLibVariable.Language = (JArray)varData2[0];
                    ModLibVariable.RefControl = (JArray)varData2[1];
                }
                else
                {
                    //----------------------------------------------
                    // Four parallel requests, read by index: 0 is language, 1 is the
                    // reference-control keys and values for this user, and 2 and 3 are the theme
                    // list and theme details. The lengths of all these collections must stay
                    // equal.
                    var varParamsFunctionInputEntryCommaExtra = new ObservableCollection<string>() { "true", "true", "true", "true" };
                    var varParamsReturnTableNameEntryExtra = new ObservableCollection<string>() { "SearchProperty", "SearchProperty", "SearchProperty", "SearchProperty" };
                    // Only the reference-control request limits its columns, to varKeys and
                    // varValue.
                    var varParamsReturnColumnsEntryCommaExtra = new ObservableCollection<string>() { null, "varKeys,varValue", null, null };
                    var varParamsAdtnTableEntryCommaExtra = new ObservableCollection<string>() { null, null, null, null };
                    var varParamsFunctionNameEntryExtra = new ObservableCollection<string>() { "SubSearchSelect", "SubSearchSelect", "SubSearchSelect", "Details.SubSearchSelect" };
                    var varClassPropertyClassNameEntryExtra = new ObservableCollection<string>() { "MeteorLibrary.clsLanguage", "MeteorGeneral.clsMasCtrl", "MeteorGeneral.clsTheme", "MeteorGeneral.clsTheme" };
                    // Credentials are sent only with request 1, the per-user reference-control
                    // lookup.
                    var varClassPropertyLoginUserIDEntryExtra = new ObservableCollection<string>() { null, charUserID, null, null };
                    var varClassPropertyLoginUserPasswordEntryExtra = new ObservableCollection<string>() { null, charPassword, null, null };
                    var intClassPropertyDocStatusNowEntryExtra = new ObservableCollection<int>() { 0, 0, 0, 0 };
                    // The language request has no search key, and the other three use "%".
                    var varClassPropertySearchKeyEntryExtra = new ObservableCollection<string>() { null, "%", "%", "%" };
                    var intClassPropertyCurrentPageNoExtra = new ObservableCollection<int>() { 0, 0, 0, 0 };
                    var intClassPropertyCountPerPageExtra = new ObservableCollection<int>() { 0, 0, 0, 0 };
                    var arrControlExtra = new ObservableCollection<Layout<View>[]>() { null, null, null, null };
                    // Only the two theme requests name a primary key, intThemeID, matching the one
                    // used by SubDownloadTheme.
                    var varPrimaryKeysExtra = new ObservableCollection<string>() { null, null, "intThemeID", "intThemeID" };
                    // OnlineStoreOffLine behaviour is used, with the page's cancel token, so cpg
                    // must not be null.
                    var varResult = await ModLibPublic.FntGeneralRetrieveData(cpg, cpg.CancelToken, "",
                        ModLibVariable.EnmRetrieveDataBehaviour.OnlineStoreOffLine, varParamsFunctionInputEntryCommaExtra,
                        varParamsReturnTableNameEntryExtra, varParamsReturnColumnsEntryCommaExtra, varParamsAdtnTableEntryCommaExtra,
                        varParamsFunctionNameEntryExtra, varClassPropertyClassNameEntryExtra, varClassPropertyLoginUserIDEntryExtra, varClassPropertyLoginUserPasswordEntryExtra,
                        intClassPropertyDocStatusNowEntryExtra, varClassPropertySearchKeyEntryExtra,
                        intClassPropertyCurrentPageNoExtra, intClassPropertyCountPerPageExtra, arrControlExtra, null, null, varPrimaryKeysExtra);
                    ModLibVariable.Language = varResult[0];
                    ModLibVariable.RefControl = varResult[1];
                    // Deleting before inserting keeps exactly one GeneralInfo row, so the cached
                    // branch's read of row 0 gets the latest data.
                    ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.DELETE, "GeneralInfo");
                    var k = new JArray();
                    // Results are appended in request order, which matches the positions read back
                    // in the cached branch.
                    foreach (var item in varResult)
                        k.Add(item);
                    ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.INSERT,
                        "GeneralInfo", k.ToString());
                }
                // LoginServer is refreshed only on a forced call. An unforced call with an empty
                // cache still leaves it untouched.
                if (blnForceRetrieve)
                {
                    //Retrieve Login Server
                    var varResult = await ModLibPublic.FntRetrieveComboBoxSource(
                        ModLibVariable.ServiceUrl, cpg, cpg.CancelToken, false, "Adm_CompanyWebServiceTbl");
                    // Only the first result set is stored.
                    var varLastResult = varResult[0];
                    // The same delete-then-insert keeps a single LoginServer row.
                    ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.DELETE, "LoginServer");
                    ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.INSERT,
                        "LoginServer", varLastResult.ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Logs in with two base requests. Position 0 calls the caller's function and class, with
		/// pnlUserInfo as its control tree. Position 1 fetches the user's access-right keys
		/// (blnHaveAR, varKeys) from MeteorLibrary.clsObjectMaster. Caller extras are appended from
		/// position 2 onward, and the full result collection is returned so they can be read at the
		/// same positions.
		/// </summary>
		public static async Task<ObservableCollection<JArray>> FntTryUserLogin(string varTableNameEntry, string varFunctionName, string varClassName, 
			CustomizeXPanel pnlUserInfo,
			//charUserID and charPassword is to indicate the according Login name and password,
			//Must be input again, because JS file cannot receive input from another file.
			//So that the input is set here again.
			//Other than these two, other input entries of BLL can be omitted, Because the BLL base class has its own control against null
			string charUserID, string charPassword, 
			CustomizeXContentPage cpg,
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
            try
            {
                var varData = new ObservableCollection<JArray>();

				// Only request 1 carries credentials, and it limits its returned columns to
				// blnHaveAR and varKeys.
				ObservableCollection<string> varParamsFunctionInputEntryCommaExtra1 = new ObservableCollection<string> { "true", null },
                    varParamsReturnTableNameEntryExtra1= new ObservableCollection<string> { varTableNameEntry, "SearchProperty" },
					varParamsReturnColumnsEntryCommaExtra1 = new ObservableCollection<string> { null, "blnHaveAR,varKeys" },
                    varParamsAdtnTableEntryCommaExtra1 = new ObservableCollection<string>() {  null, null },
                    varParamsFunctionNameEntryExtra1 = new ObservableCollection<string> { varFunctionName, "SubAllAccessRightKeySelect" },
                    varClassPropertyClassNameEntryExtra1 = new ObservableCollection<string> { varClassName, "MeteorLibrary.clsObjectMaster"},
                    varClassPropertyLoginUserIDEntryExtra1 = new ObservableCollection<string> { null, charUserID },
                    varClassPropertyLoginUserPasswordEntryExtra1 = new ObservableCollection<string> { null, charPassword },
                    varClassPropertySearchKeyEntryExtra1 = new ObservableCollection<string> { null, null };
                ObservableCollection<int> intClassPropertyDocStatusNowEntryExtra1 = new ObservableCollection<int> { 0, 0 },
                    intClassPropertyCurrentPageNoExtra1 = new ObservableCollection<int> { 0, 0 },
                    intClassPropertyCountPerPageExtra1 = new ObservableCollection<int> { 0, 0 };
                //Depends on whether is with listing or not
                ObservableCollection<Layout<View>[]> arrControlEntryExtra = new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnlUserInfo }, null };
                // When varParamsFunctionInputEntryCommaExtra is not null, every extra collection
                // is appended. Callers passing extras must therefore supply every collection with
                // the same count to keep positions aligned.
                ObservableCollection<InterListing[]> listingControlEntryExtra = new ObservableCollection<InterListing[]>() { null, null };
				//Add Extra Args
				if (varParamsFunctionInputEntryCommaExtra != null)
				{
                    ModLibPublic.AddRange(varParamsFunctionInputEntryCommaExtra1, varParamsFunctionInputEntryCommaExtra);
					ModLibPublic.AddRange(varParamsReturnTableNameEntryExtra1, varParamsReturnTableNameEntryExtra);
					ModLibPublic.AddRange(varParamsReturnColumnsEntryCommaExtra1, varParamsReturnColumnsEntryCommaExtra);
					ModLibPublic.AddRange(varParamsAdtnTableEntryCommaExtra1, varParamsAdtnTableEntryCommaExtra);
					ModLibPublic.AddRange(varParamsFunctionNameEntryExtra1, varParamsFunctionNameEntryExtra);
                    ModLibPublic.AddRange(varClassPropertyClassNameEntryExtra1, varClassPropertyClassNameEntryExtra);
					ModLibPublic.AddRange(varClassPropertyLoginUserIDEntryExtra1, varClassPropertyLoginUserIDEntryExtra);
					ModLibPublic.AddRange(varClassPropertyLoginUserPasswordEntryExtra1, varClassPropertyLoginUserPasswordEntryExtra);
					ModLibPublic.AddRange(intClassPropertyDocStatusNowEntryExtra1, intClassPropertyDocStatusNowEntryExtra);
					ModLibPublic.AddRange(varClassPropertySearchKeyEntryExtra1, varClassPropertySearchKeyEntryExtra);
                    ModLibPublic.AddRange(intClassPropertyCurrentPageNoExtra1, intClassPropertyCurrentPageNoExtra);
                    ModLibPublic.AddRange(intClassPropertyCountPerPageExtra1, intClassPropertyCountPerPageExtra);
                    ModLibPublic.AddRange(arrControlEntryExtra, arrControlExtra);
                    ModLibPublic.AddRange(listingControlEntryExtra, listingControlExtra);
                }
                // Online behaviour is used, so this login depends on reaching the server.
                varData = await ModLibPublic.FntGeneralRetrieveData(cpg, cpg.CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online, 
                    varParamsFunctionInputEntryCommaExtra1,	varParamsReturnTableNameEntryExtra1, varParamsReturnColumnsEntryCommaExtra1, varParamsAdtnTableEntryCommaExtra1,
                    varParamsFunctionNameEntryExtra1, varClassPropertyClassNameEntryExtra1, varClassPropertyLoginUserIDEntryExtra1, varClassPropertyLoginUserPasswordEntryExtra1, 
                    intClassPropertyDocStatusNowEntryExtra1, varClassPropertySearchKeyEntryExtra1, 
                    intClassPropertyCurrentPageNoExtra1, intClassPropertyCountPerPageExtra1, arrControlEntryExtra, listingControlEntryExtra, null, null);
                // Stores user info and access rights in shared state. SubSaveGCMSubscription later
                // reads intUserID from the first row of UserInfo.
                ModLibVariable.UserInfo = varData[0];
                ModLibVariable.UserAccessRight = varData[1];
                return varData;
            }
            catch (Exception)
            {
                // Rethrown unchanged, so login failures reach the caller.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// True when the two values share any set bit. For example, input 3 (bits 1 and 2) with
        /// matchTo 2 gives 3 &amp; 2 = 2, which is true, while matchTo 4 gives 0, which is false. A
        /// matchTo of 0 is always false, and an enum with a negative underlying value makes
        /// Convert.ToUInt32 throw OverflowException.
        /// </summary>
        public static bool FntIsEnumSet(Enum input, Enum matchTo)
        {
            return (Convert.ToUInt32(input) & Convert.ToUInt32(matchTo)) != 0;
        }

        #region Bank color
        /// <summary>
        /// A fixed palette parsed from hex strings. Static readonly fields are set once when the
        /// type is first used and cannot be reassigned afterwards.
        /// </summary>
        public struct MeteorColor
        {
            public static readonly Color Primary = Color.FromHex("#00BCD4");
            public static readonly Color PrimaryLight = Color.FromHex("#4DD0E1");
            public static readonly Color PrimaryLightFade = Color.FromHex("#E0F7FA");
            public static readonly Color PrimaryDark = Color.FromHex("#0097A7");
            public static readonly Color Info = Color.FromHex("#5BC0DE");
            public static readonly Color Warning = Color.FromHex("#EC971F");
            public static readonly Color Danger = Color.FromHex("#C9302C");
            public static readonly Color Success = Color.FromHex("#449D44");
            public static readonly Color Accent = Color.FromHex("#4DD0E1");
            public static readonly Color WindowBackground = Color.FromHex("#F5F5F5");
            public static readonly Color Gray = Color.FromHex("#9E9E9E");
            public static readonly Color GrayLight = Color.FromHex("#EEE");
            public static readonly Color GrayDark = Color.FromHex("#424242");
        } 
        #endregion
    }

}
