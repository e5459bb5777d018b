/*
 * Builds a page that lists the user's matches in a paged grid, with a search box and four status
 * check boxes above it. The constructor sets the query settings and creates the filter controls,
 * then builds the layout. Building the layout creates the grid and filter panel, wires their
 * events and starts the first fetch. Every fetch goes through SubGenerateGridViewData. It sends
 * the query settings, the search text, the grid's paging values and the filter panel to
 * FntGeneralRetrieveData, then merges the first returned table into the grid. Row cells and menu
 * buttons are built per grid, and their callbacks always reload rptResult with clearing.
 */
using System;
using MeteorGeneralXF.CustomControl;
using System.Collections.Generic;
using Xamarin.Forms;
using static MeteorGeneralXF.Public.ModGenPub;
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibPublic;
using MeteorGeneralXF.Public;
using static MeteorLibraryPL.Public.ModLibVariable;
using static UNDI509XF.Public.ModUNDIPublic;


namespace UNDI509XF.ShareMarket 
{
    /// <summary>
    /// Page that shows match records. Other pages can reach its grid through PublicRpt and change
    /// the query through the entry properties before a reload.
    /// </summary>
    class frmMatchList : CustomizeXContentPage
    {

        #region "General Public Variables"

        /// <summary>
        /// Holds the same grid as rptResult. It is only assigned after the first fetch has been
        /// started.
        /// </summary>
        public CustomizeXGridView PublicRpt { get; set; }
        public string ReturnTableNameEntry { get; set; }
        public string FunctionNameEntry { get; set; }
        public string ClassNameEntry { get; set; }
        /// <summary>
        /// Sent as the first query argument. The shown code never assigns it, so it stays null
        /// unless a caller sets it.
        /// </summary>
        public string FunctionInput { get; set; }
        /// <summary>
        /// Comma-separated field list requested from the server. It must include every
        /// DatabaseFieldName bound in FntGenerateViewCell, plus varStatusDesc and blnNewMessage,
        /// which the selection and row handlers read.
        /// </summary>
        public string ReturnColumn { get; set; }

        #endregion

        #region "General Private Variables"

        /// <summary>
        /// Public so callers can read or preset the search text. Its Text is sent with every fetch.
        /// </summary>
        public CustomizeXTextBox txtSearchKey;
        CustomizeXCheckBox chkPending;
        CustomizeXCheckBox chkSuccess;
        CustomizeXCheckBox chkWaitForAccept;
        CustomizeXCheckBox chkReject;
        CustomizeXGridView rptResult;
        CustomizeXPanel pnlFilter;


        #endregion

        #region "Constructor"

        /// <summary>
        /// Order matters here. The query settings and the filter controls must exist before
        /// FntGenerateMainPanel runs, because that method builds the panel from these controls and
        /// starts the first fetch, which reads the settings as soon as it is called.
        /// </summary>
        public frmMatchList()
        {
            // Because this is a virtual call made from the constructor, an override in a subclass
            // runs before the subclass's own constructor body.
            SubInitProperties("Match List");
            ClassNameEntry = "UNDI509Class.clsMatch";
            FunctionNameEntry = "SubSearchByUserIDSelect";
            ReturnTableNameEntry = "SearchProperty";
            ReturnColumn = "intMatchNo,intOppNo,varFromCountryNm,intOppFromPostCode,dtOppDepartDate,intOppToPostCode,varStatusDesc,blnNewMessage";
            // These controls are created here instead of in FntGenerateFilterPanel. That method
            // only places them, so they keep a single instance even if the panel is rebuilt.
            txtSearchKey = new CustomizeXTextBox() { Placeholder = "Search", HorizontalOptions = LayoutOptions.FillAndExpand };
            chkPending = new CustomizeXCheckBox() { DatabaseFieldName = "blnPending" };
            chkSuccess = new CustomizeXCheckBox() { DatabaseFieldName = "blnSuccess" };
            chkWaitForAccept = new CustomizeXCheckBox() { DatabaseFieldName = "blnWaitForAccept" };
            chkReject = new CustomizeXCheckBox() { DatabaseFieldName = "blnReject" };
            Content = FntGenerateMainPanel();
            // Subscribed after Content is set. The handler only changes a page flag, so the layout
            // does not depend on it.
            Shown += FrmMatchList_Shown;
        }

        #endregion

        #region "Sub Form Event"

        private void FrmMatchList_Shown(object sender, ShownEventArgs e)
        {
            // Turns off the page's automatic focusing, so showing the page does not place focus on
            // a control such as the search box.
            FocusContolWhenShown = false;
        }
        #endregion

        #region "SubFunction"

        protected virtual void SubInitProperties(string varTitle)
        {
            LoadingControlDirection = EnmStandardControlDirection.Bottom;
            MessageControlDirection = EnmStandardControlDirection.Bottom;
            Title = varTitle;
        }

        /// <summary>
        /// Async void, so callers cannot await it. Several calls may overlap: the first load, the
        /// Search button, paging and the menu callbacks. Any failure is caught here and shown on
        /// the page's message control instead of being thrown to the caller.
        /// </summary>
        protected virtual async void SubGenerateGridViewData(CustomizeXGridView rptToFill, bool blnClearData)
        {
            try
            {
                // A new search or an action sets blnClearData to true, which empties the grid so
                // old rows are not mixed with the new result. Paging passes false to keep the rows
                // already loaded.
                if (blnClearData == true)
                {
                    rptToFill.ItemSourceJSon = null;
                }

                // Each argument is a one-element collection, so exactly one query is sent. The
                // search text and the grid's current page and page size are read at the moment of
                // the call. With PagePerCount 20, each request asks for a 20-row page.
                var temp = await ModLibPublic.FntGeneralRetrieveData(
                                                        this,
                                                        CancelToken,
                                                        "",
                                                        ModLibVariable.EnmRetrieveDataBehaviour.Online,
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { FunctionInput },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { ReturnTableNameEntry },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { ReturnColumn },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { null },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { FunctionNameEntry },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { ClassNameEntry },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { ModLibVariable.charUserID },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { ModLibVariable.charPassword },
                                                        new System.Collections.ObjectModel.ObservableCollection<int>() { 0 },
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { txtSearchKey.Text },
                                                        new System.Collections.ObjectModel.ObservableCollection<int>() { rptToFill.CurrentPage },
                                                        new System.Collections.ObjectModel.ObservableCollection<int>() { rptToFill.PagePerCount },
                                                        new System.Collections.ObjectModel.ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnlFilter } },
                                                        null,
                                                        null,
                                                        new System.Collections.ObjectModel.ObservableCollection<string>() { "intSMCompID" });

                // Uses only the first returned table, which matches the single query built above.
                rptToFill.SubMergeData(temp[0], false);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger, true);
            }
        }

        /// <summary>
        /// Fixes the order of the build. The grid comes first because the filter panel's Search
        /// button needs a reference to it. pnlFilter must be assigned before the first fetch,
        /// because the fetch passes it along.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            //Filter Panel
            rptResult = FntGenerateGridView();
            pnlFilter = FntGenerateFilterPanel(rptResult);

            // Runs when the grid asks for more rows. Because the grid is not cleared, the new page
            // is merged after the existing rows.
            rptResult.AppendResult += () => { SubGenerateGridViewData(rptResult, false); };

            // Enables or disables all of the grid's menu buttons together, based on the selected
            // row's status. A status of "Reject" disables Accept, Reject and Chat. Any other
            // value, including a missing one that converts to an empty string, enables them.
            rptResult.ItemSelected += (a, b) =>
            {
                if (Convert.ToString(rptResult.SelectedItem("varStatusDesc")) == "Reject")
                {
                    // The bound Count - 1 makes this cover every index from 0 through Count - 1.
                    // An empty menu list runs no iterations.
                    for (int ctr=0; ctr<= rptResult.MenuButton.Count - 1; ctr++)
                    {
                        rptResult.MenuButton[ctr].IsEnabled = false;
                    }
                }
                else
                {
                    for (int ctr = 0; ctr <= rptResult.MenuButton.Count - 1; ctr++)
                    {
                        rptResult.MenuButton[ctr].IsEnabled = true;
                    }
                }
                               
            };

            // Starts the first load without waiting. The panel is returned and shown while the
            // data is still arriving.
            SubGenerateGridViewData(rptResult, false);

            PublicRpt = rptResult;

            // The filter panel sits above the grid's own layout, with no spacing between them.
            return new CustomizeXPanel()
            {
                Spacing = 0,
                Children =
                {
                    pnlFilter,
                    PublicRpt.MainLayout,
                }
            };
        }

        /// <summary>
        /// Puts the shared search box and status check boxes into a layout and adds a Search button
        /// bound to rptToFill. The outer panel's JsonPostDataTableName is the same table name as
        /// ReturnTableNameEntry, and this panel is the one handed to the retrieval call.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateFilterPanel(CustomizeXGridView rptToFill)
        {
            //Filter
            //Function Search
            
            CustomizeXButton btnSearch = new CustomizeXButton()
            {
                Text = FontAwesome.FASearch,
                BackgroundColor = ModGenPub.MeteorColor.Primary,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = FontAwesome.FontFamily,
                TextColor = Color.White,
                FontSize = 14,
                HeightRequest = 40
            };

            // Each click starts a new search from the first loaded rows rather than adding to the
            // list already shown.
            btnSearch.ActionOnClicked += (sender, e) =>
            {
                // Copies the current text into FillControlValue before the reload, so both values
                // hold the same search key when the fetch runs.
                txtSearchKey.FillControlValue = txtSearchKey.Text;
                SubGenerateGridViewData(rptToFill, true);
            };

            return new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5),
                Spacing = 0,
                JsonPostDataTableName = "SearchProperty",
                Children =
                {
                    new CustomizeXPanel()
                    {
                        // The first row holds the search box and the Search button. The second row
                        // pairs each label with its check box: "Matched" goes with blnSuccess, and
                        // "W.F.A" goes with blnWaitForAccept.
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 5,
                        Children =
                        {
                           txtSearchKey, btnSearch
                        }
                   },
                   new CustomizeXPanel()
                   {
                       HorizontalOptions = LayoutOptions.FillAndExpand,
                       Orientation = StackOrientation.Horizontal,
                       Spacing = 5,
                       Children =
                       {
                          new CustomizeXLabel { Text="Pending"},
                          chkPending, new CustomizeXLabel { Text="Matched"},
                          chkSuccess, new CustomizeXLabel { Text="W.F.A"} ,
                          chkWaitForAccept, new CustomizeXLabel { Text="Reject"},
                          chkReject
                       }
                   }
                }
            };
            
        }

        /// <summary>
        /// Builds a one-column grid that allows multiple selection and loads 20 rows per page. Each
        /// row is made by FntGenerateViewCell. The three menu buttons' callbacks reload rptResult
        /// with clearing. rptResult is only read when a callback fires, after FntGenerateMainPanel
        /// has assigned it.
        /// </summary>
        protected virtual CustomizeXGridView FntGenerateGridView()
        {
            //General
            CustomizeXGridView rptToFill = new CustomizeXGridView(new CustomizeXGridViewSetting("Default")
            {
                MaxColumns = 1,
                ItemTemplate = new DataTemplate(FntGenerateViewCell),
                AlternateOddRowsColor = ModGenPub.MeteorColor.PrimaryLightFade,
                AlternateEvenRowsColor = Color.White
            })
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ModGenPub.MeteorColor.WindowBackground,
                ShowRecordHeader = true,
                SelectMethod = ModLibVariable.EnmDataGridSelectMethod.Multiple,
                SelectedHighlight = true,
                SelectedCheck = false,
                PagePerCount = 20,                
                MenuButton = new System.Collections.Generic.List<CustomizeXButton>()
                {
                   FntGenerateAddAcceptButton(()=> { SubGenerateGridViewData(rptResult, true); },false),
                   FntGenerateAddRejectButton(()=> { SubGenerateGridViewData(rptResult, true); },false),
                   FntGenerateChatButton(()=> { SubGenerateGridViewData(rptResult, true); },false)
                }
            };

            // The caller attaches events and starts loading. This method only configures the grid.
            return rptToFill;
        }

        /// <summary>
        /// The DataTemplate calls this once for each row cell. Each call creates fresh labels and
        /// its own chat button, and the RepeaterInitial handler below captures them. Because of
        /// this, enabling or coloring one row's button does not affect other rows.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateViewCell()
        {

                // The format "000#" pads to at least four digits. For example, 7 shows as
                // "Guest/Driver No: 0007", while 12345 shows in full.
                CustomizeXLabel lblOppNo = new CustomizeXLabel()
                {
                    FontSize = 22,
                    TextColor = Color.Black,
                    DatabaseFieldName = "intOppNo",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    BindFormat = "Guest/Driver No: {0:000#}",                    
                };
                

                CustomizeXLabel lblOppFromCountryNm = new CustomizeXLabel()
                {
                    FontSize = 15,
                    TextColor = Color.Black,
                    DatabaseFieldName = "varFromCountryNm",
                    BindFormat = "Guest/Driver Departure Country :  {0}",
                };

                CustomizeXLabel lblOppFromPostCd = new CustomizeXLabel()
                {
                    FontSize = 15,
                    TextColor = Color.Black,
                    DatabaseFieldName = "intOppFromPostCode",
                    BindFormat = "Guest/Driver Departure PostCode : {0}",
                };

                // Shows the date as two-digit day, abbreviated month name and four-digit year,
                // separated by hyphens. The month name follows the current culture.
                CustomizeXLabel lblOppDate = new CustomizeXLabel()
                {
                    FontSize = 15,
                    TextColor = Color.Black,
                    DatabaseFieldName = "dtOppDepartDate",
                    BindFormat = "Date : {0:dd-MMM-yyyy}",                    
                };


                CustomizeXPanel pnlOppFrom = new CustomizeXPanel()
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Children =
                    {
                        lblOppFromCountryNm, lblOppFromPostCd , lblOppDate
                    }
                };

                CustomizeXLabel lblOppToPostCd = new CustomizeXLabel()
                {
                    FontSize = 15,
                    TextColor = Color.Black,
                    DatabaseFieldName = "intOppToPostCode",
                    BindFormat = "Guest/Driver Arrival PostCode : {0}",
                };


                CustomizeXLabel lblOppStatus = new CustomizeXLabel()
                {
                    FontSize = 22,
                    TextColor = Color.Black,
                    DatabaseFieldName = "varStatusDesc",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    BindFormat = "Status : {0}",
                };

                // Unlike the grid's menu chat button, this one is created with true as the second
                // argument. HorizontalOptions pushes it to the right edge, next to the number
                // label.
                CustomizeXButton btnChat = FntGenerateChatButton(() => { SubGenerateGridViewData(rptResult, true); }, true);
                btnChat.HorizontalOptions = LayoutOptions.EndAndExpand;

                CustomizeXPanel pnlOppToPostCd = new CustomizeXPanel()
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Children =
                    {
                        lblOppToPostCd
                    }
                };

                CustomizeXPanel pnlOppNoAndChatButton = new CustomizeXPanel()
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Children =
                    {
                        lblOppNo, btnChat
                    }
                };

                CustomizeXPanel pnlOppStatus = new CustomizeXPanel()
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Children =
                    {
                        lblOppStatus
                    }
                };

                // Stacks the rows of the cell from top to bottom: number and chat button,
                // departure details, arrival postcode, then status.
                CustomizeXPanel pnlContainer = new CustomizeXPanel()
                {
                    Spacing = 5,
                    Padding = new Thickness(15, 5),
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        pnlOppNoAndChatButton,
                        pnlOppFrom,
                        pnlOppToPostCd,
                        pnlOppStatus
                    }
                };

 
                // Runs when the cell is filled with a record, and sets up the captured chat button
                // for that record. If a key is missing, the lookup gives null and the cast gives
                // null, so the else branches apply: chat stays enabled and shows blue.
                pnlContainer.RepeaterInitial += (s, e) =>
                {

                    Newtonsoft.Json.Linq.JObject objData = e.ObjectData;
                    // Looks up the parent grid of this cell. objGridView is not used in the rest
                    // of the handler.
                    CustomizeXGridView objGridView = (CustomizeXGridView)ModLibPublic.ParentGridView(pnlContainer);

                    try
                    {
                        // Rows with status "Reject" get a disabled chat button. This matches the
                        // menu buttons, which are disabled when such a row is selected.
                        if (((string)objData["varStatusDesc"]) == "Reject")
                        {
                            btnChat.IsEnabled = false;
                        }
                        else
                        {
                            btnChat.IsEnabled = true;
                        }

                        // The field is compared with the text "True". Green marks a row whose
                        // blnNewMessage is "True"; every other value, null included, gives blue.
                        if (((string)objData["blnNewMessage"]) == "True")
                        {
                            btnChat.TextColor = Color.Green;
                        }
                        else
                        {
                            btnChat.TextColor = Color.Blue;
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // Errors are sent to the message control of the page that owns this view.
                        ModGenPub.ParentPage(this).MessageControl.SubSetMessage("Warning - btnOpenShareDetails_Clicked", ex.Message, ModLibVariable.EnmMessageType.Danger, true);
                    }
                };

                return pnlContainer;

        }

        #endregion

        /// <summary>
        /// Only passes the call to the base page. No reload happens here, so the list refreshes
        /// only through search, paging or the button callbacks.
        /// </summary>
        public override void OnAppeared()
        {
            base.OnAppeared();
        }

    }
}
