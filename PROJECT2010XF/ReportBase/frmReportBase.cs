/*
 * Base report page: a filter panel with a search button sits above a one-column grid, with an
 * optional ad banner on top. Both constructors call the virtual FntGenerateMainPanel, which calls
 * the other virtual builders. Subclass overrides of these builders therefore run before the
 * subclass constructor body. Pressing search calls the virtual SubGenerateGridViewData, which
 * sends one online retrieve request and binds the first result to the grid.
 */
using PROJECT2010XF.Public;

using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;

using MeteorLibraryPL.Public;
using MeteorLibraryPL.Class;

using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;

namespace PROJECT2010XF.ReportBase
{
    public class frmReportBase : CustomizeXContentPage
    {
        #region Form Member
        #region Form Instantiate
        #endregion

        #region Form ToolBox
        #endregion

        #region Variable Member
        #region Form Control
        /// <summary>
        /// Assigned inside FntGenerateMainPanel during construction, not in the declarations.
        /// </summary>
        CustomizeXPanel pnlMain;
        CustomizeXPanel pnlFilter;
        CustomizeXGridView rptResult;
        #endregion
        #endregion

        /// <summary>
        /// Created in each constructor before the main panel is built, so it already exists
        /// whenever the ad-closed handler sets it.
        /// </summary>
        public CustomizeXCheckBox AdsControl { get; }
        #endregion

        #region Form Constructor
        /// <summary>
        /// Builds the page without an ad banner.
        /// </summary>
        public frmReportBase()
            : base()
        {
            /* Form control */
            AdsControl = new CustomizeXCheckBox()
                { 
                    IsToggled = false
                    , DatabaseFieldName = "blnIsAdsClick" 
                };

            /* Form processing logic */
            pnlMain = FntGenerateMainPanel(false);
            this.Content = pnlMain;
        }

        /// <summary>
        /// When blnAddAds is true, an ad banner is placed above the filter panel.
        /// </summary>
        public frmReportBase(bool blnAddAds)
            : base()
        {
            /* Form control */
            AdsControl = new CustomizeXCheckBox()
                { 
                    IsToggled = false
                    , DatabaseFieldName = "blnIsAdsClick" 
                };

            /* Form processing logic */
            pnlMain = FntGenerateMainPanel(blnAddAds);
            this.Content = pnlMain;
        }

        #endregion

        #region Private Function
        /// <summary>
        /// Depends on pnlFilter already being assigned, which FntGenerateMainPanel does just before
        /// calling this. The button is appended at the end of the filter row and aligned to the
        /// right.
        /// </summary>
        void SubGenerateRetrieveButton()
        {
            pnlFilter.Children.Add(new CustomizeXButton()
            {
                /* Horizontal Option */
                HorizontalOptions = LayoutOptions.End
                /* Controls */
                , FontFamily = FontAwesome.FontFamily
                    , Text = FontAwesome.FASearch
                /* Theme */
                , Theme = ModLibVariable.EnmThemeOption.DefaultButton
                /* Event Handler */
                , ActionOnClicked = btnSearch_Clicked
            });
        }

        void btnSearch_Clicked(object sender, EventArgs e)
        {
            // Always passes empty procedure and table names; an override of
            // SubGenerateGridViewData decides what is actually retrieved.
            this.SubGenerateGridViewData("", "");
        }
        #endregion


        #region Virtual Function
        /// <summary>
        /// Being async void, callers cannot await it, so every error is caught here and shown on
        /// the page. The procedure and table names are joined with a comma, for example "spSales"
        /// and "dtSales" become "spSales,dtSales". Each collection holds a single entry, so this is
        /// one request, sent with the current user ID and password. The filter panel is passed as
        /// the layout for that request; its JsonPostDataTableName matches "SearchProperty_Input"
        /// here.
        /// </summary>
        protected virtual async void SubGenerateGridViewData(string varSPNm, string varDTNm, string varReturnColumnsEntry = null)
        {
            try
            {
                var lstGridView = (await ModLibPublic.FntGeneralRetrieveData(this,
                   CancelToken
                    , ""
                    , ModLibVariable.EnmRetrieveDataBehaviour.Online
                    , new ObservableCollection<string>()
                    {
                         varSPNm + "," + varDTNm
                    }
                    , new ObservableCollection<string>()
                    {
                         "SearchProperty"
                    }
                    , new ObservableCollection<string>()
                    {
                         varReturnColumnsEntry
                    }
                    , new ObservableCollection<string>()
                    {
                         "SearchProperty_Input"
                    }
                    , new ObservableCollection<string>()
                    {
                         "SubDirectRetrieveData"
                    }
                    , new ObservableCollection<string>()
                    {
                         "MeteorGeneral.clsDynRep"
                    }
                    , new ObservableCollection<string>()
                    {
                         ModLibVariable.charUserID
                    }
                    , new ObservableCollection<string>()
                    {
                         ModLibVariable.charPassword
                    }
                    ,new ObservableCollection<int>()
                    {
                        0
                    }
                    , new ObservableCollection<string>()
                    {
                        null
                    }
                    , new ObservableCollection<int>()
                    {
                        0
                    }
                    , new ObservableCollection<int>()
                    {
                        0
                    }
                    , new ObservableCollection<Layout<View>[]>()
                    {
                        new Layout<View>[]
                        {
                            pnlFilter
                        }
                    }
                    , null
                    , null
                    ,null));

                // Only the first result is bound; if the returned list is empty, this indexing
                // throws and the catch shows the message.
                this.rptResult.ItemSourceJSon = lstGridView[0];

            }
            catch (Exception e)
            {
                this.MessageControl.SubSetMessage("Warning", e.Message, ModLibVariable.EnmMessageType.Danger, true);
            }
        }

        protected virtual CustomizeXPanel FntGenerateMainPanel(bool blnAddAds)
        {
            // Order matters: the filter panel must exist before the button is added to it, and the
            // grid is created before its MainLayout is placed under the filter.
            pnlFilter = FntGenerateFilterPanel();
            SubGenerateRetrieveButton();
            rptResult = FntGenerateGridView();

            CustomizeXPanel pnlReport = new CustomizeXPanel()
            {
                Spacing = 0
                , Children =
                {
                    pnlFilter
                    , rptResult.MainLayout
                }
            };
            
            // add after the grid view definition.
            if (blnAddAds)
            {
                CustomizeXGoogleAdsView adView = ModGenPub.FntGenerateAdsView();
                adView.AdClosed += (object s, EventArgs e) =>
                    {
                        try
                        {
                            // Closing the ad marks the field blnIsAdsClick as true; nothing in
                            // this class sets it back to false.
                            this.AdsControl.IsToggled = true;
                        }
                        catch (Exception ex)
                        {
                            this.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger, true);
                        }
                    };

                // Inserting at index 0 puts the banner above the filter panel, so this must follow
                // building the panel's other children.
                pnlReport.Children.Insert(0, adView);
            }

            return pnlReport;
        }

        protected virtual CustomizeXGridView FntGenerateGridView()
        {
            // One column per row, with single selection highlighted rather than checked. The page
            // size is 99999 rows.
            CustomizeXGridView grvResult = new CustomizeXGridView(
                new CustomizeXGridViewSetting("OneColumn")
                {
                    MaxColumns = 1
                    , ItemTemplate = new DataTemplate(FntGenerateViewCell)
                    , Theme = ModLibVariable.EnmThemeOption.Repeater
                })
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
                , VerticalOptions = LayoutOptions.FillAndExpand
                , BackgroundColor = ModGenPub.MeteorColor.WindowBackground
                , ShowRecordHeader = true
                , SelectMethod = ModLibVariable.EnmDataGridSelectMethod.Single
                , PagePerCount = 99999
                , SelectedHighlight = true
                , SelectedCheck = false
            };

            return grvResult;
        }

        protected virtual CustomizeXPanel FntGenerateViewCell()
        {
            // Row template for the grid: each row is a blank horizontal themed panel, which an
            // override can fill with content.
            return new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
                , Orientation = StackOrientation.Horizontal
                , Theme = ModLibVariable.EnmThemeOption.RepeaterItems
            };
        }

        protected virtual CustomizeXPanel FntGenerateFilterPanel()
        {
            // JsonPostDataTableName is "SearchProperty_Input", the same input name passed by
            // SubGenerateGridViewData.
            return new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal
                , Theme = ModLibVariable.EnmThemeOption.SearchPanel
                , JsonPostDataTableName = "SearchProperty_Input"
            };
        }
        #endregion

    }
}
