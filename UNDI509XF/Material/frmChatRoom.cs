/*
 * Shows the chat for one match number as a paged message list, with a message entry row and
 * Agree/Reject buttons above it. The constructor stores the match number and creates the chat
 * control. The first OnAppeared builds the page content once. The first Shown event loads page
 * data, and only if this page is the current page of the root navigation page. Sending a message
 * posts the entry panel and then reloads the list from the start. Scrolling for more rows appends
 * the next page without clearing. MatchNo, listSearch and the page's CancelToken are shared by
 * every load and send.
 */
using MeteorGeneralXF;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.CustomObject;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Public;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UNDI509XF.Public;
using UNDI509XF.UserControl.Undi;
using Xamarin.Forms;

using static MeteorLibraryPL.Public.ModLibVariable;
using static UNDI509XF.Public.ModUndiVariable;

namespace UNDI509XF.Material
{
    class frmChatRoom : CustomizeXContentPage
    {
        /// <summary>
        /// Set once in the constructor. It is then used by the search filter, the hidden intMatchNo
        /// field of the entry panel, and the agree and reject updates.
        /// </summary>
        private int MatchNo
        {
            get;
            set;
        }
        /// <summary>
        /// Reused for every load; its JSON filter and table name are reassigned on each call of
        /// SubGenerateRepeaterData.
        /// </summary>
        CustomizeXInterListing listSearch = new CustomizeXInterListing();
        UserControl.Undi.CustomizeChatControl ctrlChat;
        /// <summary>
        /// Bound to varMessage so the entry panel posts its text, and emptied only after a send
        /// succeeds.
        /// </summary>
        public CustomizeXTextBox txtMessage = new CustomizeXTextBox(null,true)
        {
            DatabaseFieldName = "varMessage",
            Placeholder = "Message",
            FillControlValue = "",
        };
        public frmChatRoom(int intMatchNo)
        {
            Title = "Chat Room";
            MatchNo = intMatchNo;

            // The repeater's default page size of 30 from FntGenerateRepeater is overridden to 10
            // here, before any load reads PagePerCount.
            ctrlChat = new CustomizeChatControl(this);
            ctrlChat.Repeater.PagePerCount = 10;

            // When the repeater asks for more rows, the next page is fetched with blnClearData
            // false, so rows already shown are kept and the new ones are merged after them.
            ctrlChat.Repeater.AppendResult += async () =>
            {
                await SubGenerateRepeaterData(false);
            };
            Shown += FrmChatRoom_Shown;
        }
        private async void FrmChatRoom_Shown(object sender, ShownEventArgs e)
        {
            try
            {
                // Loads only on the first showing; showing the page again does not refresh the
                // list.
                if (e.ShowHowManyTimes == 1)
                {
                    // Skips the load when another page is on top of the root detail navigation
                    // page at the moment this page is first shown.
                    if ((ModProjectVariable.frmRootLoad.Detail as NavigationPage).CurrentPage is frmChatRoom)
                    {
                        await SubGenerateRepeaterData();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("FrmSelectedStockNews_Shown", ex.Message, EnmMessageType.Danger, true);
            }
        }
        CustomizeXPanel pnlMessageEntryPanel;
        public override void OnAppeared()
        {
            base.OnAppeared();

            // Builds the layout only on the first appearance, so later appearances reuse the same
            // controls and the same pnlMessageEntryPanel instance.
            if (Content == null)
            {
                // Kept in a field because BtnSave_Clicked passes this exact panel as the layout
                // whose fields are posted.
                pnlMessageEntryPanel = FntGenerateMessageEntry();
                // Stacks the entry row on top, then the Agree/Reject row, then the chat list.
                Content = new CustomizeXPanel()
                {
                    Spacing = 0,
                    Children =
                    {
                        pnlMessageEntryPanel,
                        FntGenerateOperationButton(),
                        ctrlChat.Repeater.MainLayout,
                    },
                };
            }
        }
        /// <summary>
        /// Builds a row holding the Agree and Reject buttons; each one asks for confirmation before
        /// it updates the match.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateOperationButton()
        {
            CustomizeXButton btnRejectMatch = new CustomizeXButton
            {
                Text = "Reject",
                BaseID = "btnReject",
                TabSkip = true,
                Theme = EnmThemeOption.DangerButton,

                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 45,
            };
            CustomizeXButton btnAgreeMatch = new CustomizeXButton
            {
                Text = "Agree",
                BaseID = "btnAgree",
                TabSkip = true,
                Theme = EnmThemeOption.SuccessButton,

                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 45,
            };
            CustomizeXPanel pnlControlButton = new CustomizeXPanel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5),
                Spacing = 0,
                JsonPostDataTableName = "InsertUpdate",

                Children =
                {
                    new CustomizeXPanel
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Spacing=5,
                        Children =
                        {
                            btnAgreeMatch,
                            btnRejectMatch,
                        }
                    },
                }
            };

            // The update runs only when the user confirms with Yes. If the update throws, PopAsync
            // is skipped, so the page stays open and the error is shown.
            btnRejectMatch.Clicked += (a, b) =>
            {
                SubShowDialog("Confirm?", "Are you want to reject the carpool match?", "Yes", "No", async () =>
                {
                    try
                    {
                        await ModUNDIPublic.SubUpdateReject(MatchNo, this);
                        await Navigation.PopAsync();
                    }
                    catch (Exception ex)
                    {
                        MessageControl.SubSetMessage("Warning - btnMoreInfo_Clicked", ex.Message, EnmMessageType.Danger, true);
                    }
                }, null, null);
            };
            // Same flow as Reject, but SubUpdateSuccess is called for this match. The page closes
            // only after that update completes.
            btnAgreeMatch.Clicked += (a, b) =>
            {
                SubShowDialog("Confirm?", "Are you agree the carpool match?", "Yes", "No", async () =>
                {
                    try
                    {
                        await ModUNDIPublic.SubUpdateSuccess(MatchNo, this);
                        await Navigation.PopAsync();
                    }
                    catch (Exception ex)
                    {
                        MessageControl.SubSetMessage("Warning - btnMoreInfo_Clicked", ex.Message, EnmMessageType.Danger, true);
                    }
                }, null, null);
            };

            return pnlControlButton;
        }
        /// <summary>
        /// Builds the text box and send button, plus a hidden numeric field that carries the match
        /// number with the posted message.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMessageEntry()
        {
            CustomizeXButton btnSave = new CustomizeXButton
            {
                Text = FontAwesome.FAEnvelope,
                BackgroundColor = ModGenPub.MeteorColor.Primary,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = FontAwesome.FontFamily,
                TextColor = Color.White,
                FontSize = 14,
                HeightRequest = 40,
                
            };
            CustomizeXPanel pnlControlButton = new CustomizeXPanel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5),
                Spacing = 0,
                JsonPostDataTableName = "InsertUpdate",

                Children =
                {
                    new CustomizeXPanel
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Spacing=5,
                        Children =
                        {
                            txtMessage,
                            btnSave,
                                    new CustomizeXNumericUpDown
                                    {
                                        DatabaseFieldName = "intMatchNo",
                                        FillControlValue = MatchNo,
                                        IsVisible=false,
                                    },

                        },
                    },
                },
            };
            btnSave.Clicked += BtnSave_Clicked;
            return pnlControlButton;
        }
        /// <summary>
        /// Disables the sender during the request so a second tap cannot post the same message
        /// twice. The finally block turns the button back on even when the post fails.
        /// </summary>
        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            CustomizeXButton btnSave = (CustomizeXButton)sender;
            try
            {
                btnSave.IsEnabled = false;
                // Posts to the "InsertUpdate" table name, which matches the JsonPostDataTableName
                // set on the entry panel. It names FntSave of UNDI509Class.clsMessage with
                // intMessageNo as the key field, and the posted values come from
                // pnlMessageEntryPanel. The returned collection is not read.
                ObservableCollection<JArray> Page = await ModLibPublic.FntGeneralRetrieveData
                (
                    this,
                    CancelToken,
                    "",
                    EnmRetrieveDataBehaviour.Online,
                    new ObservableCollection<string> { null },
                    new ObservableCollection<string> { "InsertUpdate" },
                    new ObservableCollection<string> { "intMessageNo", },
                    new ObservableCollection<string> { null, },
                    new ObservableCollection<string> { "FntSave", },
                    new ObservableCollection<string> { "UNDI509Class.clsMessage" },
                    new ObservableCollection<string> { ModLibVariable.charUserID, },
                    new ObservableCollection<string> { ModLibVariable.charPassword, },
                    new ObservableCollection<int> { 2 },
                    new ObservableCollection<string> { null, },
                    new ObservableCollection<int> { 0 },
                    new ObservableCollection<int> { 0 },
                    new ObservableCollection<Layout<View>[]>
                    {
                        new Layout<View>[] { pnlMessageEntryPanel, },
                    }
                );
                // Reached only when the post did not throw. On failure the typed text stays in the
                // box so it can be sent again.
                txtMessage.Text = "";
                // Reloads with clearing, so the new message shows in a fresh first page rather
                // than being appended.
                await SubGenerateRepeaterData();
                MessageControl.SubSetMessage("Saved!", "Message Sent, System will notice the driver/guest shortly.", EnmMessageType.Success, true);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true);
            }
            finally
            {
                btnSave.IsEnabled = true;
            }
        }
        /// <summary>
        /// Public entry point that always clears the list before loading.
        /// </summary>
        public async Task SubGenerateRepeaterData()
        {
            await SubGenerateRepeaterData(true);
        }
        /// <summary>
        /// Loads one page of messages for MatchNo. Clearing first gives a fresh list; otherwise the
        /// page is merged onto the rows already shown.
        /// </summary>
        private async Task SubGenerateRepeaterData(bool blnClearData)
        {
            try
            {
                // Builds the filter as a one-row array. For example, MatchNo 42 gives
                // [{"intMatchNo":42}], sent under the table name SearchProperty through
                // listSearch.
                var js = new JArray();
                var jo = new JObject();
                jo["intMatchNo"] = MatchNo;
                js.Add(jo);

                listSearch.JsonPostDataTableName = "SearchProperty";
                listSearch.ItemSourceJSon = js;
                if (blnClearData)
                {
                    // Drops the current rows before the request, so a reload never mixes old and
                    // new pages.
                    ctrlChat.Repeater.ItemSourceJSon = null;
                }
                // A new CancelToken is created before each request and passed to the retrieve call
                // below.
                SubReCreateCancelToken();
                // Asks SubByMatchNoSelect of UNDI509Class.clsMessage for the listed columns. The
                // current page and page size are read from the repeater at call time, the filter
                // comes from listSearch, and a single empty layout slot is passed because nothing
                // is posted from controls.
                ObservableCollection<JArray> jsonMessagePage = await ModLibPublic.FntGeneralRetrieveData
                (
                    this,
                    CancelToken,
                    "",
                    EnmRetrieveDataBehaviour.Online,
                    new ObservableCollection<string> { null, },
                    new ObservableCollection<string> { "SearchProperty", },
                    new ObservableCollection<string> { "blnIsHost,intRecordCount,intMessageNo,varCode,dtCreatedDate,varMessage", },
                    new ObservableCollection<string> { null, },
                    new ObservableCollection<string> { "SubByMatchNoSelect" },
                    new ObservableCollection<string> { "UNDI509Class.clsMessage" },
                    new ObservableCollection<string> { ModLibVariable.charUserID, },
                    new ObservableCollection<string> { ModLibVariable.charPassword, },
                    new ObservableCollection<int> { 0, },
                    new ObservableCollection<string> { null, },
                    new ObservableCollection<int> { ctrlChat.Repeater.CurrentPage },
                    new ObservableCollection<int> { ctrlChat.Repeater.PagePerCount },
                    new ObservableCollection<Layout<View>[]>
                    {
                        new Layout<View>[1],
                    },
                    new ObservableCollection<InterListing[]>
                    {
                        new InterListing[] { listSearch, },
                    }
                );
                // Only the first returned array is used; it holds the result for the single
                // SearchProperty request.
                ctrlChat.Repeater.SubMergeData(jsonMessagePage[0], false);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true);
            }
        }
    }
}
