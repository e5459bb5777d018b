using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// The paged repeater: one cell per row of ItemSourceJSon, built from the setting's ItemTemplate
    /// and filled from the row. The header (record count and menu buttons) and the cells are the
    /// grid's own children, so ModLibPublic.ParentGridView finds the grid from any of them; the
    /// grid sits in a scroll view inside MainLayout, which is what a page shows.
    /// </summary>
    public class CustomizeXGridView : CustomizeXAbsoluteLayout, InterListing, InterContainerControl, InterBaseControl
    {
        #region " Private Variable "
        private List<CustomizeXGridViewSetting> lstSetting = new List<CustomizeXGridViewSetting>();
        private List<CustomizeXGridViewLayout> lstCell = new List<CustomizeXGridViewLayout>();
        private List<CustomizeXButton> lstMenuButton = new List<CustomizeXButton>();
        private JArray jSource;
        private ModLibVariable.EnmThemeOption enmTheme;
        private string varJsonPostDataTableName = "";
        private int intTabIndex = -1;
        private bool blnShowRecordHeader = false;
        private Color clrAlternateOddRowsColor = Color.Transparent;
        private Color clrAlternateEvenRowsColor = Color.Transparent;
        /// <summary>
        /// True when the last page merged came back full, so a further page may exist.
        /// </summary>
        private bool blnHasMoreData = false;
        /// <summary>
        /// True from AppendResult until the next page is merged, so one scroll to the end asks once.
        /// </summary>
        private bool blnIsAppending = false;
        private ScrollView svMain;
        private CustomizeXPanel pnlHeader;
        private CustomizeXPanel pnlMenuButton;
        private CustomizeXLabel lblRecordHeader;
        #endregion

        #region " Public Property "
        public ModLibVariable.EnmThemeOption Theme
        {
            get
            {
                return enmTheme;
            }
            set
            {
                enmTheme = value;
                ModGenPub.SubSetTheme(this);
            }
        }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        public int TabIndex
        {
            get
            {
                return intTabIndex;
            }
            set
            {
                intTabIndex = value;
            }
        }
        public bool TabCutDown { get; set; }
        public string JsonPostDataTableName
        {
            get
            {
                return varJsonPostDataTableName;
            }
            set
            {
                varJsonPostDataTableName = value == null ? "" : value;
            }
        }
        /// <summary>
        /// What a page adds to its content: the scroll view holding this grid.
        /// </summary>
        public CustomizeXPanel MainLayout { get; private set; }
        public Layout<View> Header
        {
            get
            {
                return pnlHeader;
            }
        }
        public bool SelectedCheck { get; set; } = true;
        public bool SelectedHighlight { get; set; } = false;
        public ModLibVariable.EnmDataGridSelectMethod SelectMethod { get; set; } = ModLibVariable.EnmDataGridSelectMethod.Single;
        /// <summary>
        /// Row indexes of the selected cells, in the order they were selected.
        /// </summary>
        public List<int> SelectedLayoutIndex { get; } = new List<int>();
        /// <summary>
        /// The row selected before the current one: ItemSelected handlers still see the previous
        /// row here, it takes the new row after they return. -1 while nothing was selected.
        /// </summary>
        public int LastSelectedIndex { get; private set; } = -1;
        public int PagePerCount { get; set; } = 20;
        /// <summary>
        /// The 1-based page the next request asks for: 1 while the grid is empty, then one past
        /// the full pages already shown.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return PagePerCount > 0 && jSource != null ? jSource.Count / PagePerCount + 1 : 1;
            }
        }
        public bool ShowRecordHeader
        {
            get
            {
                return blnShowRecordHeader;
            }
            set
            {
                blnShowRecordHeader = value;
                lblRecordHeader.IsVisible = value;
                SubRefreshHeader();
            }
        }
        public List<CustomizeXButton> MenuButton
        {
            get
            {
                return lstMenuButton;
            }
            set
            {
                lstMenuButton = value == null ? new List<CustomizeXButton>() : value;
                pnlMenuButton.Children.Clear();
                foreach (CustomizeXButton btn in lstMenuButton)
                {
                    pnlMenuButton.Children.Add(btn);
                }
                SubRefreshHeader();
            }
        }
        public Color AlternateOddRowsColor
        {
            get
            {
                return clrAlternateOddRowsColor;
            }
            set
            {
                clrAlternateOddRowsColor = value;
                SubRefreshRowsColor();
            }
        }
        public Color AlternateEvenRowsColor
        {
            get
            {
                return clrAlternateEvenRowsColor;
            }
            set
            {
                clrAlternateEvenRowsColor = value;
                SubRefreshRowsColor();
            }
        }
        /// <summary>
        /// Setting a source replaces every cell and clears the selection; null empties the grid,
        /// so the next CurrentPage is 1 again.
        /// </summary>
        public JArray ItemSourceJSon
        {
            get
            {
                return jSource;
            }
            set
            {
                SubClearCells();
                jSource = value;
                if (jSource != null)
                {
                    SubAddCells(0);
                }
                blnHasMoreData = jSource != null && jSource.Count >= PagePerCount;
                blnIsAppending = false;
                SubRefreshHeader();
            }
        }
        /// <summary>
        /// Header first, then the cells in row order (the tick labels are left out).
        /// </summary>
        public List<View> SortedChildren
        {
            get
            {
                List<View> vList = new List<View>() { pnlHeader };
                vList.AddRange(lstCell.OrderBy(m => m.Index).Select(m => (View)m.Layout));
                return vList;
            }
        }
        IList<View> InterContainerControl.Children
        {
            get
            {
                return Children;
            }
        }
        private CustomizeXGridViewSetting CurrentSetting
        {
            get
            {
                return lstSetting[0];
            }
        }
        #endregion

        #region " Public Event "
        public event EventHandler<DataGridItemSelectEventArgs> ItemSelected;
        /// <summary>
        /// Raised when the list is scrolled to its end and the last page came back full: the
        /// handler fetches page CurrentPage and passes it to SubMergeData.
        /// </summary>
        public event Action AppendResult;
        #endregion

        #region " Public Constructor "
        public CustomizeXGridView(params CustomizeXGridViewSetting[] arrSetting)
        {
            lstSetting.AddRange(arrSetting);

            lblRecordHeader = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false,
                Theme = ModLibVariable.EnmThemeOption.RepeaterHeaderText
            };
            pnlMenuButton = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            pnlHeader = new CustomizeXPanel()
            {
                BaseID = "pnlGridViewHeader",
                Orientation = StackOrientation.Horizontal,
                IsVisible = false,
                Theme = ModLibVariable.EnmThemeOption.RepeaterHeaderPanel,
                Children =
                {
                    lblRecordHeader, pnlMenuButton
                }
            };
            Children.Add(pnlHeader);

            // The setting's theme goes first, so colours the setting names explicitly win.
            Theme = CurrentSetting.Theme;
            if (CurrentSetting.AlternateOddRowsColor != Color.Transparent)
            {
                AlternateOddRowsColor = CurrentSetting.AlternateOddRowsColor;
            }
            if (CurrentSetting.AlternateEvenRowsColor != Color.Transparent)
            {
                AlternateEvenRowsColor = CurrentSetting.AlternateEvenRowsColor;
            }
            Padding = CurrentSetting.GridPadding;

            svMain = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = this
            };
            svMain.Scrolled += SvMain_Scrolled;
            MainLayout = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    svMain
                }
            };
        }
        #endregion

        #region " Private Event "
        private void SvMain_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The end is reached when less than one screen height is left below the viewport.
            if (blnHasMoreData && !blnIsAppending && e.ScrollY >= svMain.ContentSize.Height - svMain.Height * 2)
            {
                blnIsAppending = true;
                AppendResult?.Invoke();
            }
        }
        #endregion

        #region " Public Method "
        /// <summary>
        /// Adds one page of rows after those shown (blnClearData drops the shown rows first).
        /// </summary>
        public void SubMergeData(JArray jRows, bool blnClearData)
        {
            if (blnClearData || jSource == null)
            {
                ItemSourceJSon = new JArray();
            }
            int intStart = jSource.Count;
            foreach (JToken jRow in jRows)
            {
                jSource.Add(jRow);
            }
            SubAddCells(intStart);
            blnHasMoreData = jRows.Count >= PagePerCount;
            blnIsAppending = false;
            SubRefreshHeader();
        }
        /// <summary>
        /// The value of a field of the first selected row, null when nothing is selected.
        /// </summary>
        public object SelectedItem(string varFieldName)
        {
            if (SelectedLayoutIndex.Count == 0 || jSource == null)
            {
                return null;
            }
            return jSource[SelectedLayoutIndex[0]][varFieldName];
        }
        /// <summary>
        /// The cell whose panel (PanelCell) is vCell, null for the header or a foreign view.
        /// </summary>
        public CustomizeXGridViewLayout FntRetrieveCell(View vCell)
        {
            return lstCell.FirstOrDefault(m => m.Layout == vCell);
        }
        /// <summary>
        /// The cell panel (a direct child of this grid) that holds eCheck.
        /// </summary>
        public CustomizeXPanel PanelCell(Element eCheck)
        {
            return ModLibPublic.FntFindParentTemplateCell(eCheck) as CustomizeXPanel;
        }
        /// <summary>
        /// Writes the fields of the views back into their row (the row of the cell holding each
        /// view, else row intCheckNo); with blnUpdateViewCellControl the views are filled from the
        /// row instead.
        /// </summary>
        public void SubUpdateItem(int intCheckNo, bool blnUpdateViewCellControl, params View[] arrControl)
        {
            foreach (View v in arrControl)
            {
                CustomizeXGridViewLayout cell = FntRetrieveCell(PanelCell(v));
                int intRow = cell == null ? intCheckNo : cell.Index;
                if (jSource == null || intRow < 0 || intRow >= jSource.Count)
                {
                    continue;
                }
                if (blnUpdateViewCellControl)
                {
                    ModLibPublic.SubFillControl((JObject)jSource[intRow], null, null, v);
                }
                else
                {
                    ModLibPublic.SubUpdateJson((JObject)jSource[intRow], v);
                }
            }
        }
        public async Task SubScrollToTop(Element e)
        {
            await svMain.ScrollToAsync(e, ScrollToPosition.Start, true);
        }
        #endregion

        #region " Private Method "
        /// <summary>
        /// A tap on a cell: Single keeps one row selected, Multiple toggles the row, None ignores
        /// the tap.
        /// </summary>
        private void SubSelectCell(CustomizeXGridViewLayout cell)
        {
            if (SelectMethod == ModLibVariable.EnmDataGridSelectMethod.None)
            {
                return;
            }
            if (SelectMethod == ModLibVariable.EnmDataGridSelectMethod.Single)
            {
                foreach (int i in SelectedLayoutIndex.Where(m => m != cell.Index).ToList())
                {
                    lstCell[i].SubSetSelect(false);
                    SelectedLayoutIndex.Remove(i);
                }
                if (!SelectedLayoutIndex.Contains(cell.Index))
                {
                    SelectedLayoutIndex.Add(cell.Index);
                    cell.SubSetSelect(true);
                }
            }
            else if (SelectedLayoutIndex.Contains(cell.Index))
            {
                SelectedLayoutIndex.Remove(cell.Index);
                cell.SubSetSelect(false);
            }
            else
            {
                SelectedLayoutIndex.Add(cell.Index);
                cell.SubSetSelect(true);
            }
            ItemSelected?.Invoke(this, new DataGridItemSelectEventArgs(cell));
            LastSelectedIndex = cell.Index;
        }
        private void SubClearCells()
        {
            Children.Clear();
            Children.Add(pnlHeader);
            lstCell.Clear();
            SelectedLayoutIndex.Clear();
            LastSelectedIndex = -1;
        }
        /// <summary>
        /// Builds the cells of rows intStart onwards: the template's view inside a cell panel in
        /// the row's alternate colour, then fills it from the row and raises RepeaterInitial.
        /// </summary>
        private void SubAddCells(int intStart)
        {
            for (int i = intStart; i < jSource.Count; i++)
            {
                JObject jRow = (JObject)jSource[i];
                CustomizeXPanel view = (CustomizeXPanel)CurrentSetting.ItemTemplate.CreateContent();
                CustomizeXPanel ly = new CustomizeXPanel()
                {
                    Padding = new Thickness(0),
                    Spacing = 0,
                    BackgroundColor = FntRowColor(i, BackgroundColor),
                    Children =
                    {
                        view
                    }
                };
                CustomizeXGridViewLayout cell = new CustomizeXGridViewLayout(this, ly, view) { Index = i };
                TapGestureRecognizer tgrCell = new TapGestureRecognizer();
                tgrCell.Tapped += (s, e) => SubSelectCell(cell);
                ly.GestureRecognizers.Add(tgrCell);

                lstCell.Add(cell);
                Children.Add(ly);
                ModLibPublic.SubFillControl(jRow, null, () => view.OnRepeaterInitial(jRow), view);
            }
            foreach (CustomizeXGridViewLayout cell in lstCell)
            {
                cell.SubRaiseCheck();
            }
        }
        private Color FntRowColor(int intIndex, Color clrDefault)
        {
            Color clrRow = (intIndex + 1) % 2 == 0 ? clrAlternateEvenRowsColor : clrAlternateOddRowsColor;
            return clrRow == Color.Transparent ? clrDefault : clrRow;
        }
        private void SubRefreshRowsColor()
        {
            foreach (CustomizeXGridViewLayout cell in lstCell.Where(m => !SelectedLayoutIndex.Contains(m.Index)))
            {
                cell.OriginalColor = FntRowColor(cell.Index, cell.OriginalColor);
                cell.Layout.BackgroundColor = cell.OriginalColor;
            }
        }
        private void SubRefreshHeader()
        {
            int intShown = jSource == null ? 0 : jSource.Count;
            // Rows carrying intRecordCount give the total the query found; otherwise the rows
            // shown are the total.
            int intTotal = intShown > 0 && jSource[0]["intRecordCount"] != null ? (int)jSource[0]["intRecordCount"] : intShown;
            lblRecordHeader.Text = intShown + " / " + intTotal + " Record(s)";
            pnlHeader.IsVisible = blnShowRecordHeader || lstMenuButton.Count > 0;
        }
        private int FntColumnCount(double dblWidth)
        {
            int intColumns = CurrentSetting.WidthExpect > 0 && dblWidth > 0 ? Math.Max(1, (int)(dblWidth / CurrentSetting.WidthExpect)) : Math.Max(1, CurrentSetting.MaxColumns);
            return CurrentSetting.MaxColumns > 0 ? Math.Min(intColumns, CurrentSetting.MaxColumns) : intColumns;
        }
        /// <summary>
        /// Places the header across the top and the cells MaxColumns to a row below it, each row
        /// as tall as its tallest cell; returns the height used. Lays the views out only when
        /// blnLayout is true (a measure pass only counts).
        /// </summary>
        private double FntArrangeCells(double x, double y, double dblWidth, bool blnLayout)
        {
            double dblY = y;
            if (pnlHeader.IsVisible)
            {
                double dblHeaderHeight = pnlHeader.Measure(dblWidth, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
                if (blnLayout)
                {
                    LayoutChildIntoBoundingRegion(pnlHeader, new Rectangle(x, dblY, dblWidth, dblHeaderHeight));
                }
                dblY += dblHeaderHeight;
            }
            int intColumns = FntColumnCount(dblWidth);
            double dblCellWidth = Math.Max(0, (dblWidth - (intColumns - 1) * CurrentSetting.ColumnSpacing) / intColumns);
            List<CustomizeXGridViewLayout> lstSorted = lstCell.OrderBy(m => m.Index).ToList();
            for (int r = 0; r * intColumns < lstSorted.Count; r++)
            {
                List<CustomizeXGridViewLayout> lstRow = lstSorted.Skip(r * intColumns).Take(intColumns).ToList();
                double dblRowHeight = lstRow.Max(m => m.Layout.Measure(dblCellWidth, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height);
                for (int c = 0; c < lstRow.Count; c++)
                {
                    lstRow[c].ColumnIndex = c;
                    lstRow[c].CurrentRowNo = r;
                    if (blnLayout)
                    {
                        LayoutChildIntoBoundingRegion(lstRow[c].Layout, new Rectangle(x + c * (dblCellWidth + CurrentSetting.ColumnSpacing), dblY, dblCellWidth, dblRowHeight));
                    }
                }
                dblY += dblRowHeight + CurrentSetting.RowSpacing;
            }
            return dblY - y;
        }
        #endregion

        #region " Layout "
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double dblWidth = double.IsInfinity(widthConstraint) ? ModLibPublic.FntDeviceWidth() : widthConstraint;
            double dblHeight = FntArrangeCells(0, 0, dblWidth - Padding.HorizontalThickness, false) + Padding.VerticalThickness;
            return new SizeRequest(new Size(dblWidth, dblHeight));
        }
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            FntArrangeCells(x, y, width, true);
            // The tick labels keep the point they were added at (over their cell).
            foreach (View v in Children.Where(m => m != pnlHeader && !lstCell.Any(c => c.Layout == m)).ToList())
            {
                Rectangle rBounds = GetLayoutBounds(v);
                SizeRequest sr = v.Measure(width, height);
                LayoutChildIntoBoundingRegion(v, new Rectangle(rBounds.X, rBounds.Y, sr.Request.Width, sr.Request.Height));
            }
        }
        #endregion

        #region " InterContainerControl "
        /// <summary>
        /// Every view below the grid, header first and then the cells in row order, depth first.
        /// </summary>
        private List<View> FntAllViews()
        {
            List<View> vList = new List<View>();
            foreach (View v in SortedChildren)
            {
                vList.Add(v);
                ModGenContainer.SubAddViews(v, vList);
            }
            return vList;
        }
        public View FntFindNextControl(View ctrl, bool blnVisibleOnly = false)
        {
            return ModGenContainer.FntFindNextControl(FntAllViews(), ctrl, blnVisibleOnly);
        }
        public View FntFindMeteorControl(string varDatabaseFieldName)
        {
            return ModGenContainer.FntFindMeteorControl(FntAllViews(), varDatabaseFieldName);
        }
        public View FntFindControlByID(string varBaseID)
        {
            return ModGenContainer.FntFindControlByID(FntAllViews(), varBaseID);
        }
        public ObservableCollection<View> FntFindControlByClass(string varBaseClass)
        {
            return ModGenContainer.FntFindControlByClass(FntAllViews(), varBaseClass);
        }
        public ObservableCollection<View> FntFindControl<T>()
        {
            return ModGenContainer.FntFindControl<T>(FntAllViews());
        }
        public ObservableCollection<View> FntFindFocusableControl()
        {
            return ModGenContainer.FntFindFocusableControl(FntAllViews());
        }
        public View FntFindNextFocusableControl(View vwTarget)
        {
            return ModGenContainer.FntFindNextFocusableControl(FntAllViews(), vwTarget);
        }
        #endregion
    }

    /// <summary>
    /// Carries the cell that was tapped to ItemSelected.
    /// </summary>
    public class DataGridItemSelectEventArgs : EventArgs
    {
        public CustomizeXGridViewLayout SelectedLayout { get; }

        public DataGridItemSelectEventArgs(CustomizeXGridViewLayout cell)
        {
            SelectedLayout = cell;
        }
    }
}
