/*
 * Drives a paged grid on the main loop. Grid builds it with one column, two rows per page and a
 * label-and-button cell template whose handler records each bound row. SubMergeData feeds it
 * pages, and Bound waits until the expected rows are bound. The first test scrolls to the end to
 * trigger AppendResult, and the second taps cells under each select method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace Tests
{
    // CustomizeXGridView, the paged repeater of the match list, chat room and report base.
    public class GridViewTests
    {
        /// <summary>
        /// Builds intCount rows numbered from intFrom, each with its number and status text;
        /// Rows(2, 1) gives one row with intMatchNo 2 and varStatusDesc "S2".
        /// </summary>
        private static JArray Rows(int intFrom, int intCount) =>
            new JArray(Enumerable.Range(intFrom, intCount).Select(i => new JObject { ["intMatchNo"] = i, ["varStatusDesc"] = "S" + i }));

        // A grid whose cells hold a label bound to varStatusDesc and a button; binds counts RepeaterInitial.
        private static CustomizeXGridView Grid(List<JObject> lstBound, EnmDataGridSelectMethod enmSelect)
        {
            Forms.Init(null, null);
            // PagePerCount 2 makes a two-row page full, which is what lets the grid ask for the
            // next page; the single MenuButton is what ParentGridView is checked against.
            return new CustomizeXGridView(new CustomizeXGridViewSetting("Default")
            {
                MaxColumns = 1,
                AlternateOddRowsColor = Color.FromRgb(200, 200, 200),
                ItemTemplate = new DataTemplate(() =>
                {
                    var pnl = new CustomizeXPanel { Children = { new CustomizeXLabel { DatabaseFieldName = "varStatusDesc" }, new CustomizeXButton() } };
                    // Rows bind on the main loop while Bound reads the list from the test's side,
                    // so additions take the lock.
                    pnl.RepeaterInitial += (s, e) => { lock (lstBound) lstBound.Add(e.ObjectData); };
                    return pnl;
                })
            })
            { PagePerCount = 2, SelectMethod = enmSelect, SelectedHighlight = true, MenuButton = new List<CustomizeXButton> { new CustomizeXButton() } };
        }

        private static async Task Bound(List<JObject> lstBound, int intCount)
        {
            // Polls for at most 500 times 10 ms, about five seconds, then lets queued main loop
            // work finish so that a bind beyond the expected count still fails the equality.
            for (int i = 0; i < 500 && lstBound.Count < intCount; i++) await Task.Delay(10);
            await MainLoop.WaitIdleAsync();
            Assert.Equal(intCount, lstBound.Count);
        }

        /// <summary>
        /// The first sorted child is skipped; each remaining child is mapped to its cell record,
        /// whose View, Layout, Index and OriginalColor the tests read.
        /// </summary>
        private static List<CustomizeXGridViewLayout> Cells(CustomizeXGridView grid) =>
            grid.SortedChildren.Skip(1).Select(v => grid.FntRetrieveCell(v)).ToList();

        [Fact]
        public async Task MergesPagesFillsCellsAndAsksForTheNextPageOnlyAfterAFullOne()
        {
            MainLoop.EnsureStarted();
            var lstBound = new List<JObject>();
            var grid = await MainLoop.InvokeAsync(() => Grid(lstBound, EnmDataGridSelectMethod.Single));
            var lstAsked = new List<int>();
            grid.AppendResult += () => lstAsked.Add(grid.CurrentPage);
            // The first child of MainLayout is the scroll view; each SetScrolledPosition call
            // moves it 1000 further down, past the end of these few rows, as if the bottom had
            // been reached.
            var sv = (IScrollViewController)grid.MainLayout.Children[0];
            double y = 0;

            // The merge and both scrolls run in one main loop turn, so nothing else runs between
            // them.
            await MainLoop.InvokeAsync(() => { grid.SubMergeData(Rows(0, 2), false); sv.SetScrolledPosition(0, y += 1000); sv.SetScrolledPosition(0, y += 1000); return 0; });
            Assert.Equal(new[] { 2 }, lstAsked); // the end reached twice before the page came: one request, for page 2
            await MainLoop.InvokeAsync(() => { grid.SubMergeData(Rows(2, 1), false); sv.SetScrolledPosition(0, y += 1000); return 0; });
            Assert.Equal(new[] { 2 }, lstAsked); // a short page was the last
            await Bound(lstBound, 3);

            await MainLoop.InvokeAsync(() =>
            {
                Assert.Equal(new[] { 0, 1, 2 }, lstBound.Select(j => (int)j["intMatchNo"]).OrderBy(i => i)); // rows bind in any order (SubFillControl posts each)
                Assert.Equal(new[] { "S0", "S1", "S2" }, Cells(grid).Select(c => ((CustomizeXLabel)((CustomizeXPanel)c.View).Children[0]).Text));
                Assert.Equal(2, grid.CurrentPage);
                // Setting the source to null empties the grid and starts paging again from page 1.
                grid.ItemSourceJSon = null;
                Assert.Equal(1, grid.CurrentPage);
                Assert.Empty(Cells(grid));
                return 0;
            });
        }

        /// <summary>
        /// Rows 0, 1 and 0 are tapped in turn. Under Single each event pairs the tapped row with
        /// the one selected before it (-1 at first). Under Multiple the second tap on row 0
        /// deselects it, leaving row 1. Under None no event fires.
        /// </summary>
        [Theory]
        [InlineData(EnmDataGridSelectMethod.Single, "0", "S0")]
        [InlineData(EnmDataGridSelectMethod.Multiple, "1", "S1")]
        [InlineData(EnmDataGridSelectMethod.None, "", null)]
        public async Task TapsSelectRaiseItemSelectedWithThePreviousRowAndHighlight(EnmDataGridSelectMethod enmSelect, string varSelected, string varItem)
        {
            MainLoop.EnsureStarted();
            var lstBound = new List<JObject>();
            var grid = await MainLoop.InvokeAsync(() => Grid(lstBound, enmSelect));
            var lstEvents = new List<string>();
            grid.ItemSelected += (s, e) => lstEvents.Add(e.SelectedLayout.Index + "/" + grid.LastSelectedIndex);
            await MainLoop.InvokeAsync(() => { grid.BackgroundColor = Color.White; grid.SubMergeData(Rows(0, 2), false); return 0; });
            await Bound(lstBound, 2);

            await MainLoop.InvokeAsync(() =>
            {
                var lstCell = Cells(grid);
                foreach (int i in new[] { 0, 1, 0 })
                    ((TapGestureRecognizer)lstCell[i].Layout.GestureRecognizers[0]).SendTapped(lstCell[i].Layout);

                Assert.Equal(enmSelect == EnmDataGridSelectMethod.None ? new string[0] : new[] { "0/-1", "1/0", "0/1" }, lstEvents);
                Assert.Equal(varSelected, string.Join(",", grid.SelectedLayoutIndex));
                Assert.Equal(varItem, (string)(JToken)grid.SelectedItem("varStatusDesc"));
                // A cell counts as highlighted when its background differs from its OriginalColor,
                // and those cells must be exactly the selected ones.
                Assert.Equal(grid.SelectedLayoutIndex.OrderBy(i => i), lstCell.Where(c => c.Layout.BackgroundColor != c.OriginalColor).Select(c => c.Index));
                // A selected cell moved down takes its tick along, 3 below the cell's top.
                var lblTick = grid.Children.OfType<CustomizeXLabel>().SingleOrDefault();
                // Under None there is no tick label, so ly stays null and the assertion compares
                // null with null.
                var ly = lblTick == null ? null : lstCell[grid.SelectedLayoutIndex[0]].Layout;
                ly?.Layout(new Rectangle(ly.X, ly.Y + 40, 100, 30));
                Assert.Equal(ly?.Y + 3, lblTick == null ? null : AbsoluteLayout.GetLayoutBounds(lblTick).Y);
                // A button's row (direct click) and the menu buttons' grid, as the match list's actions find them.
                var btn = ((CustomizeXPanel)lstCell[1].View).Children[1];
                // PanelCell goes from the button up to its cell panel, and FntRetrieveCell turns
                // that into the cell of row 1.
                Assert.Equal(1, grid.FntRetrieveCell(grid.PanelCell(btn)).Index);
                Assert.Same(grid, ModLibPublic.ParentGridView(grid.MenuButton[0]));
                return 0;
            });
        }
    }
}
