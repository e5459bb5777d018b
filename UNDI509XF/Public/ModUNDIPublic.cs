/*
 * Shared helpers for the carpool-matching screens: they load and cache the country list, check
 * whether the signed-in user has an ask record, build the side menu, and create grid-row buttons
 * that agree to, reject or open a chat for a match. Data comes from the local SQLite cache or from
 * server retrieval calls and lands in ModUndiVariable, whose CountryList and IsAskRecordExists
 * other pages share. The row buttons find their page and grid only when clicked, take a row index,
 * read intMatchNo from the grid's JSON rows and pass it to SubUpdateSuccess, SubUpdateReject or
 * SubAddChat. SubInitalCode has to run before the root page appears, so that the menu is built on
 * that event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Public;
using MeteorLibraryPL.Interface;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Public;
using UNDI509XF.Pages;
using UNDI509XF.Public;
using PROJECT2010XF.Pages;
using static MeteorLibraryPL.Public.ModLibVariable;
using static MeteorGeneralXF.Public.ModGenVariable;

namespace UNDI509XF.Public
{
    public static class ModUNDIPublic
    {
        /// <summary>
        /// Reads the cached "CountryList" row first and parses it without a server call when a row
        /// exists and blnForceRetrieve is false. Otherwise it fetches the Adm_CountryTbl combo
        /// source and replaces the cache. For example, a cached row with blnForceRetrieve true
        /// still takes the fetch branch. IsAskRecordExists is refreshed after either branch, so it
        /// is re-queried on every call.
        /// </summary>
        public static async Task SubRetrieveGeneralData(CustomizeXContentPage pg, bool blnForceRetrieve)
        {
            try
            {                
                IList<clsGeneralDBModel> result = ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "CountryList");                

                if (result.Count > 0 && !blnForceRetrieve)
                {
                    // Only the first cached row is read; the delete-then-insert below keeps that
                    // row as the latest list.
                    ModUndiVariable.CountryList = JArray.Parse(result[0].varJsonData);                    
                }
                else
                {
                    // The first JArray of the result holds the country rows; later elements, if
                    // any, are ignored.
                    ObservableCollection<JArray> retrieveValue = await ModLibPublic.FntRetrieveComboBoxSource("", pg, pg.CancelToken, false, "Adm_CountryTbl");
                    ModUndiVariable.CountryList = retrieveValue[0];

                    // Deleting before inserting leaves one CountryList row, so the next non-forced
                    // call reads what was just fetched.
                    ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.DELETE, "CountryList");
                    ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.INSERT, "CountryList", retrieveValue[0].ToString());
                }

                // Failures in this check are shown on pg inside FntIsAskRecordExists and come back
                // as false, so they never reach this method's catch.
                ModUndiVariable.IsAskRecordExists = await FntIsAskRecordExists(pg);
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the caller handles cache or country-retrieval failures.
                throw;
            }
        }

        /// <summary>
        /// Calls SubSearchByUserIDSelect on UNDI509Class.clsAsk with the current user ID and
        /// password. It returns true when the first returned table has at least one row. Each
        /// parallel collection has one element, so together they describe a single request.
        /// </summary>
        private static async Task<bool> FntIsAskRecordExists(CustomizeXContentPage pg)
        {
            try
            {
                ObservableCollection<JArray> retrieveValue = await ModLibPublic.FntGeneralRetrieveData(pg, pg.CancelToken, "", default(EnmRetrieveDataBehaviour), new ObservableCollection<string>() { null }
                    , new ObservableCollection<string>() { "InsertUpdate" }, new ObservableCollection<string>() { "intAskNo" }, new ObservableCollection<string>() { null }
                    , new ObservableCollection<string>() { "SubSearchByUserIDSelect" }, new ObservableCollection<string>() { "UNDI509Class.clsAsk" }
                    , new ObservableCollection<string>() { ModLibVariable.charUserID }, new ObservableCollection<string>() { ModLibVariable.charPassword }, new ObservableCollection<int>() { 0 }
                    , new ObservableCollection<string>() { "" }
                    , new ObservableCollection<int>() { 0 }
                    , new ObservableCollection<int>() { 0 });

                if (retrieveValue[0].Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // The error is shown on the page instead of being thrown, so a failed lookup
                // returns false, the same as having no record.
                pg.MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true); //***MUST BE
            }
            return false;
        }

        /// <summary>
        /// Opens details when the row that is already selected is selected again. The first menu
        /// button's click action fires only if that button exists, is visible and enabled, and the
        /// new row index equals LastSelectedIndex. Example: with LastSelectedIndex 3, tapping row 3
        /// runs the action and tapping row 4 does nothing. A negative LastSelectedIndex means no
        /// earlier selection, so nothing opens.
        /// </summary>
        public static void RptStock_ItemSelectedOpenDetails(object sender, DataGridItemSelectEventArgs e)
        {
            CustomizeXGridView rptStock = (CustomizeXGridView)sender;
            if (rptStock.MenuButton.Count > 0 && rptStock.MenuButton[0].IsVisible && rptStock.MenuButton[0].IsEnabled)
            {
                if (rptStock.LastSelectedIndex >= 0 && rptStock.LastSelectedIndex == e.SelectedLayout.Index)
                {
                    // The null-conditional skips a button with no action. The event args are
                    // passed as null, so actions must not depend on them.
                    rptStock.MenuButton[0].ActionOnClicked?.Invoke(rptStock.MenuButton[0], null);
                }
            }
        }

        #region Environment       

        /// <summary>
        /// Each call adds another subscription, and SubGenerateMenu then runs once per subscription
        /// on every appearance, so this is meant to be called once.
        /// </summary>
        public static void SubInitalCode()
        {
            ModProjectVariable.frmLoginLoad.AppearingActionForRoot += frmRootLoad_Appearing;
        }

        private static void frmRootLoad_Appearing(object sender, EventArgs e)
        {
            // The event must be raised with the FrmRoot as sender, or the cast throws.
            SubGenerateMenu((FrmRoot)sender);
        }

        /// <summary>
        /// Builds the "General" group at position 0 with two items at positions 0 and 1. It depends
        /// on frmRoot.Master being an FrmSideMenu, because the as-cast yields null for any other
        /// type.
        /// </summary>
        public static void SubGenerateMenu(FrmRoot frmRoot)
        {
            FrmSideMenu pg = frmRoot.Master as FrmSideMenu;
            try
            {
                // The menu page gets a fresh cancellation token before the menu is filled.
                pg.SubReCreateCancelToken();

                pg.SubAddGroup(new SideMenuGroup("General", ModGenVariable.MeteorColor.Primary), 0);

                // The group name passed here has to match the "General" group added above for the
                // item to go into it.
                pg.SubAddMenu(new SideMenuItem()
                {
                    Title = "Enter Info",
                    IconSource = FontAwesome.FAInfo,
                    IconColor = ModGenVariable.MeteorColor.Warning,
                    TargetType = typeof(frmInfo)
                }, "General", 0);
                pg.SubAddMenu(new SideMenuItem()
                {
                    Title = "Match List",
                    IconSource = FontAwesome.FAHandShake,
                    IconColor = ModGenVariable.MeteorColor.Warning,
                    TargetType = typeof(ShareMarket.frmMatchList)
                }, "General", 1);
            }
            catch (Exception ex)
            {
                pg.MessageControl.SubSetMessage("SubGenerateMenu", ex.Message, EnmMessageType.Danger, true); //***MUST BE
            }
        }

        #endregion

        #region Function

        /// <summary>
        /// Pushes a chat room for the match onto the page's navigation stack. acClose runs on each
        /// Disappeared event of the chat page, which lets callers refresh their view after
        /// chatting.
        /// </summary>
        public static async Task SubAddChat(int intMatchNo, CustomizeXContentPage page, Action acClose = null)
        {
            try
            {                
                Material.frmChatRoom frmChatRoom = new Material.frmChatRoom(intMatchNo);
                frmChatRoom.Disappeared += (s, e) =>
                {
                    acClose?.Invoke();
                };
                await page.Navigation.PushAsync(frmChatRoom);
            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers such as the chat button report navigation
                // failures.
                throw;
            }
        }

        /// <summary>
        /// Sends the match number through an off-screen panel and calls SubForRejectUpdate on
        /// UNDI509Class.clsMatch. The success message appears only when the awaited request
        /// completes without throwing.
        /// </summary>
        public static async Task SubUpdateReject(int intMatchNo, CustomizeXContentPage page)
        {
            try
            {
                // The label is never displayed. Its DatabaseFieldName maps intMatchNo into the
                // posted "InsertUpdate" table named by the panel.
                CustomizeXLabel lblMatchNo = new CustomizeXLabel() { DatabaseFieldName = "intMatchNo", FillControlValue = intMatchNo };

                CustomizeXPanel pnlSave = new CustomizeXPanel()
                {
                    JsonPostDataTableName = "InsertUpdate",
                    Children ={lblMatchNo}
                };

                // The 2 in the int collection and the panel array are what separate this save call
                // from the plain lookup in FntIsAskRecordExists, which passes 0 and no panel.
                ObservableCollection<JArray> retrieveValue = await ModLibPublic.FntGeneralRetrieveData(page, page.CancelToken, "", default(EnmRetrieveDataBehaviour), new ObservableCollection<string>() { null }
                    , new ObservableCollection<string>() { "InsertUpdate" }, new ObservableCollection<string>() { "intMatchNo" }, new ObservableCollection<string>() { null }
                    , new ObservableCollection<string>() { "SubForRejectUpdate" }, new ObservableCollection<string>() { "UNDI509Class.clsMatch" }
                    , new ObservableCollection<string>() { ModLibVariable.charUserID }, new ObservableCollection<string>() { ModLibVariable.charPassword }, new ObservableCollection<int>() { 2 }
                    , new ObservableCollection<string>() { null }
                    , new ObservableCollection<int>() { 0 }
                    , new ObservableCollection<int>() { 0 }
                    , new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnlSave } }); //***MUST BE

                page.MessageControl.SubSetMessage("You Agree", "You reject the carpool match, opponent will receive notification!", EnmMessageType.Success, true); //***MUST BE
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Same flow as SubUpdateReject, but it calls SubForAgreeUpdate and shows a Warning-type
        /// message.
        /// </summary>
        public static async Task SubUpdateSuccess(int intMatchNo, CustomizeXContentPage page)
        {
            try
            {
                CustomizeXLabel lblMatchNo = new CustomizeXLabel() { DatabaseFieldName = "intMatchNo", FillControlValue = intMatchNo };

                CustomizeXPanel pnlSave = new CustomizeXPanel()
                {
                    JsonPostDataTableName = "InsertUpdate",
                    Children ={lblMatchNo}
                };

                ObservableCollection<JArray> retrieveValue = await ModLibPublic.FntGeneralRetrieveData(page, page.CancelToken, "", default(EnmRetrieveDataBehaviour), new ObservableCollection<string>() { null }
                    , new ObservableCollection<string>() { "InsertUpdate" }, new ObservableCollection<string>() { "intMatchNo" }, new ObservableCollection<string>() { null }
                    , new ObservableCollection<string>() { "SubForAgreeUpdate" }, new ObservableCollection<string>() { "UNDI509Class.clsMatch" }
                    , new ObservableCollection<string>() { ModLibVariable.charUserID }, new ObservableCollection<string>() { ModLibVariable.charPassword }, new ObservableCollection<int>() { 2 }
                    , new ObservableCollection<string>() { null }
                    , new ObservableCollection<int>() { 0 }
                    , new ObservableCollection<int>() { 0 }
                    , new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnlSave } }); //***MUST BE

                page.MessageControl.SubSetMessage("You Agree", "You agree the carpool match, opponent will receive notification!", EnmMessageType.Warning, true); //***MUST BE
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a green check button for a grid row. On click it finds the page and grid from the
        /// button's parents and picks a row index. On Yes it calls SubUpdateSuccess with that row's
        /// intMatchNo and then acAfterAddAlert. With blnDirectClick true the index comes from the
        /// cell holding the button; with false it comes from the first selected row. Example: a
        /// button in row 2 with blnDirectClick true uses index 2 whatever is selected.
        /// </summary>
        public static CustomizeXButton FntGenerateAddAcceptButton(Action acAfterAddAlert, bool blnDirectClick = false)
        {
            CustomizeXButton btnAccept = new CustomizeXButton();
            btnAccept.FontFamily = "FontAwesome";
            btnAccept.BorderColor = ModGenPub.MeteorColor.Primary;
            btnAccept.BorderWidth = 2;
            btnAccept.Text = FontAwesome.FACheckCircle;
            btnAccept.TextColor = Color.Green;
            btnAccept.BackgroundColor = Color.White;
            btnAccept.FontSize = 20;
            btnAccept.Clicked += (s, e) =>
            {
                CustomizeXButton btnControl = (CustomizeXButton)s;
                CustomizeXContentPage pg = ModGenPub.ParentPage(btnControl);
                CustomizeXGridView rptResult = (CustomizeXGridView)ModLibPublic.ParentGridView(btnControl); //***MUST BE
                // The dialog callback captures the index when the button is clicked, so Yes acts
                // on that row even if the selection changes while the dialog is open.
                int intSelectIndex = 0;

                try
                {
                    if (blnDirectClick)
                    {
                        intSelectIndex = rptResult.FntRetrieveCell(rptResult.PanelCell(btnControl)).Index;
                    }
                    else
                    {
                        // Throws if nothing is selected, because SelectedLayoutIndex then has no first
                        // element; the catch below shows it.
                        intSelectIndex = rptResult.SelectedLayoutIndex[0];
                    }

                    pg.SubShowDialog("Confirm?", "Are you agree the carpool match?", "Yes", "No", async () =>
                    {
                        try
                        {
                            // The row lookup and the update run inside the dialog callback, after
                            // the outer try has ended, so this inner catch is the one that reports
                            // their errors.
                            await SubUpdateSuccess((int)rptResult.ItemSourceJSon[intSelectIndex]["intMatchNo"], pg); //***MUST BE

                            // Runs only after a successful update, not on No and not on failure.
                            acAfterAddAlert?.Invoke();
                        }
                        catch (Exception ex)
                        {
                            pg.MessageControl.SubSetMessage("Warning - btnMoreInfo_Clicked", ex.Message, EnmMessageType.Danger, true); //***MUST BE
                        }
                    }, null, null);
                }
                catch (Exception ex)
                {
                    pg.MessageControl.SubSetMessage("Warning - btnMoreInfo_Clicked", ex.Message, EnmMessageType.Danger, true); //***MUST BE
                }
            };
            return btnAccept;
        }

        /// <summary>
        /// Reject counterpart of the accept button: red cross, same index rules, confirmation, then
        /// SubUpdateReject and acAfterAddAlert.
        /// </summary>
        public static CustomizeXButton FntGenerateAddRejectButton(Action acAfterAddAlert, bool blnDirectClick = false)
        {
            CustomizeXButton btnRemove = new CustomizeXButton();
            btnRemove.FontFamily = "FontAwesome";
            btnRemove.BorderColor = ModGenPub.MeteorColor.Primary;
            btnRemove.BorderWidth = 2;
            btnRemove.Text = FontAwesome.FATimesCircle;
            btnRemove.TextColor = Color.Red;
            btnRemove.BackgroundColor = Color.White;
            btnRemove.FontSize = 20;
            btnRemove.Clicked += (s, e) =>
            {
                CustomizeXButton btnControl = (CustomizeXButton)s;
                CustomizeXContentPage pg = ModGenPub.ParentPage(btnControl);
                CustomizeXGridView rptResult = (CustomizeXGridView)ModLibPublic.ParentGridView(btnControl); //***MUST BE
                int intSelectIndex = 0;

                try
                {
                    if (blnDirectClick)
                    {
                        intSelectIndex = rptResult.FntRetrieveCell(rptResult.PanelCell(btnControl)).Index;
                    }
                    else
                    {
                        intSelectIndex = rptResult.SelectedLayoutIndex[0];
                    }

                    pg.SubShowDialog("Confirm?", "Are you want to reject the carpool match?", "Yes", "No", async () =>
                    {
                        try
                        {
                            await SubUpdateReject((int)rptResult.ItemSourceJSon[intSelectIndex]["intMatchNo"], pg); //***MUST BE

                            acAfterAddAlert?.Invoke();
                        }
                        catch (Exception ex)
                        {
                            pg.MessageControl.SubSetMessage("Warning - btnMoreInfo_Clicked", ex.Message, EnmMessageType.Danger, true); //***MUST BE
                        }
                    }, null, null);
                }
                catch (Exception ex)
                {
                    pg.MessageControl.SubSetMessage("Warning - btnMoreInfo_Clicked", ex.Message, EnmMessageType.Danger, true); //***MUST BE
                }
            };
            return btnRemove;
        }

        /// <summary>
        /// Builds a blue chat button that opens the match's chat room directly, with no
        /// confirmation. It uses the same index rules as the accept and reject buttons.
        /// </summary>
        public static CustomizeXButton FntGenerateChatButton(Action acAfterAddAlert, bool blnDirectClick = false)
        {
            CustomizeXButton btnChat = new CustomizeXButton();
            btnChat.FontFamily = "FontAwesome";
            btnChat.BorderColor = ModGenPub.MeteorColor.Primary;
            btnChat.BorderWidth = 2;
            btnChat.Text = FontAwesome.FAComment;
            btnChat.TextColor = Color.Blue;
            btnChat.BackgroundColor = Color.White;
            btnChat.FontSize = 20;
            btnChat.Clicked += async (s, e) =>
            {
                CustomizeXButton btnControl = (CustomizeXButton)s;
                CustomizeXContentPage pg = ModGenPub.ParentPage(btnControl);
                CustomizeXGridView rptResult = (CustomizeXGridView)ModLibPublic.ParentGridView(btnControl); //***MUST BE
                int intSelectIndex = 0;

                try
                {
                    if (blnDirectClick)
                    {
                        intSelectIndex = rptResult.FntRetrieveCell(rptResult.PanelCell(btnControl)).Index;
                    }
                    else
                    {
                        intSelectIndex = rptResult.SelectedLayoutIndex[0];
                    }

                    // acAfterAddAlert is not called when the chat opens. It is passed as acClose,
                    // so it runs when the chat page raises Disappeared.
                    await SubAddChat((int)rptResult.ItemSourceJSon[intSelectIndex]["intMatchNo"],
                        pg, () => { acAfterAddAlert?.Invoke(); });
                }
                catch (Exception ex)
                {
                    // SubAddChat is awaited inside the try, so its rethrown navigation errors end
                    // up here.
                    pg.MessageControl.SubSetMessage("Warning - btnMoreInfo_Clicked", ex.Message, EnmMessageType.Danger, true); //***MUST BE
                }
            };
            return btnChat;
        }

        #endregion

        #region Event

        //***Advertisement
        public class EventAds : EventArgs
        {
            /// <summary>
            /// The checkbox that raised the advertisement event. It is set once in the constructor
            /// and is read-only afterwards.
            /// </summary>
            public CustomizeXCheckBox AdsControl { get; }

            public EventAds(CustomizeXCheckBox chkAdsClick)
            {
                AdsControl = chkAdsClick;
            }
        }

        #endregion
    }
}
